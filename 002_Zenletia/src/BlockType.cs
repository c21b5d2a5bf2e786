/// <summary>
/// Twenty block kinds, from None at 0 through DOTORI_BLINK at 19; IBlock.Initialize takes one.
/// </summary>
public enum BlockType {
    None,
    Invisible,
    Normal,
    Number,
    Obstacle,
    Question,
    Key,
    Lock,
    Blink,
    Octopus,
    Destiny,
    Mission,
    Monster,
    ItemBlock,
    TreasureBlock,
    StarPouch,
    KakaoFriends,
    Collectable,
    FOG,
    DOTORI_BLINK
}
