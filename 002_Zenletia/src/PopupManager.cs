/*
 * Orders popup windows for NGUI by assigning sorting layers, sorting orders and panel depths, and
 * drives a shared dim panel behind the top popup. Initialize finds the Dim object under '/UI Root'
 * outside the in-game scene and resets it to a hidden, fading black overlay; in the in-game scene,
 * dimming goes through IngameUIManager instead. SetTopLayerSorting places a window on the Popup
 * layer by its stack count and moves the dim just under its panel. SetFullCoverDim can lift the
 * dim onto the Loading layer and later restore the saved layer and depth.
 */
using System.Collections.Generic;

using UnityEngine;
using Zenletia.World;
using Zenletia.Common;
using Zenletia.Support;

public class PopupManager : SingletonGameobject<PopupManager>
{
    /// <summary>
    /// Index 0 is used for lower windows, 1 for top popups and the dim, and 2 for the full-cover
    /// dim.
    /// </summary>
    private string[] sortingLayers = { "PopupDimmed", "Popup", "Loading" };
    
    private List<WindowBase> windowBaseList = new List<WindowBase>();
    private UIPanel         dimObject;
    private string          dimObjectSortingLayerName;
    private int             dimObjectDepth;

    #region Call Once

    void Awake()
    {
        _dontDestroyOnLoad();
    }

    public void Initialize()
    {
        SetObjectReference();
        windowBaseList.Clear();
    }

    public void SetTopLayerSorting(WindowBase layer, int count)
    {
        // GateLayer windows never show the dim, and a null layer only hides it.
        if(layer is GateLayer)
        {
            SetDimming(false);
        }
        else
        {
            SetDimming(layer != null);
        }

        if (layer == null)
            return;

        // Each stack count gets its own band: count 2 starts sorting orders at 200 and depths at
        // 520, and count 3 starts at 300 and 530.
        SetSortingLayer(layer, sortingLayers[1], count * 100, count * 10 + 500);
		
		var p = layer.GetComponent<UIPanel>();
		if(p && dimObject)
		{
            dimObjectSortingLayerName = dimObject.sortingLayerName = sortingLayers[1];
			// The window's panel has already been renumbered above, so the dim lands one depth
			// below its new value.
			dimObject.depth = p.depth - 1;
            dimObjectDepth = dimObject.depth;
		}
    }

    /// <summary>
    /// Same spacing as SetTopLayerSorting but on the PopupDimmed layer, without the +500 depth
    /// offset and without moving the dim.
    /// </summary>
    public void SetLowerLayerSorting(WindowBase layer, int count)
    {
        SetSortingLayer(layer, sortingLayers[0], count * 100, count * 10);
    }

    /// <summary>
    /// Renumbers everything under p, including inactive children. Panels and renderers share one
    /// run of sorting orders stepping by 2, kept in their current sortingOrder order with panel
    /// depth breaking ties. Panels alone then get consecutive depths in their current depth order.
    /// Example: two panels and one renderer starting at 100 get 100, 102 and 104, and sortingOrder
    /// ends at 106.
    /// </summary>
    static void SetSortingLayers(GameObject p, string sortingLayer, ref int sortingOrder, ref int depth)
    {
        if (p)
        {
            List<object> l = new List<object>();
			List<UIPanel> l2 = new List<UIPanel>();
			
			var panels = p.GetComponentsInChildren<UIPanel>(true);
			l.AddRange(panels);
			l2.AddRange(panels);
			
            l.AddRange(p.GetComponentsInChildren<Renderer>(true));
			
            l.Sort((x, y) =>
            {
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;

                var xso = -1;
                var yso = -1;

                xso = (x is UIPanel) ? (x as UIPanel).sortingOrder : (x is Renderer) ? (x as Renderer).sortingOrder : -1;
                yso = (y is UIPanel) ? (y as UIPanel).sortingOrder : (y is Renderer) ? (y as Renderer).sortingOrder : -1;

                if(xso == yso)
				{
					if (x is UIPanel && y is UIPanel)
						return (x as UIPanel).depth.CompareTo((y as UIPanel).depth);
				}

                return xso.CompareTo(yso);
            });
			
			l2.Sort((x, y) =>
			{
				if (x == null)
					return -1;
				if (y == null)
					return 1;
				
				return x.depth.CompareTo(y.depth);
			});

            foreach (var o in l)
            {
                if (o == null)
                    continue;

                if (o is UIPanel)
                {
                    var obj = o as UIPanel;
                    if (obj)
                    {
                        obj.sortingLayerName = sortingLayer;
                        obj.sortingOrder = sortingOrder;
                        sortingOrder += 2;
                    }
                }
                else if (o is Renderer)
                {
                    var obj = o as Renderer;
                    if (obj)
                    {
                        obj.sortingLayerName = sortingLayer;
                        obj.sortingOrder = sortingOrder;
                        sortingOrder += 2;
                    }
                }
            }
			
			foreach(var panel in l2)
			{
				if(panel == null)
					continue;
				
				// depth ends one past the last panel, so callers receive the next free depth.
				panel.depth = depth;
				depth++;
			}
        }
    }

