/*
 * Extends NGUI's TweenAlpha so that the tween sets the alpha of the sprite renderers under the
 * object, including inactive ones, in place of the tweener's usual target.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Tween/Tween Alpha Extend")]
public class TweenAlphaExtend : TweenAlpha
{
	public bool WithChildrenSpriteRenderer = false;
	List<SpriteRenderer> mChildren;
	
	public void GetChildSpriteRenderers()
	{
		mChildren = new List<SpriteRenderer>(gameObject.GetComponentsInChildren<SpriteRenderer>(true));
		// Renderers on objects whose names start with a dot are left out. The base caches are
		// cleared and mCached is set so the base class does not look up its own target.
		mChildren.RemoveAll(r => r.gameObject.name.StartsWith("."));
		mMat = null;
		mSr = null;
		mRect = null;
		mCached = true;
	}
	
	public float valueChildSpriteRenderes
	{
		get
		{
			// The first listed renderer stands for the whole group; when there are none, alpha
			// reads as 1.
			if (!mCached) GetChildSpriteRenderers();
			if (mChildren != null && mChildren.Count > 0)
				return mChildren[0].color.a;
			return 1f;
		}
		set
		{
			if (!mCached) GetChildSpriteRenderers();
			
			foreach (var r in mChildren)
			{
				if (r == null) continue;
				var c = r.color;
				c.a = value;
				r.color = c;
			}
		}
	}
	
	protected override void OnUpdate (float factor, bool isFinished)
	{
		valueChildSpriteRenderes = Mathf.Lerp(from, to, factor);
	}
	
	/// <summary>
	/// Tween the value.
	/// </summary>
	
	static public TweenAlphaExtend Begin (GameObject go, float duration, float alpha)
	{
		TweenAlphaExtend comp = UITweener.Begin<TweenAlphaExtend>(go, duration);
		comp.from = comp.valueChildSpriteRenderes;
		comp.to = alpha;

		// A zero or negative duration applies the end alpha at once and stops the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
	
	/// <summary>
	/// Set the 'from' value to the current one.
	/// </summary>
	
	public override void SetStartToCurrentValue () { from = value; }

	/// <summary>
	/// Set the 'to' value to the current one.
	/// </summary>
	
	public override void SetEndToCurrentValue () { to = value; }
}
