/// <summary>
/// Treasure box grades: NONE is 0, GOLD 1, SILVER 2 and BRONZE 3.
/// </summary>
public enum TreasureBoxType {
    NONE,
    GOLD,
    SILVER,
    BRONZE
}