    public static void SetSortingLayer(GameObject p, string sortingLayer, int sortingOrder = 10, int depth = 10)
    {
        SetSortingLayers(p, sortingLayer, ref sortingOrder, ref depth);
    }

    /// <summary>
    /// Stores on the window the range it occupies: SortingOrderMin is the first order given, and
    /// SortingOrderMax and DepthMax are the next free values after renumbering.
    /// </summary>
    public static void SetSortingLayer(WindowBase layer, string sortingLayer, int sortingOrder = 10, int depth = 10)
    {
        var p = layer.gameObject;
        if (p)
        {
            layer.SortingLayerName = sortingLayer;
            layer.SortingOrderMin = sortingOrder;

            SetSortingLayers(p, sortingLayer, ref sortingOrder, ref depth);

            layer.SortingOrderMax = sortingOrder;
            layer.DepthMax = depth;
        }
    }

    #endregion Call Once

    public WindowBase ShowPopup()
    {
        return null;
    }

    public T ShowPopup<T>() where T : WindowBase
    {
        return null;
    }

    

    #region Object Reference

    private void SetObjectReference()
    {
        // In-game scenes use no dim panel. Elsewhere, if '/UI Root/Dim' is not found, the previous
        // dimObject is kept.
        if (ZenleTiaUtils.CurrentSceneIsIngame())
        {
            dimObject = null;
        }
        else
        {
            var uiRoot = transform.Find("/UI Root");

            var dim = (uiRoot) ? uiRoot.FindChild("Dim") : null;
            var dimGo = (dim) ? dim.gameObject : null;

            if (dimGo)
            {
                ResetDimObject(dimGo);
            }
        }
    }

    void ResetDimObject(GameObject go)
    {
        if (!go)
        {
            return;
        }

        go.SetActive(false);

        // If there is no child named 'sprite', FindChild returns null, GetComponent throws, and
        // the catch logs the error.
        try
        {
            var spr = go.transform.FindChild("sprite").GetComponent<UISprite>();
            if (spr)
            {
                spr.color = new Color(0, 0, 0, 0.8f);
                spr.gameObject.SetActive(true);
            }
        }
        catch
        {
            Zentazo.Logger.LogError("Dim에 Sprite가 없어");
        }

        dimObject = go.GetComponent<UIPanel>();
        if (dimObject)
        {
            dimObjectSortingLayerName = dimObject.sortingLayerName = sortingLayers[1];
            // Starts far below any popup until SetTopLayerSorting or SetDimmingDepth places it.
            dimObject.sortingOrder = -100;
            dimObject.depth = dimObjectDepth = -1;
        }
        else
        {
            return;
        }

        // The tween is only set up here; SetDimming plays it forward to show the dim and in
        // reverse to hide it.
        var tweenAlpha = go.GetComponent<TweenAlpha>();
        if (!tweenAlpha)
        {
            tweenAlpha = go.AddComponent<TweenAlpha>();
        }

        tweenAlpha.from = 0f;
        tweenAlpha.to = 1f;
        tweenAlpha.method = UITweener.Method.EaseInOut;
        tweenAlpha.duration = 0.5f;
        tweenAlpha.ignoreTimeScale = false;
    }

    #endregion Object Reference

    public void SetDimmingDepth(int depth)
    {
        if (dimObject)
        {
            // The stored depth is updated too, so SetFullCoverDim(false) returns the dim here.
            dimObject.depth = dimObjectDepth = depth;
        }
    }

    public void SetFullCoverDim(bool value)
    {
        if (ZenleTiaUtils.CurrentSceneIsIngame() == false && dimObject)
        {
            if (value)
            {
                // Saves the layer and depth only when the dim is not already full cover, so a
                // repeated true call keeps the values saved before.
                if (dimObject.sortingLayerName != sortingLayers[2])
                {
                    dimObjectSortingLayerName = dimObject.sortingLayerName;
                    dimObjectDepth = dimObject.depth;
                }
                dimObject.sortingLayerName = sortingLayers[2];
                
                dimObject.depth = 99999;
                SetDimming(value);
            }
            else
            {
                // Turning full cover off only restores the layer and depth; the dim stays visible
                // until SetDimming(false).
                dimObject.sortingLayerName = dimObjectSortingLayerName;
                dimObject.depth = dimObjectDepth;
            }
        }
    }

    public void SetDimming(bool value)
    {
        if (ZenleTiaUtils.CurrentSceneIsIngame())
        {
            IngameUIManager.instance.SetDimmed(
                (value == true) ? 
                    IngameUIManager.DimmingLevel.WORLD_PANEL : 
                    IngameUIManager.DimmingLevel.NONE
                );
        }
        else if (dimObject)
        {
            // The object is activated first so the fade can run, and it takes its final active
            // state when the tween finishes. Fading out therefore hides it at the end of the
            // reverse play.
            var ta = dimObject.gameObject.GetComponent<TweenAlpha>();
            if (ta)
            {
                ta.SetOnFinished(() => {
                    dimObject.gameObject.SetActive(value);
                });

                dimObject.gameObject.SetActive(true);
                ta.Play(value);
            }
            else
            {
                dimObject.gameObject.SetActive(value);
            }
        }
    }
}
