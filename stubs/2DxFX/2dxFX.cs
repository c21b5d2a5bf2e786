// Stand-in for 2DxFX: _2dxFX_GrayScale, _2dxFX_Shiny_Reflect (values kept, no shader effect).
using UnityEngine;

public class _2dxFX_GrayScale : MonoBehaviour {
	public float _EffectAmount = 1f;

	public void CallUpdate () { }
}

public class _2dxFX_Shiny_Reflect : MonoBehaviour {
	public bool UseShinyCurve = true;
}
