/*
 * Runs one stage slot in a pet grid. It finds its child widgets once, takes a UserPet through
 * SetData, and redraws in UpdateData, which shows either the empty view or the pet's level, grade,
 * icon, rarity badge and background. Callers set the change button's caption and enabled state
 * through purchasedState, and the sale marker through saleState, which can only show on an empty
 * slot. DisplayOpenSlotEffect fades an unlock effect in and out and switches the button to its
 * equip state partway through. SetData has to come before UpdateData for a pet to appear.
 */
using UnityEngine;
using System;
using System.Collections;
using Zenletia.Common;
using ZenleTia.Extensions;
using Zenletia.Model;
using Zenletia.Support;
using I2.Loc;

namespace Zenletia.World
{
	public class GridItemPetSlot : GridItemBase
	{
		UISprite _sp_change;

		UILabel		_lb_state;
		UISprite 	_sp_grade;
		UISprite	_sp_rare;
		UISprite 	_sp_bg;
		UITexture 	_pet_icon;
		UILabel 	_lb_lv;
		UILabel		_lb_stage;
		UISprite	_sp_sale;
		UISprite	_sp_frame;
		GameObject	_not_empty;
		GameObject	_empty;
		Transform	_trans_effect_open;

		/// <summary>
		/// A null pet and a pet whose IsNotPet is true are both treated as an empty slot, by
		/// UpdateData and by saleState alike.
		/// </summary>
		UserPet _user_pet = null;
		/// <summary>
		/// Set at the end of init so the lookups and event hookups run only once, even though both
		/// Awake and Start call init.
		/// </summary>
		bool _init = false;

		public void Awake()
		{
			init();
		}
		
		public void Start()
		{
			init();
		}
		
		public void OnDestroy()
		{
			StopCoroutine("_displayOpenSlotEffect");
		}
		
		/// <summary>
		/// Looks up widgets by fixed child paths, so renaming a child in the prefab breaks these
		/// lookups.
		/// </summary>
		void init()
		{
			if (_init) return;

			_not_empty = transform.Find("NotEmpty").gameObject;
			_empty = transform.Find("Empty").gameObject;

			_lb_state = transform.Find("BtnChange/Text").GetComponent<UILabel>();
			_sp_grade = transform.Find("NotEmpty/SpGrade").GetComponent<UISprite>();
			_sp_rare = transform.Find("NotEmpty/SpRare/Sprite").GetComponent<UISprite>();
			_sp_bg = transform.Find("NotEmpty/SpBG").GetComponent<UISprite>();
			_sp_change = transform.Find("BtnChange/Button").GetComponent<UISprite>();
			_pet_icon = transform.Find("NotEmpty/IconPet").GetComponent<UITexture>();
			_lb_lv = transform.Find("NotEmpty/LabelLV").GetComponent<UILabel>();
			_lb_stage = transform.Find("Stage/Text").GetComponent<UILabel>();

			// The open effect is optional. It starts hidden so it shows only while
			// DisplayOpenSlotEffect runs.
			_trans_effect_open = transform.Find("SpEffectOpen");
			if (null != _trans_effect_open) _trans_effect_open.gameObject.SetActive(false);		

			// SpFrame and SpSale are optional. When SpSale is missing, _sp_sale stays null and
			// saleState does nothing.
			if (null != _not_empty.transform.Find("SpFrame")) _sp_frame = _not_empty.transform.Find("SpFrame").GetComponent<UISprite>();
			if (null != transform.Find("SpSale")) _sp_sale = transform.Find("SpSale").GetComponent<UISprite>();

			// Subscribing here rather than in Awake or Start keeps each handler attached once,
			// because of the _init guard.
			OnMouseDown += _onMouseDown;
			OnMouseRelease += _onMouseRelease;

			// Clear runs while _user_pet is still null, so saleState(false) hides the sale marker
			// and the slot starts in its empty view.
			Clear();

			_init = true;
		}

		/// <summary>
		/// Forwards the slot's press to the BtnChange button, so the button looks pressed while the
		/// slot itself is held. It does nothing if that child or its Button component is missing.
		/// </summary>
		void _onMouseDown(int index)
		{
			if (null != transform.Find("BtnChange") 
			    && null != transform.Find("BtnChange").GetComponent<Zenletia.Common.Button>())
			{
				transform.Find("BtnChange").GetComponent<Zenletia.Common.Button>().OnPress(true);

			}
		}

		/// <summary>
		/// Releases the pressed look set by _onMouseDown, with the same missing-child check.
		/// </summary>
		void _onMouseRelease(int index)
		{
			if (null != transform.Find("BtnChange") 
			    && null != transform.Find("BtnChange").GetComponent<Zenletia.Common.Button>())
			{
				transform.Find("BtnChange").GetComponent<Zenletia.Common.Button>().OnPress(false);
			}
		}

		public override void SetData(object m)
		{
			base.SetData(m);

			// Anything other than null is cast to UserPet, so passing another type throws an
			// InvalidCastException.
			if(null == m) _user_pet = null;
			else _user_pet = (UserPet)m;
		}

