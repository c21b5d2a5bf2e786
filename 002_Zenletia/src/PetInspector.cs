/*
 * Builds and serves pet data for the game. After petMetas is assigned and Init is called, each
 * FriendMeta entry becomes a Pet whose skills, type, dates and slot are copied from the meta, and
 * the pets are sorted into grade-based pool lists. Lookups by id fall back to a freshly built
 * dummy pet when nothing matches, so most callers can skip null checks. Ownership, level and
 * equipped-pet questions read the current user's ownPets through LineGameManager on every call.
 * Pet textures are loaded from the "Pet" asset bundle by id plus a size suffix and kept in a
 * shared cache.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Model;

public class PetInspector
{
	/// <summary>
	/// Lazily created singleton, reached only through the instance property.
	/// </summary>
	private static PetInspector _instance = null;		
	
	/// <summary>
	/// Master list filled by Init; the three pool lists hold references to these same Pet objects.
	/// </summary>
	private List<Pet> _petList = null;
	private List<Pet> _petEnableList = null;
	private List<Pet> _normalPetList = null;
	private List<Pet> _premiumPetList = null;
	private List<Pet> _superPremiumPetList = null;
	
	private Dictionary<string, FriendMeta> _petMetas{get;set;}
	private Dictionary<string, Texture> _textures {get;set;}
	
	private bool _initialized = false;
	
	/// <summary>
	/// _init runs on every access but does real work only once. It does not load pets, so petMetas
	/// must be assigned and Init called before the lists hold anything.
	/// </summary>
	public static PetInspector instance{
		get{
			if(_instance == null)
				_instance = new PetInspector();
			
			_instance._init();
			return _instance;
		}
	}
	
	public void Init()
	{
		// With no metas assigned, Init leaves the lists exactly as they were.
		if(_petMetas == null)
			return;
		// Clearing first makes Init safe to call again after new metas arrive. The texture cache
		// is not touched.
		_petList.Clear();
		_superPremiumPetList.Clear();
		_premiumPetList.Clear();
		_normalPetList.Clear();
		
		using(Dictionary<string, FriendMeta>.Enumerator enumerator = _petMetas.GetEnumerator())
		{
			while(enumerator.MoveNext())
			{
				Pet pet = new Pet();
				pet.friendId = enumerator.Current.Key;
				_completePetInfo(pet);
				_petList.Add(pet);
			}
		}
		
		for(int i = 0 ; i < _petList.Count ; ++i)
		{
			// Star shop and treasure pets are kept out of every pool.
			if(_petList[i].type == FRIEND_TYPE.STAR_SHOP || _petList[i].type == FRIEND_TYPE.TREASURE)
				continue;
			
			// The three grade checks are independent, so one pet can be added to more than one
			// pool.
			if( _petList[i].grade >= FRIEND_GRADE.TWO && _petList[i].grade <= FRIEND_GRADE.FOUR )
				_premiumPetList.Add( _petList[i] );
			
			if( _petList[i].grade >= FRIEND_GRADE.THREE && _petList[i].grade <= FRIEND_GRADE.FIVE)
				_normalPetList.Add(_petList[i]);
			
			if( _petList[i].grade >= FRIEND_GRADE.TWO && _petList[i].grade <= FRIEND_GRADE.THREE )
				_superPremiumPetList.Add( _petList[i] );
		}
	}
	
	
	#region Structures

	public List<Pet> PetList
	{
		get{return _petList;}
	}
	
	public List<Pet> NormalPetList
	{
		get{return _normalPetList;}
	}
	
	public List<Pet> PremiumPetList
	{
		get{return _premiumPetList;}
	}
	
	public List<Pet> SuperPremiumPetList
	{
		get{return _superPremiumPetList;}
	}
	
	public List<Pet> GetEnablePetList()
	{
		List<Pet> list = new List<Pet>();
		for(int i = 0 ; i < _petList.Count ; ++i)
		{
			// Star shop and treasure pets are listed only when the user already owns them; all
			// other pets are always included.
			if( (_petList[i].type == FRIEND_TYPE.STAR_SHOP || _petList[i].type == FRIEND_TYPE.TREASURE) && GetUserPet(_petList[i].friendId)==null )
				continue;
			
			list.Add(_petList[i]);
		}
		return list;
	}
	
	public List<Pet> GetOwnedPetList()
	{
		List<Pet> list = new List<Pet>();
		// Ids are resolved with the dummy fallback, so an owned id missing from the metas shows up
		// as a dummy pet rather than null.
		for(int i = 0 ; i < LineGameManager.instance.GetUser().ownPets.Count ; ++i)
		{
			list.Add( GetPetInfo(LineGameManager.instance.GetUser().ownPets[i].friendId) );
		}
		return list;
	}
	
	#endregion

	#region metas

	public Dictionary<string, FriendMeta> petMetas
	{
		get{return _petMetas;}
		set{_petMetas = value;}
	}

	#endregion

	#region PetInfo
	
	public Pet GetPetInfo(string num, bool useDummy = true)
	{
		// Linear search by friendId. On a miss, a new dummy Pet is built on each call unless
		// useDummy is false.
		Pet pet = _petList.Find(p => p.friendId == num);
		
		if(pet == null && useDummy)
			return _getDummyPet();
		
		return pet;
	}
	
	#endregion

	#region PetTexture

	public Texture GetTextureLarge(string petName)
	{
		// Null or "dummy" ids map to the "default" art. For example, "dummy" becomes the key
		// "default_l".
		if(null == petName || "dummy" == petName)
			petName = "default";
		
		return _getTexture(petName + "_l");
	}
	
	public Texture GetTextureMedium(string petName)
	{
		if(null == petName || "dummy" == petName)
			petName = "default";
		
		return _getTexture(petName + "_m") as Texture2D;
	}
	
	public Texture GetTextureSmall(string petName)
	{
		if(null == petName || "dummy" == petName)
			petName = "default";
		
		return _getTexture(petName + "_s");
	}
	
	public Texture GetTextureSilhouette(string petName)
	{
		if(null == petName || "dummy" == petName)
			petName = "default";
		
		return _getTexture(petName + "_sh");
	}
	
	public Texture GetTextureVS(string petName, bool grayScale)
	{
		Texture texture = GetTextureVS(petName);
		
		if(grayScale)
		{
			// The cache key is built from petName as passed, before the "dummy" to "default"
			// mapping that GetTextureVS applies.
			string key = petName + "_vs_grayscale";
			Texture grayScaleTexture = _createGrayscale(texture as Texture2D);
			// A new grayscale copy is created on each call, but it is stored only when the key is
			// absent or its cached entry compares equal to null.
			if(!_textures.ContainsKey(key))
				_textures.Add(key, grayScaleTexture);
			if(null == _textures[key])
			{
				_textures.Remove(key);
				_textures.Add(key, grayScaleTexture);
			}				
			return _textures[key];
		}
		else
			return texture;
	}
	
	public Texture GetTextureVS(string petName)
	{
		if(null == petName || "dummy" == petName)
			petName = "default";
		
		return _getTexture(petName + "_vs");
	}
	
	#endregion
	

	#region BG
	
	public string GetGradeSpriteName(string num, bool isLarge = false)
	{
		// Because of the dummy fallback, an unknown id gets the grade ONE sprite. Null comes back
		// only for grades outside ONE to FIVE.
		Pet pet = GetPetInfo(num);
		if(pet == null)
			return null;
		
		switch(pet.grade)
		{
			case FRIEND_GRADE.FIVE :
				return isLarge == false ? @"star_s_05" : @"star_b_05";
			case FRIEND_GRADE.FOUR :
				return isLarge == false ? @"star_s_04" : @"star_b_04";
			case FRIEND_GRADE.THREE :
				return isLarge == false ? @"star_s_03" : @"star_b_03";
			case FRIEND_GRADE.TWO :
				return isLarge == false ? @"star_s_02" : @"star_b_02";
			case FRIEND_GRADE.ONE :
				return isLarge == false ? @"star_s_01" : @"star_b_01";
		}
		return null;
	}
	
	public bool IsMaxLevel(string petId)
	{
		UserPet pet = GetUserPet(petId);
		// Unowned pets are never at max level.
		if(pet != null && pet.level >= Constant.MAX_PET_LEVEL)
			return true;
		
		return false;
	}
	
	#endregion
	
	#region User Pet
	public UserPet GetUserPet(string petId)
	{
		List<UserPet> pets = LineGameManager.instance.GetUser().ownPets;
		
		if(pets == null || pets.Count == 0)
			return null;
		
		for(int i = 0 ; i < pets.Count ; ++i)
		{
			if( pets[i].friendId == petId )
				return pets[i];
		}
		
		return null;
	}
	
	#endregion
	
	#region BattleSlot
	
	public bool IsWorldSlotPet(string nPetCode)
	{
		// Only the single equipped pet counts as the world slot pet.
		UserPet pet = LineGameManager.instance.GetUser().GetEquipPet ();
		if( pet != null &&  pet.friendId == nPetCode )
			return true;
		return false;
	}
	
	public bool IsBattleSlotPet(string nPetCode)
	{
		return false;
	}
	
	public Pet GetPetBySlotIndex(int nSlot, bool useDummy = true){
		useDummy = true;
		
		// Resolves the user's equipped pet. No equipped pet, or an empty friendId, yields the
		// dummy pet.
		UserPet pet = LineGameManager.instance.GetUser().GetEquipPet ();
		
		if( pet == null || string.IsNullOrEmpty (pet.friendId) ) {
			return _getDummyPet();
		}
		
		if(pet == null && useDummy)
			return _getDummyPet();
		
		Pet p = GetPetInfo (pet.friendId);
		
		if(p == null && useDummy)
			return _getDummyPet();
		
		return p;
	}
	
	#endregion
	
	public bool HasBattlePetSlot(int nSlot)
	{
		// Slot 1 is always available, and slots 2 and 3 depend on the user's purchase flags. Any
		// other number returns false.
		switch(nSlot)
		{
			case 1 : return true;
			
			case 2 : return LineGameManager.instance.GetUser().secondPetSlotPurchased;
			case 3 : return LineGameManager.instance.GetUser().thirdPetSlotPurchased;
		}
		
		return false;
	}
	
	#region Skill
	
	public bool IsPvpSkill(PetSkill skill)
	{
		if(null == skill)
			return false;
		
		// The skill type's numeric value decides the result; values above 100 count as PvP.
		if((int)(skill.skillType) > 100)
			return true;
		
		return false;
	}
	
	public double GetActivePetSkillPoint(string friendId, int skillIndex, int level)
	{
		Pet pet = GetPetInfo(friendId);
		PetSkill[] skills = pet.petSkills;
		
		if(null == skills || 0 == skills.Length || skills.Length <= skillIndex || null == skills[skillIndex])
			return 0;
		
		PetSkill skill = skills[skillIndex] as PetSkill;
		
		// Worked example: baseFactor 1.2, levelFactor 0.05 and level 5 give 1.2 + 0.05 * 4 = 1.4.
		// Level 1 yields the base factor alone.
		return System.Convert.ToDouble(skill.baseFactor) + System.Convert.ToDouble( skill.levelFactor ) * (level - 1);
	}
	/// <summary>
	/// 펫 스킬에 의한 효과 퍼센트. (1 = 100%, 1.2 = 120% ...)
	/// </summary>
	/// <returns>The pet active skill point.</returns>
	public double GetPetSkillPoint(string nPetCode, int nSkillIndex, bool isBattleMode)
	{		
		Pet pet = GetPetInfo(nPetCode);
		
		
		if(pet == null)
			return 0;
		
		UserPet userPet = GetUserPet(nPetCode);
		
		// An unowned pet is scored as level 1, so it gets exactly the base factor.
		if(userPet == null)
			userPet = new UserPet(){level = 1};
		
		
		PetSkill[] skills = null;
		
		if(isBattleMode)
			skills = pet.matchSkills;
		else
			skills = pet.petSkills;
		
		
		if(null == skills || 0 == skills.Length || skills.Length <= nSkillIndex || null == skills[nSkillIndex])
			return 0;
		
		
		// Returns 0 if the index is out of range or the slot is null; otherwise uses the same base
		// plus per-level formula.
		PetSkill skill = skills[nSkillIndex] as PetSkill;
		
		// 펫 효과 비율, 레벨이 오를때마다 수치가 증가한다.
		return System.Convert.ToDouble(skill.baseFactor) + System.Convert.ToDouble( skill.levelFactor ) * (userPet.level - 1);
	}
	
	public double GetPetSkillPoint(string nPetCode, FRIEND_SKILL_TYPE petSkillType, bool isBattleMode)
	{		
		Pet pet = GetPetInfo(nPetCode);
		
		if(pet == null)
			return 0;
		
		UserPet userPet = GetUserPet(nPetCode);
		
		if(userPet == null)
			userPet = new UserPet(){level = 1};
		
		
		PetSkill[] skills = null;
		
		if(isBattleMode)
			skills = pet.matchSkills;
		else
			skills = pet.petSkills;
		
		
		if(null == skills || 0 == skills.Length)
			return 0;
		
		
		PetSkill getSkill = null;
		
		// The loop does not stop at the first hit, so when several skills share the type, the last
		// one wins.
		for(int i = 0 ; i < skills.Length ; ++i)
		{
			if(skills[i] == null)
				continue;
			
			if(petSkillType == skills[i].skillType)
			{
				getSkill = skills[i];
			}
		}
		
		if(getSkill == null)
			return 0;
		
		
		// 펫 효과 비율, 레벨이 오를때마다 수치가 증가한다.
		return System.Convert.ToDouble(getSkill.baseFactor) + System.Convert.ToDouble( getSkill.levelFactor ) * (userPet.level - 1);
	}
	
	
	public string GetPetProductSkillStr(string nPetCode)
	{
		Pet pet = GetPetInfo(nPetCode);
		
		// Only the three explore slots have a localized description key, "Text.Pet.Slot.Desc."
		// plus the slot name. Other slots return an empty string.
		if(pet.friendSlot == FriendSlot.EXPLORE_BRONZE 
			|| pet.friendSlot == FriendSlot.EXPLORE_SILVER 
			|| pet.friendSlot == FriendSlot.EXPLORE_GOLD)
			return I2.Loc.ScriptLocalization.Get( "Text.Pet.Slot.Desc." + pet.friendSlot );
		
		return string.Empty;
	}
	
	public PetSkill[] GetPetSkills(string nPetCode, bool isBattleMode)
	{
		return GetPetSkills(nPetCode, isBattleMode, false);
	}
	/// <summary>
	/// useDummy is forced to true, so in both overloads a pet with no skills for the chosen mode
	/// yields a one-element array holding a dummy skill.
	/// </summary>
	public PetSkill[] GetPetSkills(string nPetCode, bool isBattleMode, bool useDummy = true)
	{
		Pet pet = GetPetInfo(nPetCode);
		useDummy = true;
		
		if(isBattleMode)
		{
			if(useDummy == true &&
				(
					pet == null 
					|| pet.matchSkills == null 
					|| pet.matchSkills.Length == 0
				)
			)	
				return new PetSkill[1]{_getDummySkill()};
			
			return pet.matchSkills;
		}else
		{
			if(useDummy == true &&
				(
					pet == null 
					|| pet.petSkills == null 
					|| pet.petSkills.Length == 0
				)
			)	
				return new PetSkill[1]{_getDummySkill()};
			
			return pet.petSkills;
		}
	}
	#endregion
	
	#region Level And Grade
	public int GetLevel(string nPetCode)
	{
		// Returns 0 for pets the user does not own.
		if( HasPet(nPetCode) )
		{
			UserPet pet = GetUserPet(nPetCode);
			if(pet != null)
				return pet.level;
		}
		
		return 0;
	}
	
	public int GetGrade(string friendsId){
		
		Pet pet = GetPetInfo(friendsId);
		
		return GetGradeByEnum (pet.grade);
	}	
	
	/// <summary>
	/// Maps grade names to 1 to 5 explicitly instead of casting, so the result does not depend on
	/// the enum's underlying values.
	/// </summary>
	public int GetGradeByEnum(FRIEND_GRADE grade)
	{
		switch(grade)
		{
			case FRIEND_GRADE.NONE : return 0;
			case FRIEND_GRADE.ONE : return 1;
			case FRIEND_GRADE.TWO : return 2;
			case FRIEND_GRADE.THREE : return 3;
			case FRIEND_GRADE.FOUR : return 4;
			case FRIEND_GRADE.FIVE : return 5;
		}
		return 0;
	}	
	#endregion
	
	
	/// <summary>
	/// Compares the resolved pet's friendId against every entry of the freshly built owned list.
	/// </summary>
	public bool HasPet(string nPetCode){
		
		Pet pet = GetPetInfo(nPetCode);
		
		List<Pet> list = GetOwnedPetList();
		
		for(int i = 0 ; i < list.Count ; ++i)
		{
			if(list[i].friendId == pet.friendId)
				return true;
		}
		
		return false;
	}

	#region skillIcon
	
	public string GetNormalSkillIconName(FRIEND_SKILL_TYPE skillType)
	{
		switch(skillType)
		{
			case FRIEND_SKILL_TYPE.BOSS_ATTACK : 		return "skill_power";
			case FRIEND_SKILL_TYPE.HINT :
			case FRIEND_SKILL_TYPE.SCORE : 
			case FRIEND_SKILL_TYPE.COIN : 
			case FRIEND_SKILL_TYPE.TIME : 
			case FRIEND_SKILL_TYPE.BLINKING_BLOCK : 	return "skill_bonus";
			case FRIEND_SKILL_TYPE.CREATE_HAMMER :
			case FRIEND_SKILL_TYPE.CREATE_HINT :
			case FRIEND_SKILL_TYPE.CREATE_SHUFFLE : 
			case FRIEND_SKILL_TYPE.TREASURE : 			return "skill_probability";
			case FRIEND_SKILL_TYPE.NONE : 				return "skill_exploration_time";
		}
		
		// Skill types not listed above also use the bonus icon.
		return "skill_bonus";
	}
	
	#endregion
	
	#region private

	/// <summary>
	/// Matches the skill entries built inside _getDummyPet.
	/// </summary>
	private PetSkill _getDummySkill()
	{
		PetSkill skill = new PetSkill();
		skill.skillType = FRIEND_SKILL_TYPE.NONE;
		skill.name = "dummy";
		skill.baseFactor = 1;
		skill.levelFactor = 1;
		skill.description = "Text.Pet.Skill.DUMMY";
		skill.spriteName = "prep_pet_inc_01";
		return skill;
	}
	
	/// <summary>
	/// Built fresh on each call, so callers may modify the returned pet without affecting later
	/// lookups. A date of -1 marks that no start or end date is set.
	/// </summary>
	private Pet _getDummyPet()
	{
		Pet pet = new Pet();
		pet.grade = FRIEND_GRADE.ONE;
		pet.friendId = "dummy";
		pet.petSkills = new PetSkill[]{
			new PetSkill()
			{
				skillType = FRIEND_SKILL_TYPE.NONE,
				name = "dummy",
				spriteName = "prep_pet_inc_01",
				description = "Text.Pet.Skill.DUMMY",
				baseFactor = 1,
				levelFactor = 1,
			}
		};
		pet.matchSkills = new PetSkill[]{
			new PetSkill()
			{
				skillType = FRIEND_SKILL_TYPE.NONE,
				name = "dummy",
				spriteName = "prep_pet_inc_01",
				description = "Text.Pet.Skill.DUMMY",
				baseFactor = 1,
				levelFactor = 1,
			}
		};
		pet.order = 0;
		pet.acqusitions = new FRIEND_ACQUSITION[1];
		pet.type = FRIEND_TYPE.NORMAL;
		pet.startDtm = -1;
		pet.endDtm = -1;
		return pet;
	}
	
	private Texture _getTexture(string key)
	{
		// A cached entry that compares equal to null (a failed load or a destroyed Unity object)
		// is replaced by a fresh load from the "Pet" bundle.
		if(!_textures.ContainsKey(key))
			_textures.Add( key, SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture>(@"Pet", key));
		if(null == _textures[key])
		{
			_textures.Remove(key);
			_textures.Add( key, SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture>(@"Pet", key));
		}
		return _textures[key];		
	}
	
	/// <summary>
	/// Uses Color.grayscale luminance and keeps each pixel's alpha. GetPixels requires a readable
	/// source texture.
	/// </summary>
	private Texture2D _createGrayscale(Texture2D originalTexture)
	{
		if(null == originalTexture)
			return null;
		
		Texture2D grayscaleTexture = new Texture2D(originalTexture.width, originalTexture.height);
		
		Color[] colors = originalTexture.GetPixels();
		
		float c;
		for(int i = 0; i < colors.Length; i++)
		{
			c = colors[i].grayscale;
			colors[i] = new Color(c,c,c,colors[i].a);
		}
		
		grayscaleTexture.SetPixels(colors);
		grayscaleTexture.Apply();
		
		return grayscaleTexture;
		
	}
	

	
	/// <summary>
	/// Creates the lists and the texture cache once; the _initialized flag stops later calls from
	/// replacing them.
	/// </summary>
	private void _init()
	{
		if(_initialized)
			return;
		
		_petList = new List<Pet>();
		_superPremiumPetList = new List<Pet>();
		_premiumPetList = new List<Pet>();
		_normalPetList = new List<Pet>();		
		
		_textures = new Dictionary<string, Texture>();
		_initialized = true;
	}
	
	/// <summary>
	/// A pet without a matching meta keeps only its friendId.
	/// </summary>
	private void _completePetInfo(Pet pet)
	{
		FriendMeta petMeta = _getPetMeta(pet.friendId);
		
		if(petMeta == null)
			return;
		
		FriendSkillMeta[] fsmAry = petMeta.skill;
		
		// A null skill array becomes an empty one, so the loop below is skipped safely.
		if(null != fsmAry)
			pet.petSkills = new PetSkill[fsmAry.Length];
		else
			pet.petSkills = new PetSkill[0];
		for(int i = 0 ; i < pet.petSkills.Length ; ++i)
		{
			pet.petSkills[i] = _adoptSkill(fsmAry[i]);
			pet.petSkills[i].name = petMeta.skill[i].skillType.ToString();
			pet.grade = petMeta.grade;
		}
		
		pet.name = petMeta.name;
		pet.type = petMeta.type;
		pet.acqusitions = petMeta.acqusitions;
		pet.startDtm = petMeta.startDtm;
		pet.endDtm = petMeta.endDtm;
		
		pet.productHour = petMeta.productHour;
		
		// Tries slot enum values -1 to 3 and picks the first whose name equals the meta's
		// friendSlot string. With no match, friendSlot keeps its default.
		for(int i = -1 ; i <= 3 ; ++i)
		{	
			FriendSlot slot = (FriendSlot)i;
			if( slot.ToString() == petMeta.friendSlot )
			{
				pet.friendSlot = slot;
				break;
			}
		}		
	}
	
	/// <summary>
	/// The description key is built from the skill type name, for example "Text.Pet.Skill.Desc."
	/// followed by that name.
	/// </summary>
	private PetSkill _adoptSkill(FriendSkillMeta psm)
	{
		PetSkill petSkill = new PetSkill();
		petSkill.baseFactor = psm.baseFactor;
		petSkill.skillType = psm.skillType;
		petSkill.levelFactor = psm.levelFactor;
		petSkill.spriteName = @"prep_pet_inc_01";
		petSkill.description = @"Text.Pet.Skill.Desc." + petSkill.skillType.ToString();
		return petSkill;
	}
	
	private FriendMeta _getPetMeta(string petName)
	{
		if(string.IsNullOrEmpty(petName))
			return null;
		
		if(!_petMetas.ContainsKey(petName))
			return null;
		
		FriendMeta meta = _petMetas[petName];
		
		return meta;
	}
	
	/// <summary>
	/// Matches the decimal text of num against the meta keys.
	/// </summary>
	private FriendMeta _getPetMeta(int num)
	{
		foreach(KeyValuePair<string, FriendMeta> var in _petMetas)
		{
			if( num.ToString() == var.Key )
			{
				return var.Value;
			}
		}
		
		return null;
	}
		

	#endregion	
}
