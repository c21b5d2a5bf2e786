/*
 * Plays a one-shot spine animation that fires magic missiles using SharedData's
 * masterNpcRemovablePairs, then removes itself. Initialize hides the object and caches its spine
 * child. ShowAnimation, run as a coroutine, dims the board, shows the object, hooks the event
 * handler and starts the animation. Spine events drive the rest: the bubble opens and closes, and
 * the attack event fires the missiles, zeroes the pair count and schedules Dispose a second later.
 */
using Zentazo;
using Spine;
using Spine.Unity;

using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;
using UnityEngine;

public class IngameConsBombing : MonoBehaviour
{
    private SkeletonAnimation spine;

    public void Initialize()
    {
        gameObject.SetActive(false);
        this.spine = this.transform.FindChild("spine").GetComponent<SkeletonAnimation>();
    }

    public IEnumerator ShowAnimation()
    {
        // With no pairs, the coroutine ends at once and the object stays hidden.
        if (SharedData.instance.masterNpcRemovablePairs > 0)
        {
            IngameUIManager.instance.SetDimmed(IngameUIManager.DimmingLevel.BLOCK);

            this.gameObject.SetActive(true);

            // The spine state is polled each frame until it exists, since the event hook and
            // SetAnimation below need it.
            while (this.spine.state == null)
            {
                yield return null;
            }

            this.spine.state.Event += this.Spine_Event;
            this.spine.Skeleton.SetToSetupPose();
            TrackEntry tracker = this.spine.state.SetAnimation(0, "animation", false);
            SoundManager.instance.Play("se_con_help");
            yield return new WaitForSeconds(2.0f);
        }
    }

    private void Dispose()
    {
        IngameUIManager.instance.SetDimmed(IngameUIManager.DimmingLevel.NONE);
        Destroy(this.gameObject);
    }

    private void Spine_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            case "textbox_open":
                this.transform.FindChild("a/con_bubble").gameObject.SetActive(true);
                break;

            case "texbox_close":
                this.transform.FindChild("a/con_bubble").GetComponent<TweenScale>().Play(false);
                break;

            case "sfx_attack":
                MagicMissileController.instance.FireImmediately(BlockKilledBy.ConBombing,
                    this.transform.FindChild("missilePivot").position, SharedData.instance.masterNpcRemovablePairs);
                // The count is zeroed right after firing, so a later ShowAnimation plays nothing
                // until it is set again.
                SharedData.instance.masterNpcRemovablePairs = 0;
                this.Invoke("Dispose", 1f);
                break;

            default:
                // Event names with no case here are logged as warnings.
                Zentazo.Logger.LogWarning(e.Data.Name);
                break;
        }
    }
}
