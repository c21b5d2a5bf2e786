/*
 * Plays a timed intro cut scene once the object starts, with touch input disabled until it ends.
 * The boss slides in, comments, changes image and flies off, and the world panel then scrolls down
 * to reveal a reward and back up before master is shown. questMapId picks the boss sprites, and it
 * must be set through Init before Start, because the first sprite is set synchronously there.
 */
using System.Collections;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Quest
{
    public class CutSceneAnimation : MonoBehaviour
    {
        public GameObject dim;
        public GameObject boss;
        public GameObject bossEye;
        public GameObject bossComment;
        /// <summary>
        /// Needs at least three entries; the cut scene activates indices 0, 1 and 2.
        /// </summary>
        public GameObject[] effect;
        public GameObject worldPanel;
        public GameObject reward;
        public GameObject rewardComment;
        public GameObject master;
        public GameObject masterComment;

        private string questMapId;

        public void Init(string questMapId)
        {
            this.questMapId = questMapId;
        }

        void Start()
        {
            StartCoroutine(ShowCutScene());
        }

        private void SetBossImagePhase1()
        {
            UISprite bossSprite = boss.GetComponent<UISprite>();

            // Ids "3" and "4" switch to a bundle atlas; any other id, including null, only changes
            // the sprite name on the current atlas.
            if (questMapId == "3")
            {
                bossSprite.atlas = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<UIAtlas>("QuestWorld", "QuestWorldUI2Atlas");
                bossSprite.spriteName = "qw_intro_boss_3_1";
            }
            else if (questMapId == "4")
            {
                bossSprite.atlas = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<UIAtlas>("QuestWorld", "QuestWorldUI2Atlas");
                bossSprite.spriteName = "qw_intro_boss_4_1";
            }
            else
            {
                bossSprite.spriteName = "tt_boss_02";
            }
        }

        private void SetBossImagePhase2()
        {
            UISprite bossSprite = boss.GetComponent<UISprite>();

            if (questMapId == "3")
            {
                bossSprite.atlas = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<UIAtlas>("QuestWorld", "QuestWorldUI2Atlas");
                bossSprite.spriteName = "qw_intro_boss_3_2";
            }
            else if (questMapId == "4")
            {
                bossSprite.atlas = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<UIAtlas>("QuestWorld", "QuestWorldUI2Atlas");
                bossSprite.spriteName = "qw_intro_boss_4_2";
            }
            else
            {
                bossSprite.spriteName = "tt_boss_03";
            }
        }

        private IEnumerator ShowCutScene()
        {
            // Waits add up to six seconds before the gift sequence: 1.5, 0.5, 2, 0.5, 0.5 and 1.
            SetBossImagePhase1();

            SceneManager.instance.DisableTouchScreen();
            yield return new WaitForSeconds(1.5f);
            boss.SetActive(true);
            TweenPosition tp = boss.GetComponent<TweenPosition>();
            tp.from = new Vector3(-550f, -320f, 0f);
            tp.to = new Vector3(-90f, -320f, 0f);
            tp.PlayForward();
            effect[0].SetActive(true);

            yield return new WaitForSeconds(0.5f);
            bossComment.SetActive(true);

            yield return new WaitForSeconds(2f);
            bossComment.GetComponent<TweenScale>().PlayForward();

            yield return new WaitForSeconds(0.5f);
            bossEye.SetActive(false);
            TweenScale ts = boss.GetComponent<TweenScale>();
            ts.PlayForward();

            yield return new WaitForSeconds(0.5f);
            SetBossImagePhase2();

            // The same tween is reused, so it is reset before its endpoints change for the second
            // leg from (-90,-320) to (600,170).
            tp.ResetToBeginning();
            tp.from = new Vector3(-90f, -320f, 0f);
            tp.to = new Vector3(600f, 170f, 0f);
            tp.PlayForward();

            effect[1].SetActive(true);
            effect[2].SetActive(true);

            yield return new WaitForSeconds(1f);
            // Touch is re-enabled only after the whole gift sequence has finished.
            yield return StartCoroutine(ShowGift());
            master.SetActive(true);
            SceneManager.instance.EnableTouchScreen();
        }

        /// <summary>
        /// Each scroll step waits at least a frame, so the scroll speed follows the frame rate.
        /// </summary>
        private IEnumerator ShowGift()
        {
            float speed = -50f;
            while (true)
            {
                // Overshoot past -1770 is corrected by a shift of -1720 minus y; at y = -1780 that
                // is +60, leaving the panel at -1720.
                if (worldPanel.transform.localPosition.y <= -1770f)
                {
                    worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, -1720f - worldPanel.transform.localPosition.y, 0f));
                    break;
                }
                else
                {
                    worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, speed, 0));
                    yield return new WaitForSeconds(0.01f);
                }
            }

            yield return new WaitForSeconds(1f);
            rewardComment.SetActive(true);
            yield return new WaitForSeconds(0.5f);

            reward.GetComponent<TweenPosition>().PlayForward();
            yield return new WaitForSeconds(2f);

            speed = 50f;
            while (true)
            {
                // Once y reaches 0 or above, the position is snapped to the origin, which also
                // resets x.
                if (worldPanel.transform.localPosition.y >= 0f)
                {
                    worldPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
                    break;
                }
                else
                {
                    worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, speed, 0));
                    yield return new WaitForSeconds(0.01f);
                }
            }
        }

        /// <summary>
        /// Shows the reward and its comment immediately, without the scroll or waits of ShowGift.
        /// </summary>
        public void PlayGiftAnim()
        {
            rewardComment.SetActive(true);
            reward.GetComponent<TweenPosition>().PlayForward();
        }

        /// <summary>
        /// Hides only master; the cut scene object itself stays.
        /// </summary>
        private void Close()
        {
            master.SetActive(false);
        }
    }
}
