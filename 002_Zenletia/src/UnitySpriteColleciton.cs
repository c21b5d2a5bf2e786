/*
 * A static sprite cache. LoadSprites pulls every sprite of a bundle texture into one dictionary
 * keyed by sprite name, at most once per bundle-texture pair. GetSprite reads from that
 * dictionary, so a sprite must be loaded before it is requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zentazo;
public static class UnitySpriteColleciton
{
    static Hashtable LoadedBundles = new Hashtable();
	static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public static void LoadSprites(AssetBundleManager.ASSET_BUNDLES bundle, string textureName)
	{
        // The key is the bundle's enum name, an underscore, then the texture name, and it marks
        // the pair as loaded.
        string key = string.Format("{0}_{1}", bundle.ToString(), textureName);
        if (LoadedBundles.ContainsKey(key))
        {
            return;
        }

        Sprite[] arrResult = SingletonGameobject<AssetBundleManager>.instance.LoadAllFrom<Sprite>(bundle, textureName);


        for (int i = 0; i < arrResult.Length; ++i)
		{
            Sprite sprite = arrResult[i];
			// When a name is already stored, the first sprite keeps it, so a same-named sprite
			// from another texture is dropped.
			if (sprite != null && !sprites.ContainsKey(sprite.name))
			{
                sprites.Add(sprite.name, sprite);
			}
		}

        LoadedBundles.Add(key, true);
	}

    public static Sprite GetSprite(string name)
    {
        if(sprites.ContainsKey(name))
        {
            return sprites[name];
        }
        // A missing name logs a warning and returns null.
        Zentazo.Logger.Log("<color=red>UnitySpriteColleciton</color>", "NoSprite " + name, LogType.Warning, null);
        return null;
    }
}
