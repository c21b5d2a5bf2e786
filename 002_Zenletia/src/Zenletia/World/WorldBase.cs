/*
 * Plays the map animation when play moves from one stage gate to the next. MoveNextStage blocks
 * touch, notes whether a master gift or stage-arrival reward is pending, stores the new stage in
 * SharedData and then runs MoveStageAnim. That coroutine sequences gate sprite swaps, the
 * clear-star animation, the open effects and the move of the friend pet and the player's profile
 * from the start gate to the end gate. It then runs a callback that restores touch and shows
 * either the reward window or the stage info layer. StageFriendOut and StageFriendIn keep their
 * particles in two shared fields, which DestroyParticle clears on a timer.
 */
namespace Zenletia.World
{
using UnityEngine;
using System.Collections;
using Zenletia.Model;
using System.Collections.Generic;
using Zenletia.Support;


    public class WorldBase : MonoBehaviour
    {
        /// <summary>
        /// These hold the particles most recently spawned by StageFriendOut or StageFriendIn; a
        /// later spawn replaces the reference, and DestroyParticle destroys whatever they reference
        /// when it runs.
        /// </summary>
        GameObject upParticle;
        GameObject starParticle;

        // 맵 이동~
        public void MoveNextStage(StageGate startGate, StageGate endGate, int clearCount)
        {
            // 이동 연출 중에는 터치막기
            SceneManager.instance.DisableTouchScreen();
            // Both flags are read before the animation starts and kept by the callback; the reward
            // itself is read from SharedData only when the callback runs.
            bool masterGiftReceived = AlwaysOnMonoBehaviour<SharedData>.instance.masterGift != null && AlwaysOnMonoBehaviour<SharedData>.instance.masterGift.goodsType != GoodsType.NONE;
            bool stageArriveRewardReceived = AlwaysOnMonoBehaviour<SharedData>.instance.stageArriveReward != null && AlwaysOnMonoBehaviour<SharedData>.instance.stageArriveReward.goodsType != GoodsType.NONE;
            
            // Quest worlds offset the gate's stage number by questWorldMapNum; con worlds leave
            // SharedData.stage unchanged.
            if(ZenleTiaUtils.IsQuestWorld())
            {
                AlwaysOnMonoBehaviour<SharedData>.instance.stage = endGate.stageNum + AlwaysOnMonoBehaviour<SharedData>.instance.questWorldMapNum;
            }            
            else if(!ZenleTiaUtils.IsConWorld())
            {
                AlwaysOnMonoBehaviour<SharedData>.instance.stage = endGate.stageNum;
            }                     

            // The callback runs when MoveStageAnim reaches its end. If either gate is null the
            // coroutine exits early and runs the callback at once.
            StartCoroutine(MoveStageAnim(startGate, endGate, clearCount, ()=>
            {         
                // 터치 막은 것 풀기
                SceneManager.instance.EnableTouchScreen();
                
                if(masterGiftReceived == true || stageArriveRewardReceived == true)
                {                    
                    // A master gift takes precedence; the arrival reward is shown only when no
                    // master gift is pending.
                    Goods rewardGoods = (masterGiftReceived == true) ? AlwaysOnMonoBehaviour<SharedData>.instance.masterGift : Goods.FromStageReward(AlwaysOnMonoBehaviour<SharedData>.instance.stageArriveReward);
                    
                    RewardWindow window = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow", SceneManager.HidePrevLayerType.NONE);
                    window.InitializeWindow(RewardWindow.RewardFrom.ArriveStage, null, rewardGoods);
                    // Closing the reward window opens the stage info layer only if isPlayNextStage
                    // is set, and it resets that flag first.
                    window.onClose = () =>
                    {
                                if (AlwaysOnMonoBehaviour<SharedData>.instance.isPlayNextStage == true) {
                                    AlwaysOnMonoBehaviour<SharedData>.instance.isPlayNextStage = false;
                                    SceneManager.instance.ShowLayer("StageInfo_Layer", SceneManager.HidePrevLayerType.ALL);
                                }
                    };
                    window.Show();
                    
                    // Both rewards are cleared after the window is shown, so a later move does not
                    // show them again.
                    AlwaysOnMonoBehaviour<SharedData>.instance.masterGift = null;
                    AlwaysOnMonoBehaviour<SharedData>.instance.stageArriveReward = null;
                }
                else
                {
                    // With no reward, the stage info layer follows the move at once when
                    // isPlayNextStage is set.
                    if (AlwaysOnMonoBehaviour<SharedData>.instance.isPlayNextStage == true) {
                        AlwaysOnMonoBehaviour<SharedData>.instance.isPlayNextStage = false;
                        SceneManager.instance.ShowLayer("StageInfo_Layer", SceneManager.HidePrevLayerType.ALL);
                    }
                }
            }));
        }

