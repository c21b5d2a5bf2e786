/*
 * Shows a time-extender item icon with its name, then flies it to a fixed point and runs a
 * completion callback. GetInstance loads it from the in-game asset bundle, and Initialize stores
 * the callback and sets the label and sprite. Ready starts _Start, which shows the parts and turns
 * on isMoving so that Update moves the icon. After arrival it plays a sound, calls onComplete and
 * destroys the object a second later.
 */
using System.Collections;
using UnityEngine;

public class IngameTimeExtendItemIcon : MonoBehaviour, IIngameItemIcon
{
	const float width = 50;
	Vector3 destination = new Vector3(-90, 170, 0);
	
	GameObject timename;
	GameObject root;
	GameObject trail;
	
	bool isMoving;
	float speed;
	
	System.Action onComplete;
	Zenletia.Model.GoodsType itemType;
	
	public static IIngameItemIcon GetInstance(GameObject parent) {
		var instance = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "TimeExtendItemIcon", parent);
		return instance.GetComponent<IngameTimeExtendItemIcon>();
	}
	
	public IIngameItemIcon Initialize (Zenletia.Model.GoodsType itemType, System.Action onComplete) {
		this.onComplete = onComplete;
		this.itemType = itemType;
		GetObjectReference();
		timename.GetComponent<UILabel>().text = Zenletia.Model.ItemTypeUtil.GetGoodsName(itemType);
		
		string spriteName = null;
		switch(itemType){
		case Zenletia.Model.GoodsType.ADHOC_TIME_EXTENDER_10:
		case Zenletia.Model.GoodsType.ADHOC_TIME_EXTENDER_2_10:
			spriteName = "item17_plus10sec";
			break;
			
		case Zenletia.Model.GoodsType.ADHOC_TIME_EXTENDER_20:
		case Zenletia.Model.GoodsType.ADHOC_TIME_EXTENDER_2_20:
			spriteName = "item18_plus20sec";
			break;
		}
		
		// Other goods types keep the prefab's icon sprite.
		if (!string.IsNullOrEmpty(spriteName)) {
			root.transform.FindChild("icon").GetComponent<SpriteRenderer>().sprite = UnitySpriteColleciton.GetSprite(spriteName);
		}
		
		return this;
	}
	
	public void Reposition (int idx, int count) {
		// Icons are spaced 50 apart and centred on 0, so three icons sit at x = -50, 0 and 50.
		transform.localPosition = new Vector3(width * (idx - (count - 1) * 0.5f), 0, 0);
	}
	
	public void Ready(bool first) {
		StartCoroutine(_Start());
	}
	
	public void Go () {
	}
	
	IEnumerator _Start () {
		timename.SetActive(true);
		root.SetActive(true);
		yield return new WaitForSeconds(1);
		timename.SetActive(false);
		trail.SetActive(true);
		
		isMoving = true;
		speed = 1;
		while(isMoving){
			yield return null;
		}
		
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_timeplus");
		
		root.SetActive(false);
		
		if (onComplete != null) {
			onComplete();
		}
		
		yield return new WaitForSeconds(1);
		trail.SetActive(false);
		Destroy(gameObject);
	}
	
	void GetObjectReference () {
		timename = transform.FindChild("name").gameObject;
		root = transform.FindChild("root").gameObject;
		trail = transform.FindChild("particle_trail").gameObject;
		Reset();
	}
	
	void Reset () {
		timename.SetActive(false);
		root.SetActive(false);
		trail.SetActive(false);
	}
	
	void Update () {
		if (isMoving) {
			// speed is a distance per frame, starting at 1 and growing by 30 each second; the loop
			// in _Start ends once the icon sits exactly on the destination.
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, destination, speed);
			speed += 30 * Time.deltaTime;
			if (transform.localPosition == destination) {
				isMoving = false;
			}
		}
	}
}
