namespace Zenletia.Model { 
public enum GoodsType
{
	NONE						= 0,
	COIN						= 1,
	DIAMOND						= 2,
	/// <summary>
	/// Not the ItemsType numbering: HAMMER_ITEM is 3 here but HAMMER is 1 there, so never cast
	/// between the two.
	/// </summary>
	HAMMER_ITEM					= 3,
	HINT_ITEM					= 4,
	SHUFFLE_ITEM				= 5,
	STAR						= 6,
	TIME_EXTENDER_10_COUPON		= 7,
	TIME_EXTENDER_20_COUPON		= 8,
	PREMIUM_PET_SPIN_COUPON		= 9,
	HEART_FILLER				= 10,
	HEART_FREE_PASS				= 11,
	HEART_EXTENDER				= 12,
	GAME_FREEZER				= 13,
	RANDOMBOX_NORMAL_STAGE		= 14,
	ADHOC_WORLD_OPEN			= 15,
	ADHOC_TIME_EXTENDER_10		= 16,
	ADHOC_TIME_EXTENDER_20		= 17,
	ADHOC_NORMAL_PET_SPIN		= 18,
	ADHOC_PREMIUM_PET_SPIN		= 19,
	MYSTERIOUS_RANDOMBOX		= 20,
	NORMAL_PET_SPIN_COUPON		= 21,
	HEART						= 22,
	SPADE						= 23,
	SPADE_FREE_PASS				= 24,
	PET_SLOT_2					= 25,
	PET_SLOT_3					= 26,
	BLIND_ITEM					= 27,
	BUNDLE						= 28,
	TREASURE_SLOT_2				= 29,
	TREASURE_SLOT_3				= 30,
	ADHOC_TIME_EXTENDER_2_10	= 31,
	ADHOC_TIME_EXTENDER_2_20	= 32,
	EASY_ITEM					= 33,
	MISSILE_ITEM				= 34,
	ADHOC_SUPER_PREMIUM_5		= 35,	// 이 상품을 사면 슈퍼 프리미엄 스핀 5% 적용.
	RANDOMBOX_LAST_WEEK			= 36,   // 기회의 랜덤 상자. 지난 주 스테이지 랭킹.
	TREASURE_PIECE_GOLD_COUPON	= 37,	// 금색 보물상자 열쇠 쿠폰
	TREASURE_PIECE_SILVER_COUPON= 38,	// 은색 보물상자 열쇠 쿠폰
	TREASURE_PIECE_BRONZE_COUPON= 39,	// 동색 보물상자 열쇠 쿠폰
	RANDOMBOX_STAR				= 40,	// 별을 주는 랜덤 박스
	RANDOMBOX_BONUS_STAGE		= 41,   // 보너스 스테이지 상자
	RANDOMBOX_COIN_WORLD		= 42,   // 코인 월드 상자
	PLUS_3_SEC_ITEM				= 43,	// 시간 + 3초 아이템
	RANDOMBOX_EXPLORE_GOLD		= 44,	// 펫탐험대 탐험탭 금 보물상자
	RANDOMBOX_EXPLORE_SILVER	= 45,	// 펫탐험대 탐험탭 은 보물상자
	RANDOMBOX_EXPLORE_BRONZE	= 46,	// 펫탐험대 탐험탭 동 보물상자
	LIGHTNING_ITEM				= 47,	// 번개 아이템
	/// <summary>
	/// 48 and 50-52 are unused here; 49 and 53 are taken.
	/// </summary>
	GACHA_COUPON				= 49,	// 가챠 이용권
	AUTO_HINT_ITEM				= 53,	// 자동 힌트 아이템
	/// <summary>
	/// Free grants start at 100000, well clear of the regular goods numbers.
	/// </summary>
	FreeShuffle					= 100000,
	FreeHammer					= 100001,
    FreeShuffleForNoMatchables  = 100002
}
}
