/// <summary>
/// Eight mole kinds, from NORMAL at 0 through CON_HELMET at 7.
/// </summary>
public enum MoleType {
    NORMAL,
    FAST,
    COIN,
    HELMET,
    BOMB_NORMAL,
    BOMB_HELMET,
    BOMB_COIN,
    CON_HELMET
}
