/*
 * Static helpers shared by the game's scenes: mode checks from the active scene name and the
 * shared stage number, PlayerPrefs-backed flags, name masking, goods icon lookups from the
 * ItemJson asset, level grades, time and colour conversion, pet collection checks, UI centering
 * and a weighted random pick. The class keeps no live state of its own; what persists lives in the
 * PlayerPrefs keys "CollaboEvent", "NoticeMgt" and "ShowedTutorials.<mid>". The world checks build
 * on each other: IsBonusWorld calls IsBattleWorld, and GetIngameCurrentStage tries IsQuestWorld,
 * IsBonusWorld and IsConWorld in that order to choose how to rebase the stage number.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using LitJson;
using System.Text.RegularExpressions;
using System.Globalization;
using BestHTTP;
using Zenletia.Model;
namespace Zenletia.Support{
	public class ZenleTiaUtils{


		static Dictionary<string, int> alv;

		/// <summary>
		/// Splits a second count into zero-padded minutes and seconds, e.g. 125 gives {"02", "05"};
		/// minutes are not wrapped at 60, so 3600 gives {"60", "00"}.
		/// </summary>
		public static string[] GetTimeFromSecond(int second) {
			string[] reval = new string[2];
			
			reval[0] = string.Format("{0:D2}", second / 60);
			reval[1] = string.Format("{0:D2}", second % 60);
			
			return reval;
		}

		public static string GetRandNumString(int range) {
			System.Random r = new System.Random();
			return r.Next(0, 100000000).ToString();
		}
		
		/// <summary>
		/// The callback runs once the request finishes and gets null when there is no response or
		/// the status is anything but 200; otherwise it gets the body decoded as a texture.
		/// </summary>
		public static void GetHttpTexture(string uri, Action<Texture2D> callback) {
			new HTTPRequest(new Uri(uri), (req, res) => {
				if (res == null) {
					callback(null);
				} else {
					if (res.StatusCode != 200) {
						callback(null);
					} else {
						callback(res.DataAsTexture2D);
					}
				}
			}).Send();
		}
		
		/// <summary>
		/// Treats a null list the same as one with no items, so callers need no separate null
		/// check.
		/// </summary>
		public static bool isListEmpty<T>(List<T> lists) {
			if(lists == null) return true;
			if(lists.Count == 0) return true;
			return false;
		}
		
		public static bool isListNotEmpty<T>(List<T> lists) {
			if(isListEmpty(lists)) {
				return false;
			}
			return true;
		}

		public static bool isArrayEmpty<T>(T[] objects) {
			if(objects == null) return true;
			if(objects.Length == 0) return true;
			return false;
		}
		
		private static Font originalKoreanFont = null;

		public static bool IsIntro() {
			if(Application.loadedLevelName == "Intro") {
				return true;
			}
			return false;
		}

		public static bool IsNormalWorld() {
			if(Application.loadedLevelName == "World") {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The "World" scene wins first and is never a quest world; otherwise the QuestWorld scene,
		/// or a stage number strictly between QUEST_STAGE_START_NUM and CON_WORLD_STAGE_NUM, counts
		/// as quest.
		/// </summary>
		public static bool IsQuestWorld() {
			if(Application.loadedLevelName == "World") {
				return false;
			}
			if(	Application.loadedLevelName == "QuestWorld"
				|| (AlwaysOnMonoBehaviour<SharedData>.instance.stage > Constant.QUEST_STAGE_START_NUM
				&& AlwaysOnMonoBehaviour<SharedData>.instance.stage < Constant.CON_WORLD_STAGE_NUM)) {
				return true;
			}
		
			return false;
		}
		
		/// <summary>
		/// Only the stage number decides this, not the scene: it must lie strictly between
		/// CON_WORLD_STAGE_NUM and BONUS_STAGE_NUM.
		/// </summary>
		public static bool IsConWorld() {
			if(AlwaysOnMonoBehaviour<SharedData>.instance.stage > Constant.CON_WORLD_STAGE_NUM
				&& AlwaysOnMonoBehaviour<SharedData>.instance.stage < Constant.BONUS_STAGE_NUM) {
				return true;
			}
			return false;
		}

		public enum CollaboEventAvailable {
			NONE,
			FIRST,
			MORE
		}

		/// <summary>
		/// Reads the stored state, defaulting to NONE when the key has never been written.
		/// </summary>
		public static CollaboEventAvailable GetCollaboEventAvailable(){
			return (CollaboEventAvailable)PlayerPrefs.GetInt("CollaboEvent", (int)CollaboEventAvailable.NONE);
		}

		/// <summary>
		/// Passing true steps the state NONE to FIRST on the first call and to MORE on any later
		/// call; passing false resets it to NONE.
		/// </summary>
		public static void SetCollaboEventAvailable(bool collaboEventAvailable){
			if(!collaboEventAvailable){
				PlayerPrefs.SetInt("CollaboEvent", (int)CollaboEventAvailable.NONE);
			} else {
				if(GetCollaboEventAvailable() == CollaboEventAvailable.NONE){
					PlayerPrefs.SetInt("CollaboEvent", (int)CollaboEventAvailable.FIRST);
				} else {
					PlayerPrefs.SetInt("CollaboEvent", (int)CollaboEventAvailable.MORE);
				}
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// A missing user means not bonus, and a battle (match mode or Battle scene) overrides the
		/// user's bonus flag.
		/// </summary>
		public static bool IsBonusWorld() {
			User user = LineGameManager.instance.GetUser();
			if(user != null && user.bonusStagePlayable && !IsBattleWorld()) {
				return true;
			}
			return false;
		}

		public static bool IsBattleWorld() {
			if(AlwaysOnMonoBehaviour<SharedData>.instance.matchMode || "Battle" == Application.loadedLevelName) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Any character outside letters, digits, Hangul, the listed punctuation and whitespace
		/// becomes "*"; a null or empty name, or a label that rejects the text with
		/// ArgumentException, shows "****".
		/// </summary>
		public static void DisplayName(UILabel target, string str) {
			if(string.IsNullOrEmpty(str)){
				str = "****";
			}
			
			str = System.Text.RegularExpressions.Regex.Replace(
				str, 
				@"[^A-Za-z0-9ㄱ-ㅣ가-힣!@#$%^&\*()\-+\\{\}\[\];:'""\?/,.<>\ \r\n\t]", 
				"*"
			);

			try {
				target.text = str;
			} catch (ArgumentException) {
				target.text = "****";
			}
		}

		/// <summary>
		/// Same masking as DisplayName but also keeps underscores. A nonzero length cuts longer
		/// names to length-2 characters plus "...", e.g. length 10 turns a 12-character name into 8
		/// characters plus "..." (11 in all); length 1 leaves only "...".
		/// </summary>
		public static string DisplayNickname(string originNickname, int length = 0) {
			if(string.IsNullOrEmpty(originNickname)){
				return "****";
			}
			
			string newNickname = System.Text.RegularExpressions.Regex.Replace(
				originNickname, 
				@"[^A-Za-z0-9ㄱ-ㅣ가-힣!@#$%^&\*()\-+\\{\}\[\];:'""\?/,.<>_\ \r\n\t]", 
				"*"
				);

			if(length != 0 && newNickname.Length > length) {
				newNickname = newNickname.Substring(0, Mathf.Max(0, length-2)) + "...";
			}

			return newNickname;
		}
		
		/// <summary>
		/// Unknown currency codes fall back to "$0" rather than reading any price field.
		/// </summary>
		public static string GetIapOriginalPrice(LimitedShop limitedShop, string currency) {
			switch(currency){
				case "USD":
					return "$" + limitedShop.originalPriceDollor.ToString();
				case "JPY":
					return "¥" + limitedShop.originalPriceYen.ToString();
				case "TWD":
					return "NT$" + limitedShop.originalPriceNTDollor.ToString();
				default:
					return "$0";
			}
		}
		
		/**
		 * 상품 Json파일을 읽어 들인다.
		 */ 
		public static string GetGoodsAtlasName(GoodsType type){
			// Every goods lookup reloads and reparses the ItemJson asset, then reads one field
			// under the GoodsType name; here a missing entry or field is not caught.
			TextAsset json = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");
			JsonData newJSON = JsonMapper.ToObject(json.text);
			return (string)newJSON[type.ToString()]["atlasName"];
		}
		
		/**
		 * 상품 아이콘 이름을 가져온다.
		 */ 
		public static string GetGoodsNormalIconName(GoodsType type){
			TextAsset json = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");
			JsonData newJSON = JsonMapper.ToObject(json.text);

			// Lookup or cast failures are logged with the type name and turn into an empty string,
			// unlike the shadow lookup below, which returns null.
			try {
				return (string)newJSON[type.ToString()]["normalIcon"];
			} catch {
				Zentazo.Logger.LogWarning(type.ToString(), null);
				return string.Empty;
			}
		}


		public static string GetGoodsNormalShadowIconName(GoodsType type){
			TextAsset json = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");
			JsonData newJSON = JsonMapper.ToObject(json.text);
			
			try{
				return (string)newJSON[type.ToString()]["normalShadow"];
			} catch {
				return null;
			}
		}
		
		/**
		 * 상품 Native 아이콘 이름을 가져온다.
		 */ 
		public static string GetGoodsShopIconName(GoodsType type){
			TextAsset json = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");
			JsonData newJSON = JsonMapper.ToObject(json.text);
			return (string)newJSON[type.ToString()]["shopIcon"];	
		}
		public static string GetGoodsShopDisableIconName(GoodsType type){
			TextAsset json = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");
			JsonData newJSON = JsonMapper.ToObject(json.text);
			return (string)newJSON[type.ToString()]["shopDisable"];	
		}
		
		public static string GetGoodsIngameIconName(GoodsType type){
			TextAsset json = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");
			JsonData newJSON = JsonMapper.ToObject(json.text);
			return (string)newJSON[type.ToString()]["ingameIcon"];	
		}

		public static string GetGoodsIngameDisableIconName(GoodsType type){
			TextAsset json = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");
			JsonData newJSON = JsonMapper.ToObject(json.text);
			return (string)newJSON[type.ToString()]["ingameDisable"];	
		}
		
		/// <summary>
		/// Bronze and any unlisted reward type share the same sprite name.
		/// </summary>
		public static string GetBoxSpriteName(QuestRewardType rewardType) {
			switch(rewardType) {
				case QuestRewardType.SILVER_BOX:
					return "quest_world_box_silver_mini";
				case QuestRewardType.GOLD_BOX:
					return "quest_world_box_gold_mini";
				case QuestRewardType.BRONZE_BOX:
					return "quest_world_bronze_mini";
				default:
					return "quest_world_bronze_mini";
			}
		}
		
		/// <summary>
		/// The stored value has the form "key=date,key=date". Only entries whose date equals
		/// today's short-date string are kept, so yesterday's suppressions are dropped; if none
		/// survive the key is deleted.
		/// </summary>
		public static void ArrangeDontShowNotice() {
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("NoticeMgt"))) {
				StringBuilder sb = new StringBuilder();
				string context = PlayerPrefs.GetString("NoticeMgt");
				string[] arrList = context.Split(new Char[]{','});
				for(int i = 0; i < arrList.Length; i ++) {
					// Pieces without exactly one "=" are skipped and so removed on rewrite.
					string[] infoArr = arrList[i].Split(new Char[] {'='});
					
					if(infoArr.Length == 2) {
						if(infoArr[1] == System.DateTime.Today.ToString("d")) {
							sb.Append(arrList[i]);
							if(i < arrList.Length-1) {
								sb.Append(",");
							}
						}
					}
				}
				
				if(!string.IsNullOrEmpty(sb.ToString())) {
					PlayerPrefs.SetString("NoticeMgt", sb.ToString());
					PlayerPrefs.Save();
				} else {
					PlayerPrefs.DeleteKey("NoticeMgt");
				}
			}
		}
		
		/// <summary>
		/// Appends "key=today" to the list, adding a comma separator only when a list already
		/// exists; a key set twice appears twice.
		/// </summary>
		public static void SetDontShowNotice(string key) {
			StringBuilder sb = new StringBuilder();	
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("NoticeMgt"))) {
				string context = PlayerPrefs.GetString("NoticeMgt");
				sb.AppendFormat("{0},{1}={2}", context, key, System.DateTime.Today.ToString("d"));
				PlayerPrefs.SetString("NoticeMgt", sb.ToString());
				PlayerPrefs.Save();
			} else {
				sb.AppendFormat("{0}={1}", key, System.DateTime.Today.ToString("d"));
				PlayerPrefs.SetString("NoticeMgt", sb.ToString());
				PlayerPrefs.Save();
			}
		}
		
		/// <summary>
		/// Only the key part is compared, not the date, so an entry from an earlier day still
		/// counts until ArrangeDontShowNotice prunes it.
		/// </summary>
		public static bool IsDontShowNotice(string key) {
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("NoticeMgt"))) {
				string context = PlayerPrefs.GetString("NoticeMgt");
				string[] arrList = context.Split(new Char[]{','});
				for(int i = 0; i < arrList.Length; i ++) {
					string[] infoArr = arrList[i].Split(new Char[] {'='});
					if(infoArr[0] == key) {
						return true;	
					}
				}
				return false;
			}
			
			return false;
		}
		
		/// <summary>
		/// Turns the global stage number into the number shown in play. For a con world it is
		/// 1-based from the world's first stage, e.g. stage 305 with minStageNum 301 gives 5; quest
		/// and bonus subtract an offset; anything else passes through unchanged.
		/// </summary>
		public static int GetIngameCurrentStage() {
			int currentStageNum;
			
			if(IsQuestWorld()) {
				currentStageNum = AlwaysOnMonoBehaviour<SharedData>.instance.stage - AlwaysOnMonoBehaviour<SharedData>.instance.questWorldMapNum;
			} else if (IsBonusWorld()) {
				currentStageNum = AlwaysOnMonoBehaviour<SharedData>.instance.stage - Constant.BONUS_STAGE_NUM;
			} else if (IsConWorld() && AlwaysOnMonoBehaviour<SharedData>.instance.conWorld != null) {
				currentStageNum = AlwaysOnMonoBehaviour<SharedData>.instance.stage - AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.minStageNum + 1;
			} else {
				currentStageNum = AlwaysOnMonoBehaviour<SharedData>.instance.stage;
			}
			return currentStageNum;
		}
		
		public static bool IsHeartMax() {
			// The heart cap depends on whether the user has the extended heart limit; hearts count
			// as full once totalHeart reaches or passes that cap.
			int limitedHeart = LineGameManager.instance.GetUser().heartExtended ? AlwaysOnMonoBehaviour<SharedData>.instance.extendedHeart : AlwaysOnMonoBehaviour<SharedData>.instance.basicHeart;
			if(limitedHeart > LineGameManager.instance.GetUser().totalHeart) {
				return false;
			} else {
				return true;
			}
		}
		
		public static string GetLocalizeTextureName(string textureName) {
			return textureName;
		}
		
		public static bool IsMyMid(string mid) {
			if(mid == LineGameManager.instance.GetUser().mid) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns the first tweener on the object whose tweenGroup matches, else the first tweener
		/// of any group; with no UITweener at all, indexing the empty array throws.
		/// </summary>
		public static UITweener GetTweenFromGroup(GameObject go, int groupNum) {
			UITweener[] arrTween = go.GetComponents<UITweener>();
			foreach(UITweener t in arrTween) {
				if(t.tweenGroup == groupNum) {
					return t;
				}
			}
			return arrTween[0];
		}
		
		/// <summary>
		/// Maps level to grade in bands of 1-4, 5-10 and then tens up to 100; anything else,
		/// including levels below 1, gets grade 12. Level 15 with isBig gives "vs_lv_03_b".
		/// </summary>
		public static string GetLevelSpriteName(int level, bool isBig) {
			int grade = 1;
			if(level >= 1 && level <= 4) {
				grade = 1;
			} else if(level > 4 && level <= 10) {
				grade = 2;
			} else if(level > 10 && level <= 20) {
				grade = 3;
			} else if(level > 20 && level <= 30) {
				grade = 4;
			} else if(level > 30 && level <= 40) {
				grade = 5;
			} else if(level > 40 && level <= 50) {
				grade = 6;
			} else if(level > 50 && level <= 60) {
				grade = 7;
			} else if(level > 60 && level <= 70) {
				grade = 8;
			} else if(level > 70 && level <= 80) {
				grade = 9;
			} else if(level > 80 && level <= 90) {
				grade = 10;
			} else if(level > 90 && level <= 100) {
				grade = 11;
			} else {
				grade = 12;
			}
			return string.Format("vs_lv_{0}_{1}", grade.ToString("00"), isBig ? "b" : "s");
		}

		/// <summary>
		/// Same banding as GetLevelSpriteName, returning just the grade number.
		/// </summary>
		public static int GetConvertGrade(int level) {
			int grade = 1;
			if(level >= 1 && level <= 4) {
				grade = 1;
			} else if(level > 4 && level <= 10) {
				grade = 2;
			} else if(level > 10 && level <= 20) {
				grade = 3;
			} else if(level > 20 && level <= 30) {
				grade = 4;
			} else if(level > 30 && level <= 40) {
				grade = 5;
			} else if(level > 40 && level <= 50) {
				grade = 6;
			} else if(level > 50 && level <= 60) {
				grade = 7;
			} else if(level > 60 && level <= 70) {
				grade = 8;
			} else if(level > 70 && level <= 80) {
				grade = 9;
			} else if(level > 80 && level <= 90) {
				grade = 10;
			} else if(level > 90 && level <= 100) {
				grade = 11;
			} else {
				grade = 12;
			}   
			return grade;
		}
		
		/// <summary>
		/// The epoch is built with unspecified kind, which ToLocalTime treats as UTC, so 1000 ms
		/// yields 00:00:01 UTC on 1970-01-01 shown in local time.
		/// </summary>
		public static DateTime JavaTimeStampToDateTime(long javaTimeStamp) {
			DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			dateTime = dateTime.AddMilliseconds(javaTimeStamp).ToLocalTime();
			return dateTime;
		}
		
		public static long DateTimeToJavaTimestamp(System.DateTime datetime) {
			// Inverse of JavaTimeStampToDateTime: the input is taken as local time and measured
			// from the epoch converted to local time, giving milliseconds.
			return (long)((datetime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds * 1000d);
		}
		
		public static Color ColorFromString(string color) {
			// Parses hex with or without a leading "#" and takes the low three bytes as red, green
			// and blue with alpha 1, e.g. "#FF8000" gives (1, about 0.502, 0).
			int c = int.Parse(color.Replace("#", string.Empty), System.Globalization.NumberStyles.HexNumber);
			Color returnColor = new Color((int)((c >> 16) & 0xFF) / 255f, (int)((c >> 8) & 0xFF) / 255f, (int)(c & 0xFF) / 255f);
			return returnColor;
		}
		
		public static Color ColorFromRGB(int r, int g, int b) {
			return new Color((float)r/255f, (float)g/255f, (float)b/255f);
		}
		
		
		/**
		 * targetPetNumString : "all", "normalPetNums", "premiumPetNums"
		 * @return : Every pet ownListPetMaxLevel(10) == true
		 * */
		public static bool IsUserOwnedAllPetMaxiumLevel(string targetPetNumString = "all") {
			// A pet from the chosen list fails the check if the user does not own it or owns it
			// below MAX_PET_LEVEL; the scan stops at the first failure, and an empty list yields
			// true.
			int ownListPetMaxLevel = Constant.MAX_PET_LEVEL;
			
			List<UserPet> ownedPets = LineGameManager.instance.GetUser().ownPets;
			bool isOwnedAllPetMax = true;
			
			List<Pet> petList = null;
			
			if(targetPetNumString == "normalPetNums") {
				petList = PetInspector.instance.NormalPetList;
			} else if(targetPetNumString == "premiumPetNums") {
				petList = PetInspector.instance.PremiumPetList;
			} else {
				petList = PetInspector.instance.PetList;
			}
			
			for(int index = 0; index < petList.Count; index++) {
				UserPet findPet = FindUserPet(ownedPets, petList[index].friendId);
				
				if(findPet == null) {
					isOwnedAllPetMax = false;
					break;
				} 
				
				if(findPet.level < ownListPetMaxLevel)
				{
					isOwnedAllPetMax = false;
					break;
				}					
			}
			
			return isOwnedAllPetMax;
		}
		
		/// <summary>
		/// Counts three-star and four-star pets in the super premium list that are unowned or below
		/// max level. It returns true as soon as at least five three-star and enough four-star pets
		/// are counted: two when bonusPlatinumFriendNums is above 1, otherwise one.
		/// </summary>
		public static bool IsSuperPremiumPetSpinSpace(){
			int ownListPetMaxLevel = Constant.MAX_PET_LEVEL;
			List<Pet> petList = PetInspector.instance.SuperPremiumPetList;
			int fourStarPetNotOwned = 0;
			int threeStarPetNotOwned = 0;
			bool platinumFriendBonusStage = false; 
			if(AlwaysOnMonoBehaviour<SharedData>.instance.bonusPlatinumFriendNums >1) {
				platinumFriendBonusStage = true;
			}
			for(int i = 0; i< petList.Count; i ++) {
				Pet pet = petList[i];
				UserPet findPet = FindUserPet(pet);
				if(pet.grade == FRIEND_GRADE.FOUR) { 
					if(findPet == null) {
						fourStarPetNotOwned++;
					} else if(findPet.level < ownListPetMaxLevel) {
						fourStarPetNotOwned++;
					}
				} else if(pet.grade == FRIEND_GRADE.THREE) { 
					if(findPet == null) {
						threeStarPetNotOwned++;
					} else if(findPet.level < ownListPetMaxLevel) {
						threeStarPetNotOwned++;
					}
				}
				if(platinumFriendBonusStage == true && threeStarPetNotOwned>=5&& fourStarPetNotOwned >= 2) {
					return true;
				}
				if(platinumFriendBonusStage == false && threeStarPetNotOwned>=5&& fourStarPetNotOwned >= 1) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Both lookups scan the current user's owned pets by friendId and return the first match,
		/// or null when none matches.
		/// </summary>
		private static UserPet FindUserPet(List<UserPet> usetPets, string petNum) {
			for(int i = 0; i < LineGameManager.instance.GetUser().ownPets.Count; i++) {
				if(LineGameManager.instance.GetUser().ownPets[i].friendId == petNum)
				{
					return LineGameManager.instance.GetUser().ownPets[i];
				}
			}
			return null;
		}
		private static UserPet FindUserPet(Pet pet) {
			for(int i = 0; i < LineGameManager.instance.GetUser().ownPets.Count; i++) {
				if(LineGameManager.instance.GetUser().ownPets[i].friendId == pet.friendId)
				{
					return LineGameManager.instance.GetUser().ownPets[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// 챕터별로 sprite의 pivot 이 left 인 것들을 하나의 부모객체에 넣고, 
		/// 해당 부모객체를 Center에 위치 시 넣어져 있는 객체들이 Center 위치에 위치하게 한다.
		/// </summary>
		/// <param name="centerOrderObjs"></param>
		public static void SetCenterOrder(params GameObject[] centerOrderObjs) {
			// Lays widgets out left to right with a 5-unit gap and centres the whole row on x = 0
			// of their parent. With widths 100 and 50 at scale 1 the total is 155, so they are
			// placed at x = -77.5 and 27.5.
			if (centerOrderObjs == null || centerOrderObjs.Length <= 0) return;
			
			float distance = 5f;	// 객체간 거리, Scale 값 적용전.
			float width = 0;       // 객체의 width 합
			int[] objectWidths = new int[centerOrderObjs.Length];
			for (int i=0; i<centerOrderObjs.Length; i++) {
				UIWidget widget = centerOrderObjs[i].GetComponent<UIWidget>();
				if(widget == null) continue;
				
				// A left pivot makes localPosition the widget's left edge, which the running posX
				// below relies on.
				widget.pivot = UIWidget.Pivot.Left; //시작점을 왼쪽으로 set
				objectWidths[i] = widget.width;
				width += objectWidths[i] * centerOrderObjs[i].transform.localScale.x;
				
				// 맨 마지막 object면 distance를 더하지 않는다.
				if (i < centerOrderObjs.Length - 1) width += distance;
			}
			
			float posX = -(width/2);
			// 정렬 Sequence 맞게 위치 재지정
			for (int i=0; i<centerOrderObjs.Length; i++) {
				// localPosition 조정시 y 값은 유지하고 z 값은 1로 둔다.
				centerOrderObjs[i].transform.localPosition = new Vector3(posX, centerOrderObjs[i].transform.localPosition.y, 1);
				posX += objectWidths[i] * centerOrderObjs[i].transform.localScale.x;
				
				// 맨 마지막 object면 distance를 더하지 않는다.
				if (i < centerOrderObjs.Length - 1) posX += distance;
			}
		}
		
		// 현재 씬이 World 인지 체크 
		public static bool CurrentSceneIsWorld {
			get {
				UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
				return scene.name == "World" || scene.name == "QuestWorld";
			}
		}

		public static bool CurrentSceneIsIngame() {
			UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			return scene.name == "Ingame" || scene.name == "Ingame_Working";
		}

		public static bool IsCurrentScene(string sceneName) {
			UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			return scene.name == sceneName;
		}
		
		/// <summary>
		/// Reads the per-user list of shown tutorials from PlayerPrefs; no user, a missing key or
		/// unparsable JSON all give null.
		/// </summary>
		private static List<TutorialType> GetTutorialsShown() {
			List<TutorialType> userTutorials = null;
			
			User user = LineGameManager.instance.GetUser();
			if(user != null){
				string userTutorialsKey = string.Format("{0}.{1}", "ShowedTutorials", user.mid);
				string userTutorialsJson = PlayerPrefs.GetString(userTutorialsKey, string.Empty);
				
				try{
					userTutorials = JsonAliasMapper.ToObject<List<TutorialType>>(userTutorialsJson);
				} catch {
					userTutorials = null;
				}
			}
			
			return userTutorials;
		}
		
		/// <summary>
		/// Read-modify-write of the per-user list: adds the type once and saves, storing an empty
		/// string if serialising fails.
		/// </summary>
		public static void SetTutorialShown(TutorialType type) {
			User user = LineGameManager.instance.GetUser();
			if(user != null) {
				List<TutorialType> tutorials = GetTutorialsShown();
				if(tutorials == null) {
					tutorials = new List<TutorialType>();
				}
				
				if(!tutorials.Contains(type)) {
					tutorials.Add(type);
				}
				
				string newTutorials = string.Empty;
				try {
					newTutorials = JsonMapper.ToJson(tutorials);
				} catch {
				}
				
				string userTutorialsKey = string.Format("{0}.{1}", "ShowedTutorials", user.mid);
				PlayerPrefs.SetString(userTutorialsKey, newTutorials);
				PlayerPrefs.Save();
			}
		}
		
		public static bool CheckTutorial(TutorialType type) {
			User user = LineGameManager.instance.GetUser();
			// Types ordered before FOCUSING are judged by the user's tutorialStep; later types, or
			// any type when there is no user, by the stored list. True means the tutorial has not
			// been passed or shown yet.
			if(user != null && (int)type < (int)TutorialType.FOCUSING) {
				return user.tutorialStep < (int)type;
			} else {
				List<TutorialType> tutorials = GetTutorialsShown();
				
				return !(
					tutorials != null
					&& tutorials.Contains(type)
				);
				
			}
		}
		
		/// <summary>
		/// Picks by cumulative weight against a roll in [0, 1]: weights 0.2, 0.5, 0.3 with a roll
		/// of 0.6 reach 0.7 on the second entry and return it. If the weights sum below the roll,
		/// the first value is returned; a null or empty list gives default(T).
		/// </summary>
		public static T GetProbability<T>(List<KeyValuePair<float, T>> v) {
			if(v == null || v.Count <= 0) return default(T);
			
			float accumulated = 0f;
			float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);
			
			foreach(KeyValuePair<float, T> pair in v) {
				accumulated += pair.Key;
				if(accumulated >= randomValue) {
					return pair.Value;
				}
			}
			
			return v[0].Value;
		}
	}
}
