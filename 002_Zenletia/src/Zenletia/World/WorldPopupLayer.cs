/*
 * Base window for popups on the world screen that open one after another from a queue of layer
 * names. A popup gets the rest of the queue as its second Initialize parameter. Close hides the
 * popup and, outside an ingame scene, takes the first queued name and asks WorldInitializer to
 * open it with what remains. ResetAutoDisplayedAtStart clears static flags on the listed layer
 * types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Zenletia.Support;

namespace Zenletia.World
{
    public class WorldPopupLayer
         : WindowBase
    {
        /// <summary>
        /// Each listed type is read for a static field named autoDisplayedAtStart. Types
        /// without that field are skipped.
        /// </summary>
        private static readonly List<Type> autoDisplayedAtStartLayers = new List<Type>()
        {
            typeof(LimitedShopLayer),
            typeof(BungBungTicketLayer)
        };

        public static void ResetAutoDisplayedAtStart()
        {
            for (int i = 0; i < autoDisplayedAtStartLayers.Count; i++)
            {
                // The field may be public or private, but it must be static; SetValue with a null
                // target writes the static value.
                FieldInfo f = autoDisplayedAtStartLayers[i].GetField("autoDisplayedAtStart", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    f.SetValue(null, false);
                }
            }
        }

        protected List<string> nextWorldPopupLayerNames = null;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // Only param[1] is read here, and only when it is a List<string>; the list is kept by
            // reference and Close removes items from it.
            if (param != null && param.Length > 1 && param[1] is List<string>)
            {
                nextWorldPopupLayerNames = (List<string>)param[1];
            }
        }

        protected void Show()
        {
            base.Show(null, true);
        }

        protected void Close()
        {
            // The next layer opens inside the hide callback, after this one is gone. Example:
            // queue ["A","B"] opens A with ["B"]; a null or empty queue passes a null name.
            SceneManager.instance.HideLayer(() =>
            {
                if (!ZenleTiaUtils.CurrentSceneIsIngame())
                {
                    string nextPopupLayerName = null;

                    if (nextWorldPopupLayerNames != null && nextWorldPopupLayerNames.Count > 0)
                    {
                        nextPopupLayerName = nextWorldPopupLayerNames[0];
                        nextWorldPopupLayerNames.RemoveAt(0);
                    }

                    WorldInitializer.instance.OpenWorldLayer(nextPopupLayerName, nextWorldPopupLayerNames);
                }
            });
        }
    }
}
