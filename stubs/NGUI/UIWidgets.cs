// Stand-in for the NGUI UI kit: rects, widgets, sprites, labels, textures, panels and atlases (keep their values, draw nothing).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	// The nearest rect above this one.
	public UIRect parent { get { return transform.parent != null ? transform.parent.GetComponentInParent<UIRect>() : null; } }

	public abstract float alpha { get; set; }

	public abstract Vector3[] localCorners { get; }

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	public GameObject anchorTarget;
	public Vector4 anchorRelative;
	public Vector4 anchorAbsolute;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>
	/// No lower bound is applied, and a width set under BasedOnHeight still sticks; NGUI raises a
	/// size below minWidth or minHeight to that minimum and ignores a width set while the height
	/// drives the ratio, and the reverse for height.
	/// </summary>
	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = value;
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = value;
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
		}
	}

	public virtual int minWidth { get { return 2; } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	// Offset of the pivot inside the widget: (0,0) bottom-left .. (1,1) top-right.
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 o = pivotOffset;
			float x0 = -o.x * mWidth, y0 = -o.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	// Kept, not applied: there is no layout pass.
	public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		anchorTarget = go;
		anchorRelative = new Vector4(left, bottom, right, top);
		anchorAbsolute = new Vector4(leftOffset, bottomOffset, rightOffset, topOffset);
	}

	/// <summary>
	/// Empty here; NGUI's widgets snap to whole pixels, and sprites also take their sprite's own
	/// size.
	/// </summary>
	public virtual void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected float mFillAmount = 1f;

	public Flip flip { get { return mFlip; } set { mFlip = value; } }

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public void SetDirty() { }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8, FriendsTitle }

	public enum Modifier { None, ToUppercase, ToLowercase, Custom = 255 }

	public delegate string ModifierFunc(string s);

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Modifier mModifier = Modifier.None;

	public ModifierFunc customModifier;

	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value) return;
			mText = value;
			// The real label runs the custom modifier when it processes new text.
			if (mModifier == Modifier.Custom && customModifier != null) customModifier(value);
		}
	}

	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

	/// <summary>
	/// Always fontSize here; NGUI gives the size actually used, which can be smaller when the label
	/// shrinks its content.
	/// </summary>
	public int finalFontSize { get { return mFontSize; } }

	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }

	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

	public Modifier modifier { get { return mModifier; } set { mModifier = value; } }
}

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] string mSortingLayerName;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Texture2D mClipTexture;

	/// <summary>
	/// Nothing in this stub calls onClipMove; NGUI calls it whenever clipOffset or the clip region
	/// changes.
	/// </summary>
	public OnClippingMoved onClipMove;

	// Moved by a scroll view against its content, so the clip area stays put.
	public Vector2 clipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	// x, y: centre; z, w: size.
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	public Texture2D clipTexture { get { return mClipTexture; } set { mClipTexture = value; } }

	public string sortingLayerName { get { return mSortingLayerName; } set { mSortingLayerName = value; } }

	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

	// Without clipping the panel sees the whole screen.
	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 size = GetViewSize();
			float cx = clipOffset.x + (mClipping != UIDrawCall.Clipping.None ? mClipRange.x : 0f);
			float cy = clipOffset.y + (mClipping != UIDrawCall.Clipping.None ? mClipRange.y : 0f);
			float x0 = cx - size.x * 0.5f, y0 = cy - size.y * 0.5f, x1 = x0 + size.x, y1 = y0 + size.y;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UISpriteData
{
	public string name;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] UIAtlas mReplacement;

	public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value; } }

	// The atlas art is not here, so a name not listed yet is taken as present.
	public UISpriteData GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		UISpriteData sd = mSprites.Find(s => s.name == name);
		if (sd == null) { sd = new UISpriteData { name = name }; mSprites.Add(sd); }
		return sd;
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	/// <summary>
	/// Always manualHeight here; NGUI derives it from the scaling style and the screen height.
	/// </summary>
	public int activeHeight { get { return manualHeight; } }
}

/// <summary>
/// Only holds values; NGUI's UIAnchor moves its object to a side or corner of container on each
/// update.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public GameObject container;
	public Vector2 pixelOffset = Vector2.zero;
}
