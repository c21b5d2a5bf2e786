// Stand-in for the NGUI UI kit: buttons, toggles, bars, inputs, lists and the event camera (keep values, call their targets).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

/// <summary>
/// Empty in this stub; NGUI's version tints its target widget on hover and press.
/// </summary>
public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// Only enabled is checked; NGUI's isEnabled also requires an enabled collider.
	/// </summary>
	void OnClick() { if (enabled) EventDelegate.Execute(onClick); }
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIImageButton : MonoBehaviour
{
	public bool isEnabled = true;
}

public class UIToggle : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive = false;

	public bool value { get { return mIsActive; } set { Set(value, true); } }

	public void Set(bool state, bool notify)
	{
		if (mIsActive == state) return;
		mIsActive = state;
		if (notify) EventDelegate.Execute(onChange);
	}

	void OnClick() { if (enabled) value = !value; }
}

public class UIProgressBar : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;
	[SerializeField] float mAlpha = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>
	/// Stores a number only; NGUI passes the alpha on to the bar's foreground, background and thumb
	/// widgets.
	/// </summary>
	public float alpha { get { return mAlpha; } set { mAlpha = value; } }
}

public class UISlider : UIProgressBar { }

public class UIInput : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	// What the keyboard's return key does.
	public void Submit() { EventDelegate.Execute(onSubmit); }
}

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			EventDelegate.Execute(onChange);
		}
	}

	void Start() { if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0) value = items[0]; }
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void OnPress(bool pressed) { EventDelegate.Execute(pressed ? onPress : onRelease); }
}

public class UICamera : MonoBehaviour
{
	public static bool ignoreAllEvents = false;

	public bool useMouse = true;
	public int mouseClickThreshold = 10;

	// The host's input: sends an event ("OnPress" with true/false, "OnClick") to an object's scripts,
	// as a touch on it would.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (ignoreAllEvents || go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIPlaySound : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>
/// No frames are ever shown: Play, Pause and ResetToBeginning only change isPlaying, whereas NGUI
/// steps through the sprite names at framesPerSecond and ResetToBeginning returns to the first one.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] int mFPS = 30;
	[SerializeField] bool mLoop = true;
	bool mActive = true;

	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

	public bool loop { get { return mLoop; } set { mLoop = value; } }

	public bool isPlaying { get { return mActive; } }

	public void Play() { mActive = true; }

	public void Pause() { mActive = false; }

	public void ResetToBeginning() { mActive = true; }
}
