/*
 * Drives one marker on an event reward gauge: its number label, its gift icon and a completed
 * state that dims the icon and stops its scale tween.
 */
using UnityEngine;

namespace Zenletia.World
{
	public class EventRewardGagueUnit : MonoBehaviour
	{
		UILabel count;
		UISprite icon;
		GameObject completeObj;
		
		void Awake()
		{
			count = transform.Find("Count").GetComponent<UILabel>();
			icon = transform.Find("Reward/Icon").GetComponent<UISprite>();
			completeObj = transform.Find("Reward/Complete").gameObject;
		}

		public void Init(int index, PuzzleReward rewardInfo)
		{
			// Awake is called explicitly so the child references exist even when the clone is
			// inactive and Unity has not run Awake yet.
			Awake ();
			count.text = index.ToString();
		}

		public void SetLastIcon(bool isLast)
		{
			// The last marker gets the second gift sprite and all others the first.
			icon.spriteName = isLast ? "alphabet_gift_02" : "alphabet_gift_01";
		}

		public void SetComplete(bool completed)
		{
			icon.alpha = completed ? 0.5f : 1f;
			completeObj.SetActive(completed);
			TweenScale ts = icon.GetComponent<TweenScale>();
			if(ts != null)
				ts.enabled = !completed;
		}
	}
}
