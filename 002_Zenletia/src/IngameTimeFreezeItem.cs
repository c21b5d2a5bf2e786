/*
 * Plays the time-freeze item's stone display and, on Initialize, adds five extra seconds named
 * timeFreezeItem to IngameTimeManager. Calling Ready with first set plays the intro: the clock,
 * then the stone, gauge and sound. Each Tick shakes the stone and shows the remaining seconds as a
 * sprite, and a Tick of 0 or less plays the breaking sequence and destroys the object. Initialize
 * must run before Ready, Tick or Pause, since it looks up the child objects and adds the audio
 * source they use.
 */
using UnityEngine;
using System.Collections;

public class IngameTimeFreezeItem : MonoBehaviour, IAdditionalTimeItem
{
	const int TimeFreezeTime = 5;
	const string timename = "timeFreezeItem";
	
	GameObject clock;
	GameObject gauge;
	GameObject whole;
	GameObject broken;
	
	Spine.Unity.SkeletonAnimation spineAnimation;
	PlayTweenOnEnable tweenShakeStone;
	
	UISprite number;
	
	AudioSource audioSource;
	
	public static IAdditionalTimeItem GetInstance(GameObject parent) {
		var instance = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "TimeFreezeItem", parent);
		return instance.GetComponent<IngameTimeFreezeItem>();
	}
	
	public string TimeName {
		get {return timename;}
	}
	
	public Zenletia.Model.GoodsType ItemType {
		get { return Zenletia.Model.GoodsType.GAME_FREEZER; }
	}
	
	public IAdditionalTimeItem Initialize () {
		GetObjectReference();
		audioSource = gameObject.AddComponent<AudioSource>();
		SingletonGameobject<IngameTimeManager>.instance.AdditionalTime(timename, TimeFreezeTime);
		return this;
	}
	
	public void Ready (bool first) {
		if (first) {
			StartCoroutine(_Start());
		}
	}
	
	public void Go () {
	}
	
	public void Pause () {
		if (audioSource.isPlaying) {
			audioSource.Stop();
		}
	}
	
	public void Tick (int remains) {
		// Counts above the freeze time show as 5, so Tick(7) picks timefreeze_scene_font_5.
		remains = Mathf.Clamp(remains, 0, TimeFreezeTime);
		if (remains <= 0) {
			StartCoroutine(_End(true));
		} else {
			tweenShakeStone.PlayTweeners();
			number.spriteName = string.Format("timefreeze_scene_font_{0}", Mathf.Clamp(remains, 1, TimeFreezeTime));
		}
	}
	
	void GetObjectReference () {
		clock = transform.FindChild("clock").gameObject;
		gauge = transform.FindChild("gauge").gameObject;
		spineAnimation = transform.FindChild("spine").GetComponent<Spine.Unity.SkeletonAnimation>();
		whole = transform.FindChild("whole").gameObject;
		broken = transform.FindChild("broken").gameObject;
		tweenShakeStone = transform.FindChild("stone").GetComponent<PlayTweenOnEnable>();
		number = transform.FindChild("stone/number").GetComponent<UISprite>();
		Reset();
	}
	
	IEnumerator _Start () {
		clock.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		spineAnimation.gameObject.SetActive(true);
		spineAnimation.state.SetAnimation(0, "ingame_ready_timefreeze_start", false);
		
		// The sound plays only when sound effects are on; Pause stops it through the same audio
		// source.
		if (AlwaysOnMonoBehaviour<SoundManager>.instance.SfxOn) {
			var clip = AlwaysOnMonoBehaviour<SoundManager>.instance.GetClipByName("se_timefreeze");
			audioSource.clip = clip;
			audioSource.loop = false;
			audioSource.Play();
		}
		clock.SetActive(false);
		tweenShakeStone.gameObject.SetActive(true);
		gauge.SetActive(true);
		yield return new WaitForSeconds(1);
		whole.SetActive(true);
	}
	
	IEnumerator _End(bool destroyObject) {
		spineAnimation.gameObject.SetActive(true);
		spineAnimation.state.SetAnimation(0, "ingame_ready_timefreeze_end", false);
		broken.SetActive(true);
		gauge.SetActive(false);
		whole.SetActive(false);
		tweenShakeStone.gameObject.SetActive(false);
		yield return new WaitForSeconds(1);
		broken.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Hides the parts so they appear only when _Start and _End turn them on; the spine object is
	/// left as it is.
	/// </summary>
	void Reset () {
		broken.SetActive(false);
		clock.SetActive(false);
		gauge.SetActive(false);
		whole.SetActive(false);
		tweenShakeStone.gameObject.SetActive(false);
	}
}
