/*
 * Daily mission kinds; values 1 to 7 are missions, while 99 sits well apart from them.
 */
namespace Zenletia.Model
{
    public enum DailyMissionType
    {
        NONE = 0,
        HEART_SEND = 1,
        GAME_PLAY = 2,
        NEW_STAGE_CLEAR = 3,
        HINT_ITEM_USE = 4,
        COMBO = 5,
        GAIN_STAR = 6,
        BONUS_STAGE_PLAY = 7,

        DAILY_ALL_CLEAR = 99 // 프론트에서 보여줄 때만 쓰는 타입
    }
}
