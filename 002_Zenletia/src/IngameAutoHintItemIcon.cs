/*
 * A hint item icon that shows its name for one second and then plays a sound. It flies to a fixed
 * local point, moving faster each frame, hides its body when it arrives and calls the completion
 * callback. It destroys itself one second later. Reposition lays several icons out in a centered
 * row, and GetInstance returns null if the asset can't be created.
 */
using UnityEngine;
using System;
using System.Collections;

public class IngameAutoHintItemIcon : MonoBehaviour, IIngameItemIcon
{
	const float width = 100f;
	GameObject timename;
	GameObject root;
	GameObject trail;

	bool isMoving = false;
	float speed;
	Action onComplete;
	/// <summary>
	/// The target in local space; arrival is detected by exact equality in Update.
	/// </summary>
	Vector3 destination = new Vector3(247, 232, 0);

	public static IIngameItemIcon GetInstance(GameObject parent)
	{
		var obj = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "AutoHintItemIcon", parent) as GameObject;
		if (obj)
		{
			obj.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
			return obj.GetComponent<IngameAutoHintItemIcon>();
		}
		return null;
	}

	public IIngameItemIcon Initialize(Zenletia.Model.GoodsType itemType, Action onComplete)
	{
		this.onComplete = onComplete;
		GetObjectReference();
		timename.GetComponent<UILabel>().text = Zenletia.Model.ItemTypeUtil.GetGoodsName(Zenletia.Model.GoodsType.AUTO_HINT_ITEM);       
		return this;
	}

	public void Reposition(int idx, int count)
	{
		// Centers the row: with 2 icons, indexes 0 and 1 sit at -50 and 50.
		this.transform.localPosition = new Vector3(width * (idx - (count - 1f) * 0.5f), 0, 0);
	}

	public Zenletia.Model.GoodsType ItemType
	{
		get { return Zenletia.Model.GoodsType.EASY_ITEM; }
	}

	public void Ready(bool first)
	{
		if (first)
		{
			StartCoroutine(_Start());
		}
	}

	public void Go()
	{
	}

	private IEnumerator _Start()
	{        
		timename.SetActive(true);
		root.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		timename.SetActive(false);
		trail.SetActive(true);
		isMoving = true;
		// The step starts at 1 unit per frame and Update raises it by 30 units each second.
		speed = 1f;
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_item");

		while (isMoving)
		{
			yield return null;
		}

		root.SetActive(false);
        // Runs on arrival, before the trail is hidden and the object is destroyed.
        if (onComplete != null) onComplete();
		yield return new WaitForSeconds(1.0f);
		trail.SetActive(false);
		Destroy(gameObject);
	}

	private void GetObjectReference()
	{
		timename = transform.FindChild("name").gameObject;
		root = transform.FindChild("root").gameObject;
		trail = transform.FindChild("particle_trail").gameObject;

		Reset();
	}

	private void Reset()
	{
		timename.SetActive(false);
		root.SetActive(false);
		trail.SetActive(false);
	}

	void Update()
	{
		if (isMoving)
		{
			this.transform.localPosition = Vector3.MoveTowards(this.transform.localPosition, destination, speed);
			speed += 30.0f * Time.deltaTime;
			// MoveTowards returns the destination exactly once it is within one step, so this
			// check does end the movement.
			if (this.transform.localPosition == destination)
			{
				isMoving = false;
			}
		}
	}
}