        IEnumerator MoveStageAnim(StageGate startGate, StageGate endGate, int clearCount, System.Action callback)
        {
            if (startGate == null || endGate == null)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            // The pet and profile objects are taken from the end gate and then parked on the start
            // gate, so they appear to leave from the old stage.
            StageFriendsPet fp = endGate.attachedObject != null ? endGate.attachedObject.GetComponent<StageFriendsPet>() : null;
            MyProfileItem mp = endGate.myProfile != null ? endGate.myProfile.GetComponent<MyProfileItem>():null;
            
            // 이전 스테이지 정리
            startGate.stageGateSprite.spriteName = startGate.gateSpriteNames[0];
            startGate.stageGateSprite.MakePixelPerfect();

            // Grades are hidden here and shown again by PlayClearStarAnim, which creates them from
            // a prefab if the gate has none.
            if (startGate.grades != null)
            {
                startGate.grades.SetActive(false);
            }
            
            /// 다음 스테이지는 우선 숨김..
            endGate.gameObject.SetActive(false);
            
            if (fp != null)
            {
                fp.transform.parent = startGate.transform;
                fp.transform.localPosition = new Vector3(0, 0, 0);

            }
            if (mp != null)
            {
                mp.transform.parent = startGate.transform;
                mp.transform.localPosition = new Vector3(0, 0, 0);
                mp.ShowEffect(false);
            }

            // The timed waits total 2.8 s plus the star animation; with clearCount 3 the stars add
            // 3 * 0.25 s, so the callback runs after about 3.55 s.
            yield return new WaitForSeconds(0.3f);
            // 별획득 보여줌.
            yield return StartCoroutine(PlayClearStarAnim(startGate, clearCount));
            // 이전 스테이지 열림 효과
            StartCoroutine(startGate.InitOpenEffect(false));
            
            // 펫 이동 시작
            if (fp != null)
            {
                // StageFriendOut is started without waiting, so the pet's exit overlaps the
                // following steps.
                StartCoroutine(StageFriendOut(fp.gameObject));
            }
            yield return new WaitForSeconds(0.3f);
            
            // 스테이지 Close 되는 이미지 변경
            startGate.stageGateSprite.spriteName = startGate.gateSpriteNames[clearCount];
            // clearCount indexes gateSpriteNames, so the array needs an entry at that position;
            // index 0 is the sprite set at the start.
            startGate.stageGateSprite.MakePixelPerfect();

            yield return new WaitForSeconds(0.8f);
            
            // 다음 스테이지 열림 효과.
            StartCoroutine(endGate.InitOpenEffect(true));


            yield return new WaitForSeconds(0.3f);

            if (fp != null)
            {
                // The pet is reparented to the end gate before the gate is activated; the scale-in
                // inside StageFriendIn makes the pet active again after StageFriendOut hid it.
                fp.transform.parent = endGate.transform;
                fp.transform.localPosition = new Vector3(0, 0, 0);
            }


            endGate.gameObject.SetActive(true);

            // 펫 나타나는 효과
            if (fp != null)
            {
                StartCoroutine(StageFriendIn(fp.gameObject));
            }
            yield return new WaitForSeconds(0.3f);
            
            if (mp != null)
            {
                // The profile moves last and gets its effect turned back on.
                mp.transform.parent = endGate.transform;
                mp.transform.localPosition = new Vector3(0, 0, 0);
                mp.ShowEffect(true);
            }
            yield return new WaitForSeconds(0.8f);
            
            if (callback != null)
            {
                callback();
            }

            yield return null;
        }

        /// <summary>
        /// Activates the object and grows it from 0.4 in 0.1 steps every 0.02 s until its x scale
        /// reaches 1.
        /// </summary>
        IEnumerator StageScaleIn(GameObject obj)
        {
            obj.SetActive(true);
            obj.transform.localScale = new Vector3(0.4f, 0.4f, 1);
            while (obj.transform.localScale.x < 1)
            {
                obj.transform.localScale = new Vector3(obj.transform.localScale.x + 0.1f, obj.transform.localScale.y + 0.1f, 1);
                yield return new WaitForSeconds(0.02f);
            }

            yield return null;
        }
        
        /// <summary>
        /// Shrinks from 1 in 0.1 steps every 0.02 s until the x scale is at most 0.4, then hides
        /// the object.
        /// </summary>
        IEnumerator StageScaleOut(GameObject obj)
        {
            obj.SetActive(true);
            obj.transform.localScale = new Vector3(1f, 1f, 1);
            while (obj.transform.localScale.x > 0.4f)
            {
                obj.transform.localScale = new Vector3(obj.transform.localScale.x - 0.1f, obj.transform.localScale.y - 0.1f, 1);
                yield return new WaitForSeconds(0.02f);
            }
            obj.SetActive(false);
            yield return null;
        }

