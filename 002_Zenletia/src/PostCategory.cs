/// <summary>
/// Post categories: NONE is 0, BUDDY 1 and GIFT 2.
/// </summary>
public enum PostCategory {
    NONE,
    BUDDY,
    GIFT
}
