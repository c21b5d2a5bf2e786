/*
 * Runs the slot machine window: Initialize requests the reward list and waits for the three Spine
 * animation states, and the machine's textbox_on event ends the intro by filling the three reels
 * and unlocking input. A click spins all reels, asks the server for a result, then stops each reel
 * in turn on either the won type or a mixed losing set, followed by a success or failure animation
 * and a reward window or popup. isPlayingMachine blocks clicks and closing until ResetMachine
 * ends, and closing reports the remaining count through OnCloseSlotMachine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

public class ConWorldSlotMachineLayer : WindowBase {

    GameObject closeButton;

    SkeletonAnimation machineSpine;
    SkeletonAnimation successSpine;
    SkeletonAnimation failSpine;

    List<Goods> rewardPossibleList;
    List<Goods> uniqueRewardGoodsList;
    List<ConWorldSlotItem> itemSlots;

    RewardResult rewardResult;

    TweenScale talkBoxTween;
    UILabel remainCountLabel;
    /// <summary>
    /// Spins still available, taken from each server reply and shown in the talk box.
    /// </summary>
    int remainCount;

    /// <summary>
    /// Starts true so clicks and closing stay blocked until the intro's textbox_on event clears it.
    /// </summary>
    bool isPlayingMachine = true;

    // 종료시 콜백
    public System.Action<int> OnCloseSlotMachine;

    protected override void GetRefObject()
    {
        closeButton = transform.Find("CloseButton").gameObject;

        machineSpine = this.transform.Find("SlotMachine").GetComponent<SkeletonAnimation>();
        successSpine = this.transform.Find("SuccessSpine").GetComponent<SkeletonAnimation>();
        failSpine = this.transform.Find("FailSpine").GetComponent<SkeletonAnimation>();

        itemSlots = new List<ConWorldSlotItem>();
        itemSlots.Add(this.transform.Find("SlotItemPanel/SlotItem1").GetComponent<ConWorldSlotItem>());
        itemSlots.Add(this.transform.Find("SlotItemPanel/SlotItem2").GetComponent<ConWorldSlotItem>());
        itemSlots.Add(this.transform.Find("SlotItemPanel/SlotItem3").GetComponent<ConWorldSlotItem>());

        talkBoxTween = this.transform.Find("TalkBox").GetComponent<TweenScale>();
        remainCountLabel = this.transform.Find("TalkBox/Tween/RemainCountLabel").GetComponent<UILabel>();
    }

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);
        Show();
        this.StartCoroutine("InitializeSpine");
    }

    private void Show()
    {
        ApiRequest.ConWorldRewardInfo().Call((Result result) =>
        {
            if (result.coinWorldSlotMachineReward != null && result.coinWorldSlotMachineReward.Count > 0)
            {
                this.rewardPossibleList = result.coinWorldSlotMachineReward;
                this.remainCount = result.coinWorldSlotMachineExtraBuyCount;

                // 보상 리스트에서 종류별로 하나씩만 따로 모으기
                uniqueRewardGoodsList = new List<Goods>();
                // Only the first entry of each type is kept and NONE entries are dropped; for
                // example COIN 100, COIN 200 and NONE give just COIN 100.
                for (int i = 0; i < this.rewardPossibleList.Count; i++)
                {
                    if (this.uniqueRewardGoodsList.Find(m => m.goodsType == this.rewardPossibleList[i].goodsType) == null && this.rewardPossibleList[i].goodsType != GoodsType.NONE)
                    {
                        this.uniqueRewardGoodsList.Add(this.rewardPossibleList[i]);
                    }
                }

                // If the intro has already shown the reels, give them the list now.
                if (!this.isPlayingMachine)
                {
                    for (int i = 0; i < this.itemSlots.Count; i++)
                    {
                        this.itemSlots[i].Initialize(this.uniqueRewardGoodsList, i);
                    }
                }
            }
            else
            {
                // An empty or missing list ends in an error popup whose confirmation calls
                // CloseByButton.
                OnApiError("보상 정보가 없습니다.");
            }
        }, (ApiErrorType obj) =>
        {
            OnApiError(obj.ToString());
        });

        SoundManager.instance.PlaySound("se_slotmachine_move");
        // This is the two-argument Show overload, not a recursive call, and it runs before the
        // request has answered.
        this.Show(null, false);
    }

    private void OnApiError(string msg)
    {
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg, UIWidget.Pivot.Center, () =>
        {
            this.CloseByButton();
        });
    }

    public void OnClickSlotMachine()
    {
        // A spin needs the intro to be finished and at least one remaining count.
        if (!this.isPlayingMachine && this.remainCount > 0)
        {
            this.isPlayingMachine = true;
            this.StartCoroutine("MachineSpineLoopPlay");
            this.talkBoxTween.PlayReverse();

            for (int i = 0; i < this.itemSlots.Count; i++)
            {
                // The reels start rolling before the server answers and keep rolling until a
                // result is reserved.
                this.itemSlots[i].ShowRolling();
            }

            ApiRequest.ConWorldRewardResult().Call((Result result) =>
            {
                if (result.rewardResult != null)
                {
                    this.rewardResult = result.rewardResult;
                    this.remainCount = result.coinWorldSlotMachineExtraBuyCount;

                    if (result.rewardResult.goodsList != null)
                    {
                        foreach (var reward in result.rewardResult.goodsList)
                        {
                            // Only COIN rewards add to the shared reward amount, which builds up
                            // over spins until the map icon clears it after closing.
                            if (reward.goodsType == GoodsType.COIN)
                            {
                                SharedData.instance.conWorldRewardCoin += reward.amount;
                            }
                        }
                    }

                    StartCoroutine("ProcessResultSuccess");
                }
                else
                {
                    // A missing rewardResult is treated as a loss.
                    this.StartCoroutine("ProcessResultFail");
                }
            }, (ApiErrorType obj) =>
            {
                // The lock is cleared first because CloseByButton does nothing while a spin is
                // running.
                isPlayingMachine = false;
                CloseByButton();
            });
        }
    }

    private IEnumerator MachineSpineLoopPlay()
    {
        SoundManager.instance.PlaySound("se_slotmachine_spin", true);
        this.machineSpine.state.SetAnimation(0, "button_click", false);
        // After 3.7 seconds the one-shot button clip is replaced by its looping version.
        yield return new WaitForSeconds(3.7f);
        this.machineSpine.state.SetAnimation(0, "button_click_loop", true);
    }

    private IEnumerator ProcessResultSuccess()
    {
        if (this.rewardResult.goodsList != null && this.rewardResult.goodsList.Count > 0)
        {
            yield return new WaitForSeconds(1f);

            for (int i = 0; i < this.itemSlots.Count; i++)
            {
                // Every reel is stopped on the first reward's type, so all three match.
                this.itemSlots[i].ShowResult(rewardResult.goodsList[0].goodsType);

                if (i != this.itemSlots.Count - 1)
                {
                    // Waits grow by half a second per reel: 1 second after the first and 1.5 after
                    // the second, so with the opening second the stops are requested at 1, 2 and
                    // 3.5 seconds.
                    yield return new WaitForSeconds(1f + (0.5f * i));
                }
                else
                {
                    SoundManager.instance.StopSound("se_slotmachine_spin");
                }
            }

            yield return new WaitForSeconds(0.8f);

            this.successSpine.gameObject.SetActive(true);
            var successEntry = this.successSpine.state.SetAnimation(0, "eff_success", false);
            successEntry.End += delegate
            {
                this.successSpine.gameObject.SetActive(false);
                // Only this win's track entry calls this handler when it ends.
                this.ShowResult(rewardResult.goodsList[0]);
            };
            SoundManager.instance.PlaySound("se_slotmachine_hit");
        }
        else
        {
            // An empty goods list falls back to the losing display.
            StartCoroutine("ProcessResultFail");
        }
    }

    private IEnumerator ProcessResultFail()
    {
        List<GoodsType> showingGoodsTypes = new List<GoodsType>();

        // A loss shows two random types plus one that differs from one of them, so the three never
        // all match unless only one type exists; with no type the reel loop below indexes past the list.
        if (this.uniqueRewardGoodsList.Count > 0)
        {
            showingGoodsTypes.Add(this.uniqueRewardGoodsList[UnityEngine.Random.Range(0, this.uniqueRewardGoodsList.Count)].goodsType);
            showingGoodsTypes.Add(this.uniqueRewardGoodsList[UnityEngine.Random.Range(0, this.uniqueRewardGoodsList.Count)].goodsType);

            // Example with types A, B and C: if A and B are drawn and gt is B, the third reel gets
            // A or C.
            var gt = showingGoodsTypes[UnityEngine.Random.Range(0, 2)];
            // With only one unique type no differing type exists, so the third reel repeats that
            // type.
            var diffGoods = this.uniqueRewardGoodsList.FindAll(m => m.goodsType != gt);

            if (diffGoods.Count > 0)
            {
                showingGoodsTypes.Add(diffGoods[UnityEngine.Random.Range(0, diffGoods.Count)].goodsType);
            }
            else
            {
                showingGoodsTypes.Add(gt);
            }
        }

        yield return new WaitForSeconds(1f);

        for (int i = 0; i < this.itemSlots.Count; i++)
        {
            this.itemSlots[i].ShowResult(showingGoodsTypes[i]);

            if (i != this.itemSlots.Count - 1)
            {
                yield return new WaitForSeconds(1f + (0.5f * i));
            }
            else
            {
                SoundManager.instance.StopSound("se_slotmachine_spin");
            }
        }

        yield return new WaitForSeconds(0.8f);

        this.failSpine.gameObject.SetActive(true);
        var failEntry = this.failSpine.state.SetAnimation(0, "eff_failed", false);
        failEntry.End += delegate
        {
            this.failSpine.gameObject.SetActive(false);
            // A null goods makes ShowResult show the loss popup.
            this.ShowResult(null);
        };
        SoundManager.instance.PlaySound("se_slotmachine_fail");
    }

    private void ShowResult(Goods goods)
    {
        if (goods != null)
        {
            // Only the one goods passed in appears in the reward window; closing it checks whether
            // spins remain.
            RewardWindow rewardWindow = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow", SceneManager.HidePrevLayerType.NONE);
            rewardWindow.InitializeWindow(RewardWindow.RewardFrom.ItemGacha, null, goods);
            rewardWindow.Show();
            rewardWindow.onClose = () =>
            {
                CheckRemainCount();
            };
        }
        else
        {
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "꽝! 아쉽네요.\n다시 도전하세용!", UIWidget.Pivot.Center, () =>
            {
                this.CheckRemainCount();
            });

        }
        // The machine reset runs alongside the window or popup, so the talk box can return before
        // it is closed.
        this.StartCoroutine("ResetMachine");
    }

    public override bool Closeable
    {
        // The window may close only while no spin or intro is in progress.
        get { return !this.isPlayingMachine; }
    }

    private void CheckRemainCount()
    {
        // Only a count of exactly zero closes the window; otherwise it stays open for another
        // spin.
        if (this.remainCount == 0)
        {
            this.isPlayingMachine = false;
            this.CloseByButton();
        }
    }

    IEnumerator ResetMachine()
    {
        yield return new WaitForSeconds(1f);

        this.machineSpine.state.SetAnimation(0, "idle", true);
        this.remainCountLabel.text = remainCount.ToString();
        this.talkBoxTween.gameObject.SetActive(true);
        this.talkBoxTween.ResetToBeginning();
        this.talkBoxTween.PlayForward();

        yield return new WaitForSeconds(0.5f);
        // Clicking is allowed again 1.5 seconds after the result is shown.
        this.isPlayingMachine = false;
    }

    IEnumerator InitializeSpine()
    {
        // All three Spine objects are switched on so their animation states get created; the
        // effect ones are switched off again once the handlers are attached.
        this.machineSpine.gameObject.SetActive(true);
        this.InitializeEffectSpineActive(true);

        while (this.machineSpine.state == null || this.successSpine.state == null || this.failSpine.state == null)
        {
            yield return null;
        }

        this.machineSpine.state.Event += Spine_state_Event;
        this.successSpine.state.Event += Spine_state_Event;
        this.failSpine.state.Event += Spine_state_Event;

        this.InitializeEffectSpineActive(false);
    }

    void InitializeEffectSpineActive(bool active)
    {
        this.successSpine.gameObject.SetActive(active);
        this.failSpine.gameObject.SetActive(active);
    }

    void Spine_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Every event name is logged at error level.
        Zentazo.Logger.LogError(e.Data.Name);

        switch (e.Data.Name)
        {
            // textbox_on ends the intro: the same talk box setup as ResetMachine, then the reels
            // get the unique list, the close button appears and input unlocks.
            case "textbox_on":
                this.machineSpine.state.SetAnimation(0, "idle", true);
                this.remainCountLabel.text = remainCount.ToString();
                this.talkBoxTween.gameObject.SetActive(true);
                this.talkBoxTween.ResetToBeginning();
                this.talkBoxTween.PlayForward();

                // 랜덤 후보 정하기
                for (int i = 0; i < this.itemSlots.Count; i++)
                {
                    // If the reward reply has not arrived yet the list is null and the reels keep
                    // none; Show fills them later because isPlayingMachine is false by then.
                    this.itemSlots[i].Initialize(this.uniqueRewardGoodsList, i);
                    this.itemSlots[i].ShowIntro();
                }
                this.closeButton.SetActive(true);

                this.isPlayingMachine = false;
                break;
            // sfx and reward_scene_start have no handling.
            case "sfx":
                break;
            case "reward_scene_start":
                break;
        }
    }

    public override void CloseByButton()
    {
        // Closing is ignored during a spin; otherwise the spin sound stops, the layer is hidden
        // and the callback receives the remaining count.
        if (!isPlayingMachine)
        {
            SoundManager.instance.StopSound("se_slotmachine_spin");
            SceneManager.instance.HideLayer(null);

            if (this.OnCloseSlotMachine != null)
            {
                this.OnCloseSlotMachine(this.remainCount);
            }
        }
    }
}
