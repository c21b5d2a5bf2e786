/*
 * Shows shuffled localized tips as a ticker that scrolls left across the window. ShowTip moves the
 * label to x 600 and sets its text. Update then moves the label 2 units left each frame and jumps
 * it back to x 600 once its right edge passes x 0.
 */
using System;
using UnityEngine;
using Zenletia.Model;
using I2.Loc;

namespace Zenletia.World
{
	internal class TreasureTipWindow : MonoBehaviour {
		private UILabel labelContent;
		private readonly float resetPosX = 600f;

		public void Awake () {
			labelContent = transform.Find("ContainerContent/Label").GetComponent<UILabel>();
		}

		public void ShowTip(TreasureTabType tabType) {
			labelContent.transform.localPosition = new Vector2(resetPosX, 0);
			labelContent.text = InitTipMagic(tabType);
		}

		public void Update() {
			if(labelContent!=null && labelContent.text != null && labelContent.text!=string.Empty) {
				labelContent.transform.localPosition += new Vector3(-2, 0,0);
				if(labelContent.transform.localPosition.x + labelContent.width < 0) {
					labelContent.transform.localPosition = new Vector2(resetPosX, 0);
				}
			}
		}

		private string InitTipMagic(TreasureTabType tabType) {
			// Magic tabs use four keys, MAGIC_1 to MAGIC_4; other tabs use two, REWARD_1 and
			// REWARD_2.
			int maxTipCount = tabType == TreasureTabType.Magic ? 4 : 2;
			string key = tabType == TreasureTabType.Magic ? "MAGIC_" : "REWARD_";
			string[] tips = new string[maxTipCount];
			for (int i = 0; i < maxTipCount; i++) {
				tips[i] = ScriptLocalization.Get("Text.Treasure.Tip."+key+(i + 1));
			}

			tips = ShuffleTip(tips);

			string content = string.Empty;
			for(int i=0;i< tips.Length; i++) {
				// Each tip is preceded by the same run of spaces, leaving a gap between tips and
				// before the first one.
				content = content + "           " + tips[i];
			}

			return content;
		}

		// Fisher-Yates shuffle
		private string[] ShuffleTip(string[] tips) {
			string[] randomizedArray = new string[tips.Length];

			System.Random rnd = new System.Random();
			// Each pass picks one of the first i entries, puts it in slot i - 1 of the result and
			// moves tips[i - 1] into the gap, so unpicked tips stay in the first i - 1 slots. The
			// input array is changed in place.
			for (int i = tips.Length; i >= 1; i--) {
				int j = rnd.Next(1, i + 1) - 1;

				randomizedArray[i - 1] = tips[j];
				tips[j] = tips[i - 1];
			}
			return randomizedArray;
		}
	}
}