		public override void UpdateData()
		{		
			// The stage number is one-based: index 0 shows "STAGE 1", index 4 shows "STAGE 5".
			_lb_stage.text = String.Format("STAGE {0}", index+1);

			// Without a real pet, the slot returns to the empty view and none of the pet widgets
			// below are touched.
			if(null == _user_pet || _user_pet.IsNotPet)
			{
				Clear();
				return;
			}

			_empty.SetActive(false);
			_not_empty.SetActive(true);

			_lb_lv.text = "Lv " + _user_pet.level;


			// The pet's grade and medium texture are both looked up through PetInspector using the
			// pet's friendId.
			Pet petInfo = PetInspector.instance.GetPetInfo(_user_pet.friendId, true);
			_sp_grade.spriteName = PetInspector.instance.GetGradeSpriteName(_user_pet.friendId, false);
			_sp_grade.MakePixelPerfect();

			_pet_icon.mainTexture = PetInspector.instance.GetTextureMedium(petInfo.friendId);
			_pet_icon.MakePixelPerfect();

			// Only grades FOUR and FIVE get a rarity badge. Its sprite name comes from a
			// localization key, so each language can point at its own sprite.
			if(petInfo.grade == FRIEND_GRADE.FOUR || petInfo.grade == FRIEND_GRADE.FIVE)
			{
				if(petInfo.grade == FRIEND_GRADE.FOUR)
				{
					_sp_rare.spriteName = ScriptLocalization.Get("Sprite.World.Text01.rare_01");
				}
				else if(petInfo.grade == FRIEND_GRADE.FIVE)
				{
					_sp_rare.spriteName = ScriptLocalization.Get("Sprite.World.Text01.unique_01");
				}
				_sp_rare.gameObject.SetActive(true);
			}
			else
			{
				_sp_rare.gameObject.SetActive(false);
			}

			// Resized even when hidden, so a later show uses the size of the sprite that was last
			// set.
			_sp_rare.MakePixelPerfect();

			_pet_icon.gameObject.SetPetAni(UIWidget.Pivot.Bottom, 1.0f, 1.06f, 1.06f, 1.0f);

			// Grades ONE to FOUR each pick a background sprite. For any other grade, including
			// FIVE, the background keeps whatever sprite it already had.
			switch(petInfo.grade)
			{
			case FRIEND_GRADE.FOUR:	_sp_bg.spriteName = "pet_bd_p"; break;
			case FRIEND_GRADE.THREE:	_sp_bg.spriteName = "pet_bd_g"; break;
			case FRIEND_GRADE.TWO: _sp_bg.spriteName = "pet_bd_s"; break;
			case FRIEND_GRADE.ONE:	_sp_bg.spriteName = "pet_bd_b"; break;
			}
		}

		/// <summary>
		/// Resets the sale marker and shows the empty view. The pet widgets are only hidden, not
		/// cleared.
		/// </summary>
		public void Clear()
		{
			this.saleState = false;

			 _empty.SetActive(true);
			 _not_empty.SetActive(false);
		}

		/// <summary>
		/// Write-only. The marker is shown only when value is true and the slot has no real pet. A
		/// pet always hides it, and a missing SpSale makes this a no-op.
		/// </summary>
		public bool saleState { 

			set {	
					if(null == _sp_sale)
					return;
					if(null == _user_pet || _user_pet.IsNotPet)
					{
						if(true == value)
						{
							_sp_sale.gameObject.SetActive(true);
						}
						else
						{
							_sp_sale.gameObject.SetActive(false);
						}
					}
					else
					{
						_sp_sale.gameObject.SetActive(false);
					}
				}
		}

		/// <summary>
		/// Write-only. 1 shows the equip caption and -1 the open-slot caption, both enabled on the
		/// same button sprite. 0 shows the disabled caption on a different sprite and turns
		/// isEnable off. Any other value leaves the button as it is.
		/// </summary>
		public int purchasedState
		{
			set
			{
				switch(value)
				{
				case 1: _lb_state.text = ScriptLocalization.Get("Text.Button.Equip"); _sp_change.spriteName = "btn_02_s"; isEnable = true; break;
				case -1:_lb_state.text = ScriptLocalization.Get("Text.Button.OpenSlot"); _sp_change.spriteName = "btn_02_s"; isEnable = true; break;
				case 0:	_lb_state.text = ScriptLocalization.Get("Text.Button.DisableSlot"); _sp_change.spriteName = "btn_02_s2"; isEnable = false; break;
				}
			}
		}

		/// <summary>
		/// Stops any running copy before starting, so repeated calls restart the effect instead of
		/// stacking it.
		/// </summary>
		public void DisplayOpenSlotEffect()
		{
			StopCoroutine("_displayOpenSlotEffect");
			StartCoroutine(_displayOpenSlotEffect());
		}

		IEnumerator _displayOpenSlotEffect()
		{
			// Without the SpEffectOpen child the coroutine only waits a frame, so no sound plays
			// and the button state is left unchanged.
			if( null != _trans_effect_open)
			{
				SoundManager.instance.PlaySound("se_unlock", false);
				_trans_effect_open.gameObject.SetActive(true);

				TweenAlpha ta = _trans_effect_open.gameObject.GetComponent<TweenAlpha>();
				// Adds a TweenAlpha the first time and reuses it afterwards, reconfiguring it for
				// each phase.
				if (null == ta)	ta = _trans_effect_open.gameObject.AddComponent<TweenAlpha>();
				ta.from = 0;
				ta.to = 1.0f;
				ta.duration = 0.5f;
				ta.style = UITweener.Style.Once;
				ta.ResetToBeginning();
				ta.PlayForward();

				// The wait is 0.2 s longer than the 0.5 s fade-in, so the effect sits at full
				// opacity briefly before the button changes.
				yield return new WaitForSeconds(0.7f);

				// The button switches to its equip state while the effect is fully visible, hiding
				// the change.
				purchasedState = 1;

				ta.from = 1.0f;
				ta.to = 0;
				ta.style = UITweener.Style.Once;
				ta.ResetToBeginning();
				ta.PlayForward();

				// Matches the 0.5 s fade-out duration, then hides the effect so it is back in its
				// starting state for the next unlock.
				yield return new WaitForSeconds(0.5f);

				_trans_effect_open.gameObject.SetActive(false);
			}

			yield return null;
		}
	}
}
