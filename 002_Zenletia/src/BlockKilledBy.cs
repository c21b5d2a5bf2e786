/// <summary>
/// Seven causes recorded for a killed block, starting with Unknown at 0.
/// </summary>
public enum BlockKilledBy {
    Unknown,
    Player,
    ConBombing,
    Hammer,
    Missile,
    Hint,
    AutoHint
}
