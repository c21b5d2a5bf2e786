/*
 * Holds the client-side game model: the player's account, currencies, items, pets and match
 * results, and the world map's stages and positions. Most members are plain values assigned
 * elsewhere. The rest are computed on each read from the SdkManager and SharedData singletons,
 * which supply the SDK id, nickname, picture, stage cap and bonus-stage state. Currency totals
 * combine a stored base with a reserved offset, and owned items are looked up by type in a linear
 * scan.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Zenletia.Support;

namespace Zenletia.Model
{
	public class User
	{
		private string _mid;
		/// <summary>
		/// The SDK's id wins whenever it is non-empty and the stored value is only the fallback, so
		/// setting mid has no visible effect once the SDK reports an id.
		/// </summary>
		public string mid
		{
			get
			{
				if (string.IsNullOrEmpty(SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)))
				{
					return _mid;
				}
				return SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID);
			}
			set
			{
				_mid = value;
			}
		}

		public string accessToken { get; set; }
		public int activeWorld { get; set; }

        private int _activeStage;
		public int activeStage
		{
			get
			{
				// Capped by SharedData's lastStageNum only when that is positive: a stored 120
				// with a cap of 100 reads 100, and with a cap of 0 reads 120.
				return SharedData.instance.lastStageNum > 0 ? Mathf.Min(_activeStage, SharedData.instance.lastStageNum) : _activeStage;
			}
			set
			{
				_activeStage = value;
			}
		}
		public int maxClearedStage { get; set; }
		public int freeCoin { get; set; }
		public int paidCoin { get; set; }
        private int _totalCoin = 0;
		/// <summary>
		/// Reserved amounts are signed offsets added to each stored total on read, and the setters
		/// write only the base.
		/// </summary>
		public int reservedCoin = 0;
        /// <summary>
        /// Clears all four offsets so the totals return to their stored bases.
        /// </summary>
        public void ResetReservedMoney()
        {
            reservedCoin = 0;
            reservedHeart = 0;
            reservedDiamond = 0;
            reservedSpade = 0;
        }
		/// <summary>
		/// Clamped at zero: a base of 50 with reservedCoin -80 reads 0, not -30. The free and paid
		/// counts are separate and not part of this sum.
		/// </summary>
		public int totalCoin { get { return Mathf.Max(0, _totalCoin + reservedCoin); } set { _totalCoin = value; } }
        private int _totalHeart = 0;
		public int reservedHeart = 0;
		public int totalHeart { get { return Mathf.Max(0, _totalHeart + reservedHeart); } set { _totalHeart = value; } }
        private int _totalDiamond = 0;
		public int reservedDiamond = 0;
		public int totalDiamond { get { return Mathf.Max(0, _totalDiamond + reservedDiamond); } set { _totalDiamond = value; } }
        private int _totalSpade = 0;
		public int reservedSpade = 0;
		public int totalSpade { get { return Mathf.Max(0, _totalSpade + reservedSpade); } set { _totalSpade = value; } }


		public int freeHeart { get; set; }
		public int paidHeart { get; set; }
		public int freeDiamond { get; set; }
		public int paidDiamond { get; set; }
		public int freeSpade { get; set; }
		public int paidSpade { get; set; }
		public bool recieveLineMsg { get; set; }
		public bool recievePushMsg { get; set; }
		public bool receiveKakaoMsg = false;
		public bool showProfile = false;		
		public int continualLoginDays { get; set; }
		public int monthlyLoginDays { get; set; }

        public int newUserLoginDays = 0;
        public int comebackUserLoginDays = 0;
        public int iapCount = 0;

		public int tutorialStep { get; set; }
		public string sessionKey { get; set; }
		public bool newPostArrived { get; set; }

		public int heartGenRemainSeconds { get; set; }
		public int spadeGenRemainSeconds { get; set; }
		public int worldOpenCoupon { get; set; }
		public UserTreasure[] ownTreasures;
		public List<UserPet> ownPets { get; set; }
		public UserPet[] activePet { get; set; }
		public bool spadeExtended { get; set; }
		public bool giftPurchased { get; set; }
		public int inviteCount { get; set; }
		public bool heartFreePassPeriod { get; set; }
		public bool spadeFreePassPeriod { get; set; }

		public int heartFreePassRemainSec { get; set; }
		public int spadeFreePassRemainSec { get; set; }
		public bool lastStageInWorld { get; set; }
		public int star { get; set; }
		public int giftPostCount { get; set; }
		public string statusMessage { get; set; }
		public bool limitedShop { get; set; }
		public bool questWorld { get; set; }
		public bool sendGift { get; set; }
		public bool newNotice { get; set; }

		public bool noticePop { get; set; }
		public bool hasNewDailyMissionReward { get; set; }
		public int questWorldPlayableActiveStage { get; set; }
		public int conWorldPlayableActiveStage { get; set; }
		public int matchPlayableActiveStage { get; set; }
		public bool secondPetSlotPurchased { get; set; }
		public bool thirdPetSlotPurchased { get; set; }

		public UserTreasure[] activeTreasures { get; set; }
		public bool termsAgreed { get; set; }
		public int blindItem { get; set; }
		

		/// <summary>
		/// Returns the first slot, so activePet must be non-null with at least one element.
		/// </summary>
		public UserPet GetEquipPet()
		{
			return activePet[0];
		}

		/// <summary>
		/// The setter discards its value. The name always comes from the SDK, with a fixed
		/// placeholder when the SDK gives none.
		/// </summary>
		public string displayName
		{
			get {
				if ( !string.IsNullOrEmpty (SdkManager.instance.GetUserNickname ())) {
					return SdkManager.instance.GetUserNickname ();
				} else {
					return "displayname";
				}
			}
			set { }
		}

		/// <summary>
		/// Same pattern as displayName, falling back to an empty string.
		/// </summary>
		public string pictureUrl
		{
			get {
				if ( !string.IsNullOrEmpty (SdkManager.instance.GetUserProfileImgUrl ())) {
					return SdkManager.instance.GetUserProfileImgUrl ();
				} else {
					return string.Empty;
				}
			}
            set { }
		}

		public bool secondTreasureSlotPurchased { get; set; }
		public bool thirdTreasureSlotPurchased { get; set; }

		public bool newTreasure { get; set; }
		public OwnItems[] ownItems { get; set; }

		/// <summary>
		/// Returns the amount of the first entry with a matching type, so a later duplicate is
		/// ignored. A null array or no match gives 0.
		/// </summary>
		public int GetOwnItemCount(ItemsType type)
		{
			if (ownItems == null)
				return 0;
			
			for (int i = 0; i < ownItems.Length; ++i)
			{
				if (ownItems[i].itemType == type)
					return ownItems[i].amount;
			}

			return 0;
		}

		public bool heartExtended
		{
			get { return GetOwnItemCount(ItemsType.HEART_EXTENDER) > 0; }
		}

		public bool gameFreezerPurchased
		{
			get { return GetOwnItemCount(ItemsType.GAME_FREEZER) > 0; }
		}

		/// <summary>
		/// Converts the goods type with ItemTypeUtil and reuses the item lookup.
		/// </summary>
		public int GetOwnItemCount(GoodsType type)
		{
			return GetOwnItemCount(ItemTypeUtil.GetItemsType(type));
		}

		/// <summary>
		/// Progress toward the next bonus stage, as the remainder of daily mileage over
		/// requireHeartMileage. With a requirement of 10, mileage 23 gives 3. Mileage 20 gives 10,
		/// a full gauge, while fewer than 2 bonus stages have been played, and gives 0 once 2 have.
		/// Mileage 0 gives 0.
		/// </summary>
		public int DailyHeartMileage
        {
			get
			{
				if (SharedData.instance.bonusStageInfo == null)
					return 0;

				int ret = SharedData.instance.dailyHeartMileage % SharedData.instance.bonusStageInfo.requireHeartMileage;
				if (SharedData.instance.dailyHeartMileage > 0 && ret == 0)
				{
					if (SharedData.instance.dailyHeartMileage / SharedData.instance.bonusStageInfo.requireHeartMileage > SharedData.instance.bonusStageCount)
						return SharedData.instance.bonusStageInfo.requireHeartMileage;
					else
						return 0;
				}
				return ret;
			}
        }

		/// <summary>
		/// True only when mileage is an exact positive multiple of requireHeartMileage that exceeds
		/// the bonus stages already played, and that count is below maxBonusStageCount. With
		/// requirement 10, mileage 30, count 2 and maximum 3 it is true; with maximum 2 it is
		/// false.
		/// </summary>
		public bool bonusStagePlayable
		{
			get 
			{
                if (SharedData.instance.bonusStageInfo == null)
                    return false;
                
				return 
					SharedData.instance.dailyHeartMileage > 0 &&
					SharedData.instance.dailyHeartMileage % SharedData.instance.bonusStageInfo.requireHeartMileage == 0 &&
					SharedData.instance.dailyHeartMileage / SharedData.instance.bonusStageInfo.requireHeartMileage > SharedData.instance.bonusStageCount &&
					SharedData.instance.bonusStageCount < SharedData.instance.bonusStageInfo.maxBonusStageCount; 
			}
		}

		/// <summary>
		/// Compares against the totals including reserved offsets. Only COIN and DIAMOND are read,
		/// so any other type checks against 0 and passes only when amount is zero or less.
		/// </summary>
		public bool HasMoney(GoodsType type, int amount)
		{
			int money = 0; ;
			switch (type)
			{
				case GoodsType.COIN:
					money = totalCoin;
					break;
                case GoodsType.DIAMOND:
					money = totalDiamond;
					break;
			}
			return money >= amount;
		}

		public class ReservableMoney
		{

		}
	}
    

	public class UserMatch
	{
		/// <summary>
		/// Stays -1 until a state is assigned.
		/// </summary>
		private int defaultState = -1;

		public MatchRanking matchRanking { get; set; }
		public int win { get; set; }
		public int lose { get; set; }
		public int exp { get; set; }
		public int matchGrade { get; set; }
		public int level { get; set; }

		public int state
		{
			get {
				return defaultState;
			}
			set {
				defaultState = value;	
			}
		}
	}

	public class UserMatchRecord
	{
		public UserMatch userMatch { get; set; }
		public int gainExp { get; set; }
		public int gainTreasureBonusExp;
		public int gainPetBonusExp { get; set; }
		public int remainBlocks { get; set; }
		public bool winner { get; set; }
	}

	public class UserPet
	{
		public string friendId;

		public int level { get; set; }

		/// <summary>
		/// A slot counts as a pet when it has a non-empty friendId.
		/// </summary>
		public bool IsPet
		{
			get { return !string.IsNullOrEmpty(friendId); }
		}

		public bool IsNotPet
		{
			get { return string.IsNullOrEmpty(friendId); }
		}

		/// <summary>
		/// Looked up through PetInspector on every read, not cached.
		/// </summary>
		public Pet PetInfo
		{
			get { return PetInspector.instance.GetPetInfo(friendId, true); }
		}
	}

	public class WorldClearReward
	{
		public int gatheredStars { get; set; }
		public int gradeOneRequiredStars { get; set; }
		public int gradeTwoRequiredStars { get; set; }
		public int gradeThreeRequiredStars { get; set; }
		public List<Goods> gradeOneRewards { get; set; }
		public List<Goods> gradeTwoRewards { get; set; }
		public List<Goods> gradeThreeRewards { get; set; }
		public WorldClearRewardStatus gradeOneRewardStatus { get; set; }
		public WorldClearRewardStatus gradeTwoRewardStatus { get; set; }
		public WorldClearRewardStatus gradeThreeRewardStatus { get; set; }
	}

	public class WorldInfo
	{
		public int num { get; set; }
		public int positionOrder { get; set; }
		public Position position1 { get; set; }
		public Position position2 { get; set; }
		public Position gatePosition { get; set; }
		/// <summary>
		/// These flags are strings. The matching methods below treat only an exact, case-sensitive
		/// true as set, and null or empty as false.
		/// </summary>
		public string hasGate { get; set; }
		public List<Stage> stages { get; set; }
		public string isFirstWorld { get; set; }
		public string isLastWorld { get; set; }
		public int orderInSameWorld;
		public int maxWorld;

        /// <summary>
        /// Needs stages to be non-null, unlike GetStage.
        /// </summary>
        public bool IsExistStageNum(int stageNum) {
            for (int i = 0; i < stages.Count; i++){
                if(stages[i].num == stageNum){
                    return true;
                }
            }
            return false;
        }

		public bool IsPositionOrder(int posOrder)
		{
			return (positionOrder == posOrder);
		}

		public bool IsFirstWorld()
		{
            if (string.IsNullOrEmpty(isFirstWorld))
            {
                return false;
            }
            else
            {
                if (isFirstWorld.Equals("true"))
                    return true;
                else
                    return false;
            }
		}

		public bool IsLastWorld()
		{
            if (string.IsNullOrEmpty(isLastWorld))
            {
                return false;
            }
            else
            {
                if (isLastWorld.Equals("true"))
                    return true;
                else
                    return false;
            }
		}

		public bool HasGate()
		{
            if (string.IsNullOrEmpty(hasGate))
            {
                return false;
            }
            else
            {
                if (hasGate.Equals("true"))
                    return true;
                else
                    return false;
            }
		}

		/// <summary>
		/// The index is the stage's position in the list, shifted up by one when positionOrder is
		/// 1. For stages 5, 6 and 7, stage 6 gives 2 in that case and 1 otherwise, and an absent
		/// stage gives -1.
		/// </summary>
		public int GetStageIndex(int stageNum)
		{
			var index = 0;
            for (var i = 0; i < stages.Count; ++i)
			{
                if(stages[i].num == stageNum)
				{
					return positionOrder == 1 ? index + 1 : index;
				}
				++index;
			}
            return -1;
		}

		public Stage GetStage(int stageNum)
		{
			// List.Find returns null when no stage has that number.
			if (stages != null)
				return stages.Find(s => s.num == stageNum);
			else
				return null;
		}
	}

	public class Stage
	{
		public int num { get; set; }
		public Position position { get; set; }
	}

	public class Position
	{
		public double x { get; set; }
		public double y { get; set; }

		/// <summary>
		/// Narrows the double coordinates to float and places the point at z 0.
		/// </summary>
		public Vector3 GetPosition()
		{
			return new Vector3((float)x, (float)y, 0);
		}
	}

	public class WorldPromotionInfo
	{
		public ProductGroup productGroup { get; set; }
		public PromotionType promotionType { get; set; }
		public int rate { get; set; }
	}
}
