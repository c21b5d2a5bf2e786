/*
 * Shows the stage-failed window: a Spine character that loops part of its entry animation, close
 * and retry buttons, and a stage info panel moved into this layer. GetRefObject caches the child
 * objects and hides both buttons. Initialize then records the failed stage, moves things up for
 * boss stages, picks the stage info panel and the equipped pet's fail image, and shows the layer.
 * When shown, PlayAnimation plays the Spine clip and, one second later, shows the buttons and the
 * fail recommendations. Close and Retry both hide the layer and call onClose, but Retry sets
 * SharedData.isRetry to true and keeps the stage info panel, while Close sets it to false and
 * closes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenletia.Support;
using Zenletia.Model;
using ZenleTia.Extensions;
using Zentazo;
using Spine.Unity;
using I2.Loc;

namespace Zenletia.Game
{
    /// <summary>
    /// Stage 결과(패배) Layer
    /// </summary>
    public class ResultFailLayer : WindowBase
    {
        private SkeletonAnimation spine;
        private GameObject closeButton;
        private GameObject retryButton;
        
        private GameResult apiResult;
        private Action onClose;

        private BossRewardInfo bossRewardInfo;

        private UITexture failFriendTexture;
        private FailRecommander failRecommander;

        /// <summary>
        /// Time of the "loop_start" event, which Spine_Event rewinds to.
        /// </summary>
        private float loopStartTime;        //Spine의 Loop시간을 기록하기 위한 Variable

        protected override void GetRefObject()
        {
            base.GetRefObject();

            spine = transform.FindChild("Top/Body/spine").GetComponent<SkeletonAnimation>();
            closeButton = transform.FindChild("Top/Body/Close").gameObject;
            retryButton = transform.FindChild("Center/Retry").gameObject;
            failFriendTexture = transform.FindChild("Top/Body/texture").GetComponent<UITexture>();
            failRecommander = transform.Find("FailRecommander").GetComponent<FailRecommander>();
            // Both buttons stay hidden until PlayAnimation turns them on, so the player cannot
            // leave during the entry animation.
            closeButton.SetActive(false);
            retryButton.SetActive(false);
        }

        public override void Initialize(params object[] param)
        {
			// The GameResult and the Action are both optional; a missing or mistyped param leaves
			// that field null.
			if (param[0] != null && param [0] is GameResult) 
			{
				apiResult = (GameResult)param[0];
            }
            if (param.Length > 1 && param[1] is Action)
            {
                onClose = (Action)param[1];
            }
            base.Initialize(param);

            // Every failure appends the current stage, so repeated failures on one stage add it
            // again.
            AlwaysOnMonoBehaviour<SharedData>.instance.repeatedFailStageHistory.Add(AlwaysOnMonoBehaviour<SharedData>.instance.stage);

            //보스구간 처리
            if (MapData.instance.IsBossStage)
            {
                //보스구간에서는 위치가 틀려짐
                var centerT = transform.FindChild("Center");
                // For boss stages, Center, Top and FailRecommander all move up by 140 to make room
                // for the boss reward info.
                centerT.SetLocalpositionY(centerT.localPosition.y + 140f);

                var topT = transform.FindChild("Top");
                topT.SetLocalpositionY(topT.localPosition.y + 140);

                var recommandationT = transform.FindChild("FailRecommander");
                recommandationT.SetLocalpositionY(recommandationT.localPosition.y + 140);  //보스구간에서만 쓰는 특별추천창
                var recommandationTw = recommandationT.GetComponent<TweenPosition>();
                // The tween's end point moves too; otherwise the recommender would slide back to
                // its old position when it played.
                recommandationTw.to = new Vector3(recommandationTw.to.x, recommandationTw.to.y + 140, recommandationTw.to.z);

                // The same oldClearGrade is passed for both grade arguments; the reward info is
                // then drawn 10 orders and 10 depths above this layer.
                bossRewardInfo = BossController.AttachBossStageRewardInfo(this.gameObject).Initialize(-165, false, apiResult.oldClearGrade, apiResult.oldClearGrade, true);
                PopupManager.SetSortingLayer(bossRewardInfo.gameObject, SortingLayerName, SortingOrderMax + 10, DepthMax + 10);
            }

            //스테이지 정보 요청
            if (ZenleTiaUtils.IsQuestWorld())
            {
                QuestWorldStageInfo.instance.InitAndShow(GetComponent<UIPanel>());

                // The stage info panel is made a child of this layer, so it is shown and hidden
                // with it until a close path moves or closes it.
                QuestWorldStageInfo.instance.transform.parent = transform;
            }
            else if (ZenleTiaUtils.IsConWorld())
            {
                ConWorldStageInfo.instance.InitAndShow(GetComponent<UIPanel>());

                ConWorldStageInfo.instance.transform.parent = transform;
            }
            else
            {
                BottomRankingObject.instance.InitAndShow(GetComponent<UIPanel>());

                BottomRankingObject.instance.transform.parent = transform;
            }

			AlwaysOnMonoBehaviour<SharedData>.instance.isRetry = false;			

			User user = LineGameManager.instance.GetUser();
			if (user != null &&
				user.GetEquipPet() != null &&
				!string.IsNullOrEmpty(user.GetEquipPet().friendId))
			{
				string assetName = string.Format("fail_{0}", user.GetEquipPet().friendId);
				Texture2D tex = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture2D>(AssetBundleManager.ASSET_BUNDLES.FRIENDS, assetName);
				if (failFriendTexture && tex)
				{
					failFriendTexture.mainTexture = tex;
					// MakePixelPerfect sizes the widget to the texture's native size, and the 1.25
					// scale is applied on top of that.
					failFriendTexture.MakePixelPerfect();			
					failFriendTexture.transform.localScale = new Vector3(1.25f, 1.25f);
				}
			}

            Show(delegate () {
                // The animation starts only after Show completes, so the Spine clip does not play
                // during the layer's own show transition.
                StartCoroutine(PlayAnimation());
            }, false);
        }

        IEnumerator PlayAnimation()
        {
            // Waits for the SkeletonAnimation to create its state; SetAnimation and the Event
            // subscription below need it.
            while (spine.state == null)
            {
                yield return null;
            }

            //앞의 오브젝트에 의해 가려지지 않도록 함.
            spine.GetComponent<Renderer>().sortingOrder = SortingOrderMin - 5;

            // The handler is added before the clip starts, so the clip's first "loop_start" event
            // is caught.
            spine.state.Event += Spine_Event;
            Spine.TrackEntry entry = spine.state.SetAnimation(0, "01_appearance", false);

            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_stage_fail");
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("voice_stage_fail-01");
            
            yield return new WaitForSeconds(1.0f);

            closeButton.SetActive(true);
            retryButton.SetActive(true);

            // Fail recommendations appear only once the user's activeStage is 9 or more;
            // specialSales is copied to SharedData first.
            if (LineGameManager.instance.GetUser().activeStage >= 9)
            {
                AlwaysOnMonoBehaviour<SharedData>.instance.specialSales = apiResult.specialSales;
                failRecommander.CheckRecommandAndShow();
            }

            //최적화 터치 재활성화
            SceneManager.instance.SetTouchActivate(true);
        }

        private void Spine_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
        {
            string animName = e.Data.Name;

            switch (animName)
            {
                case "loop_start":
                    // Records where the looping part of the clip starts.
                    loopStartTime = e.Time;
                    break;
                case "loop_end":
                    // Rewinding the track makes the non-looping clip repeat between the two
                    // events; with loop_start at 1.2 s and loop_end at 2.0 s, the part from 1.2 to
                    // 2.0 s plays forever.
                    state.GetCurrent(trackIndex).Time = loopStartTime;
                    break;
                default:
                    // Any other event name is logged as an error.
                    Zentazo.Logger.LogError(e.Data.Name);
                    break;
            }
        }

        IEnumerator CloseWithAnimation()
        {
            // Touch is turned off here and is not turned back on within this layer.
            SceneManager.instance.SetTouchActivate(false);
            closeButton.SetActive(false);
            retryButton.SetActive(false);


            yield return new WaitForSeconds(0.1f);



            //패배창 닫힐때 이동
            if (BottomRankingObject.instance != null)
            {
                // The first stage info panel found is moved up to this layer's parent, so hiding
                // the layer does not take it along for the retry.
                BottomRankingObject.instance.transform.parent = transform.parent;
            }
            else if (QuestWorldStageInfo.instance != null)
            {
                QuestWorldStageInfo.instance.transform.parent = transform.parent;
            }
            else if (ConWorldStageInfo.instance != null)
            {
                ConWorldStageInfo.instance.transform.parent = transform.parent;
            }

            SceneManager.instance.HideLayer(delegate {

                if (onClose != null)
                {
                    onClose();
                }
            });
        }

        void Close()
        {
            //패배창 닫힐때 이동
            if (BottomRankingObject.instance != null)
            {
                BottomRankingObject.instance.Close();
            }
            else if (QuestWorldStageInfo.instance != null)
            {
                QuestWorldStageInfo.instance.Close();
            }
            else if (ConWorldStageInfo.instance != null)
            {
                ConWorldStageInfo.instance.Close();
            }

			// Resets the flag that Retry sets, so onClose sees a plain close.
			AlwaysOnMonoBehaviour<SharedData>.instance.isRetry = false;

            SceneManager.instance.HideLayer(delegate {
                if (onClose != null)
                {
                    onClose();
                }
            });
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

        void Retry()
        {
            // Set before closing so that onClose sees a retry.
            AlwaysOnMonoBehaviour<SharedData>.instance.isRetry = true;
            
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("voice_retry");
            StartCoroutine(CloseWithAnimation());       // 끝나고 바로 나가지 않는다..
        }

        /// <summary>
        /// 스테이지 레디 아이텝 상세 정보 획득
        /// </summary>
        /// <returns>The stage ready item info.</returns>
        /// <param name="key">Key.</param>
        StageReadyItem GetStageReadyItemInfo(string key)
        {
            // Keys other than HINT, SHUFFLE and HAMMER return null.
            StageReadyItem info = null;

            switch (key)
            {
                case "HINT":
                    info = new StageReadyItem();
                    info.goodsType = 4;
                    info.smallIcon = "hc_s";
                    info.largeIcon = "hc_l";
                    info.title = "title_hint";
                    info.frame = "prep_hint_ib";
                    info.englishPositionX = -5;
                    info.japanPositionX = -5;
                    info.japanSpacingX = -5;
                    info.limit = -1;
                    info.openStage = 7;
                    break;
                case "SHUFFLE":
                    info = new StageReadyItem();
                    info.goodsType = 5;
                    info.smallIcon = "sh_s";
                    info.largeIcon = "sh_l";
                    info.title = "title_shuffle";
                    info.frame = "prep_shuffle_ib";										
					info.englishPositionX = -14;
					info.japanPositionX = -16;
					info.japanSpacingX = -6;
					info.limit = -1;
					info.openStage = 8;
                    break;
                case "HAMMER":
                    info = new StageReadyItem();
                    info.goodsType = 3;
                    info.smallIcon = "bs_s";
                    info.largeIcon = "bs_l";
                    info.title = "title_hammer";
                    info.frame = "prep_hammer_ib";
                    info.englishPositionX = -14;
                    info.japanPositionX = -5;
                    info.japanSpacingX = -2;
                    info.limit = -1;
                    info.openStage = 9;
                    break;
            }

            return info;
        }
    }
}
