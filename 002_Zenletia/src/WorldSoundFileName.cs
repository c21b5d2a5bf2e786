/// <summary>
/// Clip-name constants for world map, summon, box, mission and pet spin sounds, passed as names to
/// the sound lookup.
/// </summary>
public class WorldSoundFileName
{
	public const string OPEN_STAGE = "world_stage_open";
	public const string ARRIVED_GATE = "world_gate_open";
	/// <summary>
	/// OPEN_GATE, GET_PLATINUM_PET, DAILY_MISSION_ALL_CLEAR and CHALLENGE_MISSION_ALL_CLEAR all
	/// hold the same value. Replacing that one clip changes all four sounds, and separating them
	/// needs a new name for the one being split off.
	/// </summary>
	public const string OPEN_GATE = "result_global_ranking";
	public const string FOOTPRINT = "character_footprints";
	public const string START_GAME = "game_start";
	public const string LOAD_PET = "summon_loading";
	public const string OPEN_PET = "summon_boom";
	public const string GET_NORMAL_PET = "summon_basic";
	public const string GET_PLATINUM_PET = "result_global_ranking";
	public const string LOAD_BOX = "box_ready";
	public const string OPEN_BOX = "box_open";
	public const string GET_ITEM = "box_getitem";
	/// <summary>
	/// The mixed case must match the asset exactly, since clipPool keys are case-sensitive.
	/// </summary>
	public const string MASTER_VOICE = "SE_intro4_master_voice";
	public const string QUEST_WORLD_SOUND = "intro_start";
	public const string DAILY_MISSION_ALL_CLEAR = "result_global_ranking";
	public const string CHALLENGE_MISSION_ALL_CLEAR = "result_global_ranking";
	public const string BOSS_HIT = "hit";
	public const string HIT_TENSION = "tension";
	public const string STAR_COLLECTION_GAUGE_STAR = "star_collection_gauge_star";
	public const string STAR_COLLECTION_REWARD_STAR = "star_collection_reward_star";
	public const string STAR_COLLECTION_RESULT_REWARD = "star_collection_result_reward";
	public const string TREASURE_GRADE_1 = "treasure_grade1";
	public const string TREASURE_GRADE_2 = "treasure_grade2";
	public const string PET_SPIN_RESULT_EGG_BREAK = "petspin_break_egg";
	public const string PET_SPIN_RESULT_NEW_PET = "petspin_new_pet_on";
	public const string PET_SPIN_RESULT_UPGRADE_PET = "petspin_upgrade_pet_on";

	public const string PET_SPIN_SUPER_RESULT_INIT = "petspin_super_result_init";
	public const string PET_SPIN_SUPER_SHOOT_EGG_NORMAL = "petspin_super_shootegg_normal";
	public const string PET_SPIN_SUPER_SHOOT_EGG_PLATINUM = "petspin_super_shootegg_platinum";
	public const string PET_SPIN_SUPER_RESULT_BONUS = "petspin_super_result_bonus";
	public const string PET_SPIN_SUPER_RESULT_SHOOT_EGG = "petspin_super_result_shootegg";
	public const string PET_SPIN_SUPER_RESULT_LAST_MOVE = "petspin_super_result_last_move";
	public const string PET_SPIN_SUPER_RESULT_SORRY = "petspin_super_result_sorry";
}