        /// <summary>
        /// Spawns the up particle on the pet's parent gate, lifts the pet with shrinking steps,
        /// then drops it with growing steps while it scales out, and finally hides it.
        /// </summary>
        public IEnumerator StageFriendOut(GameObject friendObj)
        {
            GameObject upPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageUpParticle");
            upParticle = NGUITools.AddChild(friendObj.transform.parent.gameObject, upPrefab);
            upParticle.transform.localPosition = new Vector3(0, 0, 0);
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_stage_move_4_1");

            friendObj.transform.localPosition = new Vector3(0, 0, 0);
            float movePos = 10;
            // Upward steps shrink from 10 down to 2: y goes 10, 19, 27, 34, 40, 45, 49, 52, which
            // leaves movePos at 2.
            while (friendObj.transform.localPosition.y < 50)
            {
                friendObj.transform.localPosition = new Vector3(0, friendObj.transform.localPosition.y + movePos, 0);
                yield return new WaitForSeconds(0.02f);
                if (movePos > 1)
                {
                    movePos -= 1;
                }
            }
            StartCoroutine(StageScaleOut(friendObj));
            // Falling steps grow from 2 by 2 up to 10: y goes 50, 46, 40, 32, 22, 12, 2, -8, -18,
            // -28, -38 before the loop ends.
            while (friendObj.transform.localPosition.y > -30)
            {
                friendObj.transform.localPosition = new Vector3(0, friendObj.transform.localPosition.y - movePos, 0);
                yield return new WaitForSeconds(0.02f);
                if (movePos < 10)
                {
                    movePos += 2;
                }
            }
            
            friendObj.SetActive(false);
            Invoke("DestroyParticle", 0.2f);
            yield return null;
        }

        /// <summary>
        /// Starts the pet 20 below its gate and raises it with shrinking steps while it scales in,
        /// then lets it fall back, with a star particle and a squash on landing.
        /// </summary>
        public IEnumerator StageFriendIn(GameObject friendObj)
        {
            GameObject upPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageUpParticle");
            GameObject starPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageStarParticle");
            
            upParticle = NGUITools.AddChild(friendObj.transform.parent.gameObject, upPrefab);
            upParticle.transform.localPosition = new Vector3(0, 0, 0);

            friendObj.transform.localPosition = new Vector3(0, -20, 0);
            
            StartCoroutine(StageScaleIn(friendObj));

            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_stage_move_4_2");
            float movePos = 14;
            // The pet rises from -20 with steps starting at 14 and dropping by 1: y goes -6, 7,
            // 19, 30, 40, 49, 57, 64, which leaves movePos at 6.
            while (friendObj.transform.localPosition.y < 60)
            {
                friendObj.transform.localPosition = new Vector3(0, friendObj.transform.localPosition.y + movePos, 0);
                yield return new WaitForSeconds(0.02f);
                if (movePos > 2)
                {
                    movePos -= 1;
                }
            }
            yield return new WaitForSeconds(0.02f);
            // The pet falls with steps starting at 6 and rising by 2 to at most 12: y goes 58, 50,
            // 40, 28, 16, 4, -8, and the step that reaches 0 or below plays the landing.
            while (friendObj.transform.localPosition.y > 0)
            {
                friendObj.transform.localPosition = new Vector3(0, friendObj.transform.localPosition.y - movePos, 0);
                
                // Landing spawns the star particle and squashes the pet to 1.1 by 0.9 for 0.02 s;
                // the loop then ends and y is snapped to 0.
                if (friendObj.transform.localPosition.y <= 0)
                {
                    starParticle = NGUITools.AddChild(friendObj.transform.parent.gameObject, starPrefab);
                    starParticle.transform.localPosition = new Vector3(0, 0, 0);
                    friendObj.transform.localScale = new Vector3(1, 1, 1);
                    yield return new WaitForSeconds(0.02f);
                    friendObj.transform.localScale = new Vector3(1.1f, 0.9f, 1);
                    yield return new WaitForSeconds(0.02f);
                    friendObj.transform.localScale = new Vector3(1, 1, 1);

                }
                yield return new WaitForSeconds(0.02f);
                if (movePos < 12)
                {
                    movePos += 2;
                }
            }
            friendObj.transform.localPosition = new Vector3(0, 0, 0);
            Invoke("DestroyParticle", 1f);
            yield return null;
        }

        void DestroyParticle()
        {
            if(starParticle != null)
            {
                Destroy(starParticle);
            }
            if(upParticle != null)
            {
                Destroy(upParticle);
            }
        }
        
        /// <summary>
        /// Shows the gate's grade stars. All three are scaled to zero, then the first clearCount
        /// stars are tweened in one by one, 0.25 s apart, each with its own numbered sound.
        /// </summary>
        IEnumerator PlayClearStarAnim(StageGate clearGate, int clearCount)
        {
            if (clearGate.grades == null)
            {
                GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageGrade");
                clearGate.grades = NGUITools.AddChild(clearGate.gameObject, prefab);
            }

            clearGate.grades.SetActive(true);

            // 체크 초기화.
            for (int i = 1; i <= 3; ++i)
            {
                clearGate.grades.transform.FindChild("child/" + i.ToString()).localScale = new Vector3(0,0,0);
            }
            
            // clear한 것만 체크
            for (int i = 1; i <= clearCount; ++i)
            {
                GameObject star = clearGate.grades.transform.FindChild("child/" + i.ToString()).gameObject;
                star.GetComponent<TweenScale>().enabled = true;
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(string.Format("se_stage_move_{0}", i));
                yield return new WaitForSeconds(0.25f);
            }

            yield return null;
        }
    }

}
