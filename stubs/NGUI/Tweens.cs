// Stand-in for the NGUI UI kit: tweens and SpringPosition (they jump to their end value on the next frame, then call their finished callbacks).
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor = 0f;
	bool mForward = true;

	// One frame stands for the whole run: the tween lands on its end and finishes. Loops never finish.
	void Update()
	{
		// delay and ignoreTimeScale are never read, so a delayed tween also lands on the next
		// frame; NGUI waits out the delay first.
		mFactor = mForward ? 1f : 0f;
		if (style != Style.Once) { Sample(mFactor, false); return; }
		Finish();
	}

	void Finish()
	{
		Sample(mFactor, true);
		enabled = false;
		// Like the real kit: the callbacks run from a copy and the list is rebuilt afterwards, so a
		// callback clearing or setting the list does not drop the callbacks that are not one-shot.
		List<EventDelegate> ran = onFinished;
		onFinished = new List<EventDelegate>();
		EventDelegate.Execute(ran);
		foreach (EventDelegate ed in ran) if (ed != null && !ed.oneShot && !onFinished.Contains(ed)) onFinished.Add(ed);
	}

	public void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: v = 1f - Mathf.Cos(v * Mathf.PI * 0.5f); break;
			case Method.EaseOut: v = Mathf.Sin(v * Mathf.PI * 0.5f); break;
			case Method.EaseInOut: v = 0.5f - 0.5f * Mathf.Cos(v * Mathf.PI); break;
			case Method.BounceIn: v = 1f - Bounce(1f - v); break;
			case Method.BounceOut: v = Bounce(v); break;
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(v) : v, isFinished);
	}

	static float Bounce(float v)
	{
		if (v < 1f / 2.75f) return 7.5625f * v * v;
		if (v < 2f / 2.75f) { v -= 1.5f / 2.75f; return 7.5625f * v * v + 0.75f; }
		if (v < 2.5f / 2.75f) { v -= 2.25f / 2.75f; return 7.5625f * v * v + 0.9375f; }
		v -= 2.625f / 2.75f;
		return 7.5625f * v * v + 0.984375f;
	}

	public void Play() { Play(true); }

	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
		if (duration <= 0f && style == Style.Once) { mFactor = forward ? 1f : 0f; Finish(); }
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	public virtual void SetStartToCurrentValue() { }

	public virtual void SetEndToCurrentValue() { }

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Begin takes the first component of type T whatever its tweenGroup, and keeps its onFinished
	/// callbacks and animationCurve; NGUI picks one in group 0, clears onFinished and resets the
	/// curve to its default.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mForward = true;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected bool mCached = false;
	protected UIRect mRect;
	protected Material mMat;
	protected SpriteRenderer mSr;

	void Cache()
	{
		mCached = true;
		mRect = GetComponent<UIRect>();
		if (mRect == null) mSr = GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// With neither a UIRect nor a SpriteRenderer, this stub reads 1 and writes nothing; NGUI falls
	/// back to the alpha of the renderer's material.
	/// </summary>
	public float value
	{
		get
		{
			if (!mCached) Cache();
			if (mRect != null) return mRect.alpha;
			if (mSr != null) return mSr.color.a;
			return 1f;
		}
		set
		{
			if (!mCached) Cache();
			if (mRect != null) mRect.alpha = value;
			else if (mSr != null) { Color c = mSr.color; c.a = value; mSr.color = c; }
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }

	public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>
/// TweenColor, TweenHeight and TweenRotation keep the empty base SetStartToCurrentValue and
/// SetEndToCurrentValue here, while NGUI's versions copy the current value into from or to.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// Only a UIWidget or a SpriteRenderer is read or written here; NGUI also handles a material or
	/// a Light before it falls back to black.
	/// </summary>
	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.color;
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			return sr != null ? sr.color : Color.black;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.color = value; return; }
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null) sr.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }
}

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.height = Mathf.RoundToInt(from * (1f - factor) + to * factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }

	public override void SetEndToCurrentValue() { to = value; }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }

	public override void SetEndToCurrentValue() { to = value; }
}

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	// The spring settles within one frame.
	void Update()
	{
		transform.localPosition = target;
		enabled = false;
		if (onFinished != null) onFinished();
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
