/*
 * One time-grade star on the boss vine, driven by the boss header. Initialize must run first,
 * because it finds the children every other method uses. The status moves from Standby to Idle,
 * between Idle and Alarm, and then to Dropped. Each change plays a Spine animation, usually with a
 * sound. Drop also destroys the star after 1.5 seconds.
 */
using System.Collections;
using Spine.Unity;
using ZenleTia.Extensions;
using UnityEngine;

public class IngameBossStar : MonoBehaviour
{
    private Transform p;
    private SkeletonAnimation spine;
    private GameObject line;
    private IngameBossStar.Status status;

    public IngameBossStar()
    {
    }

    public void Initialize(float y)
    {
        this.p = base.transform.FindChild("p");
        this.spine = this.p.FindChild("spine").GetComponent<SkeletonAnimation>();
        this.line = this.p.FindChild("line").gameObject;
        this.line.SetActive(false);
        this.p.SetLocalpositionY(y);
        this.StartCoroutine(this.InitializeSpine());
    }

    private IEnumerator InitializeSpine()
    {
        // Waits at most one frame, and only when the Spine state isn't built yet.
        if (this.spine.state == null)
            yield return null;
    }

    public void Appear(float delay)
    {
        // Only a star still in Standby can appear, so calling Appear again doesn't replay the
        // formation.
        if (this.status != IngameBossStar.Status.Standby)
            return;
        this.Invoke("ShowStar", delay);
    }

    private void ShowStar()
    {
        this.status = IngameBossStar.Status.Idle;
        this.spine.state.ClearTracks();
        // Resets to the setup pose before the next animation, so bones from the previous animation
        // don't carry over.
        this.spine.skeleton.SetToSetupPose();
        this.spine.state.SetAnimation(0, "formation", false);
        this.line.SetActive(true);
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_star_3");
    }

    public void SetAlarm()
    {
        // Ignores repeated calls so the loop and the sound don't restart every check.
        if (this.status == IngameBossStar.Status.Alarm)
            return;
        this.status = IngameBossStar.Status.Alarm;
        this.spine.state.ClearTracks();
        this.spine.skeleton.SetToSetupPose();
        this.spine.state.SetAnimation(0, "alram", true);
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_star_1");
    }

    public void Idle()
    {
        // Only leaves Alarm; stars in Standby or Dropped are left as they are.
        if (this.status != IngameBossStar.Status.Alarm)
            return;
        this.status = IngameBossStar.Status.Idle;
        this.spine.state.ClearTracks();
        this.spine.skeleton.SetToSetupPose();
        this.spine.state.SetAnimation(0, "idle", true);
    }

    public void Drop()
    {
        // Drops only once; DestroyObject is looked up by name after 1.5 seconds.
        if (this.status == IngameBossStar.Status.Dropped)
            return;
        this.status = IngameBossStar.Status.Dropped;
        this.spine.state.ClearTracks();
        this.spine.skeleton.SetToSetupPose();
        this.spine.state.SetAnimation(0, "drop", false);
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_star_2");
        this.line.SetActive(false);
        this.Invoke("DestroyObject", 1.5f);
    }

    private void DestroyObject()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    private enum Status
    {
        Standby,
        Idle,
        Alarm,
        Dropped,
    }
}
