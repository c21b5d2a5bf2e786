/*
 * Plays background music and sound effects through audio sources it creates under its own object.
 * It loads clips by name from asset bundles or Resources and caches them in clipPool. Music starts
 * through a one-second crossfade coroutine between two looping sources, which swap roles
 * afterwards. A short history of earlier track names lets PlayBgmBefore step back. Plain effects
 * share one non-looping source through PlayOneShot, while looped effects each get their own
 * AudioSource component keyed by name. The music and effect toggles and the global volume persist
 * in PlayerPrefs, and OnInitializeSingleton must run before playback because it creates the
 * sources.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : AlwaysOnMonoBehaviour<SoundManager>
{
	/*
	 * 메세지
	 * BgmOn : 배경음악 토글 시에 배경음악을 재생 또는 중지
	 * SfxOn : 효과음 토글 시에 효과음 재생 또는 중지
	 */

	private bool _bgmOn = false;

	/// <summary>
	/// Acts only on a real change. It stores "True" or "False" from bool.ToString, which
	/// InitializeAudioSource reads back with bool.Parse. Turning music on restarts the current
	/// track through ResumeBGM, and turning it off pauses it.
	/// </summary>
	public bool BgmOn
	{
		get { return _bgmOn; }
		set {				
			if (_bgmOn != value) {
				_bgmOn = value;
				PlayerPrefs.SetString ("bgmEnable", _bgmOn.ToString ());
				PlayerPrefs.Save();	
				
				if(_bgmOn)
				{
					ResumeBGM();	
				}
				else
				{
					PauseBGM();
				}
			}
		}
	}

	/// <summary>
	/// Only persists the flag. Effects already playing keep going, and the flag is checked again on
	/// each later PlaySound call.
	/// </summary>
	public bool SfxOn
	{
		get { return _sfxOn; }
		set {				
			if (_sfxOn != value) {				
				_sfxOn = value;
				PlayerPrefs.SetString ("soundEffectEnable", _sfxOn.ToString ());
				PlayerPrefs.Save();
			}
		}
	}

	private bool _sfxOn = false;

	// AudioListener
	private AudioListener listener;

	/// <summary>
	/// The two music sources trade places after every crossfade, so bgmAudioSource always names the
	/// one left audible.
	/// </summary>
	private AudioSource bgmAudioSource;
	private AudioSource bgmTransitionTarget;

	public AudioSource BgmAudioSource
	{
		get { return bgmAudioSource; }
	}

	/// <summary>
	/// The crossfade lasts this many seconds and brings the new track up to bgmMaxVolume.
	/// </summary>
	private readonly float bgmTransitionTime = 1f;
	private readonly float bgmMaxVolume = 0.8f;

	private AudioSource sfxAudioSource;

	/// <summary>
	/// Clip names in this list load from Resources instead of an asset bundle.
	/// </summary>
	private readonly List<String> noneBundleSounds = new List<string>()
	{
		"bgm_intro"
	};

	private bool configLoaded = false;
	private float globalVolume = 1.0f;
	/// <summary>
	/// Read lazily from PlayerPrefs "Sound", defaulting to 1. Only PlaySoundClip multiplies by it,
	/// so it scales one-shot effects but not music or looped effects.
	/// </summary>
	public float soundVolume
	{
		get
		{
			if (configLoaded == false)
			{
				configLoaded = true;
				globalVolume = PlayerPrefs.GetFloat("Sound", 1.0f);
			}
			return globalVolume;
		}
		set
		{
			if (globalVolume != value)
			{
				// Setting configLoaded here stops a later get from overwriting the new value with
				// the stored one.
				configLoaded = true;
				globalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	/// <summary>
	/// Together with lastClip, this suppresses repeats of the same clip within 0.1 seconds.
	/// </summary>
	private float lastTimestamp = 0;

	private AudioClip lastClip = null;

	/// <summary>
	/// Holds null results as well, and GetClipByName retries those.
	/// </summary>
	private Dictionary<string, AudioClip> clipPool = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Holds one AudioSource component per looped clip name, added to this object.
	/// </summary>
	private Dictionary<string, AudioSource> loopAudioSources = new Dictionary<string, AudioSource>();

	private string currentBgmClipName;
	/// <summary>
	/// Holds earlier track names with the newest last, capped by SaveBgmHistory.
	/// </summary>
	private List<string> bgmHistory = new List<string>();

	/// <summary>
	/// The sources are created before the listener, and PlayBGM and PlaySound rely on both.
	/// </summary>
	protected override void OnInitializeSingleton()
	{
		InitializeAudioSource();
		SetListener();
	}

	private void InitializeAudioSource()
	{
		// When a key is missing, the toggle defaults to on.
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("bgmEnable"))) {
			_bgmOn = true;
		} else {
			_bgmOn = bool.Parse (PlayerPrefs.GetString ("bgmEnable"));
		}
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("soundEffectEnable"))) {
			_sfxOn = true;
		} else {
			_sfxOn = bool.Parse (PlayerPrefs.GetString ("soundEffectEnable"));
		}

		if (bgmAudioSource == null)
		{
			GameObject bgmAudioSourceObject = new GameObject();
			bgmAudioSourceObject.transform.parent = transform;

			this.bgmAudioSource = bgmAudioSourceObject.AddComponent<AudioSource>();
			this.bgmAudioSource.priority = 50;
			this.bgmAudioSource.pitch = 1;
			this.bgmAudioSource.loop = true;
			this.bgmAudioSource.playOnAwake = false;
		}

		// Configured like the first music source so that the two can swap roles.
		if (bgmTransitionTarget == null)
		{
			GameObject bgmAudioSourceObject = new GameObject();
			bgmAudioSourceObject.transform.parent = this.transform;

			this.bgmTransitionTarget = bgmAudioSourceObject.AddComponent<AudioSource>();
			this.bgmTransitionTarget.priority = 50;
			this.bgmTransitionTarget.pitch = 1;
			this.bgmTransitionTarget.loop = true;
			this.bgmTransitionTarget.playOnAwake = false;
		}

		// This is the single shared source for every one-shot effect.
		if (sfxAudioSource == null)
		{
			GameObject bgmAudioSourceObject = new GameObject();
			bgmAudioSourceObject.transform.parent = this.transform;

			this.sfxAudioSource = bgmAudioSourceObject.AddComponent<AudioSource>();
			this.sfxAudioSource.priority = 50;
			this.sfxAudioSource.pitch = 1;
			this.sfxAudioSource.loop = false;
			this.sfxAudioSource.playOnAwake = false;
		}

		currentBgmClipName = string.Empty;
	}

	private void SetListener()
	{
		if (listener == null)
		{
			listener = gameObject.GetComponent<AudioListener>();
			if (listener == null)
			{
				listener = gameObject.AddComponent<AudioListener>();
			}
		}
	}

	/// <summary>
	/// Once the list holds 6 entries, the oldest 3 are dropped before adding, so it never exceeds
	/// 6. For example, 6 entries become 3, and the add makes 4.
	/// </summary>
	private void SaveBgmHistory(string clipname)
	{
		if (this.bgmHistory.Count > 5)
		{
			this.bgmHistory.RemoveRange(0, 3);
		}
		this.bgmHistory.Add(clipname);
	}

	/// <summary>
	/// Returns the newest name and removes it, or returns an empty string when the history is
	/// empty.
	/// </summary>
	private string PopBgmHistory()
	{
		string result = string.Empty;

		if (this.bgmHistory != null
			&& this.bgmHistory.Count > 0)
		{
			result = this.bgmHistory[this.bgmHistory.Count - 1];
			this.bgmHistory.RemoveAt(this.bgmHistory.Count - 1);
		}
		return result;
	}

	/// <summary>
	/// The new clip goes onto the idle source and the crossfade coroutine fades it in. The name is
	/// recorded even when music is off, so ResumeBGM can start it later.
	/// </summary>
	public void PlayBGM(string filename, bool saveHistory = true)
	{
		// Skips the call only when the same track is already audible and no crossfade is running.
		if (filename == this.currentBgmClipName
			&& this.bgmAudioSource.isPlaying == true
			&& this.bgmTransitionTarget.isPlaying == false)
		{
			return;
		}

		if (BgmOn == true)
		{
			AudioClip clip = GetClipByName(filename);
			if (clip != null)
			{
				this.SetListener();

				this.bgmTransitionTarget.clip = clip;
				// A string-started coroutine can only be stopped by name. Restarting it here makes
				// a new request replace a fade already in progress.
				this.StopCoroutine("BgmTransition");
				this.StartCoroutine("BgmTransition");
			}
		}

		// The name pushed to history is the previous current one, which is empty on the first
		// call.
		if (filename != this.currentBgmClipName)
		{
			if (saveHistory)
			{
				this.SaveBgmHistory(this.currentBgmClipName);
			}
			this.currentBgmClipName = filename;
		}
	}

	/// <summary>
	/// With an empty history, this passes an empty name. No clip loads, the music already playing
	/// continues, and the current name becomes empty.
	/// </summary>
	public void PlayBgmBefore()
	{
		this.PlayBGM(this.PopBgmHistory(), false);
	}

	public void StopBGM()
	{
		this.bgmAudioSource.Stop();
		this.bgmTransitionTarget.Stop();
	}

	/// <summary>
	/// The incoming source is stopped rather than paused, so a later resume starts it over.
	/// </summary>
	public void PauseBGM()
	{
		if (this.bgmTransitionTarget.isPlaying == true)
		{
			this.bgmTransitionTarget.Stop();
		}

		this.bgmAudioSource.Pause();
	}

	/// <summary>
	/// A paused main source reports isPlaying false, so PlayBGM does not return early. It
	/// crossfades the track again from its start instead of continuing the paused position.
	/// </summary>
	public void ResumeBGM()
	{
		this.PlayBGM(currentBgmClipName);
	}

	/// <summary>
	/// Runs on Time.deltaTime, so a timeScale of 0 holds the fade in place.
	/// </summary>
	private System.Collections.IEnumerator BgmTransition()
	{
		// The incoming source may have been deactivated when it last served as the outgoing one,
		// and its volume is reset to 0 here.
		this.bgmTransitionTarget.gameObject.SetActive(true);

		this.bgmTransitionTarget.volume = 0;
		this.bgmTransitionTarget.Play();

		float remainTime = this.bgmTransitionTime;
		while (remainTime > 0)
		{
			// Both volumes change by 0.8 per second. At 60 frames per second, each frame moves
			// them by about 0.0133.
			this.bgmAudioSource.volume -= Time.deltaTime / this.bgmTransitionTime * this.bgmMaxVolume;
			
			if (this.bgmTransitionTarget.volume < this.bgmMaxVolume)
			{
				this.bgmTransitionTarget.volume += Time.deltaTime / this.bgmTransitionTime * this.bgmMaxVolume;
			}
			remainTime -= Time.deltaTime;
			yield return null;
		}

		// The outgoing source is deactivated and emptied before the swap, which leaves it ready to
		// be the next fade's target.
		this.bgmAudioSource.gameObject.SetActive(false);
		this.bgmAudioSource.clip = null;

		AudioSource temp = this.bgmAudioSource;
		this.bgmAudioSource = this.bgmTransitionTarget;
		this.bgmTransitionTarget = temp;
	}

	public AudioSource PlaySound(string filename)
	{
		return this.PlaySound(filename, 1.0f, 1.0f);
	}

	public AudioSource PlaySound(string filename, float volume)
	{
		return this.PlaySound(filename, volume, 1.0f);
	}

	/// <summary>
	/// Returns null when effects are off, the clip is missing, or the play is suppressed. Otherwise
	/// it returns the shared effect source, which every other effect also uses.
	/// </summary>
	public AudioSource PlaySound(string filename, float volume, float pitch)
	{
		if (this.SfxOn == false)
		{
			return null;
		}

		AudioClip clip = GetClipByName(filename);
		if (clip == null)
		{
			return null;
		}

		return PlaySoundClip(clip, volume, pitch);
	}

	/// <summary>
	/// The SfxOn check happens when the delay ends, not when the call is made.
	/// </summary>
	public void DelayedPlaySound(string filename, float delay)
	{
		this.StartCoroutine(this.CDelayedPlaySound(filename, delay));
	}

	private System.Collections.IEnumerator CDelayedPlaySound(string filename, float delay)
	{
		yield return new WaitForSeconds(delay);
		this.PlaySound(filename);
	}

	/// <summary>
	/// Callers other than PlaySound reach this without any SfxOn check.
	/// </summary>
	private AudioSource PlaySoundClip(AudioClip clip, float volume, float pitch)
	{
		float timestamp = RealTime.time;

		// For example, the same clip at 2.00 and again at 2.05 is skipped, because 2.10 is greater
		// than 2.05. lastClip and lastTimestamp are updated even when the volume check below then
		// drops the sound.
		if(lastClip == clip && lastTimestamp + 0.1f > timestamp)
		{
			return null;
		}

		lastClip = clip;
		lastTimestamp = timestamp;
		// For example, volume 0.5 with soundVolume 0.01 gives 0.005, which is at or below 0.01, so
		// nothing plays.
		volume *= this.soundVolume;

		if (clip != null && volume > 0.01f)
		{
			SetListener();

			if (listener != null
				&& listener.enabled
				&& listener.gameObject.activeInHierarchy
				&& sfxAudioSource != null)
			{
				this.sfxAudioSource.priority = 50;
				// Pitch is set on the shared source, so each call overwrites the previous call's
				// pitch.
				this.sfxAudioSource.pitch = pitch;
				this.sfxAudioSource.PlayOneShot(clip, volume);

				return sfxAudioSource;
			}
		}

		return null;
	}

	/// <summary>
	/// While AnniversaryAssetEvent is active, the EVENT bundle is searched first and SOUND is the
	/// fallback.
	/// </summary>
	private AudioClip LoadFromBundle(string clipname)
	{
		AudioClip audioClip = null;
		if (AnniversaryAssetEvent.instance.active) {
			audioClip = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<AudioClip>(
				AssetBundleManager.ASSET_BUNDLES.EVENT, clipname);
			if (audioClip == null) {
				audioClip = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<AudioClip>(
					AssetBundleManager.ASSET_BUNDLES.SOUND, clipname);
			}
		} else {
			audioClip = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<AudioClip>(
				AssetBundleManager.ASSET_BUNDLES.SOUND, clipname);
		}
		if (audioClip == null)
		{
			Debug.LogWarning("No Clip in bundle : " + clipname);
		}
		return audioClip;
	}

	private AudioClip LoadFromResources(string clipname)
	{
		AudioClip audioClip = null;
		audioClip = Resources.Load<AudioClip>("Sound/" + clipname);
		if (audioClip == null)
		{
			Debug.LogWarning("No Clip in Resources : " + clipname);
		}
		return audioClip;
	}

	/// <summary>
	/// An empty or null name returns null without touching the cache.
	/// </summary>
	public AudioClip GetClipByName(string filename)
	{
		if (string.IsNullOrEmpty(filename))
		{
			return null;
		}

		// 번들에서 찾기
		AudioClip result = null;

		if (this.clipPool.TryGetValue(filename, out result) == false)
		{
			if (noneBundleSounds.Contains(filename) == false)
			{
				result = LoadFromBundle(filename);
			}
			else
			{
				result = LoadFromResources(filename);
			}

			// A failed load is cached as null, and the else branch retries it on the next request.
			this.clipPool.Add(filename, result);
		}
		else if (result == null)
		{
			if (noneBundleSounds.Contains(filename) == false)
			{
				this.clipPool[filename] = LoadFromBundle(filename);
			}
			else
			{
				this.clipPool[filename] = LoadFromResources(filename);
			}

			result = this.clipPool[filename];
		}

		return result;
	}

	/// <summary>
	/// Only clears the cache. Sources that are playing and looped sources keep their clips.
	/// </summary>
	public void UnloadAudioClip()
	{
		clipPool.Clear();
	}

	// 이전의 함수명들...

	public void Play(string filename)
	{
		PlaySound(filename);
	}

	/// <summary>
	/// The clip is assigned only when the source is created. Repeat calls stop and restart the same
	/// source. When effects are off, the source is still created or stopped but not played.
	/// </summary>
	public void PlaySound(string filename, bool loop)
	{
		if (loop)
		{
			if (!loopAudioSources.ContainsKey(filename))
			{
				loopAudioSources.Add(filename, gameObject.AddComponent<AudioSource>());
				loopAudioSources[filename].clip = GetClipByName(filename);
				loopAudioSources[filename].loop = true;
			}
			else
			{
				loopAudioSources[filename].Stop();
			}

			if(this.SfxOn == true)
			{
				loopAudioSources[filename].Play();
			}
		}
		else
		{
			PlaySound(filename);
		}
	}

	/// <summary>
	/// Destroys the component, so the next looped play creates a fresh source and looks the clip up
	/// again.
	/// </summary>
	public void StopSound(string filename)
	{
		if (loopAudioSources.ContainsKey(filename))
		{
			if (loopAudioSources[filename] != null)
			{
				UnityEngine.Object.Destroy(loopAudioSources[filename]);
			}

			loopAudioSources.Remove(filename);
		}
	}

	/// <summary>
	/// Pausing is the same as stopping here, so no playback position survives.
	/// </summary>
	public void PauseSound(string filename)
	{
		StopSound(filename);
	}

	/// <summary>
	/// Skips the SfxOn check and the clip cache, but still applies the 0.1-second repeat rule and
	/// soundVolume.
	/// </summary>
	public void PlayAudioClip(AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
	{
		this.PlaySoundClip(clip, volume, pitch);
	}
}
