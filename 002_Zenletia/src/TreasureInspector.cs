/*
 * Central lookup for treasure data. A lazily created single instance holds the treasure catalog
 * array, which is set from outside. It reads the player's owned and active treasures from
 * LineGameManager's current user on every access. Display strings come from localization keys
 * formed by appending an item code. Most queries go through GetTreasureByID and GetTreasureEffect,
 * which scan the catalog and an entry's effects linearly, and filtered lists are rebuilt on each
 * read. Textures are cached per treasure id, and static members read or clear the last obtained
 * treasure id in SharedData.
 */
using UnityEngine;
using System.Collections.Generic;

using ZenleTia.Extensions;
using Zenletia.Support;
using Zenletia.Model;

public class TreasureInspector
{
	private static TreasureInspector _instance;

	/// <summary>
	/// Maps a treasure id to its texture. It is created in _init and filled on demand by
	/// _getTexture.
	/// </summary>
	private Dictionary<string, Texture> _textures { get; set; }

	public static TreasureInspector instance {
		get {
			// The first read creates the instance and runs _init, so the texture cache exists
			// before any lookup.
			if (_instance == null)
				(_instance = new TreasureInspector())._init();
			return _instance;
		}
	}

	private Treasure[] _list;
	public Treasure[] treasureBookList { 
		get{ return _list; }
		// Replaces the whole catalog. Every id and name lookup scans this array.
		set{
			_list = null;
			_list = value;
		}
	}

	public UserTreasure[] myTreasuresBookList
	{
		get{
			// Returns the user's own array rather than a filtered copy, so its entries are the
			// live user records.
			return LineGameManager.instance.GetUser().ownTreasures;
		}
	}


	public UserTreasure[] over1LevelTreasureList
	{
		get{
			// Two passes: the first counts entries with level above 0, the second fills an array
			// of exactly that size in the original order. For levels [0, 2, 1], count is 2 and the
			// result holds the second and third entries.
			int count = 0;
			for(int i = 0; i < LineGameManager.instance.GetUser().ownTreasures.Length; ++i)
			{
				if(0 < LineGameManager.instance.GetUser().ownTreasures[i].level)
				{
					++count;
				}
			}
			
			int index = 0;	
			UserTreasure[] userTreasures = new UserTreasure[count];
			for(int i = 0; i < LineGameManager.instance.GetUser().ownTreasures.Length ; ++i)
			{
				if(0 < LineGameManager.instance.GetUser().ownTreasures[i].level)
				{
					userTreasures[index ] = LineGameManager.instance.GetUser().ownTreasures[i ];
					index++;
				}
			}
			return userTreasures;           
		}
	}

    public string GetTreasureNameString(string sItemCode)
    {
        return this.GetTreasureNameString(sItemCode, false);
    }

    public string GetTreasureNameStringShort(string sItemCode)
    {
        string sR = this.GetTreasureNameString(sItemCode, false);
        // Names longer than 5 characters keep their first 5 plus "...". For example, "ABCDEFGH"
        // becomes "ABCDE...". Shorter names are returned unchanged.
        if(sR.Length > 5)
        {
            sR = sR.Substring(0, 5) + "...";
        }
        return sR;
    }

    public string GetTreasureNameString(string sItemCode, bool isNewLine)
	{       
        // The new-line variant uses its own key prefix, so the localization table can hold a
        // line-broken form of the name.
        if (isNewLine)
        {
            return I2.Loc.ScriptLocalization.Get("Text.Treasure.Item.Name.NewLine." + sItemCode);
        }

        return I2.Loc.ScriptLocalization.Get("Text.Treasure.Item.Name."+sItemCode);
	}

	public string GetTreasureRequireStageString(string sItemCode)
	{
		Treasure treasure = GetTreasureByID(sItemCode);
		// The localized template's first placeholder receives the catalog entry's unlockStage.
		return string.Format(I2.Loc.ScriptLocalization.Get("Text.Treasure.Require.Content"), treasure.unlockStage);
	}

	public string GetTreasureFragmentName(string sItemCode)
	{
		// "%20" in the localized fragment suffix becomes a real space before the suffix is
		// appended directly to the name.
		return string.Format("{0}{1}", GetTreasureNameString(sItemCode, false), I2.Loc.ScriptLocalization.Get("Text.Treasure.Fragment").Replace("%20", " "));
	}

