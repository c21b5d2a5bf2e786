namespace Zenletia.Model {
public enum EventType
{
	/// <summary>
	/// The explicit numbers are what identify each event; add new events at the end and never
	/// renumber existing ones, or stored and exchanged values no longer match.
	/// </summary>
	NONE = 0,
	CUMULATIVE_LOGIN = 1,
	CUMULATIVE_INVITE = 2,
	NEW_USER_CUMULATIVE_LOGIN = 3,
	USER_COMEBACK = 4,
	USER_COMEBACK_REQUEST = 5,
	MARKET_REVIEW = 6,
	ONTIME	=	7,
	NEW_USER_PUSH_2 = 8, //[US]신규 유저 푸쉬 알림
	LAST_WEEK_STAGE_RANK_REWARD = 9,		// 지난 주 스테이지 랭킹 보상
	HEART_INTERVAL = 10,	// 하트 충전 시간 변경
	PREMIUM_FRIEND_SUMMON = 11,				// 프리미엄 펫소환
    TREASURE_BOX_EXPOSE = 12,               // 보물 상자 노출
    TREASURE_BOX_GOLD = 13,                 // 골드(?) 보물 상자
    TREASURE_BOX_SILVER = 14,               // 실버(?) 보물 상자
	SUPER_PREMIUM_5 = 15,					//[SA]슈퍼프리미엄 5%
	SECOND_TIME_EXTEND = 16,				//[SA]보이지않는 2차 시간연장
    DIFFICULTY_ADJUSTING = 17,				//[SA]밸런스 완성
    DAILY_MISSION = 18,						//[SA]일일 미션
    RANDOM_STAR = 19,						//[SA]스타 랜덤 증가 이벤트
    PLUS_3_SEC = 20,						//[SA]+3초 growth hacking
    STAR_SHOP = 21,							//[SA]상점 기능 추가
	ONE_PLUS_ONE = 22,						//일본에서 테스트할 1+1 이벤트
	GIFT_POPUP = 23,						//친구들에게 받은 선물 (프로모션)
}
}
