/*
 * An item icon that shows its name for a second and then flies, speeding up, to a fixed spot. When
 * it arrives it hides its body, plays a Spine burst, calls the completion callback, and destroys
 * itself a second later. Reposition spreads several icons in a row centered on zero. GetInstance
 * returns null when the asset can't be created.
 */
using UnityEngine;
using System;
using System.Collections;
using Spine.Unity;

public class Ingame3SecItemIcon : MonoBehaviour, IIngameItemIcon
{
    /// <summary>
    /// The horizontal gap between neighboring icons in Reposition.
    /// </summary>
    const float width = 100f;
    GameObject timename;
    GameObject root;
    GameObject trail;
    SkeletonAnimation spine;

    bool isMoving = false;
    float speed;
    Action onComplete;
    /// <summary>
    /// A local-space target; Update compares against it exactly to detect arrival.
    /// </summary>
    Vector3 destination = new Vector3(127f, 170.0f, 0f);

    public static IIngameItemIcon GetInstance(GameObject parent)
    {
        var obj = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "Time3SecItemIcon", parent) as GameObject;
        if (obj)
        {
            obj.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            return obj.GetComponent<Ingame3SecItemIcon>();
        }
        return null;
    }

    public IIngameItemIcon Initialize(Zenletia.Model.GoodsType itemType, Action onComplete)
    {
        this.onComplete = onComplete;
        GetObjectReference();
        timename.GetComponent<UILabel>().text = Zenletia.Model.ItemTypeUtil.GetGoodsName(Zenletia.Model.GoodsType.PLUS_3_SEC_ITEM);       
        return this;
    }

    public void Reposition(int idx, int count)
    {
        // Example: with 3 icons, indexes 0, 1 and 2 sit at -100, 0 and 100.
        this.transform.localPosition = new Vector3(width * (idx - (count - 1f) * 0.5f), 0, 0);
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
        // The speed is the distance moved per frame, starting at 1 unit.
        speed = 1f;

        while (isMoving)
        {
            yield return null;
        }

        root.SetActive(false);
        spine.state.SetAnimation(0, "ingame_ready_3secplus_effect_01_start", false);
     
        // The callback runs as soon as the icon arrives, before the one-second wait and the
        // destroy.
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
        spine = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
        Reset();
    }

    private void Reset()
    {
        timename.SetActive(false);
        root.SetActive(false);
        trail.SetActive(false);
        // The Spine child stays active so the burst animation can play on arrival.
        spine.gameObject.SetActive(true);
    }

    void Update()
    {
        if (isMoving)
        {
            this.transform.localPosition = Vector3.MoveTowards(this.transform.localPosition, destination, speed);
            // The per-frame step grows by 30 units every second, so the icon accelerates along its
            // path.
            speed += 30.0f * Time.deltaTime;
            // MoveTowards lands exactly on the target once the step covers the remaining distance,
            // so exact equality ends the flight.
            if (this.transform.localPosition == destination)
            {
                isMoving = false;
            }
        }
    }
}