	public string GetTreasureSkillIconName(TreasureSkillType skillType)
	{
		// Skill types map to three icon sprites. Any type not listed here, NONE included, falls
		// back to "skill_bonus".
		switch(skillType)
		{
		case TreasureSkillType.COIN:
		case TreasureSkillType.SCORE:
		case TreasureSkillType.EXP:
		case TreasureSkillType.TIME:
			return "skill_bonus";
		case TreasureSkillType.HEART:
		case TreasureSkillType.QUESTION:
		case TreasureSkillType.BLINKING:
			return "skill_probability";
		case TreasureSkillType.EXPLORE_GOLD_TIME:
		case TreasureSkillType.EXPLORE_SILVER_TIME:
		case TreasureSkillType.EXPLORE_BRONZE_TIME:
			return "skill_exploration_time";
		}
		return "skill_bonus";
	}

	public string GetTreasureSkillString(string sItemCode, int level)
	{
		Treasure treasure = GetTreasureByID(sItemCode);
		// All REWARD treasures share one skill text whatever the level. Other types format their
		// skill template with the effect value for that level.
		if(treasure.type == TreasureType.REWARD)
		{
			return I2.Loc.ScriptLocalization.Get("Text.Treasure.Item.Skill.REWARD");
		}
		
		TreasureEffect effect = GetTreasureEffect(sItemCode, level);
        string sSkill = I2.Loc.ScriptLocalization.Get("Text.Treasure.Item.Skill." + effect.skillType.ToString());
        if (sSkill == null)
        {
            return null;
        }
    	return string.Format( sSkill, effect.val);
	}

	public string GetTreasureSkillString(string sItemCode)
	{
		Treasure treasure = GetTreasureByID(sItemCode);		
		if(treasure.type == TreasureType.REWARD)
		{
			return I2.Loc.ScriptLocalization.Get("Text.Treasure.Item.Skill.REWARD");
		}

		UserTreasure myTreasure = GetMyTreasure(sItemCode);
        // Unowned treasures show the level-1 effect. Owned ones use their current level, and
        // GetTreasureEffect treats level 0 as 1.
        var effect = myTreasure == null ? GetTreasureEffect(sItemCode, 1) : GetTreasureEffect(sItemCode, myTreasure.level); 
        string sSkill = I2.Loc.ScriptLocalization.Get("Text.Treasure.Item.Skill." + effect.skillType.ToString());
        if (sSkill == null)
        {
            return null;
        }
        return string.Format(sSkill, effect.val);
	}

	public string GetTreasureStoryString(string sItemCode)
	{
		// The story key with "Paper." differs from the info-layer key below, so the two screens
		// can show different texts.
		return I2.Loc.ScriptLocalization.Get("Text.Treasure.Item.Story.Paper." + sItemCode);
	}

	public string GetTreasureStoryForInfoLayer(string sItemCode)
	{
		return I2.Loc.ScriptLocalization.Get("Text.Treasure.Item.Story."+sItemCode);
	}
	

	/// <summary>
	/// MAGIC_STAGE and MAGIC_MATCH treasures count as magic treasures; a new list is built on every read.
	/// </summary>
	public List<Treasure> magicTreasureList
	{
		get{
			List<Treasure> magicTreasureList = new List<Treasure> ();
			
			for (int i = 0; i < treasureBookList.Length; ++i) {
				
				Treasure treasure = treasureBookList [i];
				
				if (treasure.type == TreasureType.MAGIC_STAGE || treasure.type == TreasureType.MAGIC_MATCH) {
					magicTreasureList.Add (treasure);
				}
			}
			
			return magicTreasureList;
		}
	}

