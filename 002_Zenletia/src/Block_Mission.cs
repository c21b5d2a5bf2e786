/*
 * Implements a mission block that cannot be shuffled and needs no shape data. Initialize derives a
 * shape number and clamps it to the three entries of frameName. SetFrameSprite then uses that
 * number to pick the frame sprite and the particle colour. SetFrameSprite and the depth and layer
 * overrides use ps, which GetObjectReference looks up under "frame/particle". DestroyBlock works
 * once per instance: it spawns an effect and a sound, then calls the base destroy without an
 * effect prefab. The static GetBlockInstance builds a standalone copy layered into the nearest UI
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Game;
using Zenletia.Support;

public class Block_Mission : Block_Frame, IBlockShuffle, IBlockMission {
	protected int shapeNo;
	
	private bool phaseOne;
	private ParticleSystem ps;
	
	/// <summary>
	/// Maps shapeNo to a frame sprite name; its Count also sets the upper bound of the clamp in
	/// Initialize.
	/// </summary>
	private Dictionary<int, string> frameName = new Dictionary<int, string>
	{
		{0, "stew_blue_01"},
		{1, "stew_green_01"},
		{2, "stew_orange_01"}
	};

	public Block_Mission() {
		shapeNo = 1;
		phaseOne = true;
	}

	public override void Initialize (Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position) {
		base.Initialize (mainCamera, blockType, blockNo, position);
		
		int sno = BlockRange.GetBlockStartNo (blockType);
		// The clamp keeps shapeNo in 0..2: a blockNo 5 past the start gives 2, and a blockNo below
		// the start gives 0.
		shapeNo = Mathf.Clamp (blockNo - sno, 0, (frameName.Count - 1));
		
		SetFrameSprite ();
		
	}

	protected override void GetObjectReference () {
		base.GetObjectReference ();
		
		ps = transform.FindChild("frame/particle").GetComponent<ParticleSystem>();

	}

	private void SetFrameSprite () {
		// The fallback to entry 0 applies only if shapeNo is not a key; after the clamp in
		// Initialize, every value 0..2 is present.
		string name = frameName.ContainsKey(shapeNo) ? frameName[shapeNo] : frameName[0];
		frameSprite = UnitySpriteColleciton.GetSprite (name);
		if (frameSprite == null) {
			Zentazo.Logger.LogWarning (name, null);
		}
		if (!isFlipped) {
			OnChangeFrameSprite (9);
		}
		// The particle colour follows shapeNo: shapes 0 and 1 each have their own colour, and
		// every other value gets the third.
		ps.startColor = shapeNo == 0 ? new Color (0.07450981f, 0.6509804f, 0.91764706f) 
		: shapeNo == 1 ? new Color (0.23921569f, 0.7647059f, 0.0f)
		: new Color (0.9372549f, 0.4862745f, 0.0f);

	}
	
	public override void OnChangeFrameSprite (int i) {
		base.OnChangeFrameSprite(i);
		// The particle object is shown only for frame sprite indices 1 and 9, and is hidden for
		// every other index.
		ps.gameObject.SetActive(i == 1 || i == 9);

	}
	
	protected override void SetDepth (int baseDepth) {
		base.SetDepth (baseDepth);
		ps.GetComponent<Renderer> ().sortingOrder = baseDepth + 1;
	}
	
	protected override void SetSortingLayer (string name) {
		base.SetSortingLayer (name);
		ps.GetComponent<Renderer> ().sortingLayerName = name;
	}
	

	public override bool IsSame (IBlock other) {
		return other != null && other is Block_Mission && shapeNo == (other as Block_Mission).shapeNo;
	}
	
	public void MakeNormalObject (int amount) {
		
		// The block takes the sorting layer of the parent window's UIPanel, or of the nearest
		// UIPanel if there is no window, and sits one order above that panel; it is then shown
		// fully opaque.
		WindowBase window = GetComponentInParent<WindowBase> ();
		UIPanel panel = null;
		if (window != null) {
			panel = window.GetComponent<UIPanel>();
		} else {
			panel = GetComponentInParent<UIPanel>();
		}
		
		if (panel != null) {
			SetSortingLayer(panel.sortingLayerName);
			SetDepth(panel.sortingOrder + 1);
		}

		OnChangeFrameSprite (9);
		OnChangeAlpha (1f);
		gameObject.SetActive (true);
		
	}
	
	public override bool NeedShape {
		get {
			return false;
		}
	}
	/// <summary>
	/// da records that DestroyBlock has already run; once it is set, later calls return false with
	/// no effect or sound.
	/// </summary>
	bool da;
	
	public override bool DestroyBlock (GameObject effectPrefab, IBlock[] blocks) {
		if( da )return false;
		da = true;
		GameObject ga = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject> (AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "BlockMissionDestroyEffect");
		if (ga) {
			GameObject effect = NGUITools.AddChild(SingletonGameobject<BlockManager>.instance.Floor, ga);
			if (effect) {
				effect.transform.position = transform.position;
				effect.SetActive(true);
			}

		}
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_pot_clear");
		// Passing null as the effect prefab leaves the spawned BlockMissionDestroyEffect as the
		// only destroy visual.
		return base.DestroyBlock (null, blocks);
		
	}


	public bool ShuffleAvailable () {
		return false;
	}


	public int BlockNo {
		get { return blockNo; }
	}

	/// <summary>
	/// The block counts toward the mission only while IsDead is false.
	/// </summary>
	public bool MissionCountable {
		get { return !IsDead; }
	}

	/// <summary>
	/// Loads Block_Mission from the INGAME_BLOCKS bundle under parent and initializes it with no
	/// camera at (0,0). SetDepth(950) comes after MakeNormalObject, so it replaces the panel-based
	/// depth. Returns null if the instance or the component is missing.
	/// </summary>
	public static GameObject GetBlockInstance (GameObject parent, int blockNo, int amount = 0) {
		
		GameObject go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance (AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block_Mission", parent);

		if (go) {
			Block_Mission block = go.GetComponent<Block_Mission> ();
			if (block != null) {
				block.Initialize (null, BlockType.Mission, blockNo, new BlockPosition (0, 0));
				block.MakeNormalObject (amount);
				block.SetDepth (950);

				return go;
			}
		}
		return null;
	}
}
