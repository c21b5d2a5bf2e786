/*
 * Plays the pet-spin reveal and hands the pets it gets from the server on to the result layer.
 * Initialize reads a product ID and a stage-ready flag, and the ID picks one of two paths: "TP005"
 * runs the super spin with six eggs, and every other ID runs the single-egg spin. Both paths send
 * an async API request and keep animating until its callback fills _gainUserPets, which they poll.
 * The super spin is chained through Animator events sent to OnAnimationTrigger, tween finish
 * callbacks and Invoke delays, all sharing the _eggIndex cursor. Any API error goes back to
 * PetShopLayer through Close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class PetSpinLayer : WindowBase
	{
		private const int SUPER_PREMIUM_PET_COUNT = 6;

		private GameObject _spin;
		private GameObject _nest;
		private GameObject _ground;
		private GameObject _flower;
		private GameObject _egg;
		private GameObject _eggLight;
		private GameObject _normalEgg;
		private GameObject _premiumEgg;
		private GameObject _normalEggLight;
		private GameObject _premiumEggLight;
		private GameObject _panda;
		private GameObject _master;
		private GameObject _title;
		private GameObject _light1;
		private GameObject _spinBlast;
		private GameObject _whiteDim;
		private ParticleSystem _particleBeforeResult1;
		private ParticleSystem _particleBeforeResult2;
		/// <summary>
		/// Intro objects in a fixed order: nest, egg, panda, master, title. The entry delays in
		/// SetPositionAnim and the exit offsets in ShowResultAnim are indexed in this same order.
		/// </summary>
		private GameObject[] obj = new GameObject[5];
		private Vector3[] pos = new Vector3[5];
		private TweenPosition[] tp = new TweenPosition[5];
		private TweenRotation[] tr = new TweenRotation[7];

		private PetSkillDescriptionPanel _panelSkills;

		private GameObject _superSpin;
		private Animator _superSpinAnim;
		private Animator _machineAnim;
		private Animator _eggDishAnim;
		private GameObject[] _smokes = new GameObject[4];
		private GameObject _eggBreak;

		/// <summary>
		/// One egg and one pet slot per super-spin pet. Index 5 holds the object named "Egg6",
		/// which gets the platinum sound and effects.
		/// </summary>
		private GameObject[] _eggs = new GameObject[6];
		private GameObject[] _pets = new GameObject[6];

		/// <summary>
		/// Each list starts with one template lamp found in the scene, and SetSideBarLamps adds the
		/// clones.
		/// </summary>
		private List<UISprite> _sideBarLamps1 = new List<UISprite>();
		private List<UISprite> _sideBarLamps2 = new List<UISprite>();

		/// <summary>
		/// Cursor into _eggs, _pets and _gainUserPets. ShootEgg moves it up as the machine launches
		/// eggs, StartSuperSpin sets it back to 0, and ShowSuperAnimPetMove moves it up once per
		/// revealed pet.
		/// </summary>
		private int _eggIndex;

		private GameObject _petInfo;
		private Animator _petInfoAnim;
		private UITexture _petInfoIcon;
		private UILabel _petInfoName;
		private UISprite _petInfoGrade;
		private UILabel _petInfoLevel;
		private GameObject _petInfoNewPet;
		private GameObject _petInfoNewPetText;
		private GameObject _petInfoPowerUp;
		private UITexture _petInfoPowerUpGainPetIcon;
		private UILabel _petInfoPowerUpGainPetLevel;
		private GameObject _petInfoRareIcon;

		private GameObject _skipButton;
		private GameObject _superSpinReadyText;

		private TweenRotation360 _wood1TR;
		private TweenRotation360 _wood2TR;

		private string _productID;
		/// <summary>
		/// Stays null until the spin request succeeds. Both animation paths wait on it, and it is
		/// passed unchanged to PetSpinResultLayer.
		/// </summary>
		private List<UserPet> _gainUserPets;

		private bool _isCalledStageReady;

		private bool _isSkip;
		
		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			// param[0] must be the product ID string and param[1] the bool stage-ready flag, or
			// these casts throw.
			_productID = (string)param[0];
			_isCalledStageReady = (bool)param[1];

			Show();
		}

		protected override void GetRefObject()
		{
			// 일반 페팟, 프리미엄 페팟 공통
			_spin = transform.Find("Spin").gameObject;
			_nest = _spin.transform.Find("Background/Nest").gameObject;
			_ground = _spin.transform.Find("Background/Ground").gameObject;
			_flower = _spin.transform.Find("Background/Flower").gameObject;
			_normalEgg = _spin.transform.Find("Normal_Egg").gameObject;
			_premiumEgg = _spin.transform.Find("Premium_Egg").gameObject;
			_normalEggLight = _spin.transform.Find("Normal_Eff_Light").gameObject;
			_premiumEggLight = _spin.transform.Find("Premium_Eff_Light").gameObject;
			_panda = _spin.transform.Find("Panda").gameObject;
			_master = _spin.transform.Find("Master").gameObject;
			_title = _spin.transform.Find("Title").gameObject;
			_light1 = _spin.transform.Find("Light1").gameObject;
			_spinBlast = _spin.transform.Find("Blast").gameObject;
			_particleBeforeResult1 = _spin.transform.Find("ParticleBeforeResult/Particle1").GetComponent<ParticleSystem>();
			_particleBeforeResult2 = _spin.transform.Find("ParticleBeforeResult/Particle2").GetComponent<ParticleSystem>();
			_whiteDim = transform.Find("WhiteDim").gameObject;

			// 프리미엄 페팟 60개 전용
			_superSpin = transform.Find("EventSpin").gameObject;
			_superSpinAnim = transform.Find("EventSpin").GetComponent<Animator>();

			// Both this Animator and _petInfoAnim send their animation events to
			// OnAnimationTrigger, which is how the super-spin timeline moves forward.
			_machineAnim = _superSpin.transform.Find("Content/Machine").GetComponent<Animator>();

			_eggDishAnim = _superSpin.transform.Find("Content/EggDishs").GetComponent<Animator>();

			// SUPER_PREMIUM_PET_COUNT - 2 gives 4 smoke objects, which matches the size of
			// _smokes.
			for (int i = 0; i < SUPER_PREMIUM_PET_COUNT - 2; i++)
			{
				_smokes[i] = _superSpin.transform.Find("Content/Machine/Smokes/Smoke" + (i + 1)).gameObject;
			}
			for (int i = 0; i < SUPER_PREMIUM_PET_COUNT; i++)
			{ // Eggs는 6개
				_eggs[i] = _superSpin.transform.Find("Content/Eggs/Egg" + (i + 1)).gameObject;
			}

			_eggBreak = _superSpin.transform.Find("Content/EggBreak").gameObject;

			_petInfo = _superSpin.transform.Find("Content/PetInfo").gameObject;
			_petInfoAnim = _superSpin.transform.Find("Content/PetInfo").GetComponent<Animator>();
			_petInfoIcon = _superSpin.transform.Find("Content/PetInfo/Pet/Icon").GetComponent<UITexture>();
			_petInfoName = _superSpin.transform.Find("Content/PetInfo/Name").GetComponent<UILabel>();
			_petInfoGrade = _superSpin.transform.Find("Content/PetInfo/Grade").GetComponent<UISprite>();
			_petInfoLevel = _superSpin.transform.Find("Content/PetInfo/Pet/Level").GetComponent<UILabel>();
			_petInfoNewPet = _superSpin.transform.Find("Content/PetInfo/Effect/NewPet").gameObject;
			_petInfoNewPetText = _superSpin.transform.Find("Content/PetInfo/Effect/NewPet/NewPetText").gameObject;
			_petInfoPowerUp = _superSpin.transform.Find("Content/PetInfo/Effect/PowerUp").gameObject;
			_petInfoPowerUpGainPetIcon = _superSpin.transform.Find("Content/PetInfo/Effect/PowerUp/GainPet/GainPetIcon").GetComponent<UITexture>();
			_petInfoPowerUpGainPetLevel = _superSpin.transform.Find("Content/PetInfo/Effect/PowerUp/GainPet/GainPetLevel").GetComponent<UILabel>();
			_petInfoRareIcon = _superSpin.transform.Find("Content/PetInfo/Effect/SpRare").gameObject;
			_petInfoAnim.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			for (int i = 0; i < SUPER_PREMIUM_PET_COUNT; i++)
			{
				_pets[i] = _superSpin.transform.Find("Content/Pets/Pet" + (i + 1)).gameObject;
			}

			_skipButton = _superSpin.transform.Find("Content/SkipButton").gameObject;
			_superSpinReadyText = _superSpin.transform.Find("Content/ReadyText").gameObject;

			_panelSkills = _superSpin.transform.Find("Skill").gameObject.AddComponent<PetSkillDescriptionPanel>();
			_machineAnim.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;

			_sideBarLamps1.Add(_superSpin.transform.Find("Background/SideBar1/Lamp").GetComponent<UISprite>());
			_sideBarLamps2.Add(_superSpin.transform.Find("Background/SideBar2/Lamp").GetComponent<UISprite>());

			_wood1TR = _superSpin.transform.Find("Title/Wood1").GetComponent<TweenRotation360>();
			_wood2TR = _superSpin.transform.Find("Title/Wood2").GetComponent<TweenRotation360>();
		}

		/// <summary>
		/// Starts every effect and result element hidden and leaves the ready text showing until
		/// StartSuperSpin hides it.
		/// </summary>
		protected override void SetActiveStatus()
		{
			_normalEgg.SetActive(false);
			_premiumEgg.SetActive(false);
			_normalEggLight.SetActive(false);
			_premiumEggLight.SetActive(false);
			_light1.SetActive(false);
			_spinBlast.SetActive(false);
			_whiteDim.SetActive(false);

			_eggBreak.SetActive(false);
			_petInfo.SetActive(false);

			_petInfoNewPet.SetActive(false);
			_petInfoPowerUp.SetActive(false);
			_petInfoRareIcon.SetActive(false);

			_skipButton.SetActive(false);
			_superSpinReadyText.SetActive(true);
		}

		private void Show()
		{
			Show(null, false);

			// Only "TP005" takes the super-spin path. Every other ID plays the single-egg
			// animation.
			if (_productID != "TP005")
			{
				InitAnim();
				StartCoroutine(ShowPetSpinAnim());
			}
			else
			{
				InitSuperAnim();
				// The request is sent while the ready animation is already playing, so the network
				// wait overlaps the intro.
				GetSuperPetSpin();
			}
		}

		private void InitAnim()
		{
			_spin.SetActive(true);
			_superSpin.SetActive(false);

			// TP001 and TP004 are the two IDs that GetPetSpin sends with premiumSpin set to true,
			// so they use the premium egg and glow.
			if (_productID == "TP001" || _productID == "TP004")
			{
				_egg = _premiumEgg;
				_eggLight = _premiumEggLight;
			}
			else
			{
				_egg = _normalEgg;
				_eggLight = _normalEggLight;
			}
			_egg.SetActive(true);

			obj[0] = _nest;
			obj[1] = _egg;
			obj[2] = _panda;
			obj[3] = _master;
			obj[4] = _title;

			// Each object's resting position is saved in pos, and the object is then moved 1000
			// units up so that SetPositionAnim can drop it back into place.
			for (int i = 0; i < obj.Length; i++)
			{
				obj[i].SetActive(true);
				pos[i] = obj[i].transform.localPosition;
				obj[i].transform.localPosition = new Vector3(pos[i].x, 1000 + pos[i].y, 0);
			}
		}

		/// <summary>
		/// Runs the single-egg sequence in order: drop-in, start the request, loop until the result
		/// arrives, play the burst, then open the result layer.
		/// </summary>
		private IEnumerator ShowPetSpinAnim()
		{
			yield return StartCoroutine(SetPositionAnim());

			GetPetSpin();

			yield return StartCoroutine(ShowSpinAnim());

			yield return StartCoroutine(ShowResultAnim());

			ShowPetSpinResultLayer();
		}

		/// <summary>
		/// Each object drops over 0.2s with a delay of 0.1s × i, so the title (i = 4) starts at
		/// 0.4s and lands at 0.6s, which is the wait below.
		/// </summary>
		private IEnumerator SetPositionAnim()
		{
			for (int i = 0; i < obj.Length; i++)
			{
				tp[i] = obj[i].GetComponent<TweenPosition>();
				tp[i].from = new Vector3(pos[i].x, 1000 + pos[i].y, 0);
				tp[i].to = new Vector3(pos[i].x, pos[i].y, 0);
				tp[i].duration = 0.2f;
				tp[i].delay = 0.1f * i;
				tp[i].method = UITweener.Method.EaseOut;
				tp[i].PlayForward();
			}
			yield return new WaitForSeconds(0.6f);
		}

		/// <summary>
		/// Maps the product ID to an endpoint and a premium flag: TP002 and TP001 use PetSpin with
		/// false and true, and TP003 and TP004 use PetSpinRetry with false and true. The callback
		/// only stores the pets, because ShowSpinAnim is polling for them.
		/// </summary>
		private void GetPetSpin()
		{
			if (_productID == "TP002")
			{
				System.Collections.Hashtable param = new System.Collections.Hashtable();
				param.Add("premiumSpin", false);
				ApiRequest.PetSpin(param).Call(result =>
				{
					_gainUserPets = result.newFriends;
				}, apiErrorType =>
				{
					Close();
				});
			}
			else if (_productID == "TP001")
			{
				System.Collections.Hashtable param = new System.Collections.Hashtable();
				param.Add("premiumSpin", true);
				ApiRequest.PetSpin(param).Call(result =>
				{
					_gainUserPets = result.newFriends;
				}, apiErrorType =>
				{
					Close();
				});
			}
			else if (_productID == "TP003")
			{
				System.Collections.Hashtable param = new System.Collections.Hashtable();
				param.Add("premiumSpin", false);
				ApiRequest.PetSpinRetry(param).Call(result =>
				{
					_gainUserPets = result.newFriends;
				}, apiErrorType =>
				{
					Close();
				});
			}
			else if (_productID == "TP004")
			{
				System.Collections.Hashtable param = new System.Collections.Hashtable();
				param.Add("premiumSpin", true);
				ApiRequest.PetSpinRetry(param).Call(result =>
				{
					_gainUserPets = result.newFriends;
				}, apiErrorType =>
				{
					Close();
				});
			}
		}

		/// <summary>
		/// Swaps the panda and master frames every 0.2s until the pets have arrived.
		/// </summary>
		private IEnumerator ShowSpinAnim()
		{
			SoundManager.instance.PlaySound("summon_loading", false);

			int index = 0;
			int minPlayTime = 0;

			string[] pandaImage = new string[] { "psm_pd_ani_02", "psm_pd_ani_01" };
			string[] masterImage = new string[] { "psm_pd_ani_03", "psm_pd_ani_04" };

			_light1.SetActive(true);
			_eggLight.SetActive(true);

			_light1.GetComponent<TweenRotation360>().PlayForward();
			_eggLight.GetComponent<TweenAlpha>().PlayForward();

			// The loop runs until the pets are present, at least 8 frames have played and index is
			// 0. With a fast reply, 8 toggles take 1.6s and leave index at 0. If one frame ends
			// with index 1, one more frame runs, so the loop always stops with frame 0 showing.
			while (null == _gainUserPets || _gainUserPets.Count == 0 || (index == 1 || minPlayTime < 8))
			{
				index = (index + 1) % 2;
				minPlayTime++;
				_panda.transform.Find("Head").GetComponent<UISprite>().spriteName = pandaImage[index];
				_master.transform.Find("Body").GetComponent<UISprite>().spriteName = masterImage[index];

				yield return new WaitForSeconds(0.2f);
			}
		}

		private IEnumerator ShowResultAnim()
		{
			SoundManager.instance.StopSound("summon_loading");
			SoundManager.instance.PlaySound("summon_boom", false);

			_egg.transform.Find("Oops").gameObject.SetActive(true);
			_panda.transform.Find("Oops").gameObject.SetActive(true);
			_master.transform.Find("Oops").gameObject.SetActive(true);

			// panda oops 위치 조정
			if (string.Equals(_panda.transform.Find("Head").GetComponent<UISprite>().spriteName, "psm_pd_ani_01"))
			{
				_panda.transform.Find("Oops").transform.localPosition = new Vector3(40, -30, 0);
			}
			else
			{
				_panda.transform.Find("Oops").transform.localPosition = new Vector3(40, -40, 0);
			}

			_light1.GetComponent<TweenRotation360>().enabled = false;
			_eggLight.GetComponent<TweenAlpha>().enabled = false;
			yield return new WaitForSeconds(0.5f);

			if (null != _particleBeforeResult1)
			{
				_particleBeforeResult1.Stop(true);
			}
			if (null != _particleBeforeResult2)
			{
				_particleBeforeResult2.Stop(true);
			}
			// Add appends to the finish list. The callback hides Light1 and rewinds its scale
			// tween after it plays once.
			EventDelegate.Add(_light1.GetComponent<TweenScale>().onFinished, new EventDelegate.Callback(() =>
			{
				_light1.GetComponent<TweenScale>().enabled = false;
				_light1.GetComponent<TweenScale>().ResetToBeginning();
				_light1.SetActive(false);
			}));
			_light1.GetComponent<TweenScale>().PlayForward();

			_title.SetActive(false);
			_eggLight.SetActive(false);
			_egg.transform.Find("Oops").gameObject.SetActive(false);

			// Exit offsets use the obj order: the nest drops 100, the egg stays where it is, the
			// panda moves 500 left and 100 up, and the master moves 500 right and 100 up. The
			// title is already hidden.
			float[] toX = new float[] { 0, 0, -500, 500, 0 };
			float[] toY = new float[] { -100, 0, 100, 100, 0 };
			for (int i = 0; i < obj.Length; i++)
			{
				// These tweens are reused from the drop-in, so each one is rewound and given new
				// endpoints, a new duration, no delay and linear easing.
				tp[i].ResetToBeginning();
				tp[i].from = new Vector3(pos[i].x, pos[i].y, 0);
				tp[i].to = new Vector3(pos[i].x + toX[i], pos[i].y + toY[i], 0);
				tp[i].duration = 0.5f;
				tp[i].delay = 0;
				tp[i].method = UITweener.Method.Linear;
				tp[i].PlayForward();
			}

			_nest.GetComponent<TweenRotation360>().PlayForward();
			_nest.GetComponent<TweenScale>().PlayForward();
			_nest.GetComponent<TweenAlpha>().PlayForward();
			_ground.GetComponent<TweenAlpha>().PlayForward();
			_flower.SetActive(false);

			foreach (var tw in _egg.GetComponentsInChildren<UITweener>())
			{
				tw.PlayForward();
			}

			_panda.GetComponent<TweenRotation360>().PlayForward();
			_panda.GetComponent<TweenScale>().PlayForward();
			foreach (var ta in _panda.GetComponentsInChildren<TweenAlpha>())
			{
				ta.PlayForward();
			}

			_master.GetComponent<TweenRotation360>().PlayForward();
			_master.GetComponent<TweenScale>().PlayForward();
			foreach (var ta in _master.GetComponentsInChildren<TweenAlpha>())
			{
				ta.PlayForward();
			}

			// Blast and white flash timing: blast at 0s, flash at 0.3s, blast off at 1.3s, flash
			// fades back from 1.9s and is hidden at 2.5s. Counting the first 0.5s wait, the
			// coroutine takes 3.0s.
			_spinBlast.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			_whiteDim.SetActive(true);
			yield return new WaitForSeconds(1f);
			_spinBlast.SetActive(false);

			yield return new WaitForSeconds(0.6f);
			_whiteDim.GetComponent<TweenAlpha>().PlayReverse();
			yield return new WaitForSeconds(0.6f);
			_whiteDim.SetActive(false);
		}

		private void InitSuperAnim()
		{
			_spin.SetActive(false);
			_superSpin.SetActive(true);

			// The skill panel is set up with no pet until the first reveal passes a friend ID.
			_panelSkills.Init(null, 3);

			ShowSuperAnimReady();
		}

		private void GetSuperPetSpin()
		{
			ApiRequest.PetSpinSuper().Call(result =>
			{
				_gainUserPets = result.newFriends;
			}, apiErrorType =>
			{
				Close();
			});
		}

		/// <summary>
		/// Turning on the machine and dish animators starts their timelines, whose events
		/// (PlayWoodAnim, ShootEgg, EndSuperAnimReady) reach OnAnimationTrigger.
		/// </summary>
		private void ShowSuperAnimReady()
		{
			SetSideBarLamps();
			StartCoroutine(UpdateSideBarLamps());

			_machineAnim.enabled = true;
			_eggDishAnim.enabled = true;
		}

		private void EndSuperAnimReady()
		{
			StartCoroutine(StartSuperSpin());
		}

		private void SetSideBarLamps()
		{
			// Adds 13 clones per side bar, spaced 58 units apart from y = 317 (i = 1) down to y =
			// -379 (i = 13), so each list holds 14 lamps including the template.
			for (int i = 1; i < 14; i++)
			{
				UISprite l1 = Instantiate(_sideBarLamps1[0]) as UISprite;
				l1.transform.parent = _sideBarLamps1[0].transform.parent;
				l1.transform.localPosition = new Vector3(_sideBarLamps1[0].transform.localPosition.x, 375 - (58 * i), 0);
				l1.transform.localScale = new Vector3(1, 1, 1);
				_sideBarLamps1.Add(l1);

				UISprite l2 = Instantiate(_sideBarLamps2[0]) as UISprite;
				l2.transform.parent = _sideBarLamps2[0].transform.parent;
				l2.transform.localPosition = new Vector3(_sideBarLamps2[0].transform.localPosition.x, 375 - (58 * i), 0);
				l2.transform.localScale = new Vector3(1, 1, 1);
				_sideBarLamps2.Add(l2);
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
		/// Runs until the coroutine is stopped. Even and odd lamps show opposite sprites, the
		/// second bar is the inverse of the first, and all of them flip every 0.2s.
		/// </summary>
		private IEnumerator UpdateSideBarLamps()
		{
			bool isLamp = true;
			while (true)
			{
				for (int i = 0; i < _sideBarLamps1.Count; i++)
				{
					if (i % 2 == 0)
					{
						_sideBarLamps1[i].spriteName = isLamp ? "superpremium_sidebar_lamp_01" : "superpremium_sidebar_lamp_02";
						_sideBarLamps2[i].spriteName = isLamp ? "superpremium_sidebar_lamp_02" : "superpremium_sidebar_lamp_01";
					}
					else
					{
						_sideBarLamps1[i].spriteName = isLamp ? "superpremium_sidebar_lamp_02" : "superpremium_sidebar_lamp_01";
						_sideBarLamps2[i].spriteName = isLamp ? "superpremium_sidebar_lamp_01" : "superpremium_sidebar_lamp_02";
					}
				}
				isLamp = !isLamp;
				yield return new WaitForSeconds(0.2f);
			}
		}

		/// <summary>
		/// Called by a power-up animation event, after ShowSuperAnimPetInfo first showed "Lv.1". It
		/// sets the pet's real level and pops the label with its scale tween.
		/// </summary>
		private void PowerUpPetLevel()
		{
			_petInfoLevel.text = string.Format("Lv.{0}", _gainUserPets[_eggIndex].level);
			_petInfoLevel.GetComponent<TweenScale>().ResetToBeginning();
			_petInfoLevel.GetComponent<TweenScale>().PlayForward();
		}

		/// <summary>
		/// Each ShootEgg event drops the next egg from y = 450 to 0 in 0.5s, then squashes it to
		/// (0.45, 0.35) over 0.15s and plays the squash back in reverse, and moves _eggIndex up by
		/// one. A seventh shot runs past _eggs and closes the layer.
		/// </summary>
		private void ShootEgg()
		{
			try
			{
				GameObject egg = _eggs[_eggIndex];
				if (egg != null)
				{
					if (egg.name == "Egg6")
					{
						SoundManager.instance.PlaySound("petspin_super_shootegg_platinum", false);
					}
					else
					{
						SoundManager.instance.PlaySound("petspin_super_shootegg_normal", false);
					}

					egg.SetActive(true);

					TweenPosition eggTP = egg.GetComponent<TweenPosition>();
					eggTP.from = new Vector3(egg.transform.localPosition.x, 450, 0);
					eggTP.to = new Vector3(egg.transform.localPosition.x, 0, 0);
					eggTP.duration = 0.5f;
					// Set replaces any earlier finish callbacks, so each egg has only its own
					// landing squash.
					EventDelegate.Set(eggTP.onFinished, new EventDelegate.Callback(() =>
					{
						if (eggTP.gameObject.name == "Egg6")
						{
							eggTP.transform.Find("Particle").gameObject.SetActive(false);
						}

						TweenScale eggTS = egg.GetComponent<TweenScale>();
						eggTS.ResetToBeginning();
						eggTS.from = new Vector3(0.4f, 0.4f, 1f);
						eggTS.to = new Vector3(0.45f, 0.35f, 1f);
						eggTS.duration = 0.15f;
						EventDelegate.Set(eggTS.onFinished, new EventDelegate.Callback(() =>
						{
							// The callback is cleared before PlayReverse so that the reverse play
							// does not trigger the squash again.
							eggTS.onFinished.Clear();
							eggTS.ResetToBeginning();
							eggTS.PlayReverse();
						}));
						eggTS.PlayForward();
					}));
					eggTP.PlayForward();

					_eggIndex += 1;
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				Close();
			}
		}

		private void ShowSmokes()
		{
			// Plays all 4 smoke puffs from their start. Each puff hides itself when its position
			// tween finishes.
			for (int i = 0; i < SUPER_PREMIUM_PET_COUNT - 2; i++)
			{
				_smokes[i].SetActive(true);

				TweenScale ts = _smokes[i].GetComponent<TweenScale>();
				TweenPosition tp = _smokes[i].GetComponent<TweenPosition>();
				TweenAlpha ta = _smokes[i].GetComponent<TweenAlpha>();

				ts.ResetToBeginning();
				tp.ResetToBeginning();
				ta.ResetToBeginning();

				EventDelegate.Set(tp.onFinished, new EventDelegate.Callback(() =>
				{
					tp.onFinished.Clear();
					tp.gameObject.SetActive(false);
				}));

				ts.PlayForward();
				tp.PlayForward();
				ta.PlayForward();
			}
		}

		/// <summary>
		/// The server reply can arrive after the ready animation ends, so this waits in 0.2s steps,
		/// then moves the cursor from the shooting count back to the first egg.
		/// </summary>
		private IEnumerator StartSuperSpin()
		{
			while (_gainUserPets == null || _gainUserPets.Count == 0)
			{
				yield return new WaitForSeconds(0.2f);
			}
			_eggIndex = 0;

			if (_superSpinReadyText.activeSelf)
			{
				_superSpinReadyText.SetActive(false);
			}

			MoveEgg();
		}

		/// <summary>
		/// Moves the current egg to (0, 180) and scales it from 0.4 to 1 over 0.3s, then breaks it
		/// 0.3s after the scale ends. The shoot-phase finish callback on the position tween is
		/// cleared first so that it does not fire again.
		/// </summary>
		private void MoveEgg()
		{
			try
			{
				GameObject egg = _eggs[_eggIndex];
				if (egg != null)
				{
					TweenPosition eggTP = egg.GetComponent<TweenPosition>();
					eggTP.onFinished.Clear();
					eggTP.ResetToBeginning();
					eggTP.from = new Vector3(egg.transform.localPosition.x, 0, 0);
					eggTP.to = new Vector3(0, 180, 0);
					eggTP.duration = 0.3f;
					eggTP.method = UITweener.Method.EaseOut;

					TweenScale eggTS = egg.GetComponent<TweenScale>();
					eggTS.ResetToBeginning();
					eggTS.from = new Vector3(0.4f, 0.4f, 1f);
					eggTS.to = new Vector3(1, 1, 1f);
					eggTS.duration = 0.3f;
					EventDelegate.Set(eggTS.onFinished, new EventDelegate.Callback(() =>
					{
						Invoke("ShowSuperAnimEggBreak", 0.3f);
					}));

					eggTP.PlayForward();
					eggTS.PlayForward();
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				Close();
			}
		}

		/// <summary>
		/// Swaps the egg for the break effect (Platinum for Egg6, Normal for the others). The pet
		/// card appears at 0.5s, and the effect is cleared at 1s.
		/// </summary>
		private void ShowSuperAnimEggBreak()
		{
			GameObject egg = _eggs[_eggIndex];
			if (egg != null)
			{
				SoundManager.instance.PlaySound("petspin_break_egg", false);

				egg.SetActive(false);
				_eggBreak.SetActive(true);
				if (egg.name == "Egg6")
				{
					_eggBreak.transform.Find("Platinum").gameObject.SetActive(true);
				}
				else
				{
					_eggBreak.transform.Find("Normal").gameObject.SetActive(true);
				}

				Invoke("EndSuperAnimEggBreak", 1f);
				Invoke("ShowSuperAnimPetInfo", 0.5f);
			}
		}

		private void EndSuperAnimEggBreak()
		{
			_eggBreak.SetActive(false);
			_eggBreak.transform.Find("Platinum").gameObject.SetActive(false);
			_eggBreak.transform.Find("Normal").gameObject.SetActive(false);
		}

		/// <summary>
		/// A pet with level above 1 is shown as a power-up. For level 3, the card first reads
		/// "Lv.1" and the gained copy reads "Lv.2", then the PetSpinPowerUp animation's events set
		/// "Lv.3" and later call EndSuperAnimPetInfo. A level-1 pet gets the new-pet banner, and
		/// the end of that tween calls EndSuperAnimPetInfo.
		/// </summary>
		private void ShowSuperAnimPetInfo()
		{
			try
			{
				Pet pet = PetInspector.instance.GetPetInfo(_gainUserPets[_eggIndex].friendId, true);
				if (pet != null)
				{
					_petInfo.SetActive(true);

					_petInfoIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.friendId);
					_petInfoIcon.MakePixelPerfect();
					_petInfoName.text = I2.Loc.ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
					_petInfoGrade.spriteName = PetInspector.instance.GetGradeSpriteName(pet.friendId, false);
					if (_gainUserPets[_eggIndex].level > 1)
					{
						SoundManager.instance.PlaySound("petspin_upgrade_pet_on", false);

						_petInfoNewPet.SetActive(false);
						_petInfoPowerUp.SetActive(true);
						_petInfoLevel.text = "Lv.1";

						_petInfoPowerUpGainPetLevel.text = string.Format("Lv.{0}", _gainUserPets[_eggIndex].level - 1);
						_petInfoPowerUpGainPetIcon.mainTexture = PetInspector.instance.GetTextureLarge(pet.friendId);

						_petInfoAnim.enabled = true;
						_petInfoAnim.Play("PetSpinPowerUp");
					}
					else
					{
						SoundManager.instance.PlaySound("petspin_new_pet_on", false);

						_petInfoNewPet.SetActive(true);
						_petInfoPowerUp.SetActive(false);
						_petInfoLevel.text = string.Format("Lv.{0}", _gainUserPets[_eggIndex].level);

						// A new TweenScale is added on every new-pet reveal, and its finish
						// callback is the step that moves on to the next egg.
						TweenScale tweenScale = _petInfoNewPetText.AddComponent<TweenScale>();
						tweenScale.ResetToBeginning();
						tweenScale.from = new Vector3(2f, 2f, 1f);
						tweenScale.to = Vector3.one;
						tweenScale.duration = 0.9f;
						tweenScale.method = UITweener.Method.BounceIn;
						EventDelegate.Set(tweenScale.onFinished, new EventDelegate.Callback(() =>
						{
							tweenScale.onFinished.Clear();
							Invoke("EndSuperAnimPetInfo", 0.5f);
						}));
						tweenScale.PlayForward();

						_petInfoIcon.GetComponent<TweenScale>().PlayForward();
					}

					TweenAlpha ta = _petInfoIcon.GetComponent<TweenAlpha>();
					ta.ResetToBeginning();
					ta.PlayForward();

					TweenAlpha tal1 = _petInfo.transform.Find("Effect/Light/Light1").GetComponent<TweenAlpha>();
					tal1.ResetToBeginning();
					tal1.PlayForward();

					TweenAlpha tal2 = _petInfo.transform.Find("Effect/Light/Light2").GetComponent<TweenAlpha>();
					tal2.ResetToBeginning();
					tal2.PlayForward();

					// A FOUR-grade pet gets the rare icon and a different reveal sound.
					if (pet.grade == FRIEND_GRADE.FOUR)
					{
						_petInfoRareIcon.SetActive(true);
					}
					else
					{
						_petInfoRareIcon.SetActive(false);
					}

					// Copies the revealed texture into the pet's slot so that ShowSuperAnimPetMove
					// can show it there.
					_pets[_eggIndex].GetComponent<UITexture>().mainTexture = _petInfoIcon.mainTexture;

					_panelSkills.Init(pet.friendId, 3);

					if (pet.grade == FRIEND_GRADE.FOUR)
					{
						SoundManager.instance.PlaySound("result_global_ranking", false);
					}
					else
					{
						SoundManager.instance.PlaySound("summon_basic", false);
					}
				}
			}
			catch (System.IndexOutOfRangeException) { }
		}

		/// <summary>
		/// ShowSuperAnimPetMove moves _eggIndex up before the check below. For example, after the
		/// sixth pet it goes from 5 to 6, so no further egg is moved and only the result layer
		/// remains.
		/// </summary>
		private void EndSuperAnimPetInfo()
		{
			_petInfo.SetActive(false);
			_petInfoAnim.enabled = false;
			ShowSuperAnimPetMove();

			if (_eggIndex < SUPER_PREMIUM_PET_COUNT)
			{
				MoveEgg();
			}
		}

		/// <summary>
		/// The finish callback is attached before the slot is activated. Its handler,
		/// EndSuperAnimPetMove, reads the cursor after this method has already moved it up.
		/// </summary>
		private void ShowSuperAnimPetMove()
		{
			GameObject pet = _pets[_eggIndex];
			if (pet != null)
			{
				TweenScale ts = pet.GetComponent<TweenScale>();
				ts.ResetToBeginning();
				EventDelegate.Set(ts.onFinished, new EventDelegate.Callback(() =>
				{
					ts.onFinished.Clear();
					EndSuperAnimPetMove();
				}));
				pet.SetActive(true);
			}

			_eggIndex += 1;
		}

		private void EndSuperAnimPetMove()
		{
			// After the sixth pet moves, the result layer opens 0.5s later. After any earlier pet,
			// the skip button is shown instead.
			if (_eggIndex >= SUPER_PREMIUM_PET_COUNT)
			{
				Invoke("ShowPetSpinResultLayer", 0.5f);
			}
			else
			{
				_isSkip = true;
				_skipButton.SetActive(true);
			}
		}

		/// <summary>
		/// Receives the string events from the machine and pet-info Animators. Names that are not
		/// listed here are ignored.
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

				// The machine timeline fires this once per launched egg. It moves _eggIndex up and
				// plays the smoke burst.
				case "ShootEgg":
					ShootEgg();
					ShowSmokes();
					break;

				// Fired at the end of the ready animation. It stops the wood spin and starts
				// polling for the server result.
				case "EndSuperAnimReady":
					StopWoodAnim();
					EndSuperAnimReady();
					break;

				case "EndSuperAnimEggBreak":
					EndSuperAnimEggBreak();
					break;

				case "ShowSuperAnimPetInfo":
					ShowSuperAnimPetInfo();
					break;

				case "PowerUpPetLevel":
					PowerUpPetLevel();
					break;

				case "EndPowerUpAnim":
					Invoke("EndSuperAnimPetInfo", 0.5f);
					break;
			}
		}

		private void ShowPetSpinResultLayer()
		{
			SceneManager.instance.ShowLayer("PetSpinResultLayer", SceneManager.HidePrevLayerType.ONE, _productID, _gainUserPets, _isCalledStageReady);
		}

		/// <summary>
		/// Opens the same result layer early, and first stops the reveal sounds that could still be
		/// playing.
		/// </summary>
		private void PetSpinSkip()
		{
			SoundManager.instance.StopSound("petspin_new_pet_on");
			SoundManager.instance.StopSound("petspin_upgrade_pet_on");
			SceneManager.instance.ShowLayer("PetSpinResultLayer", SceneManager.HidePrevLayerType.ONE, _productID, _gainUserPets, _isCalledStageReady);
		}

		/// <summary>
		/// Returns to PetShopLayer with the original stage-ready flag. This is reached on any spin
		/// request error and when an egg index runs past the array.
		/// </summary>
		private void Close()
		{
			SceneManager.instance.ShowLayer("PetShopLayer", SceneManager.HidePrevLayerType.ONE, _isCalledStageReady);
		}
	}
}
