/*
 * A window that runs the base initialization and then displays itself at once; the star shop item
 * opens it when a price exceeds the user's stars, and Close hides the top layer.
 */
using UnityEngine;
using Zenletia.Common;
using Zenletia.Support;

namespace Zenletia.World
{
    public class StarShopFailLayer : WindowBase
    {
        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            Show(null, true);
        }

        protected override void GetRefObject()
        {            
            base.GetRefObject();
        }

        #region Callback Method
        private void Close()
        {
            SceneManager.instance.HideLayer();
        }
        #endregion
    }
}
