/*
 * Runs the loading screen between scenes. Start reads a preload action from SharedData. If there
 * is one, it passes that action a callback that starts the MoveScene coroutine; otherwise it
 * starts MoveScene directly. MoveScene waits for the shared waitLoadScene flag to clear, then
 * loads nextSceneName asynchronously with activation held back. ShowTip and ShowPet fill the two
 * alternative panels: a numbered tip picked from a pool kept in SharedData, or the user's
 * treasures and pets. ShowPet also arms the frame-timed text and sprite animation that Update
 * drives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using ZenleTia.Extensions;
using I2.Loc;

namespace Zenletia.Loading
{
	/// <summary>
	/// Scene 을 이동시켜주는 class
	/// </summary>
	public class SceneMover : MonoBehaviour
	{
		public GameObject tipObject;
		public GameObject petObject;
		public GameObject tipImage;

		public UILabel tipLabel;

		int tipNum = 1;
		/// <summary>
		/// Takes a continuation. Loading begins only when the preload code invokes the callback
		/// that Start hands it, so if that callback is never invoked the scene never changes.
		/// </summary>
		System.Action<System.Action> preloadApi = null;
		/// <summary>
		/// MoveScene keeps activation back until Time.time reaches this value. Because Start sets
		/// it to the current time, in practice only load progress gates activation.
		/// </summary>
		float waitUntilTime = 0f;


		void Start()
		{
			if (AlwaysOnMonoBehaviour<SharedData>.instance.nextSceneName == "Ingame")
			{
			}
			else
			{
				waitUntilTime = Time.time;
			}
			waitUntilTime = Time.time;

			preloadApi = AlwaysOnMonoBehaviour<SharedData>.instance.preloadApi;
			if (preloadApi != null)
			{
				preloadApi(() => { StartCoroutine(MoveScene()); });
			}
			else
			{
				StartCoroutine(MoveScene());
			}
		}

		void ShowTip()
		{
			tipObject.SetActive(true);
			petObject.SetActive(false);

			SelectTip();

			ShowTipImage();
		}

		void SelectTip()
		{
			// Battle tips are chosen when the next scene is named "Battle" or when IsBattleWorld
			// reports a battle world; every other case uses the adventure pool.
			if (AlwaysOnMonoBehaviour<SharedData>.instance.nextSceneName == "Battle" || ZenleTiaUtils.IsBattleWorld())
			{
				SelectTipBattle();
			}
			else
			{
				SelectTipAdventure();
			}
		}

		/// <summary>
		/// The pool lives in SharedData, so it survives across loading screens and each tip is used
		/// up before the pool is refilled.
		/// </summary>
		void SelectTipAdventure()
		{
			if (AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList == null)
				AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList = new List<int>();

			int stage = LineGameManager.instance.GetUser().activeStage;
			// At stage 50 or lower, tips come in fixed order 1..7 from the head of the list and
			// then repeat. The list refills only when empty, so leftovers from the other range are
			// drained first.
			if (stage <= 50)
			{
				if (AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList.Count == 0)
				{
					for (int i = 1; i <= 7; ++i)
					{
						AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList.Add(i);
					}
				}

				tipNum = AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList[0];
				AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList.RemoveAt(0);
				return;
			}

			if (AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList.Count == 0)
			{
				// Above stage 50, an empty pool is refilled with 8..23 with 19 left out, which
				// makes 15 entries. For example, a player who reaches stage 51 with [5, 6, 7]
				// still pooled gets those three in random order before 8..23 are added.
				for (int i = 8; i <= 23; ++i)
				{
					if (i == 19)
						continue;

					AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList.Add(i);
				}
			}

			// The integer overload of Random.Range excludes the upper bound, so index stays within
			// 0..Count-1. Removing the drawn entry prevents repeats until the pool empties.
			int index = Random.Range(0, AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList.Count);
			tipNum = AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList[index];
			AlwaysOnMonoBehaviour<SharedData>.instance.loadingTipList.RemoveAt(index);
		}

		void SelectTipBattle()
		{
			// Nothing is kept between calls, so the same battle tip can appear twice in a row.
			tipNum = Random.Range(27, 33);    // 27 ~ 32
		}

		void ShowTipImage()
		{
			// tipImage needs a child named with the bare tip number, such as "27". If there is
			// none, FindChild returns null and the .gameObject access throws.
			tipImage.transform.FindChild(tipNum.ToString()).gameObject.SetActive(true);
			int num;
			if (tipNum == 19)
			{ //탄박스 19(Chube)번은 randomize
				// System.Random.Next excludes its upper bound. For example, if the localized count
				// text is "3", num is 19, 20 or 21. Only the label text varies; the image stays
				// child "19". The count text must parse as an integer, or int.Parse throws.
				num = new System.Random().Next(tipNum, (tipNum + int.Parse(ScriptLocalization.Get("Text.Loading.Count"))));
			}
			else
			{ //이외에는 그대로 출력
				num = tipNum;
			}

			tipLabel.text = ScriptLocalization.Get("Text.Loading.Tip." + num);
		}

		IEnumerator MoveScene()
		{
			while (AlwaysOnMonoBehaviour<SharedData>.instance.waitLoadScene)
			{
				yield return null;
			}

			AsyncOperation op = Application.LoadLevelAsync(AlwaysOnMonoBehaviour<SharedData>.instance.nextSceneName);
			// With activation disabled, Unity stops reporting progress at 0.9 until activation is
			// allowed, which is why the loop below tests for 0.9 rather than 1.
			op.allowSceneActivation = false;

			// Activation needs both conditions: the load has reached its held point and the
			// minimum display time has passed.
			while (op.progress < 0.9f || Time.time < waitUntilTime)
			{
				yield return null;
			}

			op.allowSceneActivation = true;
		}

		void ShowPet()
		{
			tipObject.SetActive(false);
			petObject.SetActive(true);

			// The path starts with '/', so it is searched from the scene root rather than under
			// this object. If it is missing, nothing is hidden.
			Transform loadingText = transform.Find("/UI Root/SceneLoading/Loading");
			if (loadingText) loadingText.gameObject.SetActive(false);

			InitializePetInfomation();

			// These two fields arm Update. They must be set after InitializePetInfomation, because
			// Update writes to loadingLabel and bearSprite, which that method looks up.
			showLoading = 0;
			playBearAnimation = true;
		}

		float showLoadingTime = 0f;
		UILabel loadingLabel;
		/// <summary>
		/// -1 keeps the dotted-text animation off until ShowPet sets this to 0.
		/// </summary>
		int showLoading = -1;
		UISprite bearSprite;
		bool playBearAnimation = false;
		float playBearAnimationTime = 0f;
		int zenletiaAnimationIndex = 0;
		/// <summary>
		/// Frame numbers play forward and back (1-2-3-2-1) and then through 4-5-4 before looping.
		/// </summary>
		int[] zenletiaAnimationFlow = new int[] { 1, 2, 3, 2, 1, 4, 5, 4 };
		void Update()
		{
			if (showLoading >= 0 && Time.time >= showLoadingTime)
			{
				// showLoading cycles 0, 1, 2, giving "Loading.", "Loading.." and "Loading...",
				// with a new step every 0.3 seconds.
				loadingLabel.text = string.Format("Loading{0}", new string('.', showLoading + 1));

				showLoading = (showLoading + 1) % 3;
				showLoadingTime = Time.time + 0.3f;
			}

			if (playBearAnimation && Time.time >= playBearAnimationTime)
			{
				// D2 pads the frame number to two digits, so 3 becomes "03". One full pass over
				// the eight frames takes 8 × 0.07 = 0.56 seconds.
				bearSprite.spriteName = string.Format("treasure_loading_zenletia_{0:D2}", zenletiaAnimationFlow[zenletiaAnimationIndex]);

				zenletiaAnimationIndex = (zenletiaAnimationIndex + 1) % zenletiaAnimationFlow.Length;
				playBearAnimationTime = Time.time + 0.07f;
			}
		}

		void InitializePetInfomation()
		{
			Transform small = transform.Find("/UI Root/SceneLoading/Pet");

			loadingLabel = small.Find("Bear/text").GetComponent<UILabel>();
			bearSprite = small.Find("Bear/sprite").GetComponent<UISprite>();

			User user = LineGameManager.instance.GetUser();
			UserTreasure[] gems = user.activeTreasures;

			for (int i = 0; i < 3; ++i)
			{
				Transform slotGame = small.Find(string.Format("Gem/slot{0}", i + 1));
				if (slotGame)
				{
					// Slot 1 is never locked. Slots 2 and 3 are locked when the matching slot
					// purchase flag is false. A missing or too-short treasure array passes null,
					// which shows the slot as empty or locked.
					SetGemInfo(slotGame, gems != null && gems.Length > i ? gems[i] : null, (i == 1 && !user.secondTreasureSlotPurchased) || (i == 2 && !user.thirdTreasureSlotPurchased));
				}
			}


			UserPet[] pets = user.activePet;

			if (ZenleTiaUtils.IsBattleWorld())
			{
				small.Find("PetBattle").gameObject.SetActive(true);
				small.Find("PetSingle").gameObject.SetActive(false);
				for (int i = 0; i < 3; ++i)
				{
					Transform slotPet = small.Find(string.Format("PetBattle/slot{0}", i + 1));
					if (slotPet)
					{
						// In a battle world, slots 1-3 show activePet[1..3]; entry 0 is not shown
						// here.
						SetPetInfo(slotPet, pets != null && pets.Length > i + 1 ? pets[i + 1] : null);
					}
				}
			}
			else
			{
				small.Find("PetBattle").gameObject.SetActive(false);
				small.Find("PetSingle").gameObject.SetActive(true);

				Transform petSlot1 = small.Find("PetSingle/slot1");
				// Outside a battle world, a single slot shows the equipped pet from GetEquipPet,
				// and its skills are listed beside it.
				UserPet userPet = LineGameManager.instance.GetUser().GetEquipPet();
				Zentazo.Logger.LogWarning(userPet);
				SetPetInfo(petSlot1, userPet);

				Transform petInformation = small.Find("PetSingle/Information");
				SetPetSkillInfo(petInformation, userPet);
			}
		}

		/// <summary>
		/// Every skill block is hidden first, so only the current pet's skills appear. A HINT skill
		/// replaces the icon row with a formatted description. A null pet shows a fixed localized
		/// message in a 28-point font instead.
		/// </summary>
		void SetPetSkillInfo( Transform info, UserPet userPet)
		{
			GameObject blocks = info.Find("Box/Blocks").gameObject;

			GameObject coinBlock = info.Find("Box/Blocks/Coin").gameObject;
			GameObject scoreBlock = info.Find("Box/Blocks/Score").gameObject;
			GameObject timeBlock = info.Find("Box/Blocks/Time").gameObject;
			GameObject hintBlock = info.Find("Box/Blocks/Hint").gameObject;
			GameObject shuffleBlock = info.Find("Box/Blocks/Shuffle").gameObject;
			GameObject hammerBlock = info.Find("Box/Blocks/Hammer").gameObject;
			GameObject treasureBlock = info.Find("Box/Blocks/Treasure").gameObject;
			GameObject blinkBlock = info.Find("Box/Blocks/Blink").gameObject;

			UILabel description = info.Find("Box/Description").GetComponent<UILabel>();
			UIGrid grid = info.Find("Box/Blocks").GetComponent<UIGrid>();

			coinBlock.SetActive(false);
			scoreBlock.SetActive(false);
			timeBlock.SetActive(false);
			hintBlock.SetActive(false);
			shuffleBlock.SetActive(false);
			hammerBlock.SetActive(false);
			treasureBlock.SetActive(false);
			blinkBlock.SetActive(false);

			if(userPet != null)
			{
				Pet petInfo = PetInspector.instance.GetPetInfo(userPet.friendId, true);
				if (petInfo.petSkills != null)
				{
					PetSkill petSkill = null;
					int skillCount = 0;

					foreach (PetSkill skill in petInfo.petSkills)
					{
						if (skill.skillType == FRIEND_SKILL_TYPE.HINT)
						{
							petSkill = skill;
							description.gameObject.SetActive(true);
							description.text = string.Format(ScriptLocalization.Get(petSkill.description),
								PetInspector.instance.GetPetSkillPoint(petInfo.friendId, skill.skillType, false));
							// Leaving the loop at HINT means skills after it are not examined. The
							// icon row is hidden below anyway, because petSkill is then non-null.
							break;
						}
						else if (skill.skillType == FRIEND_SKILL_TYPE.COIN)
						{
							skillCount++;
							coinBlock.SetActive(true);
						}
						else if (skill.skillType == FRIEND_SKILL_TYPE.SCORE)
						{
							skillCount++;
							scoreBlock.SetActive(true);
						}
						else if (skill.skillType == FRIEND_SKILL_TYPE.TIME)
						{
							skillCount++;
							timeBlock.SetActive(true);
						}
						else if (skill.skillType == FRIEND_SKILL_TYPE.CREATE_HINT)
						{
							skillCount++;
							hintBlock.SetActive(true);
						}
						else if (skill.skillType == FRIEND_SKILL_TYPE.CREATE_SHUFFLE)
						{
							skillCount++;
							shuffleBlock.SetActive(true);
						}
						else if (skill.skillType == FRIEND_SKILL_TYPE.CREATE_HAMMER)
						{
							skillCount++;
							hammerBlock.SetActive(true);
						}
						else if (skill.skillType == FRIEND_SKILL_TYPE.TREASURE)
						{
							skillCount++;
							treasureBlock.SetActive(true);
						}
						else if (skill.skillType == FRIEND_SKILL_TYPE.BLINKING_BLOCK)
						{
							skillCount++;
							blinkBlock.SetActive(true);
						}
					}

					if (petSkill == null && skillCount > 0)
					{
						Vector3 pos = blocks.transform.localPosition;
						// The row moves 50 units left for each skill past the first. For example,
						// one skill gives x = 0 and three give x = -100.
						pos.x = (skillCount - 1) * -50f;
						blocks.transform.localPosition = pos;
					}

					blocks.SetActive(petSkill == null);
				}
				// Asks NGUI's UIGrid to lay out the active children again, so the visible blocks
				// close up the gaps left by hidden ones.
				grid.repositionNow = true;
			}
			else
			{
				description.gameObject.SetActive(true);
				description.fontSize = 28;
				description.text = ScriptLocalization.Get("Text.Pet.Use.Description2");
			}
		}

		private void SetPetInfo(Transform slot, UserPet userPet)
		{
			GameObject empty = slot.Find("Empty").gameObject;
			GameObject notEmpty = slot.Find("NotEmpty").gameObject;
			UITexture icon = slot.Find("NotEmpty/IconPet").GetComponent<UITexture>();
			UISprite sprite = slot.Find("NotEmpty/SpGrade").GetComponent<UISprite>();
			UISprite spriteBG = slot.Find("NotEmpty/SpBG").gameObject.GetComponent<UISprite>(); 

			// A slot counts as filled only for a non-null entry whose IsPet is true; anything else
			// shows the Empty child.
			if (userPet != null && userPet.IsPet)
			{
				empty.SetActive(false);
				notEmpty.SetActive(true);

				Pet petInfo = PetInspector.instance.GetPetInfo(userPet.friendId, true);
				icon.mainTexture = PetInspector.instance.GetTextureMedium(petInfo.friendId);
				icon.MakePixelPerfect();
				icon.gameObject.MakeObjectSlopping();

				sprite.spriteName = PetInspector.instance.GetGradeSpriteName(petInfo.friendId, false);

				switch (petInfo.grade)
				{
					// Grades FIVE and FOUR share one background; a grade outside these five cases
					// leaves the background sprite unchanged.
					case FRIEND_GRADE.FIVE:
						spriteBG.spriteName = "pet_bd_p";
						break;
					case FRIEND_GRADE.FOUR:
						spriteBG.spriteName = "pet_bd_p";
						break;
					case FRIEND_GRADE.THREE:
						spriteBG.spriteName = "pet_bd_g";
						break;
					case FRIEND_GRADE.TWO:
						spriteBG.spriteName = "pet_bd_s";
						break;
					case FRIEND_GRADE.ONE:
						spriteBG.spriteName = "pet_bd_b";
						break;
				}
			}
			else
			{
				spriteBG.spriteName = "pet_unlock_back_02";
				empty.SetActive(true);
				notEmpty.SetActive(false);
			}
		}


		void SetGemInfo(Transform slot, UserTreasure userTreasure, bool locked)
		{
			GameObject labelLevel = slot.Find("LabelLV").gameObject;
			GameObject bg1 = slot.Find("SpActivatedBG1").gameObject;
			GameObject bg2 = slot.Find("SpActivatedBG2").gameObject;
			GameObject lockedSprite = slot.Find("SpLocked").gameObject;
			UITexture texture = slot.Find("Treasure").GetComponent<UITexture>();
			GameObject notEquiped = slot.Find("SpNotEquiped").gameObject;
			UITexture grade = slot.Find("Grade").GetComponent<UITexture>();
			UILabel skill = slot.Find("skill").GetComponent<UILabel>();

			// A treasure counts as equipped only when it exists and has a non-empty id; otherwise
			// the slot shows the locked or not-equipped state.
			if (userTreasure != null && !string.IsNullOrEmpty(userTreasure.treasureId))
			{
				texture.mainTexture = TreasureInspector.instance.GetTextureLarge(userTreasure.treasureId);
				texture.MakePixelPerfect();
				// MakePixelPerfect sizes the texture to its native pixels, and the scale then
				// shrinks it to 55 percent to fit the slot.
				texture.transform.localScale = new Vector3(0.55f, 0.55f, 1f);

				bg1.SetActive(true);
				bg2.SetActive(true);
				notEquiped.SetActive(false);
				lockedSprite.SetActive(false);

				string skillName = string.Empty;

				TreasureEffect effect = TreasureInspector.instance.GetTreasureEffect(userTreasure.treasureId, userTreasure.level);
				// Skill types not listed here leave skillName as string.Empty.
				switch(effect.skillType)
				{
					case TreasureSkillType.COIN:
						skillName = "Text.Loading.PetSkill.Coin";
						break;
					case TreasureSkillType.EXP:
						skillName = "Text.Loading.PetSkill.Exp";
						break;
					case TreasureSkillType.HEART:
						skillName = "Text.Loading.PetSkill.Heart";
						break;
					case TreasureSkillType.SCORE:
						skillName = "Text.Loading.PetSkill.Score";
						break;
					case TreasureSkillType.SPADE:
						skillName = "Text.Loading.PetSkill.Spade";
						break;
					case TreasureSkillType.TIME:
						skillName = "Text.Loading.PetSkill.Time";
						break;
					case TreasureSkillType.QUESTION:
						skillName = "Text.Loading.PetSkill.Question";
						break;
					case TreasureSkillType.BLINKING:
						skillName = "Text.Loading.PetSkill.Blinking";
						break;
				}

				skill.text = I2.Loc.ScriptLocalization.Get(skillName);
			}
			else
			{
				// Exactly one of the two state sprites is shown: the lock sprite when locked, and
				// the not-equipped sprite otherwise.
				notEquiped.SetActive(!locked);
				lockedSprite.SetActive(locked);
				if(locked)
				{
					skill.text = I2.Loc.ScriptLocalization.Get("Text.Loading.PetSkill.Lock");
				}
				else
				{
					skill.text = I2.Loc.ScriptLocalization.Get("Text.Loading.PetSkill.Empty");
				}

				texture.gameObject.SetActive(false);
				bg1.SetActive(false);
				bg2.SetActive(false);
			}
		}
	}
}
