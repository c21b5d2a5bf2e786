/// <summary>
/// World falling effects: CHECK_AND_HIDE is -1, NONE is 0, and the values run up to DUMMY2 at 15.
/// </summary>
public enum WorldFallingEffectType {
    CHECK_AND_HIDE = -1,
    NONE,
    CHERRY_BLOSSOMS,
    LEAVES,
    SNOW,
    FLOWER_PETAL,
    SNOW_SMALL,
    RAIN,
    WIND,
    THUNDER,
    SUNLIGHT,
    STARFIRE,
    STARDUST,
    FOG,
    BUBBLES,
    DUMMY1,
    DUMMY2
}
