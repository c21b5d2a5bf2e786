/*
 * Button driven by press events. On press it shrinks the object with a TweenScale and plays a
 * press sound. On release it plays the click sound, invokes the click callbacks and scales back.
 * The enablePress and enableRelease flags pass state between the OnDown and OnUp coroutines, so
 * the scale-back waits for the 0.1 s shrink. Setting enable to false ignores presses entirely.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenletia.Common
{
    public class Button : MonoBehaviour
    {
        public delegate void __OnMouseClick();
        public delegate void __OnMouseClick2(int index);
        public delegate void __OnMouseDown();

        public __OnMouseClick OnMouseClick;
        public __OnMouseClick2 OnMouseClick2;
        public __OnMouseDown OnMouseDown;

        public int index;
        public int type;

        string _sSoundOnPress, _sSoundOnClick;

        TweenScale ts;
        UIPlaySound ps;

        /// <summary>
        /// Indexed by type: 0 gives the select sound and 1 the cancel sound. When type is -1, the
        /// soundOnPress value plays instead.
        /// </summary>
        string[] buttonSound = new string[] { "se_select_button", "se_cancel_button" };
        bool enablePress, enableRelease;
        bool _enable = true;

        public void OnDestroy()
        {
            OnMouseClick = null;
            OnMouseClick2 = null;
        }

        public bool enable
        {
            get { return _enable; }
            set
            {
                _enable = value;
            }
        }

        public string soundOnPress { set { _sSoundOnPress = value; } }
        public string soundOnClick { set { _sSoundOnClick = value; } }

        void OnEnable()
        {
            enablePress = true;
            enableRelease = false;

            // The tween is created once. Its from value is the scale at first enable, and its to
            // value is 0.1 smaller on x and y, so (1,1,1) becomes (0.9,0.9,1). It stays disabled
            // until PlayForward.
            if (ts == null)
            {
                ts = gameObject.AddComponent<TweenScale>();

                Vector3 to = transform.localScale;

                ts.from = to;

                to -= new Vector3(0.1f, 0.1f, 0);

                ts.to = to;
                ts.duration = 0.1f;
                ts.enabled = false;
            }
        }

        public void OnPress(bool isDown)
        {
            if (!_enable)
                return;

            if (isDown && gameObject.activeSelf)
            {
                if (OnMouseDown != null)
                    OnMouseDown();

                StartCoroutine(OnDown());
            }
            else
            {
                // This branch runs on release, or on a press while the object is inactive. The
                // click sound and both callbacks fire before any scale animation.
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(_sSoundOnClick, false);

                if (OnMouseClick != null)
                    OnMouseClick();

                if (OnMouseClick2 != null)
                    OnMouseClick2(index);

                if (gameObject.activeSelf)
                    StartCoroutine(OnUp());
            }
        }

        IEnumerator OnDown()
        {
            // enablePress blocks a second shrink until OnUp has reset both flags, so only one
            // press animation runs at a time.
            if (enablePress && !enableRelease)
            {
                enablePress = false;

                ts.PlayForward();
                // No press sound plays in the scene named Intro.
                if (Application.loadedLevelName != "Intro")
                {
                    if (type != -1)
                        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(buttonSound[type], false);
                    else
                        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(_sSoundOnPress, false);
                }

                yield return new WaitForSeconds(0.1f);

                enableRelease = true;
            }
        }

        IEnumerator OnUp()
        {
            // Polls every 0.05 s until OnDown's 0.1 s wait is over, so a quick tap still plays the
            // full shrink before reversing.
            while (!enableRelease)
                yield return new WaitForSeconds(0.05f);

            ts.PlayReverse();

            yield return new WaitForSeconds(0.1f);

            enablePress = true;
            enableRelease = false;
        }

        void OnDisable()
        {
            // Restores the original scale, so a button disabled mid-press does not stay shrunk.
            if (ts)
                transform.localScale = ts.from;
        }
    }
}
