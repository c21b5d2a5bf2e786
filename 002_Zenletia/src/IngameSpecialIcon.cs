/*
 * Flying icon for a special block reward. Initialize caches and hides root and trail, places the
 * icon at the block's world position, picks a local destination and an icon type from the block
 * kind, sets the matching sprite, and starts the sequence itself. The coroutine shows root and
 * trail, enables the group-0 tweens, waits for Moving to reach the destination, then disables
 * those tweens, resets rotation, scales root to 1.3 and calls Boom for the spine clear effect and
 * the object's scale tween.
 */
using UnityEngine;
using System.Collections;
using System;
using Spine.Unity;
using Zenletia.Model;
using Zenletia.Support;

public class IngameSpecialIcon : MonoBehaviour
{
	public enum SpecialIconType
	{
		StarPouch,
		GoldBox,
		SilverBox,
		BronzeBox,
		PuzzleABC,
		PuzzleJigsaw,
		PuzzleSimple,
	}

	private Vector3 destination;
	private GameObject root;
	private GameObject trail;
	private SkeletonAnimation spine;
	private bool isMoving;
	private float speed;
	private Action onComplete;

	private SpecialIconType iconType;
	
	public static IngameSpecialIcon GetInstance(GameObject parent)
	{
		GameObject go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "IngameSpecialIcon", parent);
		return go.GetComponent<IngameSpecialIcon>();
	}
	
	public IngameSpecialIcon Initialize(IBlock cause)
	{
		GetObjectReference();

		// The start is set in world space, while Moving steers localPosition toward a local
		// destination.
		transform.position = cause.Position;
		// Treasure blocks fly to x 180, all others to x 230, both at y 480.
		destination = cause is Block_Treasure ? new Vector3(180f, 480f) : new Vector3(230f, 480f);

		if(cause is Block_Collectable)
		{
			// A puzzle type outside these three cases leaves iconType at its current value,
			// StarPouch for a fresh instance.
			switch(((Block_Collectable) cause).CollectableType)
			{
			case PuzzleType.ALPHABET:
				iconType = SpecialIconType.PuzzleABC;
				break;
			case PuzzleType.JIGSAW:
				iconType = SpecialIconType.PuzzleJigsaw;
				break;
			case PuzzleType.SPECIAL_DAY:
				iconType = SpecialIconType.PuzzleSimple;
				break;
			}
		}
		else
		{
			// Outside star pouches, the box grade comes from SharedData, and any grade other than
			// GOLD or SILVER shows the bronze box.
			iconType = cause is Block_StarPouch ? SpecialIconType.StarPouch :
					(AlwaysOnMonoBehaviour<SharedData>.instance.ingameTreasureBoxType == TreasureBoxType.GOLD ? SpecialIconType.GoldBox :
						(AlwaysOnMonoBehaviour<SharedData>.instance.ingameTreasureBoxType == TreasureBoxType.SILVER ? SpecialIconType.SilverBox : SpecialIconType.BronzeBox));
		}

		SpriteRenderer sr = root.transform.FindChild("icon").GetComponent<SpriteRenderer>();
		if(sr)
		{
			switch(iconType)
			{
			case SpecialIconType.StarPouch:
				sr.sprite = UnitySpriteColleciton.GetSprite("ingame_ui_starpack");
				break;
			case SpecialIconType.GoldBox:
				sr.sprite = UnitySpriteColleciton.GetSprite("ingame_ui_goldbox");
				break;
			case SpecialIconType.SilverBox:
				sr.sprite = UnitySpriteColleciton.GetSprite("ingame_ui_silverbox");
				break;
			case SpecialIconType.BronzeBox:
				sr.sprite = UnitySpriteColleciton.GetSprite("ingame_ui_bronzebox");
				break;
			case SpecialIconType.PuzzleABC:
				sr.sprite = UnitySpriteColleciton.GetSprite("ingame_abc_icon");
				break;
			case SpecialIconType.PuzzleJigsaw:
				sr.sprite = UnitySpriteColleciton.GetSprite("ingame_puzzle_icon");
				break;
			case SpecialIconType.PuzzleSimple:
				sr.sprite = UnitySpriteColleciton.GetSprite("ingame_bell_icon");
				break;
			}
		}

		StartCoroutine(_Start());
		return this;
	}

	public SpecialIconType IconType
	{
		get
		{
			return iconType;
		}
	}

	IEnumerator _Start()
	{
		root.SetActive(true);
		trail.SetActive(true);
		UITweener[] ts = root.GetComponents<UITweener>();
		foreach(UITweener t in ts)
		{
			// Only tweens in group 0 run during the flight.
			if(t.tweenGroup == 0)
			{
				t.enabled = true;
			}
		}
		isMoving = true;
		speed = 1f;
		yield return StartCoroutine(Moving());
		foreach(UITweener t in ts)
		{
			if(t.tweenGroup == 0)
			{
				t.enabled = false;
			}
		}
		root.transform.localRotation = Quaternion.identity;
		root.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		Boom();
	}
	
	public void Boom()
	{
		spine.state.SetAnimation(0, "eff_clear_treasurebox", false);
		gameObject.GetComponent<TweenScale>().Play(true);
	}
	
	private void OnMovingComplete()
	{
	}

	private void GetObjectReference()
	{
		root = transform.FindChild("root").gameObject;
		trail = transform.FindChild("particle_trail").gameObject;
		spine = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
		Reset();
	}
	
	private void Reset()
	{
		root.SetActive(false);
		trail.SetActive(false);
	}

	IEnumerator Moving()
	{
		while(true)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, destination, speed);
			// Speed is the per-frame step, starting at 1 and growing by 30 units per second, so
			// the icon accelerates.
			speed += (300f * 0.1f) * Time.deltaTime;
			// MoveTowards lands exactly on the target once it is within one step, so this check
			// ends the loop.
			if(transform.localPosition == destination)
			{
				OnMovingComplete();
				isMoving = false;
				break;
			}
			yield return null;
		}
	}
}
