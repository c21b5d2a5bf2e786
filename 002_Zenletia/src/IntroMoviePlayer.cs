/*
 * Plays an intro built from animated cut objects in sequence, with an optional skip label and
 * background music. PlayMovie marks the player as playing and activates it, and OnEnable then
 * starts PerformPlayMovie, which shows each cut and waits for its animation to run almost to its
 * end. OnMovieComplete is raised with false when the last cut finishes and with true when the
 * viewer skips. Update applies the volume fades that PlayBackgroundMusic and StopBackgroundMusic
 * set up through the shared fading fields.
 */
using System;
using System.Collections;
using UnityEngine;

public class IntroMoviePlayer : MonoBehaviour
{
	public GameObject[] cuts;
	public UILabel skipText;
	public UIPanel introTextPanel;
	public UISprite introTextSprite1;
	public UISprite introTextSprite2;
	public UISprite localize_Sprite1;
	public AudioClip[] soundEffects;
	public GameObject bgm;
	[HideInInspector]
	public Action<bool> OnMovieComplete;
	private bool isPlaying;
	private bool canSkip;
	private AudioSource audioSource;
	private bool isAudioFading;
	private float fadingFrom;
	private float fadingTo;
	private float fadingTime;
	private string stotySpriteName_Jap = "sc01_text_ja";
	private string stotySpriteName_Eng = "sc01_text_en";
	private string stotySpriteName_Tw = "sc01_text_tw";
	private string stotySpriteName_Kr = "sc01_text_ko";

	private void Awake()
	{
		// Because isPlaying is set before activation, a player first activated by PlayMovie keeps
		// its content, while one waking up on its own hides everything and stays dormant.
		if (!isPlaying)
		{
			EnableCuts(false);
			base.gameObject.SetActive(false);
			introTextPanel.gameObject.SetActive(false);
			if (skipText != null)
			{
				skipText.gameObject.SetActive(false);
			}
		}

		localize_Sprite1.spriteName = stotySpriteName_Kr;
		localize_Sprite1.MakePixelPerfect();
	}

	public void PlayMovie()
	{
		isPlaying = true;
		// Skipping is only possible when a skip label is assigned.
		if (skipText != null)
		{
			canSkip = true;
			skipText.gameObject.SetActive(true);
		}
		introTextPanel.gameObject.SetActive(false);
		// Activating the object fires OnEnable, which starts the playback coroutine.
		base.gameObject.SetActive(true);
		bgm.SetActive(true);
	}

	private void EnableCuts(bool enabled)
	{
		if (cuts != null && cuts.Length > 0)
		{
			foreach (GameObject gameObject in cuts)
			{
				gameObject.SetActive(enabled);
			}
		}
	}

	private void OnEnable()
	{
		StartCoroutine(PerformPlayMovie());
	}

	private IEnumerator PerformPlayMovie()
	{
		EnableCuts(false);
		// A cut without an Animator ends the whole loop, while one without an IntroCutScene is
		// passed over and stays hidden.
		foreach (GameObject gameObject in cuts)
		{
			Animator anim = gameObject.GetComponent<Animator>();
			if (anim == null)
			{
				break;
			}
			IntroCutScene cutScene = gameObject.GetComponent<IntroCutScene>();
			if (cutScene == null)
			{
				continue;
			}
			gameObject.SetActive(true);
			AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
			// Waits until the first layer's current state is more than 95% through; looping states
			// keep counting past 1.
			while (state.normalizedTime <= 0.95f)
			{
				state = anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			}
			// After cut 3 a one-second pause is followed by forcing cuts 1 to 3 into their "done"
			// state, and then the loop moves on to later cuts.
			if (cutScene.cutNo == 3)
			{
				yield return new WaitForSeconds(1f);
				ChangeSceneStateDone(cutScene.cutNo);
			}
		}
	}

	private void ChangeSceneStateDone(int cutNo)
	{
		foreach (GameObject gameObject in cuts)
		{
			Animator anim = gameObject.GetComponent<Animator>();
			IntroCutScene cutScene = gameObject.GetComponent<IntroCutScene>();
			// Cuts lacking either component are skipped; only those numbered at or below cutNo are
			// switched.
			if (!(anim == null) && !(cutScene == null) && cutScene.cutNo <= cutNo)
			{
				anim.Play("done");
			}
		}
	}

	private void OnIntroCutSceneComplete(int cutNo)
	{
		// Only the cut whose number equals the cut count ends the movie, so with four cuts only
		// cutNo 4 does.
		if (cutNo == cuts.Length)
		{
			StopBackgroundMusic();
			StartCoroutine(ShowLastText());
		}
	}

	private void OnPlayAnimationSound(int index)
	{
		// Indexes outside the clip array are ignored.
		if (index >= 0 && index < soundEffects.Length)
		{
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlayAudioClip(soundEffects[index], 1f, 1f);
		}
	}

	private IEnumerator ShowLastText()
	{
		if (OnMovieComplete != null)
		{
			OnMovieComplete(false);
		}
		yield return new WaitForSeconds(2f);
		// Hides the player two seconds after reporting the normal completion.
		base.gameObject.SetActive(false);
	}

	private void PlayBackgroundMusic()
	{
		if (!AlwaysOnMonoBehaviour<SoundManager>.instance.BgmOn)
		{
			return;
		}
		audioSource = bgm.GetComponent<AudioSource>();
		if (!(audioSource == null))
		{
			// Fades in from 0.1 to 0.5 over one second, and only when the sound manager has
			// background music switched on.
			fadingFrom = 0.1f;
			fadingTo = 0.5f;
			fadingTime = Time.time;
			isAudioFading = true;
			audioSource.volume = fadingFrom;
			audioSource.Play();
		}
	}

	private void StopBackgroundMusic()
	{
		// Nothing happens unless PlayBackgroundMusic has assigned audioSource and the clip is
		// still playing.
		if (!(audioSource == null) && audioSource.isPlaying)
		{
			fadingFrom = 1f;
			fadingTo = 0f;
			fadingTime = Time.time;
			// Update applies this 1 to 0 fade and stops the clip once it is silent.
			isAudioFading = true;
		}
	}

	private void Update()
	{
		if (isAudioFading && !(audioSource == null))
		{
			// The elapsed seconds serve as the lerp factor, so every fade lasts one second; for
			// example, 0.5 s into a 1-to-0 fade gives a volume of 0.5.
			float num = Mathf.Clamp01(Mathf.Lerp(fadingFrom, fadingTo, Time.time - fadingTime));
			if (num == fadingTo)
			{
				isAudioFading = false;
			}
			audioSource.volume = num;
			// A fade that reaches silence also stops the clip.
			if (num == 0f)
			{
				audioSource.Stop();
			}
		}
	}

	private void OnPressMovie()
	{
		// Reports the skip at once, then hides the player and the music object one second later.
		if (canSkip)
		{
			if (OnMovieComplete != null)
			{
				OnMovieComplete(true);
			}
			StartCoroutine(HideGameObject());
		}
	}

	private IEnumerator HideGameObject()
	{
		yield return new WaitForSeconds(1f);
		base.gameObject.SetActive(false);
		bgm.SetActive(false);
	}
}
