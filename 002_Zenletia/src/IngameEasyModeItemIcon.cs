/*
 * Shows the easy-mode item as a one-shot flying icon. Initialize caches and hides the children,
 * and Ready(true) starts a coroutine that shows the name label for one second, then sets isMoving
 * so Update flies the icon to a fixed local point. When Update clears the flag, the coroutine
 * hides root, calls onComplete, waits one more second with the trail still on, and destroys the
 * object.
 */
using UnityEngine;
using System.Collections;

public class IngameEasyModeItemIcon : MonoBehaviour, IIngameItemIcon
{
	private const float width = 100f;
	private GameObject timename;
	private GameObject root;
	private GameObject trail;
	private Vector3 destination = new Vector3(247f, 232f, 0f);
	private bool isMoving;
	private float speed;
	private System.Action onComplete;

	public static IIngameItemIcon GetInstance(GameObject parent)
	{
		GameObject go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "EasyModeItemIcon", parent);
		if(go)
		{
			go.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
			// Returns null when no object is loaded, so callers must check the result before
			// calling Initialize.
			return go.GetComponent<IngameEasyModeItemIcon>();
		}
		return null;
	}
	
	public IIngameItemIcon Initialize(Zenletia.Model.GoodsType itemType, System.Action onComplete)
	{
		this.onComplete = onComplete;
		GetObjectReference();
		// The label always shows the EASY_ITEM goods name, whatever itemType was passed.
		timename.GetComponent<UILabel>().text = Zenletia.Model.ItemTypeUtil.GetGoodsName(Zenletia.Model.GoodsType.EASY_ITEM);
		return this;
	}
	
	public void Reposition(int idx, int count)
	{
		// Centres count icons 100 units apart around x = 0; for count 3, idx 0, 1 and 2 land at
		// -100, 0 and 100.
		transform.localPosition = new Vector3(width*(idx-(count-1)*0.5f), 0, 0);
	}
	
	public Zenletia.Model.GoodsType ItemType
	{
		get
		{
			return Zenletia.Model.GoodsType.EASY_ITEM;
		}
	}

	public void Ready(bool first)
	{
		if(first)
		{
			StartCoroutine(_Start());
		}
	}
	
	public void Go()
	{
	}
	
	IEnumerator _Start()
	{
		timename.SetActive(true);
		root.SetActive(true);
		yield return new WaitForSeconds(1f);
		
		timename.SetActive(false);
		trail.SetActive(true);
		isMoving = true;
		speed = 1f;
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_item");
		while(isMoving)
		{
			yield return null;
		}
		root.SetActive(false);
		if(onComplete != null)
		{
			onComplete();
		}
		yield return new WaitForSeconds(1f);
		trail.SetActive(false);
		Object.Destroy(gameObject);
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

	private void Update()
	{
		if(isMoving)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, destination, speed);
			// Speed is the per-frame step, starting at 1 and growing by 30 units per second, so
			// the flight accelerates.
			speed += (300f * 0.1f) * Time.deltaTime;
			if(transform.localPosition == destination)
			{
				isMoving = false;
			}
		}
	}
}
