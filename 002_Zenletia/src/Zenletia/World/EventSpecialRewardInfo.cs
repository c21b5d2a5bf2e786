/*
 * Builds the special event's reward gauge in point units instead of reward steps. The last
 * reward's count sets the full scale, each reward marker sits at its own count, and markers at or
 * below the player's gainVal are marked complete. It also sizes the fill bar, a look-ahead bar and
 * a "current/max" label, and starts the decoration scroll when the object is active.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;

namespace Zenletia.World
{
	public class EventSpecialRewardInfo : MonoBehaviour
	{
		Texture2D progressMaskLarge;
		Texture2D progressMaskSmall;

		UIPanel progressPanel;
		UISprite progressBarDeco;
		UISprite progressBar;
		UILabel progressText;
		GameObject unitObj;

		EventRewardGagueUnit[] gagueUnits;

		PuzzleEvent puzzleEvent;
		PuzzleEventResult puzzleEventResult;
		GameObject lastIcon;
		public GameObject LastIcon {
			get {
				return lastIcon;
			}
		}

		int progressBarWidthMax = 0;

		void Awake()
		{
			progressPanel = transform.Find("ProgressBar/Slider").GetComponent<UIPanel>();
			progressBarDeco = transform.Find("ProgressBar/Slider/Deco").GetComponent<UISprite>();
			progressBar = transform.Find("ProgressBar/Bar").GetComponent<UISprite>();
			progressText = transform.Find("ProgressBar/Text").GetComponent<UILabel>();

			unitObj = transform.Find("Gague/Unit").gameObject;
		}

		public void Init(PuzzleEventResult puzzleEventResult)
		{
			// Runs Awake again so the references exist even if Unity has not run Awake for this
			// component yet.
			Awake ();
			progressMaskLarge = Resources.Load<Texture2D> ("Images/login_gauge_mask");
			progressMaskSmall = Resources.Load<Texture2D> ("Images/login_gauge_mask_s");
			puzzleEvent = SharedData.instance.puzzleEvent;
			this.puzzleEventResult = puzzleEventResult;
			progressBarWidthMax = progressBar.width;

			int dropNum = puzzleEvent.puzzleRewards.Count;
			// The last reward's count is taken as the gauge maximum, so the rewards are expected
			// in ascending count order.
			int maxProgressCount = puzzleEvent.puzzleRewards[dropNum - 1].count;
			int currentProgressCount = puzzleEventResult.gainVal;
			// Integer pixels per point: a 600 px bar with a maximum of 30 gives 20 px per point.
			int barSingleWidth = progressBarWidthMax / maxProgressCount;

			gagueUnits = new EventRewardGagueUnit[dropNum];
			for (int i = 0; i < gagueUnits.Length; i++)
			{
				GameObject obj = Instantiate(unitObj).gameObject;
				obj.transform.parent = unitObj.transform.parent;
				obj.transform.localScale = unitObj.transform.localScale;

				gagueUnits[i] = obj.AddComponent<EventRewardGagueUnit>();
				// Each marker is placed at its threshold: a reward at count 10 sits at x = 200 in
				// the example.
				gagueUnits[i].transform.localPosition = new Vector3(puzzleEvent.puzzleRewards[i].count * barSingleWidth, 0f, 0f);
				// The marker's label shows the threshold count, not its index.
				gagueUnits[i].Init(puzzleEvent.puzzleRewards[i].count, puzzleEvent.puzzleRewards[i]);
				gagueUnits[i].SetLastIcon(i == gagueUnits.Length - 1);
				// With gainVal 15, rewards at 10 and 15 are complete and the one at 30 is not.
				gagueUnits[i].SetComplete(puzzleEvent.puzzleRewards[i].count <= currentProgressCount);

				var windowBase = GetComponentInParent<WindowBase>();
				if(windowBase)
				{
					gagueUnits[i].GetComponent<UIPanel>().sortingLayerName = windowBase.SortingLayerName;
					// Each marker is 10 orders above the previous one, starting above the window's
					// highest order.
					gagueUnits[i].GetComponent<UIPanel>().sortingOrder = windowBase.SortingOrderMax + ((i + 1) * 10);
					gagueUnits[i].gameObject.SetActive(true);
				}
					
				// 현재 목표 이미지
				if(puzzleEvent.puzzleRewards[i].count > currentProgressCount && lastIcon == null)
					lastIcon = obj.transform.FindChild("Reward/Icon").gameObject;
			}

			// The template is removed after cloning, so only the reward markers remain.
			Destroy(unitObj);


			progressPanel.gameObject.SetActive(currentProgressCount > 0);
			progressBar.gameObject.SetActive(currentProgressCount > 0);

			// Bar width is points times pixels per point, clamped to the full width: 15 points
			// give 300 px.
			progressBar.width = currentProgressCount * barSingleWidth > progressBarWidthMax ? progressBarWidthMax : currentProgressCount * barSingleWidth;
			// E.g. "15/30"; lastIcon has meanwhile been set to the first marker still above
			// gainVal.
			progressText.text = string.Format("{0}/{1}", currentProgressCount, maxProgressCount);
			if (progressMaskLarge != null && progressMaskSmall != null)
				progressPanel.clipTexture = (progressBar.width > 50) ? progressMaskLarge : progressMaskSmall;

			// bar 2
			Transform bar2 = transform.FindChild ("ProgressBar/Bar2");
			if (bar2) {
				UISprite bar2Sprite = bar2.GetComponent<UISprite> ();
				if (bar2Sprite) {
					// Reaches one point past the current progress, plus 32 px: 32 + min(16 * 20,
					// 600) = 352.
					bar2Sprite.width = 32 +  Mathf.Min((currentProgressCount + 1) * barSingleWidth, progressBarWidthMax);
				}
			}

			// Unity cannot start a coroutine on an object that is inactive in the hierarchy, so
			// the animation is skipped in that case.
			if (gameObject.activeInHierarchy)
				StartCoroutine(PlayBarAnim());
		}

		/// <summary>
		/// Clamps to the full width, hides the bar and its panel when the width is 0 or less, and
		/// picks the large mask above 50 px.
		/// </summary>
		public void SetProgressBarWitdh(int barCurrentWidth)
		{
			progressBar.width = barCurrentWidth > progressBarWidthMax ? progressBarWidthMax : barCurrentWidth;
			progressBar.gameObject.SetActive(barCurrentWidth > 0);
			progressPanel.gameObject.SetActive(barCurrentWidth > 0);
			if (progressMaskLarge != null && progressMaskSmall != null)
				progressPanel.clipTexture = (progressBar.width > 50) ? progressMaskLarge : progressMaskSmall;
		}

		/// <summary>
		/// Steps the decoration 10 px every 0.1 s, wrapping from twice the full width back to the
		/// full width, until the bar is hidden or full.
		/// </summary>
		IEnumerator PlayBarAnim()
		{
			while(progressBar.gameObject.activeSelf && 
				progressBarDeco.gameObject.activeSelf && 
				progressBar.width < progressBarWidthMax)
			{
				if (progressBarDeco.width >= progressBarWidthMax * 2)
				{
					progressBarDeco.width = progressBarWidthMax;
				}
				else
				{
					progressBarDeco.width += 10;
				}
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
}
