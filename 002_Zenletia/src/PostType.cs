/// <summary>
/// Values 0 to 5 run in order, then SYSTEM is 7 and ADMIN is 8, skipping 6.
/// </summary>
public enum PostType {
    NONE,
    HEART_REQUEST,
    HEART,
    BUDDY_GIFT,
    HEART_REQUEST_REPLY,
    HEART_REQUEST_REPLY_REWARD,
    SYSTEM = 7,
    ADMIN = 8
}
