/*
 * Takes over from a Zenletia.Common.Button and its UIButtonMessage on the same object. Start
 * copies the message's target and function name, removes both components, and adds a
 * UIEventTrigger whose press and release drive a scale tween. On release it plays a sound and
 * sends the stored message, but only if the drag summed since the press stayed under 60 units. If
 * any of the four needed components is missing, this component destroys itself and leaves the
 * object as it was.
 */
using System;
using UnityEngine;

public class ButtonPatch : MonoBehaviour
{
    private string buttonSoundName;
    private Zenletia.Common.Button oldButtonComponent;
    private BoxCollider boxCollider;
    private UIButtonMessage buttonMessage;
    private TweenScale tweenScale;
    private UIEventTrigger eventTrigger;
    public GameObject target;
    public string functionName;
    private Vector3 scaleMax;
    private Vector3 scaleMin;
    private Vector2 dragDelta = Vector2.zero;

    private void Start()
    {
        this.oldButtonComponent = base.GetComponent<Zenletia.Common.Button>();
        this.boxCollider = base.GetComponent<BoxCollider>();
        this.buttonMessage = base.GetComponent<UIButtonMessage>();
        this.tweenScale = base.GetComponent<TweenScale>();
        if (this.oldButtonComponent == null || this.boxCollider == null || this.buttonMessage == null || this.tweenScale == null)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        // Destroy only takes effect at the end of the frame, so disabling first stops the old
        // button acting for the rest of this frame.
        this.oldButtonComponent.enabled = false;
        // A type of 0 picks the select sound; any other value picks the cancel sound.
        this.buttonSoundName = ((this.oldButtonComponent.type == 0) ? "se_select_button" : "se_cancel_button");
        this.boxCollider.center += new Vector3(0f, 0f, -1f);
        // Read before the Destroy calls below, which remove the component these values come from.
        this.target = this.buttonMessage.target;
        this.functionName = this.buttonMessage.functionName;
        UnityEngine.Object.Destroy(this.oldButtonComponent);
        UnityEngine.Object.Destroy(this.buttonMessage);
        this.eventTrigger = base.gameObject.AddComponent<UIEventTrigger>();
        EventDelegate.Add(this.eventTrigger.onPress, delegate
        {
            this.PressEvent();
        });
        EventDelegate.Add(this.eventTrigger.onRelease, delegate
        {
            this.ReleaseEvent();
        });
        // Captured once here, before any SetTween call, because SetTween overwrites the tween's
        // from and to on every press and release.
        this.scaleMax = this.tweenScale.from;
        this.scaleMin = this.tweenScale.to;
    }

    public void RedirectOnClick()
    {
        // The sound plays even when there is no function name to send.
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(this.buttonSoundName);
        if (string.IsNullOrEmpty(this.functionName))
        {
            return;
        }
        // A null target falls back to this object, and that fallback is kept for later clicks.
        if (this.target == null)
        {
            this.target = base.gameObject;
        }
        // This object is passed as the argument, and DontRequireReceiver suppresses the error when
        // nothing handles the message.
        this.target.SendMessage(this.functionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
    }

    public void PressEvent()
    {
        this.SetTween(true);
    }

    public void ReleaseEvent()
    {
        this.SetTween(false);
        // 3600 is 60 squared. A net drag of (30, 40) gives 2500 and still clicks; (50, 40) gives
        // 4100 and does not.
        if (this.dragDelta.x * this.dragDelta.x + this.dragDelta.y * this.dragDelta.y < 3600f)
        {
            this.RedirectOnClick();
        }
        this.dragDelta = Vector2.zero;
    }

    public void OnDrag(Vector2 delta)
    {
        // Sums deltas into one net vector, so dragging out and back cancels.
        this.dragDelta += delta;
    }

    private void SetTween(bool press)
    {
        // Starting from the current scale lets a release that comes mid-press reverse smoothly,
        // with no jump.
        this.tweenScale.from = base.transform.localScale;
        this.tweenScale.to = (press ? this.scaleMin : this.scaleMax);
        this.tweenScale.ResetToBeginning();
        this.tweenScale.PlayForward();
    }
}
