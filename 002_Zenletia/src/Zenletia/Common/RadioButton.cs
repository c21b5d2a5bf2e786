/*
 * Radio button that shows its "On" or "Off" child and reports clicks to MGRRadioButtons, which
 * switches the rest of its group.
 */
using UnityEngine;

namespace Zenletia.Common {

    public class RadioButton : ButtonBase {
        #region RadioButton Group
        public string groupName;
        #endregion

        private GameObject _on;
        private GameObject _off;
        private bool _init = false;
        private bool _isActivateOnOff = true;

        public void Awake() {
            // The flag stops a second Awake call from looking up the children again and
            // subscribing the click handler twice.
            if (_init) {
                return;
            }

            _on = transform.Find("On").gameObject;
            _off = transform.Find("Off").gameObject;

            OnMouseClick += _onClick;
            _init = true;
        }

        public bool activateOnOff {
            set {
                _isActivateOnOff = value;
            }
        }

        public void OnDestroy() {
            // Unregisters from its group so UpdateState no longer reaches this button.
            MGRRadioButtons.Remove(groupName, this);
            this.OnMouseClick = null;
        }

        public void On() {
            // With activateOnOff set to false, On and Off leave both children as they are.
            if (!_isActivateOnOff) {
                return;
            }

            _on.SetActive(true);
            _off.SetActive(false);
        }

        public void Off() {
            if (!_isActivateOnOff) {
                return;
            }

            _on.SetActive(false);
            _off.SetActive(true);
        }

        private void _onClick(int index) {
            if (!enable) {
                return;
            }

            MGRRadioButtons.UpdateState(groupName, this);
        }
    }
}
