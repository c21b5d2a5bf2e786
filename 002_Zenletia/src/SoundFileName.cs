using UnityEngine;

/// <summary>
/// Holds the asset names of background music, sound effects and voice clips. Each value must match
/// an audio asset name exactly, because callers use these strings to load the sound.
/// </summary>
public class SoundFileName {

	public const string BGM_WORLDMAP = "bgm_worldmap"; // LOBBY
	public const string BGM_QUESTWORLD = "bgm_questworld"; // LOBBY
	public const string BGM_INGAME_NORMAL = "bgm_ingame_nomal"; // INGAME
	public const string BGM_INGAME_BOSS = "bgm_ingame_boss"; // INGAME
	public const string BGM_INGAME_BONUS = "bgm_ingame_bonus"; // INGAME

	public const string BGM_FRIENDS_1_1 = "bgm_friends_1_1";
	public const string BGM_FRIENDS_1_2 = "bgm_friends_1_2";
	public const string BGM_FRIENDS_2 = "bgm_friends_2";

	public const string BGM_TUTORIAL = "bgm_tutorial"; // TUTORIAL

	public const string SE_BTN_SELECT = "se_select_button";
	public const string SE_BTN_CANCEL = "se_cancel_button";
	public const string SE_BTN_CHECK = "se_check_button";

	public const string SE_MISSION_POPUP = "se_mission_popup";

	public const string SE_GAME_START = "se_game_start";
	public const string SE_REWARD_GET = "se_reward_get";

	public const string SE_BLOCK_SELECT = "se_block_select";
	public const string SE_BUY_SUCCESS = "se_popup_completion";
	private const string SE_BLOCK_CLEAR_FORM= "se_{0}block_clear";
	/// <summary>
	/// Builds the clear sound from the number of blocks cleared. For example, a count of 3 gives
	/// "se_3block_clear".
	/// </summary>
	public static string SE_BLOCK_CLEAR(int count) {
		return string.Format(SE_BLOCK_CLEAR_FORM, count);
	}
	
	private const string VOICE_COMBO_FORM= "voice_{0}combo";
	/// <summary>
	/// For example, a combo of 5 gives "voice_5combo".
	/// </summary>
	public static string VOICE_COMBO(int combo) {
		return string.Format(VOICE_COMBO_FORM, combo);
	}
	public const string VOICE_READY = "voice_ready";
	public const string VOICE_GO = "voice_go";
	public const string VOICE_STAGE_CLEAR = "voice_stage_clear";
	public const string SE_HURRYUP = "se_hurryup";
	public const string SE_TIME_EXTENSION = "se_time_extension";

	public const string SE_EASYMODE_ITEM = "se_easymode_item"; // 레인보우 아이템
	public const string SE_HINT_ITEM = "se_hint_2-0511"; // 힌트 아이템
	public const string SE_SHUFFLE_ITEM = "se_shuffle_item"; // 섞기 아이템

	public const string SE_HAMMER_ITEM_1 = "se_1hammer_item";
	public const string SE_HAMMER_ITEM_2 = "se_2hammer_item";
	public const string VOICE_HAMMER = "voice_2hammer_item";

	public const string SE_MISSILE_ITEM_1 = "se_1missile_item"; // 미사일 아이템 발사 굉음
	public const string SE_MISSILE_ITEM_2 = "se_2missile_item"; // 미사일 아이템 폭발

	public const string SE_STAGE_CLEAR = "se_stage_clear"; // 인게임 스테이지 클리어시 배경 반짝임 이펙트
	public const string SE_STAGE_FAIL = "se_stage_fail"; // 인게임 스테이지 클리어 실패시 배경 그레이 효과
	public const string VOICE_STAGE_FAIL = "voice_stage_fail-01"; // 스테이지 클리어 실패시
	public const string SE_TIMEOVER = "se_timeover"; // 인게임 로딩 후 제한시간 줄어드는 효과
	private const string SE_STAR_GRADE_FORM = "se_star_{0}grade";
	/// <summary>
	/// For example, a gradeCount of 2 gives "se_star_2grade".
	/// </summary>
	public static string SE_STAR_GRADE(int gradeCount) {
		return string.Format(SE_STAR_GRADE_FORM, gradeCount);
	}
	
	public const string SE_SCORE = "se_score"; // 점수 나오는 굉음
	public const string SE_TREASURE_UNLOCK = "se_treasure_unlock";

	public const string SE_STONE_WALL = "se_stone_wall"; //돌 깨는 소리


	public const string SE_NEXT = "se_next";

	//인게임 두더지 잡는 소리 5개
	private const int MOLE_HIT_SOUND_COUNT = 5;
	private const string SE_MOLE_HIT_FORM = "se_mole_hit-ver{0}";
	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, hence the +1. It yields 1 to 5
	/// inclusive, for example "se_mole_hit-ver3".
	/// </summary>
	public static string GetMoleHitSound() {
		return string.Format(SE_MOLE_HIT_FORM, Random.Range(1, MOLE_HIT_SOUND_COUNT + 1));
	}

	public const string SE_HELMET_HIT = "se_helmet_hit";


	public const string SE_BOMB_BONUS = "se_bomb_bonus"; //폭탄 25번 연속 성공 굉음
	public const string SE_REWARD_BONUS = "se_reward_bonus"; // BonusStage 보상 굉음 

	public  const string SE_HURRYUP_2 = "se_hurryup_2";
	public const string SE_MOLE_HIT_COIN = "se_con_bonus";


	public const string SE_STAGE_CATCHUP = "se_stage_overtake";
	public const string SE_STAGE_SCORE_RANK_UP = "se_rank_change"; // 스코어 점수 순위 변동
	public const string SE_STAMP_EVENT = "se_stamp_event"; //스탬프 보상 이벤트 연출

	public const string SE_WORLD_HEART = "se_world_heart"; // 월드에서 하트 분리
	public const string SE_WORLD_JEM = "se_world_jem"; // 월드에서 보석 튀어 나감
	public const string SE_WORLD_CON = "se_world_con"; // 월드에서 코인 튀어 나감
	
	/// <summary>
	/// This is a format string with a placeholder, not a finished name. Run it through
	/// string.Format before use.
	/// </summary>
	public const string SE_STAGE_STAR = "se_stage_move_{0}"; //스테이지 별 뜨기  /  좌우(column2) 숫자를 조절하여 둥근<->각진 별 선택
	public const string SE_STAGE_OUT = "se_stage_move_4_1"; //스테이지 별-> 창으로 DOWN 사라짐
	 
	public const string SE_STAGE_IN = "se_stage_move_4_2"; //스테이지 찍혀 드러옴 
	public const string SE_WORLD_OPEN = "se_world_gate_open"; //스테이지 월드 CLICK
	public const string SE_WORLD_MOVE = "se_world_move"; //스테이지 월드 LOAD
	public const string SE_STAGE_OPEN = "se_stage_open"; //스테이지 버튼 DOWN END
	public const string SE_QUESTWORLD_BUTTON = "se_questworld_button"; //LOBBY월드 버튼 DOWN
}
