/*
 * Shows the alphabet puzzle event popup. Initialize takes the event schedule from SharedData and
 * requests the player's event progress from the API. It then starts a coroutine that polls until
 * the success callback sets isInit. If the API returns no result, the layer hides itself and shows
 * a localized alert whose OK button closes it. Otherwise it builds the reward panel, writes the
 * event period, and after the show animation initializes the collected alphabet blocks and the
 * first-time tutorial. An API error hides the layer directly.
 */
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;
using Zenletia.Common;
using System.Collections;
using System;

namespace Zenletia.World
{
    public class EventAlphabetLayer : WorldPopupLayer
    {
        private UILabel eventTime;
        private UILabel eventTip;
        private GameObject rewardInfoObj;
        private EventAlphabetRewardInfo rewardInfo;
        private PuzzleEvent puzzleEvent;
        /// <summary>
        /// Filled by the API success callback; a null value selects the alert path in Show.
        /// </summary>
        private PuzzleEventResult puzzleEventResult;

        /// <summary>
        /// Set only in the success callback; the Show coroutine waits for it.
        /// </summary>
        private bool isInit;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            puzzleEvent = AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent;
            
            CallEventInfo();

            StartCoroutine(Show());
        }

        protected override void GetRefObject()
        {
            eventTime = transform.Find("Top/TimeBg/Time").GetComponent<UILabel>();
            eventTip = transform.Find("Top/Tip").GetComponent<UILabel>();
            rewardInfoObj = transform.Find("Reward").gameObject;
        }

        private void CallEventInfo()
        {
            ApiRequest.PuzzleEvent().Call((result) => 
            {
                puzzleEventResult = result.puzzleEventResult;
                isInit = true;
            }, (errorType) => 
            {
                SceneManager.instance.HideLayer(null);
            });
        }

        private IEnumerator Show()
        {
            // Polls every 0.01 seconds until the API callback has stored its result.
            while(!isInit)
            {
                yield return new WaitForSeconds(0.01f);
            }

            if (puzzleEventResult == null)
            {
                // The layer is deactivated before the alert appears, and confirming the alert
                // closes it.
                Show(() =>
                {
                    gameObject.SetActive(false);
                    string msg = I2.Loc.ScriptLocalization.Get("Text.Event.Alert");
                    SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg, UIWidget.Pivot.Center, () => 
                    {
                        Close();
                    }, null);
                }, true);
            }
            else
            {
                rewardInfo = rewardInfoObj.AddComponent<EventAlphabetRewardInfo>();
                rewardInfo.Init(puzzleEventResult);

                // The first date shown is taken from socialPowerEnd, and the second from end. Both
                // are Java timestamps converted to DateTime.
                DateTime startTime = ZenleTiaUtils.JavaTimeStampToDateTime(puzzleEvent.socialPowerEnd);
                DateTime endTime = ZenleTiaUtils.JavaTimeStampToDateTime(puzzleEvent.end);
                // Format arguments in order: start month, start day, end month, end day, end hour,
                // end minute.
                eventTime.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.Event.Time"), startTime.Month, startTime.Day, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);

                eventTip.text = I2.Loc.ScriptLocalization.Get("Text.Event.Alphabet.Desc");

                Show(() =>
                {
                    CollectableEventAlphabet collectableEventAlphabet = null;
                    // Runs after the show animation. The block set is only initialized when the
                    // component exists and a result is present, and it uses this layer's sorting
                    // layer and top order.
                    Transform collectableTransform = transform.FindChild("Puzzle/BlockSet/CollectableEventAlphabet");
                    if (collectableTransform)
                    {
                        collectableEventAlphabet = collectableTransform.GetComponent<CollectableEventAlphabet>();
                    }
                    if (collectableEventAlphabet && puzzleEventResult != null)
                    {
                        collectableEventAlphabet.Initialize(puzzleEventResult.gainPuzzles, puzzleEventResult.gainRewardCount, SortingLayerName, SortingOrderMax);
                    }

                    // Shown automatically only when CheckTutorial reports it is due for this type.
                    // OnTip below opens the same tutorial with true instead of false.
                    if (ZenleTiaUtils.CheckTutorial(TutorialType.COLLECT_BLOCK_ALPHABET))
                    {
                        SimpleTutorialLayer.ShowTutorial(false, TutorialType.COLLECT_BLOCK_ALPHABET);
                    }
                }, false);
            }
        }

        private void OnTip()
        {
            SimpleTutorialLayer.ShowTutorial(true, TutorialType.COLLECT_BLOCK_ALPHABET);
        }

        private void Close()
        {
            base.Close();
        }

        public override bool Closeable
        {
            get
            {
                return true;
            }
        }

        public override void CloseByButton()
        {
            Close();
        }
    }
}
