/// <summary>
/// Four puzzle kinds, NONE, ALPHABET, JIGSAW and SPECIAL_DAY, numbered 0 to 3.
/// </summary>
public enum PuzzleType {
    NONE,
    ALPHABET,
    JIGSAW,
    SPECIAL_DAY
}
