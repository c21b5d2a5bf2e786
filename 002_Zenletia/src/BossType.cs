/// <summary>
/// Five boss kinds: NONE at 0, then four named bosses.
/// </summary>
public enum BossType {
    NONE,
    POPORU,
    KURONG,
    TIKITIKI,
    CHUCHU
}
