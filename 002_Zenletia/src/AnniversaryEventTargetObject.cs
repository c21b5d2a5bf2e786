/*
 * Swaps or adds event art on NGUI widgets while the anniversary event is active. Start is a
 * coroutine that waits frame by frame until AnniversaryAssetEvent has received its first event
 * data, then acts once according to applyTargetType. It can load a prefab from the EVENT asset
 * bundle as a child, replace targetWidget's atlas and optionally its sprite, or hide this object.
 * A later change to the event is not picked up, because the check runs only once.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Common;

public class AnniversaryEventTargetObject : MonoBehaviour
{
    public enum ApplyTargetType
    {
        NONE,               // 원본 오브젝트는 그대로 남겨둠
        DEACTIVE,           // 원본 오브젝트를 비활성화 시킴
        CHANGE_OBJECT,      // 원본 오브젝트를 로드하여 변경
        CHANGE_ATLAS,       // 원본 오브젝트의 ThumbAtlas만 변경
        CHANGE_ATLAS_WITH_SPRITE,       // 원본 오브젝트의 ThumbAtlas와 Sprite변경
        TARGET_FRONT,       // originalWidget에 behind 앞에 생성
        TARGET_BEHIND,      // originalWidget에 behind 뒤에 생성
    };

    public ApplyTargetType applyTargetType;
    public UIWidget    targetWidget;
    public string      loadTargetName;
    public string      spriteName = "For'CHANGE_ATLAS_WITH_SPRITE'";

    private IEnumerator Start()
    {
        while (AnniversaryAssetEvent.instance.firstUpdatedEventInfo == false)
            yield return null;

        if (AnniversaryAssetEvent.instance.active)
        {
            switch (applyTargetType)
            {
                case ApplyTargetType.CHANGE_OBJECT:
                case ApplyTargetType.TARGET_FRONT:
                case ApplyTargetType.TARGET_BEHIND:
                    // An empty name means there is nothing to load, so these three types then
                    // change nothing.
                    if (!string.IsNullOrEmpty(loadTargetName))
                    {
                        CreateEventAssetObject();
                    }
                    break;
                case ApplyTargetType.CHANGE_ATLAS:                     
                    SetEventAtlas();
                    break;    
                case ApplyTargetType.CHANGE_ATLAS_WITH_SPRITE:
                    if (targetWidget != null)
                    {
                        SetEventAtlas();
                        UISprite targetSprite = targetWidget.GetComponent<UISprite>();
                        // SetEventAtlas swaps the atlas only if the event atlas has spriteName, so
                        // this check passes only on the swapped atlas, or on an old atlas that
                        // happens to contain that sprite.
                        if (targetSprite != null && targetSprite.atlas.GetSprite(spriteName) != null)
                        {
                            targetSprite.spriteName = this.spriteName;
                            targetSprite.MakePixelPerfect();
                        }
                    }
                    break;
                case ApplyTargetType.NONE:
                    break;
                case ApplyTargetType.DEACTIVE:
                default:
                    // NONE leaves this object as it is, and nothing happens when the event is
                    // inactive.
                    gameObject.SetActive(false);
                    break;
            }
        }
    }
    
    private void CreateEventAssetObject()
    {
        // The prefab is looked up by loadTargetName; if it is not found, nothing is created or
        // hidden.
        GameObject eventPrefab = AssetBundleManager.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.EVENT, loadTargetName);
        if (eventPrefab != null)
        {
            // The copy starts as a child of this object; its depth is set from targetWidget first,
            // and for CHANGE_OBJECT it is then moved next to targetWidget and the original is
            // hidden.
            GameObject eventAssetObject = NGUITools.AddChild(gameObject, eventPrefab);
            SetWidgetDepth(eventAssetObject.GetComponent<UIWidget>());
            if (applyTargetType == ApplyTargetType.CHANGE_OBJECT)
            {
                eventAssetObject.transform.parent = targetWidget.transform.parent;
                targetWidget.gameObject.SetActive(false);
            }
        }
    }

    private void SetWidgetDepth(UIWidget widget)
    {
        if (targetWidget == null || widget == null) return;
        
        // Example: a target depth of 5 gives 6 for TARGET_FRONT, 4 for TARGET_BEHIND and 5 for
        // CHANGE_OBJECT.
        int depth = targetWidget.depth;
        switch (applyTargetType)
        {
            case ApplyTargetType.TARGET_FRONT:
                depth++;  
                break;
            case ApplyTargetType.TARGET_BEHIND:
                depth--;
                break;
        }

        widget.depth = depth;
    }

    private void SetEventAtlas()
    {
        if (targetWidget != null && targetWidget.GetComponent<UISprite>() != null && !string.IsNullOrEmpty(loadTargetName))
        {
            GameObject atlasPrefab = AssetBundleManager.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.EVENT, loadTargetName);
            if (atlasPrefab != null)
            {
                UIAtlas atlas = atlasPrefab.GetComponent<UIAtlas>();
                UISprite builtInWidget = targetWidget.GetComponent<UISprite>();
                // CHANGE_ATLAS overwrites the spriteName field with the widget's current sprite,
                // so the atlas is swapped only if the event atlas has a sprite of the same name.
                if(applyTargetType == ApplyTargetType.CHANGE_ATLAS)
                    spriteName = builtInWidget.spriteName;
                
                if (atlas.GetSprite(spriteName) != null)
                {
                    builtInWidget.atlas = atlas;
                    builtInWidget.MakePixelPerfect();
                }
            }
        }
    }
}
