/// <summary>
/// Eight question categories, from NONE at 0 through ETC at 7.
/// </summary>
public enum QuestionType {
    NONE,
    PAYMENT,
    GAME,
    BUG,
    SUGGESTION,
    ERROR,
    ACCOUNT,
    ETC
}
