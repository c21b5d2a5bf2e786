/// <summary>
/// Boss stage backgrounds: NONE is 0, FOREST 1 and NIGHT 2.
/// </summary>
public enum BossBackGround {
    NONE,
    FOREST,
    NIGHT
}
