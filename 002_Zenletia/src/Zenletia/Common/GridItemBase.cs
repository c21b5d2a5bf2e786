/*
 * Base for items in a scrolled grid. init ensures a UIDragScrollView and sets the item's index,
 * SetData stores a model, and subclasses override UpdateData to redraw from it. Click and press
 * events are reported to the delegates with the index, and setting isEnable to false ignores them.
 */
using UnityEngine;

namespace Zenletia.Common
{
    public class GridItemBase : MonoBehaviour
    {
        public delegate void DelegateCallBack(int index);
        public int index;
        public DelegateCallBack OnMouseClick;
        public DelegateCallBack OnMouseDown;
        public DelegateCallBack OnMouseRelease;

        private object _model;
        public bool isEnable = true;
        public virtual void init(int index)
        {
            if (null == GetComponent<UIDragScrollView>())
            {
                // Added only when missing, so repeated init does not stack components, and drags
                // on the item scroll the view.
                gameObject.AddComponent<UIDragScrollView>();
            }
            this.index = index;
        }

        public object model
        {
            get
            {
                return _model;
            }
        }
        
        public virtual void SetData(object m)
        {
            _model = m;
        }

        public virtual void UpdateData()
        {
        }


        public void OnClick()
        {
            if (!isEnable)
            {
                return;
            }

            if (OnMouseClick != null)
                OnMouseClick(index);
        }

        public void OnPress(bool isPressed)
        {
            if (!isEnable)
            {
                return;
            }
            // A press calls OnMouseDown and a release calls OnMouseRelease. Either call is skipped
            // when its delegate is null.
            if (isPressed && OnMouseDown != null)
                OnMouseDown(index);
            else if (!isPressed && OnMouseRelease != null)
                OnMouseRelease(index);
        }
    }
}
