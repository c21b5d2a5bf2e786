/*
 * Turns a block-burst particle object into the colour of the destroyed block and activates it. The
 * material name is looked up by colour and loaded from the INGAME_NORMAL bundle. The material is
 * then set on the renderer of the "particles" child.
 */
using System.Collections.Generic;
using Zenletia.Game;
using UnityEngine;

public class BlockDestroyEffect : MonoBehaviour
{
    /// <summary>
    /// Unknown reuses the pink material. Looking up a colour that isn't listed throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<BlockGroupData.BlockColorType, string> particleMaterialName = new Dictionary<BlockGroupData.BlockColorType, string>()
    {
        {
            BlockGroupData.BlockColorType.Blue,
            "block_burst_particle_blue"
        },
        {
            BlockGroupData.BlockColorType.Brown,
            "block_burst_particle_brown"
        },
        {
            BlockGroupData.BlockColorType.DarkBrown,
            "block_burst_particle_darkbrown"
        },
        {
            BlockGroupData.BlockColorType.Green,
            "block_burst_particle_green"
        },
        {
            BlockGroupData.BlockColorType.Pink,
            "block_burst_particle_pink"
        },
        {
            BlockGroupData.BlockColorType.Purple,
            "block_burst_particle_purple"
        },
        {
            BlockGroupData.BlockColorType.Red,
            "block_burst_particle_red"
        },
        {
            BlockGroupData.BlockColorType.Yellow,
            "block_burst_particle_yellow"
        },
        {
            BlockGroupData.BlockColorType.Unknown,
            "block_burst_particle_pink"
        }
    };

    public BlockDestroyEffect()
    {
    }

    /// <summary>
    /// Only colorType chooses the material; blockType isn't read. The method returns its own
    /// GameObject to the caller.
    /// </summary>
    public GameObject Initialize(BlockType blockType, BlockGroupData.BlockColorType colorType)
    {
        Material material = null;
        material = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Material>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, this.particleMaterialName[colorType]);
        // If loading fails, the renderer keeps the prefab's material, and the object is still
        // activated.
        if (material)
            this.transform.FindChild("particles").GetComponent<Renderer>().material = material;
        this.gameObject.SetActive(true);
        return this.gameObject;
    }
}
