/// <summary>
/// Clip-name constants for in-game music and effects. They are the kind of string that
/// SoundManager.PlayBGM and PlaySound take as filename. Because they are const, each use is copied
/// into the calling code when it compiles.
/// </summary>
public class IngameSoundFileName
{
	public const string BGM = "bgm_ingame";
	/// <summary>
	/// Same value as EventIngameSoundFileName.BGM, so both constants name one clip.
	/// </summary>
	public const string BGM2 = "bgm_ingame_event";
	public const string BGM3 = "bgm_ingame_bonus";

	public const string BGM4 = "bgm_battle_ingame";
	public const string BGM_TUTORIAL = "tutorial_bgm";

	public const string MISSILE_BUTTON = "missile_button";
	public const string MISSILE_BOMB = "missile_attack";

	public const string BLOCK_DESTROY = "block_destroy";

	public const string OPEN_DOOR = "ingame_gate_open";
	public const string CLOSE_DOOR = "ingame_gate_close";

	public const string USE_SHUFFLE = "item_shuffle_use";
	public const string USE_HAMMER = "item_hammer_use";
	public const string MAX_COMBO = "special_status";
	public const string HURRY_UP = "close_soon";
	/// <summary>
	/// The suffix is part of the clip name and must match the stored asset exactly.
	/// </summary>
	public const string TIMEOVER = "voice_timeover-01";

	public const string FREEZE_START = "item_timestop";
	public const string FREEZE_END = "item_timestop_end";
	public const string TIME_COUNT = "time_extend";

	public const string NPC_BLOCK_DESTROY = "ingame_npc_block_destroy";
	public const string BOMB_BLOCK_DESTROY = "ingame_bomb_block_destroy";

	public const string FORWARD_RANK = "se_rank_notice1";
	public const string BACKWARD_RANK = "se_rank_notice2";
	public const string NEXT_STAGE = "se_stage_change";
	public const string CLICK_COMBO = "se_combo_button";
	public const string BATTLE_MAX_COMBO = "se_combo_max";
	public const string ACTIVE_COMBO_1 = "se_combo_pig";
	public const string ACTIVE_COMBO_2 = "se_combo_pig2";
	public const string DEBUFF_BLIND = "se_combo_debuff";
	public const string BATTLE_TIMEUP = "se_timeup";
	public const string BUFF_BLOCK = "se_petblock_1";
	public const string DEBUFF_BLOCK = "se_petblock_2";

	public const string START_PET = "ingame_start_pet";
	public const string START_PET_2 = "ingame_start_pet_2";
	public const string DESTINY_TUTU_A = "se_tutu_a";
	public const string DESTINY_TUTU_B = "se_tutu_b";
	public const string DESTINY_ZENLETIA_A = "se_zenletia_a";
	public const string DESTINY_ZENLETIA_B = "se_zenletia_b";

	/// <summary>
	/// SoundManager's clipPool uses a case-sensitive Dictionary key, so the capital letter here
	/// must be kept as is.
	/// </summary>
	public const string TREASURE_APPEAR = "treasure_Appearance";
	public const string TREASURE_OPEN = "treasure_open";
	public const string TREASURE_GET = "treasure_get";
	public const string TREASURE_UNLOCK = "treasure_unlock";
	public const string TREASURE_GAUGE = "treasure_gauge";
	public const string TREASURE_FRAG1 = "treasure_fragment";
	public const string TREASURE_FRAG2 = "treasure_fragment_2";
	public const string TREASURE_FRAG3 = "treasure_fragment_3";
	public const string TREASURE_MAX = "treasure_level_max";
	public const string TREASURE_BLOCK = "treasure_block";
	public const string TREASURE_BOX = "treasure_box";
	public const string TREASURE_CLEAR = "treasure_clear";
	public const string TREASURE_TIME = "treasure_time";
	/// <summary>
	/// This sits with the treasure names but its value uses the summon prefix, so renaming the
	/// treasure clips does not touch it.
	/// </summary>
	public const string TREASURE_PLATINUM = "summon_platinum";

	public const string MOLE_DIE = "ingame_mole_die";
	public const string MOLE_FAIL = "ingame_mole_fail";
	public const string MOLE_UP = "ingame_mole_up";

	public const string EASY_MODE = "easy_mode";
	public const string MASTER_HELP = "master_help";
	public const string MASTER_HELP2 = "master_help2";

	public const string StageClearVoice = "voice_stage_clear-01";

	public const string StageClearBGM_1 = "se_stage_clear1";
	public const string StageClearBGM_2 = "se_stage_clear2";
	
	/// <summary>
	/// This is a composite format string, not a clip name yet. For example,
	/// string.Format(StageClearStarGrade, 3) gives "se_star_3grade". Passing it unformatted would
	/// look up a name that still contains the braces.
	/// </summary>
	public const string StageClearStarGrade = "se_star_{0}grade";
	public const string StageClearScore = "se_score";
	public const string StageClearScoreBonus = "se_score_bonus";

	public const string TimeExtend3sec_1 = "se_plus3sec_1";
	public const string TimeExtend3sec_2 = "se_plus3sec_2";
}
