/*
 * Sets this object's UISprite to the normal icon for goodsType. When withShadow is on, it also
 * keeps a child sprite named "shadow" one unit below and one depth behind it. The redraw runs once
 * each time redrawOnUpdate is set, in edit mode as well.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

[ExecuteInEditMode]
public class ItemIcon : MonoBehaviour {
    public GoodsType goodsType;
    public bool withShadow = false;
    public bool redrawOnUpdate = true;
    private UISprite shadow = null;

    public void UpdateIcon()
    {
        UISprite sprite = gameObject.GetComponent<UISprite>();
        if (sprite)
        {
            sprite.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goodsType);

            // The scale is saved before MakePixelPerfect and restored afterwards, so only the
            // sprite's size follows the source image.
            var localScale = gameObject.transform.localScale;
            sprite.MakePixelPerfect();
            gameObject.transform.localScale = localScale;

            if (withShadow)
            {
                // The shadow reference is cached. On first use, an existing "shadow" child is
                // reused, or one is created, and it gets a UISprite if it lacks one.
                if (shadow == null)
                {
                    Transform shadowTransform = gameObject.transform.FindChild("shadow");
                    if (shadowTransform == null)
                    {
                        GameObject newShadow = new GameObject("shadow", new System.Type[] { typeof(UISprite) });
                        newShadow.transform.parent = gameObject.transform;
                        shadowTransform = newShadow.transform;
                    }

                    shadow = shadowTransform.GetComponent<UISprite>();
                    if (shadow == null)
                    {
                        shadow = shadowTransform.gameObject.AddComponent<UISprite>();
                    }
                }

                if (shadow)
                {
                    shadow.atlas = sprite.atlas;
                    shadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(goodsType);
                    // The shadow takes the icon's atlas and pivot. Being one depth lower, it draws
                    // behind the icon.
                    shadow.depth = sprite.depth - 1;
                    shadow.pivot = sprite.pivot;
                    shadow.MakePixelPerfect();
                    shadow.transform.localPosition = new Vector3(0f, -1f, 0f);
                    shadow.transform.localScale = Vector3.one;
                }
            }
            else
            {
                if (shadow)
                {
                    // Turning withShadow off only deactivates the cached shadow object. It is not
                    // destroyed, and the reference is kept.
                    shadow.gameObject.SetActive(false);
                }
            }
        }
    }

	private void Update() {
        // One-shot: the flag is cleared after a single redraw.
        if(redrawOnUpdate)
        {
            UpdateIcon();
            redrawOnUpdate = false;
        }
	}
}
