/*
 * Shows the result of a pet draw in one of two panels: a single-pet result with a retry button for
 * the normal and premium draw products, or a six-slot grid for product TP005 with an optional
 * animated bonus draw that can add a seventh pet. Initialize stores the product id, the list of
 * gained pets and a flag that is only passed on to later layers, then Show remaps the product id
 * and fills one panel. GetRefObject caches the scene objects and subscribes one handler,
 * OnAnimationTrigger, to the animation events of five animated objects. Most later steps are
 * driven by string events from animation clips, by tween onFinished callbacks and by delayed
 * Invoke calls, not by direct calls. The retry flow reads coupon counts and currency from the
 * current user and reopens the spin layer with the retry product id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Common;

namespace Zenletia.World
{
    /// <summary>
    /// Fields fall into three groups: the single result panel (_result and the retry button), the
    /// TP005 grid panel (_superResult and _superPetInfos) and the bonus draw overlay (_bonus and
    /// the _bonusPetInfo group). SetActiveStatus hides all three before Show turns one of them on.
    /// </summary>
    public class PetSpinResultLayer : WindowBase
    {
		// 프리미엄 뽑기에서는 펫을 6개 준다.
		private const int SUPER_PREMIUM_PET_COUNT = 6;
		// 프리미엄 뽑기에서는 보너스 펫을 1개 한정으로 준다.
		private const int SUPER_PREMIUM_PET_BONUS_COUNT = 1;

		private GameObject _result;
		private UISprite _grade;
		private UILabel _name;
		private UITexture _petIcon;
		private UILabel _petLevel;
		private GameObject _newPetLabel;
		private PetSkillDescriptionPanel _panelSkills;
		private GameObject _resultNewPet;
		private GameObject _effectNewPetStar2;
		private GameObject _resultNewPetHeart;
		private GameObject _resultNewPetStar;
		private Animator _petAnimator;
		private GameObject _spRare;
		private GameObject _resultPowerUp;
		private UITexture _resultPowerUpGainPetIcon;
		private UILabel _resultPowerUpGainPetLevel;
		private GameObject _resultPowerUpHeart;
		private GameObject _resultPowerUpThinLight;
		/// <summary>
		/// Disabling only the collider blocks taps while the button stays visible. It stays off
		/// until the new-pet tween ends or the EndPowerUpAnim event arrives.
		/// </summary>
		private BoxCollider _retryButtonCollider;
		private GameObject _retryPrice;
		private UISprite _retrySaleIcon;
		private UISprite _retryProductIcon;
		private UILabel _retryOriginalPrice;
		private UILabel _retrySalePrice;
		private GameObject _retryCoupon;
		private UISprite _retryCouponIcon;
		private UILabel _retryCouponText;

		private GameObject _superResult;
		private GameObject _superResultTitle;

		/// <summary>
		/// Filled once in GetRefObject with the six numbered slots at indexes 0 to 5 and the
		/// BonusPet slot at index 6. Index i then matches _gainUserPets[i] in SetSuperPetInfo, and
		/// a seventh gained pet lands in the bonus slot.
		/// </summary>
		private List<GameObject> _superPetInfos = new List<GameObject>();
		
		private UILabel _getPetDesc;
		private GameObject _superOkButton;

		private GameObject _bonus;
		private GameObject _bonusDim;
		private Animator _bonusSpinAnim;
		private GameObject _bonusEgg;
		private GameObject _bonusEggLight;
		private GameObject _bonusEggIcon;
		private GameObject _bonusEggBreak;
		private GameObject _bonusFail;
		private GameObject _bonusPetText;
		private GameObject _bonusSorryText;

		private GameObject _bonusPetInfo;
		private Animator _bonusPetInfoAnim;
		private UITexture _bonusPetInfoIcon;
		private UILabel _bonusPetInfoName;
		private UISprite _bonusPetInfoGrade;
		private UILabel _bonusPetInfoLevel;
		private GameObject _bonusPetInfoNewPet;
		private GameObject _bonusPetInfoNewPetText;
		private GameObject _bonusPetInfoPowerUp;
		private UITexture _bonusPetInfoPowerUpGainPetIcon;
		private UILabel _bonusPetInfoPowerUpGainPetLevel;
		private GameObject _bonusPetInfoRareIcon;

		/// <summary>
		/// These spin only between the PlayWoodAnim and StopWoodAnim events of the bonus spin clip;
		/// toggling enabled starts and pauses the tweens.
		/// </summary>
		private TweenRotation360 _wood1TR;
		private TweenRotation360 _wood2TR;

		private Product _originalProduct;	// 원래의 상품
		private Product _retryProduct;	// 다시 시도하기 상품
		private string _productID;		// 시도하려는 상품의 id
		private List<UserPet> _gainUserPets;		// 획득한 펫의 정보
		/// <summary>
		/// Only forwarded: to PetSpinLayer on retry and to PetShopLayer on Close.
		/// </summary>
		private bool _isCalledStageReady;
		
		public override void Initialize(params object[] param)
		{
			base.Initialize(param);
			
			// Expects param[0] to be the product id string, param[1] the List<UserPet> of gained
			// pets and param[2] a bool. A missing entry throws an index error and a wrong type
			// throws an invalid cast before anything is shown.
			_productID = (string)param[0];
			_gainUserPets = (List<UserPet>)param[1];
			_isCalledStageReady = (bool)param[2];
			
			Show();
		}
		#region ├ WindowBase Methods

        /// <summary>
        /// Every Find path must exist in the prefab. A missing child makes Find return null, and
        /// the following .gameObject or GetComponent call then throws, which stops the window's
        /// setup.
        /// </summary>
        protected override void GetRefObject()
        {
			// 결과화면
			_result = transform.Find("Result").gameObject;
			_grade = _result.transform.Find("PetInfo/Grade").GetComponent<UISprite>();
			_name = _result.transform.Find("PetInfo/Name").GetComponent<UILabel>();
			_petIcon = _result.transform.Find("PetInfo/Pet/Icon").GetComponent<UITexture>();
			_petLevel = _result.transform.Find("PetInfo/Pet/Level").GetComponent<UILabel>();
			
			_resultNewPet = _result.transform.Find("PetInfo/Effect/NewPet").gameObject;
			_newPetLabel = _result.transform.Find("PetInfo/Effect/NewPet/NewPetText").gameObject;
			_effectNewPetStar2 = _result.transform.Find("PetInfo/Effect/NewPet/Star2").gameObject;
			_resultNewPetHeart = _result.transform.Find("PetInfo/Effect/NewPet/Heart").gameObject;
			_resultNewPetStar = _result.transform.Find("PetInfo/Effect/NewPet/Star").gameObject;
			
			_petAnimator = _result.transform.Find("PetInfo").GetComponent<Animator>();
			_spRare = _result.transform.Find("PetInfo/Effect/SpRare").gameObject;
			
			_resultPowerUp = _result.transform.Find("PetInfo/Effect/PowerUp").gameObject;
			_resultPowerUpGainPetIcon = _result.transform.Find("PetInfo/Effect/PowerUp/GainPet/GainPetIcon").GetComponent<UITexture>();
			_resultPowerUpGainPetLevel = _result.transform.Find("PetInfo/Effect/PowerUp/GainPet/GainPetLevel").GetComponent<UILabel>();
			_resultPowerUpHeart = _result.transform.Find("PetInfo/Effect/PowerUp/Heart").gameObject;
			_resultPowerUpThinLight = _result.transform.Find("PetInfo/Effect/PowerUp/ThinLight").gameObject;
			
			// The result panel animator reports its clip events through AnimationEventReceiver.
			// PowerUpPetLevel and EndPowerUpAnim for the single result arrive through this
			// subscription.
			_petAnimator.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;
			
			// The skill panel component is added at runtime rather than taken from the prefab.
			// SetPetInfo fills it later through Init.
			_panelSkills = _result.transform.Find("Skill").gameObject.AddComponent<PetSkillDescriptionPanel>();
			
			_retryButtonCollider = _result.transform.Find("Button/Retry").GetComponent<BoxCollider>();
			_retryPrice = _result.transform.Find("Button/Retry/Price").gameObject;
			_retrySaleIcon = _result.transform.Find("Button/Retry/Price/SaleIcon").GetComponent<UISprite>();
			_retryProductIcon = _result.transform.Find("Button/Retry/Price/Icon").GetComponent<UISprite>();
			_retryOriginalPrice = _result.transform.Find("Button/Retry/Price/OriginalPrice").GetComponent<UILabel>();
			_retrySalePrice = _result.transform.Find("Button/Retry/Price/SalePrice").GetComponent<UILabel>();
			_retryCoupon = _result.transform.Find("Button/Retry/Coupon").gameObject;
			_retryCouponIcon = _result.transform.Find("Button/Retry/Coupon/Icon").GetComponent<UISprite>();
			_retryCouponText = _result.transform.Find("Button/Retry/Coupon/Text").GetComponent<UILabel>();

			// 슈퍼 프리미엄 3 결과 화면
			_superResult = transform.Find("SuperResult").gameObject;
			_superResultTitle = _superResult.transform.Find("Background/Congratulation").gameObject;
			// The slots are named 1 to 6 under PetInfos, so the loop looks up i + 1 and stores the
			// slot at index i.
			for(int i = 0; i < SUPER_PREMIUM_PET_COUNT; i++)
			{
				GameObject infoGO = _superResult.transform.Find("PetInfos/" + (i + 1)).gameObject;
				_superPetInfos.Add(infoGO);
			}
			GameObject superPetInfoGO = _superResult.transform.Find("PetInfos/BonusPet").gameObject;
			// The bonus slot starts hidden and is added last. EndBonusLastMove turns it on by
			// taking the last list entry.
			superPetInfoGO.SetActive(false);
			_superPetInfos.Add(superPetInfoGO);
			
			_getPetDesc = _superResult.transform.Find("GetPetDesc").GetComponent<UILabel>();
			_superOkButton = _superResult.transform.Find("Ok").gameObject;

			_bonus = _superResult.transform.Find("Bonus").gameObject;
			_bonusDim = _superResult.transform.Find("Bonus/Dim").gameObject;
			_bonusSpinAnim = _superResult.transform.Find("Bonus/Spin").GetComponent<Animator>();
			_bonusEgg = _superResult.transform.Find("Bonus/Egg").gameObject;
			_bonusEggLight = _superResult.transform.Find("Bonus/Egg/Light").gameObject;
			_bonusEggIcon = _superResult.transform.Find("Bonus/Egg/Icon").gameObject;
			_bonusEggBreak = _superResult.transform.Find("Bonus/EggBreak").gameObject;
			_bonusFail = _superResult.transform.Find("Bonus/Fail").gameObject;
			_bonusPetText = _superResult.transform.Find("Bonus/BonusPetText").gameObject;
			_bonusSorryText = _superResult.transform.Find("Bonus/SorryText").gameObject;
			
			// The spin, egg break, fail and bonus info objects share this handler.
			// OnAnimationTrigger tells their events apart only by the string parameter.
			_bonusSpinAnim.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;
			
			_bonusEggBreak.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			_bonusFail.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			_bonusPetInfo = _bonus.transform.Find("PetInfo").gameObject;
			_bonusPetInfoAnim = _bonus.transform.Find("PetInfo").GetComponent<Animator>();
			_bonusPetInfoIcon = _bonus.transform.Find("PetInfo/Pet/Icon").GetComponent<UITexture>();
			_bonusPetInfoName = _bonus.transform.Find("PetInfo/Name").GetComponent<UILabel>();
			_bonusPetInfoGrade = _bonus.transform.Find("PetInfo/Grade").GetComponent<UISprite>();
			_bonusPetInfoLevel = _bonus.transform.Find("PetInfo/Pet/Level").GetComponent<UILabel>();
			_bonusPetInfoNewPet = _bonus.transform.Find("PetInfo/Effect/NewPet").gameObject;
			_bonusPetInfoNewPetText = _bonus.transform.Find("PetInfo/Effect/NewPet/NewPetText").gameObject;
			_bonusPetInfoPowerUp = _bonus.transform.Find("PetInfo/Effect/PowerUp").gameObject;
			_bonusPetInfoPowerUpGainPetIcon = _bonus.transform.Find("PetInfo/Effect/PowerUp/GainPet/GainPetIcon").GetComponent<UITexture>();
			_bonusPetInfoPowerUpGainPetLevel = _bonus.transform.Find("PetInfo/Effect/PowerUp/GainPet/GainPetLevel").GetComponent<UILabel>();
			_bonusPetInfoRareIcon = _bonus.transform.Find("PetInfo/Effect/SpRare").gameObject;
			
			_bonusPetInfoAnim.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			_wood1TR = _bonus.transform.Find("Spin/Title/Wood1").GetComponent<TweenRotation360>();
			_wood2TR = _bonus.transform.Find("Spin/Title/Wood2").GetComponent<TweenRotation360>();
        }

        /// <summary>
        /// Resets every panel and effect to hidden and disables retry taps. Show and the animation
        /// chain then reveal only the parts they need.
        /// </summary>
        protected override void SetActiveStatus()
        {
			_result.SetActive(false);
			_resultNewPet.SetActive(false);
			_resultPowerUp.SetActive(false);
			_spRare.SetActive(false);
			
			_resultNewPetHeart.SetActive(false);
			_resultPowerUpHeart.SetActive(false);
			
			SetRetryButtonEnabled(false);
			
			_superOkButton.SetActive(false);
			
			_superResult.SetActive(false);
			
			_bonus.SetActive(false);
			_bonusEgg.SetActive(false);
			_bonusEggLight.SetActive(false);
			_bonusEggBreak.SetActive(false);
			_bonusFail.SetActive(false);
			_bonusPetText.SetActive(false);
			_bonusSorryText.SetActive(false);
			
			_bonusPetInfoNewPet.SetActive(false);
			_bonusPetInfoPowerUp.SetActive(false);
        }

        #endregion

		/// <summary>
		/// Normalizes the product id to the retry product of its pair before choosing a panel.
		/// TP002 and TP003 map to the TP002 original and TP003 retry products; TP001 and TP004 map
		/// to TP001 and TP004. For example, an id of TP002 becomes TP003, which still matches the
		/// TP002-or-TP003 checks in SetPetInfo and RetryPetSpin. Any other id leaves both product
		/// fields null.
		/// </summary>
		private void Show()
		{
			// 재시도 구슬은 프리미엄 구슬 또는 일반 구슬과 연관이 있다.
			if (_productID == "TP002" || _productID == "TP003")
			{
				_originalProduct = SharedData.instance.products["TP002"];
				_retryProduct = SharedData.instance.products["TP003"];
				_productID = "TP003";
			}
			else if (_productID == "TP001" || _productID == "TP004")
			{
				_originalProduct = SharedData.instance.products["TP001"];
				_retryProduct = SharedData.instance.products["TP004"];
				_productID = "TP004";
			}
			
			// Only TP005 uses the grid panel. Every other id, including unmapped ones, goes to the
			// single result panel.
			if (_productID != "TP005")
			{
				SetPetInfo();
			}
			else
			{
				SetSuperPetInfo();
			}

			Show(null, false);
		}

		/// <summary>
		/// Fills the single result panel from _gainUserPets[0], the only entry it reads. A null
		/// first entry closes the window. If PetInspector cannot resolve the pet id, the panel
		/// shows with nothing filled and the retry button stays disabled.
		/// </summary>
		private void SetPetInfo()
		{
			_result.SetActive(true);
			
			if(_gainUserPets[0] != null)
			{
				var pet = PetInspector.instance.GetPetInfo(_gainUserPets[0].friendId, true);
				if(pet != null)
				{
					_grade.spriteName = PetInspector.instance.GetGradeSpriteName(_gainUserPets[0].friendId, false);
					_grade.MakePixelPerfect();
					_name.text = ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
					_petIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.friendId);
					_petIcon.MakePixelPerfect();
					
					// Grade FOUR turns on the SpRare marker. This grade also picks the
					// result_global_ranking sound further down.
					if (pet.grade == FRIEND_GRADE.FOUR)
					{
						_spRare.SetActive(true);
					}
					else
					{
						_spRare.SetActive(false);
					}

					// A level above 1 marks a pet that was already owned and was raised by this
					// draw. The level label first reads Lv.1 and the gained label reads level
					// minus one; for a pet now at level 4 that is Lv.1 and Lv.3. The
					// PetSpinPowerUp clip then fires PowerUpPetLevel, which rewrites the label to
					// Lv.4, and EndPowerUpAnim, which shows the heart and enables retry.
					if (_gainUserPets[0].level > 1)
					{
						// 이미 보유한 펫이다.
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_upgrade_pet_on", false);
						
						_resultPowerUp.SetActive(true);
						_petLevel.text = "Lv.1";
						_resultPowerUpGainPetLevel.text = string.Format("Lv.{0}", _gainUserPets[0].level - 1);
						_resultPowerUpGainPetIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.friendId);
						// The animator must be enabled before Play for the clip and its events to
						// run.
						_petAnimator.enabled = true;
						_petAnimator.Play("PetSpinPowerUp");
					}
					else
					{
						// 처음으로 획득한 펫이다.
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_new_pet_on", false);
						
						_resultNewPet.SetActive(true);
						_resultNewPetHeart.SetActive(true);
						_petLevel.text = string.Format("Lv.{0}", _gainUserPets[0].level);
	
						// A new TweenScale is added to the label each time this runs and shrinks
						// it from twice its size to normal in 0.9 seconds. On this path, its
						// finish callback is the only thing that enables the retry button.
						TweenScale tweenScale = _newPetLabel.AddComponent<TweenScale>();
						tweenScale.from = new Vector3(2f, 2f, 1f);
						tweenScale.to = Vector3.one;
						tweenScale.duration = 0.9f;
						tweenScale.method = UITweener.Method.BounceIn;
						EventDelegate.Set(tweenScale.onFinished, delegate(){
							_effectNewPetStar2.SetActive(true);
							
							SetRetryButtonEnabled(true);
						});
						tweenScale.PlayForward();
						
						_petIcon.GetComponent<TweenScale>().PlayForward();
					}
				
					_panelSkills.Init(pet.friendId, 3);

					if (pet.grade == FRIEND_GRADE.FOUR)
					{
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("result_global_ranking", false);
					}
					else
					{
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("summon_basic", false);
					}
					
					// After Show's remapping, _productID here is TP003 for the normal pair and
					// TP004 for the premium pair.
					if (_productID == "TP002" || _productID == "TP003")
					{
						// 돈을 주고 다시 뽑기를 시도할 수 있다. 실제 가격은 재시도 가격이 된다.
						if (LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.NORMAL_FRIEND_SPIN_COUPON) > 0)
						{
							// 무료 쿠폰이 있으면...
							_retryCoupon.SetActive(true);
							_retryPrice.SetActive(false);
							_retryCouponIcon.spriteName = "pc_s";
							_retryCouponText.text = string.Format(ScriptLocalization.Get("Text.Button.UseCoupon"),
							                                      LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.NORMAL_FRIEND_SPIN_COUPON));
						}
						else
						{
							// 무료 쿠폰이 없으면...
							_retryCoupon.SetActive(false);
							_retryPrice.SetActive(true);
							_retryProductIcon.spriteName = "coin_s_s";
							// Prices are cast to int for display. Without a discount, the button
							// pairs the original product's original price with the retry product's
							// original price. With a discount, it shows both sale prices and sets
							// the sale badge sprite. The badge sprite is assigned only in the
							// discount case, so otherwise it keeps the sprite set in the prefab.
							if (_originalProduct.originalPrice == _originalProduct.salePrice)
							{
								// 할인을 하지 않고 있을 때
								_retryOriginalPrice.text = ((int)_originalProduct.originalPrice).ToString();
								_retrySalePrice.text = ((int)_retryProduct.originalPrice).ToString();
							}
							else
							{
								// 할인을 할 때
								_retrySaleIcon.spriteName = "ui_badge_bigsale";
								_retryOriginalPrice.text = ((int)_originalProduct.salePrice).ToString();
								_retrySalePrice.text = ((int)_retryProduct.salePrice).ToString();
							}
						}
					}
					else if (_productID == "TP001" || _productID == "TP004")
					{
						// 돈을 주고 다시 뽑기를 시도할 수 있다. 실제 가격은 재시도 가격이 된다.
						if (LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.PREMIUM_FRIEND_SPIN_COUPON) > 0)
						{
							// 무료 쿠폰이 있으면...
							_retryCoupon.SetActive(true);
							_retryPrice.SetActive(false);
							_retryCouponIcon.spriteName = "ppc_s";
							_retryCouponText.text = string.Format(ScriptLocalization.Get("Text.Button.UseCoupon"), 
							                                      LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.PREMIUM_FRIEND_SPIN_COUPON));
						}
						else
						{
							_retryCoupon.SetActive(false);
							_retryPrice.SetActive(true);
							_retryProductIcon.spriteName = "gem_s_s";
							if (_originalProduct.originalPrice == _originalProduct.salePrice)
							{
								// 할인을 하지 않고 있을 때
								_retryOriginalPrice.text = ((int)_originalProduct.originalPrice).ToString();
								_retrySalePrice.text = ((int)_retryProduct.originalPrice).ToString();
							}
							else
							{
								// 할인을 할 때
								_retrySaleIcon.spriteName = "ui_badge_bigsale";
								_retryOriginalPrice.text = ((int)_originalProduct.salePrice).ToString();
								_retrySalePrice.text = ((int)_retryProduct.salePrice).ToString();
							}
						}
					}
				}
			}
			else
			{
				// 획득 자체에 문제가 발생함... 뽑힌 펫의 정보가 없음.
				Close();
			}
		}

		/// <summary>
		/// Called from the PowerUpPetLevel animation event. For single results, it writes the final
		/// level over the Lv.1 set in SetPetInfo and plays the label's TweenScale. For TP005, it
		/// acts only when seven pets were gained and updates the bonus pet label that
		/// ShowSuperAnimPetInfo set to Lv.1.
		/// </summary>
		private void PowerUpPetLevel()
		{
			// 레벨업 애니메이션이 시작되기 전에 이전 레벨로 표시를 했어서 지금 다시
			if (_productID != "TP005")
			{
				_petLevel.text = string.Format("Lv.{0}", _gainUserPets[0].level);
				_petLevel.GetComponent<TweenScale>().PlayForward();
			}
			else
			{
				// Seven means the six regular pets plus the bonus pet, which is always the last
				// entry.
				if (_gainUserPets.Count == 7)
				{
					_bonusPetInfoLevel.text = string.Format("Lv.{0}", _gainUserPets[_gainUserPets.Count - 1].level);
					_bonusPetInfoLevel.GetComponent<TweenScale>().PlayForward();
				}
			}
		}

		/// <summary>
		/// Sets the retry button enabled.
		/// </summary>
		/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
		private void SetRetryButtonEnabled(bool isEnabled)
		{
			_retryButtonCollider.enabled = isEnabled;
		}
		
		/// <summary>
		/// 펫 뽑기를 다시 시도한다.
		/// </summary>
		private void RetryPetSpin()
		{
			// Hides the celebration particles of the panel's current path first, and each cancel
			// callback below turns the same pair back on. The choice between pairs must therefore
			// match the level > 1 test used in SetPetInfo.
			if (_gainUserPets[0].level > 1)
			{
				// 이미 보유한 펫이다.
				_resultPowerUpHeart.SetActive(false);
				_resultPowerUpThinLight.SetActive(false);
			}
			else
			{
				// 처음으로 획득한 펫이다.
				_resultNewPetHeart.SetActive(false);
				_resultNewPetStar.SetActive(false);
			}
			
			// 상품에 따라 다르게 처리한다.
			if (_productID == "TP002" || _productID == "TP003")
			{
				// 코인이 없으면...
				if ((LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.NORMAL_FRIEND_SPIN_COUPON) == 0)  &&
					(LineGameManager.instance.GetUser().totalCoin < (int)_retryProduct.salePrice))
				{
					// Reached only when the user has no normal coupon and fewer coins than the
					// retry sale price, for example a sale price of 100 with 80 coins. Confirming
					// opens the shop on the coin group and does not restore the particles;
					// cancelling restores them.
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE,
					                                ScriptLocalization.Get("Text.CoinLack"), UIWidget.Pivot.Center,
					                                delegate()
					{
						// 팝업이 상점으로 이동해야한하다고 물어보는 것임을 정확하게 함...
						SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.COIN);
					}, delegate()
					{
						if (_gainUserPets[0].level > 1)
						{
							// 이미 보유한 펫이다.
							_resultPowerUpHeart.SetActive(true);
							_resultPowerUpThinLight.SetActive(true);
						}
						else
						{
							// 처음으로 획득한 펫이다.
							_resultNewPetHeart.SetActive(true);
							_resultNewPetStar.SetActive(true);
						}
					});
				}
				else if (ZenleTiaUtils.IsUserOwnedAllPetMaxiumLevel("normalPetNums"))
				{
					// When every normal pet is reported at maximum level, only a message is shown,
					// and the particles hidden above are not turned back on.
					CommonTextPopupLayer.ShowMessageDialog(ScriptLocalization.Get("Text.Pet.All.Owned.Normal"));
				}
				else
				{
					string message;
					// The wording depends only on the coupon count. Zero coupons formats the retry
					// sale price into the purchase text; any coupon selects the free text.
					if (LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.NORMAL_FRIEND_SPIN_COUPON) == 0)
					{
						message = string.Format(ScriptLocalization.Get("Text.Pet.Spin.Normal.RetryPurchase"), (int)_retryProduct.salePrice);
					}
					else
					{
						message = ScriptLocalization.Get("Text.Pet.Spin.Normal.RetryPurchase.Free");
					}
					
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE,
					                                message, UIWidget.Pivot.Center,
					                                delegate()
					{
						// 같은 효과로 펫을 한번 더 뽑는다.
						if (Application.loadedLevelName == "Ingame")
						{
							// The hide mode depends on the loaded scene name: TWO when it is
							// Ingame, ALL otherwise. The spin always restarts with TP003, the
							// retry product of this pair.
							SceneManager.instance.ShowLayer("PetSpinLayer", SceneManager.HidePrevLayerType.TWO, "TP003", _isCalledStageReady);
						}
						else
						{
							SceneManager.instance.ShowLayer("PetSpinLayer", SceneManager.HidePrevLayerType.ALL, "TP003", _isCalledStageReady);
						}
					},
					delegate()
					{
						if (_gainUserPets[0].level > 1)
						{
							// 이미 보유한 펫이다.
							_resultPowerUpHeart.SetActive(true);
							_resultPowerUpThinLight.SetActive(true);
						}
						else
						{
							// 처음으로 획득한 펫이다.
							_resultNewPetHeart.SetActive(true);
							_resultNewPetStar.SetActive(true);
						}
					});
				}
			}
			else if (_productID == "TP001" || _productID == "TP004")
			{
				// 보석이 없으면...
				if ((LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.PREMIUM_FRIEND_SPIN_COUPON) == 0)  &&
					(LineGameManager.instance.GetUser().totalDiamond < (int)_retryProduct.salePrice))
				{
					// Mirrors the coin check using diamonds and premium coupons. Confirming opens
					// the shop on the diamond group.
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE,
					                                ScriptLocalization.Get("Text.DiamondLack"), UIWidget.Pivot.Center,
					                                delegate()
					{
						// 팝업이 상점으로 이동해야한하다고 물어보는 것임을 정확하게 함...
						SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.DIAMOND);
					}, delegate()
					{
						if (_gainUserPets[0].level > 1)
						{
							// 이미 보유한 펫이다.
							_resultPowerUpHeart.SetActive(true);
							_resultPowerUpThinLight.SetActive(true);
						}
						else
						{
							// 처음으로 획득한 펫이다.
							_resultNewPetHeart.SetActive(true);
							_resultNewPetStar.SetActive(true);
						}
					});
				}
				else if (ZenleTiaUtils.IsUserOwnedAllPetMaxiumLevel("premiumPetNums"))
				{
					CommonTextPopupLayer.ShowMessageDialog(ScriptLocalization.Get("Text.Pet.All.Owned.Premium"));
				}
				else
				{
					string message;
					if (LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.PREMIUM_FRIEND_SPIN_COUPON) == 0)
					{
						message = string.Format(ScriptLocalization.Get("Text.Pet.Spin.Premium.RetryPurchase"), (int)_retryProduct.salePrice);
					}
					else
					{
						message = ScriptLocalization.Get("Text.Pet.Spin.Premium.RetryPurchase.Free");
					}
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE,
					                                message, UIWidget.Pivot.Center,
					                                delegate()
					{
						// 같은 효과로 펫을 한번 더 뽑는다.
						if (Application.loadedLevelName == "Ingame")
						{
							// Restarts with TP004, the premium retry product, using the same
							// scene-based hide mode as the normal branch.
							SceneManager.instance.ShowLayer("PetSpinLayer", SceneManager.HidePrevLayerType.TWO, "TP004", _isCalledStageReady);
						}
						else
						{
							SceneManager.instance.ShowLayer("PetSpinLayer", SceneManager.HidePrevLayerType.ALL, "TP004", _isCalledStageReady);
						}
					},
					delegate()
					{
						if (_gainUserPets[0].level > 1)
						{
							// 이미 보유한 펫이다.
							_resultPowerUpHeart.SetActive(true);
							_resultPowerUpThinLight.SetActive(true);
						}
						else
						{
							// 처음으로 획득한 펫이다.
							_resultNewPetHeart.SetActive(true);
							_resultNewPetStar.SetActive(true);
						}
					});
				}
			}
		}

		/// <summary>
		/// Fills one grid slot per gained pet. A list of six fills slots 1 to 6, and a seventh pet
		/// also fills the hidden BonusPet slot before its reveal. Entries whose pet info cannot be
		/// resolved leave their slot as the prefab set it. A list longer than seven would index
		/// past _superPetInfos and throw.
		/// </summary>
		private void SetSuperPetInfo()
		{
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_super_result_init", false);
			
			_superResult.SetActive(true);
			
			for (int i = 0; i < _gainUserPets.Count; i++)
			{
				var pet = PetInspector.instance.GetPetInfo(_gainUserPets[i].friendId, true);
				if(pet != null)
				{
					UITexture petIcon = _superPetInfos[i].transform.Find("Icon").GetComponent<UITexture>();
					UISprite gradeIcon = _superPetInfos[i].transform.Find("Grade").GetComponent<UISprite>();
					UILabel petName = _superPetInfos[i].transform.Find("Name").GetComponent<UILabel>();
					petIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.friendId);
					petName.text = ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
					gradeIcon.spriteName = PetInspector.instance.GetGradeSpriteName(pet.friendId, false);
					gradeIcon.MakePixelPerfect();
				}
			}
			
			// 펫이 7마리가 나오든지 6마리가 나오든지 나오는 펫의 숫자는 무조건 보너스 펫을 제외하고 6개임
			_getPetDesc.text = string.Format(ScriptLocalization.Get("Text.Pet.Spin.SuperPremium.GetDesc"), SUPER_PREMIUM_PET_COUNT);
			
			// The bonus draw runs only when SharedData reports more than one bonus platinum pet
			// number. Otherwise the title moves to a fixed position and the OK button appears at
			// once, with no bonus overlay.
			if (SharedData.instance.bonusPlatinumFriendNums > 1)
			{
				// Invoke resolves the method by its name string, so this text must match
				// ShowSuperAnimBonusSpin exactly. It delays the start by 0.3 seconds.
				Invoke("ShowSuperAnimBonusSpin", 0.3f);
			}
			else
			{
				_superResultTitle.transform.localPosition = new Vector3(0f, 120f, 0f);
				
				_superOkButton.SetActive(true);
			}
		}
		
		private void PlayWoodAnim()
		{
			_wood1TR.enabled = true;
			_wood2TR.enabled = true;
		}
		
		private void StopWoodAnim()
		{
			_wood1TR.enabled = false;
			_wood2TR.enabled = false;
		}

		/// <summary>
		/// Starts a chain. The title's TweenPosition plays first. When it finishes, the bonus
		/// overlay appears and its dim fades alpha from 0 to 0.706 over 0.5 seconds. Enabling the
		/// spin animator then starts the clip whose events drive the wood tweens and ShootBonusEgg.
		/// </summary>
		private void ShowSuperAnimBonusSpin()
		{
			TweenPosition superResultTitleTP = _superResultTitle.GetComponent<TweenPosition>();
			EventDelegate.Set(superResultTitleTP.onFinished, delegate()
			{
				// _bonusDim TweenAlpha 호출
				_bonus.SetActive(true);
				TweenAlpha bonusDimTA = _bonusDim.GetComponent<TweenAlpha>();
				bonusDimTA.from = 0f;
				bonusDimTA.to = 0.706f;
				bonusDimTA.duration = 0.5f;
				EventDelegate.Set(bonusDimTA.onFinished, delegate()
				{
					// Clearing this callback keeps the spin from being re-enabled when
					// EndSuperAnimFail or ShowBonusLastMoveHideDim later plays the same dim tween
					// in reverse.
					bonusDimTA.onFinished.Clear();
					
					_bonusSpinAnim.enabled = true;
				});
				bonusDimTA.PlayForward();
			});
			
			superResultTitleTP.PlayForward();
		}

		private void EndSuperAnimBonusSpin()
		{
		}

		/// <summary>
		/// Triggered by the ShootBonusEgg event. Two tween chains run side by side. In the first,
		/// the egg icon moves, scales up, then scales back down while its light turns on, the shake
		/// starts and EndSuperAnimBonusEgg is scheduled 1.5 seconds later. In the second, the bonus
		/// text scales in, pulses from 1.3 to 1 in 0.2 seconds, then ping-pongs between 1 and 1.1
		/// each second until it is hidden.
		/// </summary>
		private void ShowSuperAnimBonusEgg()
		{
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_super_result_shootegg", false);
			
			_bonusEgg.SetActive(true);
			TweenPosition tp = _bonusEggIcon.GetComponent<TweenPosition>();
			EventDelegate.Set(tp.onFinished, delegate() {
				// Each callback clears its own list before the next play. Otherwise a reverse or
				// repeated play of the same tween would fire the callback again and restart the
				// chain.
				tp.onFinished.Clear();
				
				TweenScale ts = _bonusEggIcon.GetComponent<TweenScale>();
				EventDelegate.Set(ts.onFinished, delegate() {
					ts.onFinished.Clear();
					
					ts.ResetToBeginning();
					ts.PlayReverse();
					
					_bonusEggLight.SetActive(true);
					// Starting the coroutine by its name string is required for the
					// StopCoroutine-by-name call in EndSuperAnimBonusEgg to find it.
					StartCoroutine("ShakeBonusEgg");
					
					Invoke("EndSuperAnimBonusEgg", 1.5f);
				});
				
				ts.PlayForward();
			});
			
			tp.PlayForward();
			
			_bonusPetText.SetActive(true);
			TweenScale bonusPetTextTS = _bonusPetText.GetComponent<TweenScale>();
			EventDelegate.Set(bonusPetTextTS.onFinished, delegate()
			{
				bonusPetTextTS.onFinished.Clear();
				
				// The same tween component is reconfigured in place for each stage.
				// ResetToBeginning runs first so the next play starts from the newly assigned from
				// value.
				bonusPetTextTS.ResetToBeginning();
				bonusPetTextTS.from = new Vector3(1.3f, 1.3f, 1f);
				bonusPetTextTS.to = new Vector3(1f, 1f, 1f);
				bonusPetTextTS.duration = 0.2f;
				EventDelegate.Set(bonusPetTextTS.onFinished, delegate()
				{
					bonusPetTextTS.onFinished.Clear();
					
					bonusPetTextTS.ResetToBeginning();
					bonusPetTextTS.from = new Vector3(1f, 1f, 1f);
					bonusPetTextTS.to = new Vector3(1.1f, 1.1f, 1f);
					bonusPetTextTS.duration = 1f;
					bonusPetTextTS.style = UITweener.Style.PingPong;
					bonusPetTextTS.PlayForward();
				});
				bonusPetTextTS.PlayForward();
			});
			bonusPetTextTS.PlayForward();
		}


		/// <summary>
		/// Stops the shake before hiding the egg, so the loop does not keep moving the icon, then
		/// moves on to the break effect.
		/// </summary>
		private void EndSuperAnimBonusEgg()
		{
			StopCoroutine("ShakeBonusEgg");
			_bonusEgg.SetActive(false);
			ShowSuperAnimEggBreak();
		}

		/// <summary>
		/// After a 0.5 second pause, it flips the icon's x between -5 and 5 at y -114 every 0.02
		/// seconds, which is 25 full left-right cycles per second. It loops until stopped by name,
		/// and the icon keeps whichever side it reached last.
		/// </summary>
		private IEnumerator ShakeBonusEgg()
		{
			yield return new WaitForSeconds(0.5f);

			bool isLeft = false;
			while (true)
			{
				if (isLeft)
				{
					_bonusEggIcon.transform.localPosition = new Vector3(5f, -114f, 0f);
				}
				else
				{
					_bonusEggIcon.transform.localPosition = new Vector3(-5f, -114f, 0f);
				}

				isLeft = !isLeft;

				yield return new WaitForSeconds(0.02f);
			}
		}

		/// <summary>
		/// Schedules two timers. The break effect hides after 1 second, and after 0.5 seconds the
		/// outcome runs: the bonus pet info when seven pets were gained, the fail animation
		/// otherwise. The ShowSuperAnimPetInfo and EndSuperAnimEggBreak animation events route to
		/// the same methods with the same seven-pet test.
		/// </summary>
		private void ShowSuperAnimEggBreak()
		{
			_bonusEggBreak.SetActive(true);
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_break_egg", false);
			
			Invoke("EndSuperAnimEggBreak", 1f);

			if (_gainUserPets.Count == 7)
			{
				Invoke("ShowSuperAnimPetInfo", 0.5f);
			}
			else
			{
				Invoke("ShowSuperAnimFail", 0.5f);
			}
		}

		private void EndSuperAnimEggBreak()
		{
			_bonusEggBreak.SetActive(false);
		}

		/// <summary>
		/// Activating the fail object starts its animation. Its ShowTutuFun and EndSuperAnimFail
		/// events drive the rest of the failure path.
		/// </summary>
		private void ShowSuperAnimFail()
		{
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_super_result_sorry", false);
			
			_bonusFail.SetActive(true);
		}
		
		/// <summary>
		/// Swaps the bonus text for the sorry text partway through the fail animation.
		/// </summary>
		private void ShowTutuFun()
		{
			_bonusPetText.SetActive(false);
			_bonusSorryText.SetActive(true);
		}

		/// <summary>
		/// Fades out the fail graphic and the sorry text, then reverses the dim fade after a 0.2
		/// second delay. The OK button appears and scales in only when the dim fade has finished.
		/// EventDelegate.Set replaces any callback left on the dim tween.
		/// </summary>
		private void EndSuperAnimFail()
		{
			TweenAlpha bonusFailTA = _bonusFail.GetComponent<TweenAlpha>();
			bonusFailTA.PlayForward();
			
			TweenAlpha bonusSorryText = _bonusSorryText.GetComponent<TweenAlpha>();
			bonusSorryText.ResetToBeginning();
			bonusSorryText.duration = 0.5f;
			bonusSorryText.PlayReverse();
			
			TweenAlpha bonusDimTA = _bonusDim.GetComponent<TweenAlpha>();
			bonusDimTA.ResetToBeginning();
			bonusDimTA.delay = 0.2f;
			EventDelegate.Set(bonusDimTA.onFinished, delegate() {
				bonusDimTA.onFinished.Clear();

				_superOkButton.SetActive(true);
				_superOkButton.GetComponent<TweenScale>().PlayForward();
			});
			bonusDimTA.PlayReverse();
		}

		/// <summary>
		/// Reveals the bonus pet in the same two ways as SetPetInfo: a power-up showing Lv.1 and
		/// the gained level minus one, or a new-pet label tween. Both paths end in
		/// EndSuperAnimPetInfo. The power-up path gets there through the EndPowerUpAnim event,
		/// since _productID stays TP005. The new-pet path gets there through the tween's finish
		/// callback.
		/// </summary>
		private void ShowSuperAnimPetInfo()
		{
			_bonusPetInfoAnim.gameObject.SetActive(true);
			// Both callers check for seven pets first, so this is the seventh entry, matching the
			// bonus slot at index 6.
			UserPet userPet = _gainUserPets[_gainUserPets.Count - 1];
			if(userPet != null)
			{
				AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_super_result_bonus", false);
				
				var pet = PetInspector.instance.GetPetInfo(userPet.friendId, true);
				if(pet != null)
				{
					_bonusPetInfoGrade.spriteName = PetInspector.instance.GetGradeSpriteName(userPet.friendId, false);
					_bonusPetInfoName.text = ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
					_bonusPetInfoIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.friendId);
					_bonusPetInfoIcon.MakePixelPerfect();
					
					
					if (pet.grade == FRIEND_GRADE.FOUR)
					{
						_bonusPetInfoRareIcon.SetActive(true);
					}
					else
					{
						_bonusPetInfoRareIcon.SetActive(false);
					}
					
					if (userPet.level > 1)
					{
						// 이미 보유한 펫이다.
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_upgrade_pet_on", false);
						
						_bonusPetInfoPowerUp.SetActive(true);
						_bonusPetInfoLevel.text = "Lv.1";
						_bonusPetInfoPowerUpGainPetLevel.text = string.Format("Lv.{0}", userPet.level - 1);
						_bonusPetInfoPowerUpGainPetIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.friendId);
						_bonusPetInfoAnim.enabled = true;
						_bonusPetInfoAnim.Play("PetSpinPowerUp");
					}
					else
					{
						// 처음으로 획득한 펫이다.
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_new_pet_on", false);
						
						_bonusPetInfoNewPet.SetActive(true);
						_bonusPetInfoLevel.text = string.Format("Lv.{0}", userPet.level);
						
						TweenScale tweenScale = _bonusPetInfoNewPetText.AddComponent<TweenScale>();
						tweenScale.from = new Vector3(2f, 2f, 1f);
						tweenScale.to = Vector3.one;
						tweenScale.duration = 0.9f;
						tweenScale.method = UITweener.Method.BounceIn;
						EventDelegate.Set(tweenScale.onFinished, delegate(){
							tweenScale.onFinished.Clear();
 
							// The animator is enabled before EndSuperAnimPetInfo so the later Play
							// call in ShowBonusLastMove can run its clip.
							_bonusPetInfoAnim.enabled = true;
							EndSuperAnimPetInfo();
						});
						tweenScale.PlayForward();
						
						_bonusPetInfoIcon.GetComponent<TweenScale>().PlayForward();
					}
					
					// 펫의 알파 트위닝
					TweenAlpha ta = _bonusPetInfoIcon.GetComponent<TweenAlpha>();
					// Resetting before PlayForward restarts each fade from its start value, even
					// if the tween ran before.
					ta.ResetToBeginning();
					ta.PlayForward();
					
					// 뒤의 빛 알파 트위닝
					TweenAlpha ta1 = _bonusPetInfo.transform.Find("Effect/Light/Light1").GetComponent<TweenAlpha>();
					ta1.ResetToBeginning();
					ta1.PlayForward();
					
					// 뒤의 태양 알파 트위닝
					TweenAlpha ta2 = _bonusPetInfo.transform.Find("Effect/Light/Light2").GetComponent<TweenAlpha>();
					ta2.ResetToBeginning();
					ta2.PlayForward();
					
					if (pet.grade == FRIEND_GRADE.FOUR)
					{
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("result_global_ranking", false);
					}
					else
					{
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("summon_basic", false);
					}
				}
			}

			TweenPosition bonusPetTextTP = _bonusPetText.GetComponent<TweenPosition>();
			bonusPetTextTP.PlayForward();

			// The description now counts the bonus pet: 6 + 1 gives 7.
			_getPetDesc.text = string.Format(ScriptLocalization.Get("Text.Pet.Spin.SuperPremium.GetDesc"), SUPER_PREMIUM_PET_COUNT + SUPER_PREMIUM_PET_BONUS_COUNT);
		}

		/// <summary>
		/// Reached from the new-pet tween or the EndPowerUpAnim event. It waits 0.5 seconds before
		/// the last move.
		/// </summary>
		private void EndSuperAnimPetInfo()
		{
			Invoke("ShowBonusLastMove", 0.5f);
		}

		/// <summary>
		/// Plays the last-move clip on the bonus info and runs the TweenPosition of the slot at
		/// Count - 2, which is index 5, the sixth numbered slot. The clip's
		/// ShowBonusLastMoveHideDim and EndBonusLastMove events finish the sequence.
		/// </summary>
		private void ShowBonusLastMove()
		{
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("petspin_super_result_last_move", false);

			_bonusPetInfoAnim.Play("PetSpinBonusLastMove");

			GameObject go = _superPetInfos[_superPetInfos.Count - 2];
			if(go != null)
			{
				go.GetComponent<TweenPosition>().PlayForward();
			}
		}
		
		/// <summary>
		/// Hides the bonus text and fades the dim out after a 0.2 second delay. No finish callback
		/// is set here, so on this path the OK button comes from EndBonusLastMove.
		/// </summary>
		private void ShowBonusLastMoveHideDim()
		{
			_bonusPetText.SetActive(false);
			
			TweenAlpha bonusDimTA = _bonusDim.GetComponent<TweenAlpha>();
			bonusDimTA.ResetToBeginning();
			bonusDimTA.delay = 0.2f;
			bonusDimTA.PlayReverse();
		}

		/// <summary>
		/// Moves the bonus pet from the overlay to the grid: the overlay info is hidden, and the
		/// last slot, index 6, is shown and faded in.
		/// </summary>
		private void EndBonusLastMove()
		{
			_bonusPetInfoAnim.gameObject.SetActive(false);

			_superPetInfos[_superPetInfos.Count - 1].SetActive(true);
			TweenAlpha ta = _superPetInfos[_superPetInfos.Count - 1].GetComponent<TweenAlpha>();
			ta.PlayForward();

			//슈퍼 프리미엄 뽑기 6회차에서 펫보너스가 같이 업데이트 된 경우 펫 이름 텍스트 미업데이트 수정 1/2
			var _bonusPet = PetInspector.instance.GetPetInfo(_gainUserPets[_gainUserPets.Count - 1].friendId, true);
			if (_bonusPet != null)
			{
				UILabel lbPetName = _superPetInfos[_superPetInfos.Count - 1].transform.Find("Name").GetComponent<UILabel>();
				lbPetName.text = ScriptLocalization.Get("Text.Pet." + _bonusPet.friendId + ".Name");
			}
			
			// This is the end of the bonus success path, which is the only place the OK button
			// appears once a bonus pet was gained.
			_superOkButton.SetActive(true);
			_superOkButton.GetComponent<TweenScale>().PlayForward();
		}
		
		/// <summary>
		/// Runs on EndPowerUpAnim for the single result and turns on the power-up heart that
		/// SetActiveStatus hid.
		/// </summary>
		private void ShowHeartParticle()
		{
			_resultPowerUpHeart.SetActive(true);
		}

        #region ├ Event Methods

		/// <summary>
		/// A single dispatcher for every AnimationEventReceiver subscribed in GetRefObject. The
		/// clip's string parameter picks the step, and names not listed are ignored, so a renamed
		/// clip event simply does nothing here.
		/// </summary>
		private void OnAnimationTrigger(AnimationEvent e)
		{
			switch (e.stringParameter)
			{
				case "PlayWoodAnim":
					PlayWoodAnim();
					break;
				case "StopWoodAnim":
					StopWoodAnim();
					break;
				case "PowerUpPetLevel":
					PowerUpPetLevel();
					break;
				case "ShootBonusEgg":
					ShowSuperAnimBonusEgg();
					break;
				// 사용하지 않음
				case "EndSuperAnimBonusSpin":
					EndSuperAnimBonusSpin();
					break;
				case "EndSuperAnimEggBreak":
					EndSuperAnimEggBreak();
					break;
				case "ShowSuperAnimPetInfo":
					// Repeats the seven-pet test used by ShowSuperAnimEggBreak.
					if (_gainUserPets.Count == 7)
						ShowSuperAnimPetInfo();
					else
						ShowSuperAnimFail();
					break;
				case "ShowTutuFun":
					ShowTutuFun();
					break;
				case "EndSuperAnimFail":
					EndSuperAnimFail();
					break;
				case "EndPowerUpAnim":
				{
					// EndPowerUpAnim comes from either the single result animator or the bonus
					// info animator. _productID tells them apart, because only the grid path keeps
					// TP005.
					if (_productID != "TP005")
					{
						ShowHeartParticle();
						SetRetryButtonEnabled(true);
					}
					else
					{
						EndSuperAnimPetInfo();
					}
				}
					break;
				case "ShowBonusLastMoveHideDim":
					ShowBonusLastMoveHideDim();
					break;
				case "EndBonusLastMove":
					EndBonusLastMove();
					break;
			}
		}

		/// <summary>
		/// 이미 갖고 있는 펫인지 체크
		/// </summary>
		/// <returns><c>true</c>, 이미 갖고 있는 펫일 때, <c>false</c>처음으로 얻은 펫일 때 <c>false</c>.</returns>
		/// <param name="gainUserPet">Gain user pet.</param>
		private bool CheckAlreadyOwned(UserPet gainUserPet)
		{
			// A null or empty owned list counts as not owned. Otherwise it scans the list and
			// returns true on the first matching friendId; levels are not compared.
			if (LineGameManager.instance.GetUser().ownPets == null ||
			   LineGameManager.instance.GetUser().ownPets.Count == 0)
			{
				return false;
			}

			for (int i = 0; i < LineGameManager.instance.GetUser().ownPets.Count; i++)
			{
				if (LineGameManager.instance.GetUser().ownPets[i].friendId == gainUserPet.friendId)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 닫기
		/// </summary>
		private void Close()
		{
			// Returns to PetShopLayer, hiding one previous layer and forwarding the stored flag.
			// This is the path SetPetInfo takes when the first gained pet is null.
			SceneManager.instance.ShowLayer("PetShopLayer", SceneManager.HidePrevLayerType.ONE, _isCalledStageReady);
		}

        #endregion
    }
}