	public bool IsInUseTreasure(string sItemCode)
	{
		// Null slots are skipped, and the first slot with a matching id returns true.
		for(int i = 0; i < LineGameManager.instance.GetUser().activeTreasures.Length; ++i )
		{
			if(LineGameManager.instance.GetUser().activeTreasures[i] != null && LineGameManager.instance.GetUser().activeTreasures[i].treasureId == sItemCode)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public List<Treasure> rewardTreasureList
	{
		get{
			// Built fresh on every read, in catalog order.
			List<Treasure> rewardTreasureList = new List<Treasure> ();
			
			for (int i = 0; i < treasureBookList.Length; ++i) {
				
				Treasure treasure = treasureBookList [i];
				
				if (treasure.type == TreasureType.REWARD) {
					rewardTreasureList.Add (treasure);
				}
			}
			
			return rewardTreasureList;
		}
	}

	public UserTreasure[] over1LevelMagicTreasureList
	{
		get{
			int count = 0;

			Treasure treasure;

			// Same two-pass count-then-fill as over1LevelTreasureList, with an extra check that
			// the catalog entry is a magic type. Each owned id is looked up in the catalog once
			// per pass.
			for(int i = 0; i < LineGameManager.instance.GetUser().ownTreasures.Length; ++i)
			{
				treasure = GetTreasureByID(LineGameManager.instance.GetUser().ownTreasures[i].treasureId);

				if(0 < LineGameManager.instance.GetUser().ownTreasures[i].level && (treasure.type == TreasureType.MAGIC_STAGE || treasure.type == TreasureType.MAGIC_MATCH))
				{
					++count;
				}
			}
			
			int index = 0;	
			UserTreasure[] userTreasures = new UserTreasure[count];
			for(int i = 0; i < LineGameManager.instance.GetUser().ownTreasures.Length ; ++i)
			{
				treasure = GetTreasureByID(LineGameManager.instance.GetUser().ownTreasures[i].treasureId);

				if(0 < LineGameManager.instance.GetUser().ownTreasures[i].level && ((treasure.type == TreasureType.MAGIC_STAGE || treasure.type == TreasureType.MAGIC_MATCH)))
				{
					userTreasures[index ] = LineGameManager.instance.GetUser().ownTreasures[i];
					index++;
				}
			}
			return userTreasures;           
		}
	}

	public TreasureSkillType GetSkillType(string sItemCode)
	{
		UserTreasure myTreasure = GetMyTreasure(sItemCode);
		// NONE when the treasure is not owned. Otherwise this is the skill type at the owned
		// level.
		return myTreasure != null ? GetTreasureEffect(sItemCode, myTreasure.level).skillType : TreasureSkillType.NONE;
	}
	
	/// <summary>
	/// Every active slot with a non-empty treasureId is compared; the method returns true on the
	/// first slot whose skill matches.
	/// </summary>
	public bool CheckSameExploreTimeSkill(string sItemCode)
	{
		if(LineGameManager.instance.GetUser().activeTreasures == null)
		{
			return false;
		}
		
		UserTreasure target = GetMyTreasure(sItemCode);	

		// Only the three exploration-time skill types are compared. Any other type returns false
		// without scanning. If the target itself sits in an active slot, it matches its own entry.
		TreasureSkillType targetType = this.GetTreasureEffect(sItemCode,target.level).skillType;
		if(targetType == TreasureSkillType.EXPLORE_BRONZE_TIME || 
		   targetType == TreasureSkillType.EXPLORE_SILVER_TIME ||
		   targetType == TreasureSkillType.EXPLORE_GOLD_TIME)
		{
			for(int i = 0; i < LineGameManager.instance.GetUser().activeTreasures.Length; ++i)
			{
				UserTreasure user = LineGameManager.instance.GetUser().activeTreasures[i];
				if(user != null && user.treasureId != string.Empty)
				{						
					TreasureSkillType type = this.GetTreasureEffect(user.treasureId, user.level).skillType;
					if(targetType == type)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	public UserTreasure GetMyTreasure(string sItemCode)
	{
		// Returns null both when the user has no owned array and when no owned entry has this id.
		if(myTreasuresBookList == null)
		{
			return null;
		}
		
		for (int i = 0; i < myTreasuresBookList.Length; ++i) {
			if(sItemCode == myTreasuresBookList[i].treasureId)
			{
				return myTreasuresBookList[i];
			}			
		}

		return null;
	}
	
	public Treasure GetTreasureByName(string sName)
	{
		// Returns the first catalog entry whose name matches exactly, or null.
		for(int i=0; i<_list.Length ; ++i)
		{
			if(sName ==_list[i].name)
			{
				return _list[ i ];
			}
		}
		
		return null;
	}

	public Treasure GetTreasureByID(string sID)
	{
		// A null id or an unset catalog gives null instead of a scan.
		if(sID == null || _list == null)
		{
			return null;
		}
		
		for(int i=0; i<_list.Length ; ++i)
		{
			if(sID == _list[i].id)
			{
				return _list[ i ];
			}
		}
		
		return null;
	}

	public Texture GetTextureLarge(string id)
	{
		// The texture is cached and loaded under the catalog id. Unknown ids give null without
		// touching the cache.
		Treasure treasure = GetTreasureByID(id);
		if ( treasure == null ) return null;
		return _getTexture(treasure.id);
	}

	public string GetGradeSpriteName(int grade, bool isSmall = false)
	{	
		// The grade is appended after a trailing "0". Grade 3 small gives "star_s_03", and grade
		// 12 large gives "star_b_012".
		return (isSmall ? "star_s_0" : "star_b_0") + grade;
	}

	public TreasureEffect GetTreasureEffect(string sItemCode, int nLevel)
	{
		// Level 0 is looked up as level 1. The first effect with an equal level is returned. The
		// result is null when the treasure, its effects or a matching level is missing.
		if(nLevel == 0)
		{
			nLevel = 1;
		}
		
		Treasure treasure = GetTreasureByID(sItemCode);
		
		if(treasure == null || treasure.effects == null)
		{
			return null;
		}
		
		for(int i=0 ; i < treasure.effects.Count ; ++ i)
		{
			if(nLevel == treasure.effects[i].level)
			{
				return treasure.effects[i];
			}
		}
		
		return null;
	}

	private void _init()
	{
		_textures = new Dictionary<string, Texture>();
	}
	
	private Texture _getTexture(string fileName) {
		// On a cache miss, the texture is loaded from the treasure asset bundle and stored even if
		// the load gave null.
		if ( !_textures.ContainsKey(fileName) ) {
			_textures.Add(fileName, (Texture) SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture>(AssetBundleManager.ASSET_BUNDLES.TREASURE, fileName ));
		}
		
		// A Unity object compares equal to null once it has been destroyed, so a destroyed or null
		// entry is replaced by one fresh load. The result can still be null.
		if ( null == _textures[fileName] ) {
			_textures.Remove(fileName);
			_textures.Add(fileName, (Texture) SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture>(AssetBundleManager.ASSET_BUNDLES.TREASURE, fileName ));
		}
		
		return _textures[fileName];
	}

	public bool IsMagicSlotLock(int slotIndex)
	{
		// Slots 1 and 2 stay locked until the matching purchase flag is set. Every other index, 0
		// included, is unlocked.
		switch( slotIndex )
		{
		case 1:
			return LineGameManager.instance.GetUser().secondTreasureSlotPurchased == false;
		case 2:
			return LineGameManager.instance.GetUser().thirdTreasureSlotPurchased == false;

		}
		return false;
	}

	public static bool IsNewTreasureExists
	{
		get
		{
			// True whenever SharedData holds a non-empty last obtained id. ResetNewTreasure clears
			// it.
			return !string.IsNullOrEmpty(AlwaysOnMonoBehaviour<SharedData>.instance.lastObtainedTreasureID);
		}
	}

	public static string NewTreasureID
	{
		get
		{
			return AlwaysOnMonoBehaviour<SharedData>.instance.lastObtainedTreasureID;
		}
	}

	public static void ResetNewTreasure()
	{
		if (null != AlwaysOnMonoBehaviour<SharedData>.instance)
		{
			AlwaysOnMonoBehaviour<SharedData>.instance.lastObtainedTreasureID = null;
		}
	}

	public static int ComparisionAscend(Treasure item1, Treasure item2)
	{
		// Mutates the items: order 100000 is rewritten to -1 before comparing. Larger orders sort
		// first, so 5, 100000, 2 sorts as 5, 2, -1.
		if(item1.order == 100000)
			item1.order = -1;
		if(item2.order == 100000)
			item2.order = -1;

		if (item1.order < item2.order)
			return 1;
		if (item1.order == item2.order)
			return 0;
		return -1;
	}

	public static int ComparisionDescend(Treasure item1, Treasure item2)
	{
		// The reverse rewrite: -1 becomes 100000, and smaller orders sort first. So 5, -1, 2 sorts
		// as 2, 5, 100000.
		if(item1.order == -1)
			item1.order = 100000;
		if(item2.order == -1)
			item2.order = 100000;

		if (item1.order < item2.order)
			return -1;
		if (item1.order == item2.order)
			return 0;
		return 1;
	}
}
