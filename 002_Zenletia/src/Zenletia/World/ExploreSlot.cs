/*
 * Runs one exploration slot's UI. Awake caches child objects by path, and Init binds the slot key
 * to both buttons and picks the box sprite. UpdateInfo switches between the empty and filled
 * views, keeps or replaces the friend model, and starts a one-second timer only when the slot goes
 * from no data to data. The timer advances the negative remainTime toward zero and redraws the bar
 * and clock until the exploration completes. ShowSendEffect runs four coroutines at once: spine
 * then smoke, the friend fading in, the friend dropping with a squash, and the box popping in.
 * Awake must run before Init or UpdateInfo, and ShowSendEffect needs a friend created by
 * UpdateInfo.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using ZenleTia.Extensions;

namespace Zenletia.World
{
    internal class ExploreSlot : MonoBehaviour
    {
        private GameObject empty;
        private GameObject notEmpty;
        private GameObject friendObj;
        private GameObject alert;
        private UISprite icon;
        private GameObject iconEffect;
        private UISprite progressBar;
        private UILabel progressTime;
        private GameObject progressDone;
        private GameObject sendEffect;
        private Spine.Unity.SkeletonAnimation spine;
        private GameObject smoke;

        private Friend friend;
        private Model.FriendSlot friendSlot;
        private Model.ExploreFriend exploreFriend;

        /// <summary>
        /// Bar width in pixels when all of the production time has elapsed; UpdateProgressInfo
        /// scales it by the elapsed fraction.
        /// </summary>
        private readonly double progressBarWidth = 120.0;

        /// <summary>
        /// One tween pair per smoke puff, taken from the children named "0", "1" and "2" under
        /// Effect/Smoke.
        /// </summary>
        private TweenPosition[] smokeTweenPosition = new TweenPosition[3];
        private TweenAlpha[] smokeTweenAlpha = new TweenAlpha[3];

        public void Awake()
        {
            empty = transform.Find("Empty").gameObject;
            notEmpty = transform.Find("NotEmpty").gameObject;
            friendObj = notEmpty.transform.Find("FriendsObj").gameObject;
            alert = notEmpty.transform.Find("Alert").gameObject;
            icon = notEmpty.transform.Find("Icon").GetComponent<UISprite>();
            iconEffect = notEmpty.transform.Find("Icon/Effect").gameObject;
            progressBar = notEmpty.transform.Find("Progress/Bar").GetComponent<UISprite>();
            progressTime = notEmpty.transform.Find("Progress/RemainTime").GetComponent<UILabel>();
            progressDone = notEmpty.transform.Find("Progress/Done").gameObject;
            sendEffect = notEmpty.transform.Find("Effect").gameObject;
            spine = notEmpty.transform.Find("Effect/Spine").GetComponent<Spine.Unity.SkeletonAnimation>();


            smoke = notEmpty.transform.Find("Effect/Smoke").gameObject;
            // The loop index doubles as the child name, so the three puffs must be named by their
            // index.
            for (int i = 0; i < 3; i++)
            {
                smokeTweenPosition[i] = smoke.transform.Find(i.ToString()).GetComponent<TweenPosition>();
                smokeTweenAlpha[i] = smoke.transform.Find(i.ToString()).GetComponent<TweenAlpha>();
            }

        }

        public void Init(Model.FriendSlot slotKey)
        {
          
            // Both buttons carry the slot's enum value as their index, so a click on either view
            // identifies the same slot.
            empty.GetComponent<Common.Button>().index = (int)slotKey;
            notEmpty.GetComponent<Common.Button>().index = (int)slotKey;

            friendSlot = slotKey;
            icon.spriteName = GetSlotSpriteName(slotKey);
        }

        public Model.FriendSlot GetFriendSlot()
        {
            return friendSlot;
        }

        public void ShowSendEffect()
        {
            // When the spine is missing, all four coroutines are skipped, including the friend and
            // box animations.
            if (spine != null)
            {
                StartCoroutine(PlaySendEffect());
                StartCoroutine(PlayFriendAlpha());
                StartCoroutine(PlayFriendPosition());
                StartCoroutine(PlayBoxScale());
            }
        }

        /// <summary>
        /// Hides the box for 0.3 s, then steps its scale 0.7, 0.9, 1.0, 1.1 and back to 1.0 at 0.05
        /// s intervals, a pop of about 0.5 s in total.
        /// </summary>
        private IEnumerator PlayBoxScale()
        {
            icon.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);

            icon.gameObject.SetActive(true);
            icon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            yield return new WaitForSeconds(0.05f);

            icon.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            yield return new WaitForSeconds(0.05f);

            icon.transform.localScale = new Vector3(1f, 1f, 1f);
            yield return new WaitForSeconds(0.05f);

            icon.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            yield return new WaitForSeconds(0.05f);
            
            icon.transform.localScale = new Vector3(1f, 1f, 1f);
            yield return null;
        }

        /// <summary>
        /// After a 0.2 s delay, alpha climbs by 0.1 every 0.03 s, so about ten steps bring the
        /// friend fully in.
        /// </summary>
        private IEnumerator PlayFriendAlpha()
        {
            friend.Alpha = 0.0f;
            yield return new WaitForSeconds(0.2f);

            while (friend.Alpha < 1.0f)
            {
                friend.Alpha += 0.1f;
                yield return new WaitForSeconds(0.03f);
            }
            yield return null;
        }

        /// <summary>
        /// The step grows by 5 each frame: 10, 15, 20, 25, 30 and 35 add up to exactly 135, so y
        /// lands on 0 after six steps. The squash in y (0.95, 0.9, 0.95, 1) follows.
        /// </summary>
        private IEnumerator PlayFriendPosition()
        {
            friend.transform.localPosition = new Vector3(0f, 135f, 0f);
            yield return new WaitForSeconds(0.2f);
            float movePos = 10f;
            while (friend.transform.localPosition.y > 0f)
            {
                friend.transform.localPosition = new Vector3(0f, friend.transform.localPosition.y - movePos, 0f);
                movePos += 5f;
                yield return new WaitForSeconds(0.02f);
            }
            friend.transform.localScale = new Vector3(1f, 0.95f, 1f);
            yield return new WaitForSeconds(0.05f);

            friend.transform.localScale = new Vector3(1f, 0.9f, 1f);
            yield return new WaitForSeconds(0.05f);

            friend.transform.localScale = new Vector3(1f, 0.95f, 1f);
            yield return new WaitForSeconds(0.05f);
            
            friend.transform.localScale = new Vector3(1f, 1f, 1f);
            yield return null;
        }

        /// <summary>
        /// Plays the slot sound and the non-looping "equip" animation on track 0, and waits for it
        /// to finish. It then hides the spine, plays the smoke for 0.5 s and hides it again.
        /// </summary>
        private IEnumerator PlaySendEffect()
        {
            SoundManager.instance.PlaySound("se_exploration_slot");
            spine.gameObject.SetActive(true);

            Spine.TrackEntry tracker = spine.state.SetAnimation(0, "equip", false);
            yield return new Spine.Unity.WaitForSpineAnimationComplete(tracker);
            spine.gameObject.SetActive(false);

            smoke.SetActive(true);
            for (int i = 0; i < 3; i++)
            {
                // Resetting before PlayForward restarts each puff from its start values, so a
                // second send replays the smoke instead of leaving it at the end state.
                smokeTweenAlpha[i].ResetToBeginning();
                smokeTweenPosition[i].ResetToBeginning();
                smokeTweenAlpha[i].PlayForward();
                smokeTweenPosition[i].PlayForward();
            }

            yield return new WaitForSeconds(0.5f);

            smoke.SetActive(false);

            yield return null;
        }

        public void UpdateInfo(Model.ExploreFriend info)
        {
            // True only on the change from no data to data. PlayTimer starts just then, so
            // repeated updates with data do not stack timers.
            bool refresh = exploreFriend == null && info != null;

            exploreFriend = info;

            empty.SetActive(info == null);
            notEmpty.SetActive(info != null);

            // The model is kept while the slot holds the same friend, and destroyed when the slot
            // empties or the friendId changes.
            if (friend != null)
            {
                if (info == null || friend.FriendCode != info.friendId)
                {
                    Destroy(friend.gameObject);
                    friend = null;
                }
            }

            if (info != null)
            {
                if (friend == null)
                {
                    friend = Friend.Create(info.friendId, friendObj, null);
                }

                if (friend != null)
                {
                    // Copies the enclosing window's sorting layer and its maximum order onto the
                    // model so it is drawn within that window's ordering.
                    Support.WindowBase windowBase = GetComponentInParent<Support.WindowBase>();
                    if (windowBase)
                    {
                        friend.SetSortingLayer(windowBase.SortingLayerName);
                        friend.SetSortingOrder(windowBase.SortingOrderMax);
                    }
                    // 모델이 생성되고 초기화처리 후 호출.
                    Invoke("PlayExploreFriend", 0.5f);
                }

                if (refresh)
                {
                    // The timer clears exploreFriend when it ends, so a later UpdateInfo with data
                    // counts as a refresh again.
                    StartCoroutine(PlayTimer());
                }
            }
        }

        /// <summary>
        /// Runs action 0, then schedules itself again after a random 5–10 s. The chain ends once
        /// friend is null.
        /// </summary>
        private void PlayExploreFriend()
        {
            if (friend != null)
            {
                friend.DoAction(0);
                Invoke("PlayExploreFriend", Random.Range(5f, 10f));
            }
        }

        /// <summary>
        /// Each second adds 1000 ms to remainTime and redraws. The loop ends when
        /// UpdateProgressInfo marks completion or exploreFriend is cleared, and a last redraw shows
        /// the done state.
        /// </summary>
        private IEnumerator PlayTimer()
        {
            while (exploreFriend != null && exploreFriend.complete == false)
            {
                exploreFriend.remainTime += 1000L;
                UpdateProgressInfo();
                yield return new WaitForSeconds(1f);
            }

            if (exploreFriend != null)
                UpdateProgressInfo();
            
            exploreFriend = null;
            yield return null;
        }

        private void UpdateProgressInfo()
        {
            // remainTime holds the time left as a negative count of milliseconds. For example,
            // -5000 gives remain 5000, and five timer ticks later remain is 0 and the slot is
            // marked complete.
            long remain = -exploreFriend.remainTime;

            if (remain <= 0L)
            {
                exploreFriend.complete = true;
            }

            // The completed state shows the done mark, the alert, the icon scale tween and the
            // icon effect, and hides the clock.
            bool complete = exploreFriend.complete;

            progressTime.gameObject.SetActive(!complete);
            progressDone.SetActive(complete);
            alert.SetActive(complete);

            icon.GetComponent<TweenScale>().enabled = complete;
            iconEffect.SetActive(complete);

            if (!complete)
            {
                // Total production time in milliseconds: productHour 2 gives 2 × 3,600,000 =
                // 7,200,000.
                long end = (long)exploreFriend.productHour * 60L * 60L * 1000L;

                // Width grows with elapsed time: with end 7,200,000 and remain 1,800,000, elapsed
                // is 5,400,000 and the bar is 120 / 7,200,000 × 5,400,000 = 90 pixels.
                double gauge = progressBarWidth / end * (end - remain);
                progressBar.width = (int)gauge;

                System.TimeSpan ts = System.TimeSpan.FromMilliseconds(remain);
                // Days are folded into the hour field, so 26 hours left shows as 26:00:00 instead
                // of wrapping to 02.
                progressTime.text = string.Format("{0:00}:{1:00}:{2:00}", (ts.Days * 24 + ts.Hours), ts.Minutes, ts.Seconds);
            }
        }

        /// <summary>
        /// Maps the slot tier to its box sprite. Any value that is not bronze, silver or gold falls
        /// back to the bronze sprite.
        /// </summary>
        private string GetSlotSpriteName(Model.FriendSlot slot)
        {
            switch (slot)
            {
                case Model.FriendSlot.EXPLORE_BRONZE:
                    return "character_equip_box_bronze_m";
                case Model.FriendSlot.EXPLORE_SILVER:
                    return "character_equip_box_silver_m";
                case Model.FriendSlot.EXPLORE_GOLD:
                    return "character_equip_box_gold_m";
            }
            return "character_equip_box_bronze_m";
        }
    }
}
