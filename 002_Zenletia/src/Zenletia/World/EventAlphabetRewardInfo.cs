/*
 * Builds a reward gauge for the alphabet event from the shared puzzle event and one event result.
 * Init clones a hidden gauge-unit template once per reward, places the clones evenly along the bar
 * and marks the rewards already gained. It then sizes the fill bar by gained rewards plus the
 * share of distinct collected words, and starts a coroutine that scrolls the decoration sprite.
 * GetObjectReference must run before Init, and Awake does this.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;

namespace Zenletia.World
{
	public class EventAlphabetRewardInfo : MonoBehaviour
	{
		Texture2D progressMaskLarge;
		Texture2D progressMaskSmall;

		UIPanel progressPanel;
		UISprite progressBarDeco;
		UISprite progressBar;
		GameObject unitObj;

		UISprite goalIcon;
		GameObject goalEffect;
		GameObject goalComplete;

		EventRewardGagueUnit[] gagueUnits;

		PuzzleEvent puzzleEvent;
		PuzzleEventResult puzzleEventResult;
		GameObject lastIcon;
		GameObject lastGoalIcon;
		public GameObject LastIcon {
			get {
				return lastIcon;
			}
		}
		public GameObject LastGoalIcon {
			get {
				return lastGoalIcon;
			}
		}

		int progressBarWidthMax = 0;

		void Awake()
		{
			GetObjectReference ();
		}

		/// <summary>
		/// Finds every child widget by fixed hierarchy path; Init and SetProgressBarWitdh use these
		/// references without null checks.
		/// </summary>
		public void GetObjectReference()
		{
			progressPanel = transform.Find ("Info/ProgressBar/Slider").GetComponent<UIPanel>();
			progressBarDeco = transform.Find ("Info/ProgressBar/Slider/Deco").GetComponent<UISprite>();
			progressBar = transform.Find("Info/ProgressBar/Bar").GetComponent<UISprite>();
			unitObj = transform.Find("Info/Gague/Unit").gameObject;

			goalIcon = transform.Find("Info/ProgressBar/SliderTop/Goal/Icon").GetComponent<UISprite>();
			goalEffect = transform.Find("Info/ProgressBar/SliderTop/Goal/Effect").gameObject;
			goalComplete = transform.Find("Info/ProgressBar/SliderTop/Goal/Complete").gameObject;
			// Exposed through LastGoalIcon; it is the same object as goalIcon, taken as a
			// GameObject.
			lastGoalIcon = transform.Find ("Info/ProgressBar/SliderTop/Goal/Icon").gameObject;
		}

		public void Init(PuzzleEventResult puzzleEventResult)
		{
			progressMaskLarge = Resources.Load<Texture2D> ("Images/login_gauge_mask");
			progressMaskSmall = Resources.Load<Texture2D> ("Images/login_gauge_mask_s");
			// The bar's authored width is read as the full-gauge width before any code changes it,
			// so Init has to run while the bar still has that width.
			progressBarWidthMax = progressBar.width;

			puzzleEvent = SharedData.instance.puzzleEvent;

			this.puzzleEventResult = puzzleEventResult;
			int currentGainRewardCount = this.puzzleEventResult == null ? 0 : this.puzzleEventResult.gainRewardCount;

			int dropNum = puzzleEvent.puzzleRewards.Count;
			// Integer division: with a 600 px bar and 3 rewards each segment is 200 px, and unit i
			// sits at (i + 1) * 200, so the last unit is at the bar's end.
			int barSingleWidth = progressBarWidthMax / dropNum;

			gagueUnits = new EventRewardGagueUnit[dropNum];
			// Each pass sets lastIcon while i <= currentGainRewardCount, so it ends on the unit of
			// the next reward to gain, or on the last unit once all are gained.
			for (int i = 0; i < gagueUnits.Length; i++)
			{
				GameObject obj = Instantiate(unitObj).gameObject;
				obj.transform.parent = unitObj.transform.parent;
				obj.transform.localScale = unitObj.transform.localScale;

				gagueUnits[i] = obj.AddComponent<EventRewardGagueUnit>();
				gagueUnits[i].transform.localPosition = new Vector3((i + 1) * barSingleWidth, 0f, 0f);
				gagueUnits[i].Init(i + 1, puzzleEvent.puzzleRewards[i]);
				gagueUnits[i].SetComplete(i < currentGainRewardCount);

				var windowBase = GetComponentInParent<WindowBase>();
				if(windowBase)
				{
					gagueUnits[i].GetComponent<UIPanel>().sortingLayerName = windowBase.SortingLayerName;
					// Units draw above the window and each one above the one before it, e.g.
					// SortingOrderMax 100 gives 110, 120, 130; units are activated only when a
					// WindowBase parent exists.
					gagueUnits[i].GetComponent<UIPanel>().sortingOrder = windowBase.SortingOrderMax + ((i + 1) * 10);
					gagueUnits[i].gameObject.SetActive(true);
				}
					
				// 현재 목표 이미지
				if(i < currentGainRewardCount + 1)
					lastIcon = obj.transform.FindChild("Reward/Icon").gameObject;
			}

			// Only the clones remain under the gauge parent once the template is gone.
			Destroy(unitObj);

			bool isComplete = currentGainRewardCount >= dropNum;
			goalEffect.SetActive(!isComplete);
			goalComplete.SetActive(isComplete);
			goalIcon.alpha = isComplete ? 0.5f : 1f;
			TweenScale ts = goalIcon.GetComponent<TweenScale>();
			if(ts != null)
				ts.enabled = !isComplete;
			
			HashSet<int> wordsNotDuplicate = new HashSet<int>();
			// FindAll is run only for its side effect: each Add puts one distinct puzzle id into
			// the set, so repeated ids are counted once.
			if(puzzleEventResult.gainPuzzles != null)
				puzzleEventResult.gainPuzzles.FindAll(x => {
							return !wordsNotDuplicate.Add(x);
				});

			// The full segments of the gained rewards plus a partial segment for words in the
			// current one: 200 px segments, 5 words, 1 reward and 2 distinct words give 200 + 40 *
			// 2 = 280.
			int barCurrentWidth = (currentGainRewardCount * barSingleWidth) + 
				(currentGainRewardCount < dropNum ? barSingleWidth / puzzleEvent.words.Length * wordsNotDuplicate.Count : 0);
			progressBar.width = barCurrentWidth > progressBarWidthMax ? progressBarWidthMax : barCurrentWidth;
			// The bar and its clip panel stay hidden until at least one reward or word has been
			// gained.
			progressBar.gameObject.SetActive(currentGainRewardCount > 0 || wordsNotDuplicate.Count > 0);
			progressPanel.gameObject.SetActive(currentGainRewardCount > 0 || wordsNotDuplicate.Count > 0);

			// Bars wider than 50 px get the large mask texture and narrower ones the small mask.
			if (progressMaskLarge != null && progressMaskSmall != null)
				progressPanel.clipTexture = (progressBar.width > 50) ? progressMaskLarge : progressMaskSmall;

			// bar 2
			Transform bar2 = transform.FindChild ("Info/ProgressBar/SliderTop/Bar2");
			if (bar2) {
				UISprite bar2Sprite = bar2.GetComponent<UISprite> ();
				// Bar2 is one word further ahead than the main bar; in the example above it is 200
				// + 40 * 3 = 320, so its width becomes 32 + 320 = 352.
				int bar2Width = (currentGainRewardCount * barSingleWidth) + (currentGainRewardCount < dropNum ? barSingleWidth / puzzleEvent.words.Length * (wordsNotDuplicate.Count + 1) : 0);
				if (bar2Sprite) {
					bar2Sprite.width = 32 +  Mathf.Min(bar2Width, progressBarWidthMax);
				}
			}

			StartCoroutine(PlayBarAnim());
		}

		/// <summary>
		/// Clamps the given width to the full width, hides the bar and panel when the width is 0 or
		/// less, and picks the mask by the same 50 px rule as Init.
		/// </summary>
		public void SetProgressBarWitdh(int barCurrentWidth)
		{
			progressBar.width = barCurrentWidth > progressBarWidthMax ? progressBarWidthMax : barCurrentWidth;
			progressBar.gameObject.SetActive(barCurrentWidth > 0);
			progressPanel.gameObject.SetActive(barCurrentWidth > 0);
			if (progressMaskLarge != null && progressMaskSmall != null)
				progressPanel.clipTexture = (progressBar.width > 50) ? progressMaskLarge : progressMaskSmall;

		}

		IEnumerator PlayBarAnim()
		{
			// A float accumulator is used because the per-frame step is fractional and the sprite
			// width is an int.
			float deco = progressBarDeco.width;
			// Runs only while the bar is shown and not full; a full or hidden bar leaves the
			// decoration still.
			while (progressBar.gameObject.activeSelf && 
				progressBarDeco.gameObject.activeSelf && 
				progressBar.width < progressBarWidthMax)
			{
				// The decoration grows from the full width up to twice the full width and then
				// jumps back, which makes it loop.
				if (deco >= progressBarWidthMax * 2)
				{
					deco = progressBarWidthMax;
				}
				else
				{
					// 50 px per second, independent of frame rate.
					deco += 5 * 10 * Time.deltaTime;
				}
				progressBarDeco.width = Mathf.CeilToInt(deco);
				yield return null;
			}
		}
	}
}
