/*
 * Implements the ordinary shaped block: a shape sprite drawn above the frame and set from
 * BlockShapeData through the Shape setter. Blocks match by shape type and index, and can always be
 * shuffled and hammered. The shape's layer, depth, alpha and visibility follow the frame. The
 * shape is hidden when the app pauses during play with no pause-blind count left. SetGray, Haha
 * and OnEnable together grey the shape for a set time and then fade the grey away.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Zenletia.Game;

public class Block_Normal : Block_Frame, IBlockShuffle, IBlockHammer {
	protected SpriteRenderer shape;
	protected Sprite shapeSprite;

	public Block_Normal() {
		// _needShape starts true, and the Shape setter clears it once shape data is assigned.
		_needShape = true;
	}
	public override void PressBlock (bool pressed, int fingerId) {
		
		base.PressBlock (pressed, fingerId);
	}
	
	
	#region AlwaysOnMonoBehaviour
	private void OnApplicationPause(bool paused) {
		// The shape is hidden on pause only while the board is playing and RemainPauseBlindCount
		// is 0 or less.
		if (paused && BoardController.instance.IsPlaying && BlockManager.instance.RemainPauseBlindCount <= 0) {
			shape.gameObject.SetActive (false);
		}
	}
	#endregion
	
	#region SpriteShow
	
	protected override void SetDepth (int baseDepth) {
		
		base.SetDepth (baseDepth);
		// The shape draws one order above the base depth.
		shape.sortingOrder = baseDepth + 1;
	}
	
	protected override void SetSortingLayer (string name) {
		
		base.SetSortingLayer (name);
		shape.sortingLayerName = name;
	}
	
	protected override void GetObjectReference () {
		base.GetObjectReference ();
		shape = transform.FindChild ("frame/shape").GetComponent<SpriteRenderer> ();

		// shapeSprite holds the prefab's sprite until Shape assigns a new one.
		shapeSprite = shape.sprite;

	}
	
	public override void OnChangeAlpha (float a) {
		base.OnChangeAlpha(a);
		
		Color alpha = shape.color; 
		alpha.a = a;
		shape.color = alpha;
	}
	
	public override void OnChangeFrameSprite (int i) {
		base.OnChangeFrameSprite(i);
		shape.gameObject.SetActive(i == 1 || i == 9);

	}

	// 이 블럭의 리소스를 셋팅합니다.
	public override BlockGroupData.BlockShapeData Shape {
		get { return blockShapeData; }
		set {
			_needShape = false;
			blockShapeData = value;
			
			// 네이밍 규칙으로 가져오니 바뀌면 다시 적어야 함!
			string name = blockShapeData.spriteName;
			Sprite s = UnitySpriteColleciton.GetSprite(name);
			if (s == null) {
				Zentazo.Logger.LogWarning (name, null);
			}
			shape.sprite = shapeSprite = s;

			// The GameObject is renamed through ToString, which is "NormalBlock" followed by the
			// shape data's string.
			gameObject.name = ToString ();
		}
	}
	
	/// <summary>
	/// 같은 종류의 블럭
	/// </summary>
	/// <returns><c>true</c>, if it was same, <c>false</c> otherwise.</returns>
	/// <param name="other">Other.</param>
	public override bool IsSame (IBlock other) {
		
		// Both blocks need shape data, so a block whose Shape was never set matches nothing.
		return other != null && other is Block_Normal && blockShapeData != null && (other as Block_Normal).blockShapeData != null && blockShapeData.type == (other as Block_Normal).blockShapeData.type && blockShapeData.index == (other as Block_Normal).blockShapeData.index;

	}
	

	public override bool DestroyBlock (GameObject effectPrefab, IBlock[] blocks) {
		return base.DestroyBlock (effectPrefab, blocks);
	}
	private float grayscaleDuration = 0f;
	
	/// <summary>
	/// When a duration of 0 or more is given, Haha waits out that duration and then fades the grey;
	/// a duration of -1 keeps the grey with no timer. Turning grey off resets the duration and
	/// removes every grey component.
	/// </summary>
	public override void SetGray (bool gray, float duration = 0f) {
		
		if (gray) {
			shape.gameObject.AddComponent<_2dxFX_GrayScale>();
			grayscaleDuration = duration;
			if (duration >= 0f) {
				StartCoroutine(Haha());
			}
		} else {
			grayscaleDuration = 0f;
			if( shape ) {
				_2dxFX_GrayScale[] gs = shape.gameObject.GetComponents<_2dxFX_GrayScale>();
				foreach( _2dxFX_GrayScale g in gs )
					StartCoroutine(DestroyGrayScaleComponent(g));
			}
		}
	}
	
	private IEnumerator DestroyGrayScaleComponent(_2dxFX_GrayScale comp) {
		// Sets the effect amount to 0 and updates it once per frame until it reads 0, then
		// destroys the component.
		while (comp && comp._EffectAmount != 0f) {
			comp._EffectAmount = 0f;
			comp.CallUpdate();
			yield return null;
		}
		
		Destroy(comp);
	}

	
	
	
	private void HideGray() {
		SetGray(false, 0f);
	}
	
	private void OnEnable() {
		// On re-enable, a remaining timer restarts the fade, -1 keeps the grey in place, and 0 or
		// a spent timer clears it.
		if (grayscaleDuration > 0f) {
			StartCoroutine(Haha());
		} else if( grayscaleDuration != -1f ) {
			SetGray (false);
		}
	}
	
	IEnumerator Haha () {
		var grayScale = shape.GetComponent<_2dxFX_GrayScale>();
		float value = 1f;

		if (grayScale)
		{
			// The timer counts down only while the board is playing, so paused time is not
			// counted.
			while(grayscaleDuration > 0f) {
				yield return null;
				if (BoardController.instance.IsPlaying) {
					grayscaleDuration -= Time.deltaTime;
				}
			}
			
			// The fade lowers the amount by 0.05 every 0.05 s, starting at 1 and stopping below
			// 0.01: about 20 steps over roughly 1 s.
			while (value >= 0.01f && grayScale) {
				grayScale._EffectAmount = value;
				yield return new WaitForSeconds(0.05f);
				value -= 0.05f;
			}
			
			yield return new WaitForEndOfFrame();
		}
		// SetGray(false) also runs when no grey component was found.
		SetGray (false);
	}
	
	#endregion
	
	public override string ToString () {
		return string.Format("NormalBlock{0}", blockShapeData);
	}
	
	public virtual bool ShuffleAvailable () {
		return true;
	}



	public bool CanDestroyByHammer () {
		return true;
	}
}
