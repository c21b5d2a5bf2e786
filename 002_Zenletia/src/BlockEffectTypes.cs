/// <summary>
/// Seven block effect kinds, from None at 0 through FriendMissile at 6.
/// </summary>
public enum BlockEffectTypes {
    None,
    Combo,
    NormalDestroy,
    ComboDestroy,
    HammerDestroy,
    SpecialBlockDestroy,
    FriendMissile
}
