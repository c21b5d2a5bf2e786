/// <summary>
/// Treasure stage kinds: NONE is 0, MAGIC_STAGE 1, MAGIC_MATCH 2 and REWARD 3.
/// </summary>
public enum TreasureStageType {
    NONE,
    MAGIC_STAGE,
    MAGIC_MATCH,
    REWARD
}
