/*
 * Shows one stage entry in a star collection. It is either an event entry with only a number, or a
 * last-world entry with the number, earned stars and a boss or normal look. Challenge writes the
 * stored stage number to SharedData and opens the stage info layer without hiding the current
 * layer, so Init must run first.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using System.Collections.Generic;

namespace Zenletia.World
{
    public class StarCollectionItem : MonoBehaviour
    {
        public UILabel stageNumLabel;
        public UILabel bossNumLabel;
        public UILabel eventNumLabel;
        public GameObject eventObj;
        public GameObject lastObj;

        public GameObject stageObj;
        public GameObject bossObj;

        public GameObject[] stars;

        private int stageNum;
        private Dictionary<int, int> stageClearedDic;
        private int maxGrade;

        /// <summary>
        /// Only the last-world layout reads clear grades and boss data. The event layout sets just
        /// its number label.
        /// </summary>
        public void Init(int stageNum, bool isLastWorld)
        {
            this.stageNum = stageNum;

            eventObj.SetActive(!isLastWorld);
            lastObj.SetActive(isLastWorld);

            if (isLastWorld)
            {
                stageNumLabel.text = stageNum.ToString();
                bossNumLabel.text = stageNum.ToString();

                // A stage with no recorded grade counts as 0, so every star is hidden.
                int currentGrade = SharedData.instance.stageClearGradeDic.ContainsKey(stageNum) ? SharedData.instance.stageClearGradeDic[stageNum] : 0;

                // The first currentGrade stars are turned on and the rest off. A grade of 2 with
                // three stars shows stars 0 and 1 and hides star 2.
                for (int i = 0; i < currentGrade; i++)
                {
                    stars[i].SetActive(true);
                }

                for (int i = stars.Length - 1; i >= currentGrade; i--)
                {
                    stars[i].SetActive(false);
                }

                // Boss stages are keyed by the stage number as a string, and a null bossStages map
                // counts as no boss.
                var isOnBossStage = SharedData.instance.bossStages != null && SharedData.instance.bossStages.ContainsKey(stageNum.ToString());

                bossObj.SetActive(isOnBossStage);
                stageObj.SetActive(!isOnBossStage);
            }
            else
            {
                eventNumLabel.text = stageNum.ToString();
            }
        }

        /// <summary>
        /// Sets SharedData's current stage from the stored number before opening the layer, so the
        /// layer can read it.
        /// </summary>
        void Challenge()
        {
            SharedData.instance.stage = stageNum;

            SceneManager.instance.ShowLayer("StageInfo_Layer", SceneManager.HidePrevLayerType.NONE);
        }
    }
}
