/*
 * A bonus item that adds three seconds to the game through a named extra timer and shows the
 * countdown on a progress bar. Initialize registers the extra time; Ready(true) hides the bar for
 * 1.5 seconds and then fills it. Each Tick sets a target fill from the remaining seconds, and
 * Update eases the bar toward that target. At zero it plays the end sound, shows the particle,
 * hides the bar and destroys itself a second later.
 */
using UnityEngine;
using System.Collections;

public class Ingame3SecItem : MonoBehaviour, IAdditionalTimeItem 
{
    /// <summary>
    /// The number of seconds added, and the divisor for the bar's fill ratio.
    /// </summary>
    const int TimeFreezeTime = 3;
    const string timename = "3SecItem";
    UIProgressBar bar;
    UILabel number;
    GameObject destroyParticle;
    float currentValue = 1f;
    float targetValue = 1f;
    float velocity = 0f;

    public static IAdditionalTimeItem GetInstance(GameObject parent)
    {
        var obj = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "Time3SecItem", parent) as GameObject;
        return obj.GetComponent<Ingame3SecItem>();
    }

    public string TimeName
    {
        get { return timename; }
    }

    public IAdditionalTimeItem Initialize()
    {
        GetObjectReference();
        // Registers three extra seconds under the "3SecItem" name.
        SingletonGameobject<IngameTimeManager>.instance.AdditionalTime(timename, TimeFreezeTime);
        bar.value = 0;
        return this;
    }

    public void Ready(bool first)
    {
        if (first) {
            StartCoroutine(_Start());
        }
    }

    public Zenletia.Model.GoodsType ItemType {
        get {
            return Zenletia.Model.GoodsType.PLUS_3_SEC_ITEM;
        }
    }

    public void Go() {
        
    }

    public void Pause()
    {
    }

    public void Tick(int remains)
    {
        // Out-of-range counts are pinned to 0 to 3, so a negative count goes straight to the end
        // branch.
        remains = Mathf.Clamp(remains, 0, TimeFreezeTime);

        if (remains <= 0)
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_plus3sec_2");
            StartCoroutine(_End());
        }
        else
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_plus3sec_1");

            // Example: 2 remaining seconds give a target of 0.667, so the bar eases down to
            // two-thirds.
            targetValue = remains / (float)TimeFreezeTime;    
            // Resets the SmoothDamp speed so the next easing starts from rest.
            velocity = 0f;
            number.text = remains.ToString();
        }       
    }

    private void GetObjectReference()
    {
        bar = transform.FindChild("bar").GetComponent<UIProgressBar>();
        number = transform.FindChild("bar/thumb/second").GetComponent<UILabel>();
        destroyParticle = transform.FindChild("destroy_particle").gameObject;
        // Sets the hidden, full, particle-off state; Initialize then empties the bar.
        Reset();
    }

    IEnumerator _Start()
    {
        currentValue = 0f;
        targetValue = 0f;
        bar.value = 0f;        
        bar.gameObject.SetActive(false);
        number.text = TimeFreezeTime.ToString();
        // Keeps the bar hidden while the intro plays, then lets Update fill it to 1.
        yield return new WaitForSeconds(1.5f);
        bar.gameObject.SetActive(true);                
        targetValue = 1f;
    }

    IEnumerator _End()
    {
        destroyParticle.SetActive(true);            
        bar.gameObject.SetActive(false);
        bar.value = 1;
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

    private void Reset()
    {
        bar.gameObject.SetActive(false);
        bar.value = 1;
        destroyParticle.SetActive(false);
    }

    void Update()
    {
        if (currentValue != targetValue)
        {
            // Uses the frame's smoothed delta as the smoothing time and caps speed at 2.5 per
            // second, so a full-range sweep takes at least 0.4 seconds.
            currentValue = Mathf.SmoothDamp(currentValue, targetValue, ref velocity, Time.smoothDeltaTime, 2.5f);
            bar.value = currentValue;
        }
    }
}
