/*
 * Reward slot on the result screen. Initizlize must run first: it caches and hides the spine
 * effect, icon and amount children. SetItem then fills the slot, either with a spawned star-pouch
 * spine for RANDOMBOX_STAR and, by default, STAR, or with the goods sprite for other types. Show
 * reveals the background and icon, and for sprite icons the amount at once; for the pouch, the
 * amount and special background appear only when its open animation raises the "appear_amount"
 * event. ShowEffect plays the get effect and sound before calling Show.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class IngameResultRewardIcon : MonoBehaviour 
{
	private SkeletonAnimation spine;
	private GameObject icon;
	private SkeletonAnimation spineIcon;
	private GameObject amountObject;
	private GameObject bg;
	private GameObject specialBg;
	private float iconScale = 0.45f;
	private int amount;
	private Zenletia.Model.GoodsType itemType;
	public IngameResultRewardIcon Initizlize(float scale = 1f)
	{
		gameObject.SetActive(true);
		transform.localScale = new Vector3(scale, scale, 1f);
		spine = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
		spine.gameObject.SetActive(false);
		icon = transform.FindChild("icon").gameObject;
		icon.SetActive(false);
		bg = transform.FindChild("bg").gameObject;
		specialBg = transform.FindChild("specialBg") ? transform.FindChild("specialBg").gameObject : null;
		amountObject = transform.FindChild("amount").gameObject;
		amountObject.SetActive(false);
		return this;
	}
	
	public void SetIconScale(float s)
	{
		iconScale = s;
	}

	public Zenletia.Model.GoodsType ItemType
	{
		get
		{
			return itemType;
		}
	}

	public void AddAmount(int amount)
	{
		// Adds to the stored total rather than replacing it, and updates the label even while it
		// is hidden.
		this.amount += amount;
		amountObject.GetComponent<UILabel>().text = this.amount.ToString();
	}
	public IngameResultRewardIcon SetItem(Zenletia.Model.GoodsType type, int amount, bool usePouchAlterStar = true)
	{
		itemType = type;
		if(type == Zenletia.Model.GoodsType.RANDOMBOX_STAR || (type == Zenletia.Model.GoodsType.STAR && usePouchAlterStar))
		{
			// The spawned pouch replaces the icon field; the prefab's own icon child stays
			// inactive.
			icon = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.WORLD_STAGEINFO, "RewardStarPouchSpine", gameObject);
			spineIcon = icon.GetComponent<SkeletonAnimation>();
			icon.transform.localPosition = new Vector3(0, -3, 0);
			icon.SetActive(true);
			Zenletia.Support.WindowBase wb = GetComponentInParent<Zenletia.Support.WindowBase>();
			if(wb)
			{
				icon.GetComponent<MeshRenderer>().sortingLayerName = wb.SortingLayerName;
				// Put on the parent window's sorting layer, 30 above its highest order, so the
				// mesh draws over that window.
				icon.GetComponent<MeshRenderer>().sortingOrder = wb.SortingOrderMax + 30;
			}
		}
		else
		{
			UISprite sprite = icon.GetComponent<UISprite>();
			sprite.spriteName = Zenletia.Support.ZenleTiaUtils.GetGoodsNormalIconName(type);
			sprite.MakePixelPerfect();
		}
		// Uses iconScale, so SetIconScale must be called before SetItem to take effect.
		icon.transform.localScale = new Vector3(iconScale, iconScale, 1f);
		bg.SetActive(false);
		amountObject.SetActive(false);
		this.amount = amount;
		amountObject.GetComponent<UILabel>().text = amount.ToString();
		if(specialBg)
		{
			specialBg.SetActive(false);
		}
		return this;
	}

	public void ShowEffect()
	{
		spine.gameObject.SetActive(true);
		spine.state.SetAnimation(0, "result_eff_itemget", false);
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_reward_get");
		if(itemType == Zenletia.Model.GoodsType.STAR)
		{
			// For STAR, a copy of the icon doubles in size while fading out over 0.5 seconds and
			// destroys itself when the fade ends.
			GameObject go = NGUITools.AddChild(gameObject, icon);
			go.transform.localScale = icon.transform.localScale;
			TweenScale.Begin(go, 0.5f, new Vector3(go.transform.localScale.x*2f, go.transform.localScale.y*2f, 1f));
			TweenAlpha.Begin(go, 0.5f, 0f).SetOnFinished(delegate() {
				Destroy(go);
			});
			go.SetActive(true);
		}
		Show(true);
	}

	public void SetDimmed()
	{
		icon.GetComponent<TweenScale>().enabled = false;
		icon.GetComponent<UISprite>().alpha = 0.5f;
	}

	public void Show(bool showWithEffect = false)
	{
		// This branch needs spineIcon, which only SetItem's pouch branch sets; a STAR set with
		// usePouchAlterStar false takes the sprite branch.
		if(spineIcon && (itemType == Zenletia.Model.GoodsType.RANDOMBOX_STAR || itemType == Zenletia.Model.GoodsType.STAR))
		{
			bg.transform.localScale = new Vector3(1.6f, 1.6f, 0f);
			bg.SetActive(true);
			icon.SetActive(true);
			if(showWithEffect)
			{
				spineIcon.state.Event += SpineIcon_state_Event;
				spineIcon.state.SetAnimation(0, "starpack_open", false);
			}
		}
		else
		{
			bg.transform.localScale = new Vector3(1.4f, 1.4f, 0f);
			bg.SetActive(true);
			icon.SetActive(true);
			amountObject.gameObject.SetActive(true);
		}
	}
	private void SpineIcon_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		switch (e.Data.Name)
		{
		case "appear_amount" :
			// 수량 표시
			amountObject.gameObject.SetActive(true);
			if(specialBg)
			{
				specialBg.SetActive(true);
			}
			break;

		default:
			Debug.LogWarning(e.Data.Name);
			break;
		}
	}
}
