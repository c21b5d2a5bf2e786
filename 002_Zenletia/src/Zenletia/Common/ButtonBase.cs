/*
 * Minimal clickable component. Init stores an index, and OnClick passes that index to OnMouseClick
 * when a handler is set. The index stays -1 until Init is called.
 */
using UnityEngine;

namespace Zenletia.Common
{
    public class ButtonBase : MonoBehaviour
    {
        private int _index = -1;
        public bool enable = true;

        public int index { get { return _index; } }

        public void Init(int index)
        {
            _index = index;
        }

        public delegate void DelegateOnClick(int index);
        public DelegateOnClick OnMouseClick;

        public void OnClick()
        {
            if (OnMouseClick == null)
                return;
            OnMouseClick(_index);
        }
    }
}
