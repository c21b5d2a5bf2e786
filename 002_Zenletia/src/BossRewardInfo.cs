/*
 * Shows the three star rewards of the current boss stage on a result panel, with chain decorations
 * and stamp animations. Initialize must run first: it caches the chains, places the panel, marks
 * the grades already earned and starts the looping chain animation. StampAnimation later stamps
 * only the grades newly reached in this clear, one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;
using ZenleTia.Extensions;

public class BossRewardInfo : MonoBehaviour
{
	private GameObject[] chains;

	private BossStageInfo info;
	private int clearGrade;
	private int oldClearGrade;

	/// <summary>
	/// Destroys itself and returns null outside boss stages. The chains are looked up and toggled
	/// before that check, so those children must exist either way.
	/// </summary>
	public BossRewardInfo Initialize(float y, bool showChain, int clearGrade, int oldClearGrade, bool withStamp = true)
	{
		GetObjectRefs();

		ShowChains(showChain);
		transform.SetLocalpositionY(y);

		if(!MapData.instance.IsBossStage){
			Destroy(gameObject);
			return null;
		}

		gameObject.SetActive(true);

		info = MapData.instance.BossStageInfo;
		this.clearGrade = clearGrade;
		this.oldClearGrade = oldClearGrade;

		ShowRewardInfos(withStamp);
		StartCoroutine(PlaySecondChainSpine());

		return this;
	}

	private void ShowRewardInfos(bool withStamp)
	{
		var panel = transform.FindChild("panel");
		// Grade i+1 is checked if it was earned before, or if it is earned now and withStamp is
		// set; its effect shows only while the grade is unearned. Example: clearGrade 2,
		// oldClearGrade 1, withStamp false checks Grade1 only, hides effect1 and effect2, and
		// leaves effect3 on.
		for(int i = 0; i < 3; i++){
			var rewardType = Zenletia.Model.GoodsType.NONE;
			var rewardAmount = 0;

			switch(i){
			case 0:
				rewardType = info.star1Reward;
				rewardAmount = info.star1RewardAmount;
				break;
			case 1:
				rewardType = info.star2Reward;
				rewardAmount = info.star2RewardAmount;
				break;
			case 2:
				rewardType = info.star3Reward;
				rewardAmount = info.star3RewardAmount;
				break;
			}

			var t = panel.FindChild(string.Format("Grade{0}", i + 1));
			if(t)
			{
				if(rewardAmount > 0 && rewardType != Zenletia.Model.GoodsType.NONE)
				{
					var cond = clearGrade >= i + 1;
					var oldCond = oldClearGrade >= i + 1;
					var show = oldCond || (cond && withStamp);

					t.FindChild("clear").gameObject.SetActive(show);
					t.FindChild("clear/checked1").gameObject.SetActive(show);

					var effect = transform.FindChild(string.Format("effect{0}", i + 1));
					if(effect) { effect.gameObject.SetActive(!cond && !oldCond); }

					// checked2 stays off until cStampAnimation turns it on for a newly earned
					// grade.
					t.FindChild("clear/checked2").gameObject.SetActive(false);

					var icon = t.FindChild("reward/rewardIcon").GetComponent<IngameResultRewardIcon>();
					if(icon){
						icon.Initizlize(0.8f);
						icon.SetItem(rewardType, rewardAmount, true);
						icon.Show(false);
						if(show){ icon.SetDimmed(); }
					}
				} else {
					// Grades without a reward are hidden entirely.
					t.gameObject.SetActive(false);
				}
			}
		}
	}

	public void StampAnimation(int prevClearGrade, int lastClearGrade)
	{
		// Coroutines cannot start on an inactive object, so the call is skipped while the panel is
		// hidden.
		if(gameObject.activeInHierarchy){
			StartCoroutine(cStampAnimation(prevClearGrade, lastClearGrade));
		}
	}

	private IEnumerator cStampAnimation(int prevClearGrade, int lastClearGrade)
	{
		// Only grades above prevClearGrade and up to lastClearGrade animate, each taking 0.4
		// seconds. Example: 1 to 3 stamps grades 2 and 3 in about 0.8 seconds.
		for(int i = 1; i <= 3; i++){
			var panel = transform.FindChild(string.Format("panel/Grade{0}", i));

			bool prev = prevClearGrade >= i;
			bool isNew = lastClearGrade >= i && prevClearGrade < i;

			if(isNew){
				GameObject spine = transform.FindChild(string.Format("spine{0}", i)).gameObject;
				GameObject stamp = panel.FindChild(string.Format("clear/done{0}", (prev) ? "1" : "2")).gameObject;

				spine.SetActive(true);

				SoundManager.instance.PlaySound("se_boss_reward");

				yield return new WaitForSeconds(0.2f);

				panel.FindChild("clear").gameObject.SetActive(true);
				panel.FindChild("clear/checked1").gameObject.SetActive(prev);
				panel.FindChild("clear/checked2").gameObject.SetActive(isNew);

				// The stamp starts at double size and eases down to normal over 0.7 seconds.
				stamp.transform.localScale = new Vector3(2, 2, 1);
				TweenScale ts = TweenScale.Begin(stamp, 0.7f, new Vector3(1, 1, 1));
				ts.method = UITweener.Method.EaseOut;

				var icon = panel.FindChild("reward/rewardIcon").GetComponent<IngameResultRewardIcon>();
				if(icon){ icon.SetDimmed(); }

				yield return new WaitForSeconds(0.2f);
			}
		}
	}

	#region 체인
	private void ShowChains(bool shown)
	{
		foreach(GameObject c in chains)
			c.SetActive(shown);
	}

	private void GetObjectRefs()
	{
		// Each of the four named children must exist, because .gameObject is read from every
		// lookup.
		chains = new GameObject[]{ transform.FindChild("chain1").gameObject, transform.FindChild("chain2").gameObject, transform.FindChild("spine_chain1").gameObject, transform.FindChild("spine_chain2").gameObject };	
	}

	private IEnumerator PlaySecondChainSpine()
	{
		var spine = transform.FindChild("spine_chain2").GetComponent<Spine.Unity.SkeletonAnimation>();
		if(spine){
			// The skeleton state is not ready at once, so this polls each frame, then waits half a
			// second before looping the chain animation on track 0.
			while(spine.state == null){ yield return null; }
			yield return new WaitForSeconds(.5f);
			spine.state.SetAnimation(0, "result_boss_eff_chain", true);
		}
	}
	#endregion
}
