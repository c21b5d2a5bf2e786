/*
 * Turns Unity touches, or the left mouse button when there are no touches, into press, move and
 * release callbacks, each carrying a TouchInfo per finger id. Each frame, Update gets or creates
 * that finger's TouchInfo, updates its phase and positions, and calls the matching callback.
 * Callers register handlers with AddTrackingTouchInput and drop them all with ClearTouchInput. A
 * touch press landing on a 2D collider, found by a raycast from cam2d, is not reported unless
 * collider checks are turned off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TouchInputManager : MonoBehaviour {

    /// <summary>
    /// Pixels a touch must travel from its start before TouchInfo.dragProcessed becomes true.
    /// </summary>
    public static readonly float TOUCH_DRAG_THRESHOLD = 40f;

    private TouchInfo currentTouch;

    public Func<TouchInfo, bool> onPressed { get; private set; }
    public Action<TouchInfo> onReleased { get; private set; }
    public Action<TouchInfo> onMoved { get; private set; }

    public Camera cam2d;
    private bool ignoreTouchOnPress2dCollider;

    /// <summary>
    /// TouchInfo objects are reused per finger id across presses; a Began phase resets their start
    /// position and expired flag.
    /// </summary>
    private Dictionary<int, TouchInfo> touchInfoes = new Dictionary<int, TouchInfo>();

	private int currentTouchID = -1;

    private TouchInfo GetTouchInfo(int id)
    {
        TouchInfo info = null;
        if (!touchInfoes.TryGetValue(id, out info))
        {
            info = new TouchInfo();
            touchInfoes.Add(id, info);
        }
        return info;
    }

    private void RemoveTouchInfo(int id)
    {
        touchInfoes.Remove(id);
    }

    void Update()
    {
        TouchUpdate();
    }

    void TouchUpdate()
    {
        int count = Input.touchCount;
		if (count == 0)
		{
			// Emulate Touch using Mouse (Desktop Editor)
			if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
			{
				// Mouse input always uses finger id 1. GetMouseButton is also true in the down
				// frame, so the Down check comes first, and GetMouseButtonUp lets the release
				// frame in.
				currentTouchID = 1;
				currentTouch = GetTouchInfo(currentTouchID);
				if (Input.GetMouseButtonDown(0))
				{
					currentTouch.UpdateTouchInfo(currentTouchID, Input.mousePosition, TouchPhase.Began);
					if (onPressed != null)
						onPressed(currentTouch);
				}
				else if (Input.GetMouseButtonUp(0))
				{
					currentTouch.UpdateTouchInfo(currentTouchID, Input.mousePosition, TouchPhase.Ended);
					if (onReleased != null)
						onReleased(currentTouch);
				}
				else
				{
					currentTouch.UpdateTouchInfo(currentTouchID, Input.mousePosition, TouchPhase.Moved);
					if (onMoved != null)
						onMoved(currentTouch);
				}
				currentTouch = null;
			}
		}
		else
		{
			for (var i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				currentTouchID = touch.fingerId;
				currentTouch = GetTouchInfo(currentTouchID);
			    currentTouch.UpdateTouchInfo(touch);

				switch (currentTouch.phase)
				{
					case TouchPhase.Began:
                        // A touch press over a 2D collider skips onPressed, and the handler's
                        // return value is stored as expired. The mouse path does neither.
                        if (IsHit2dCollision(currentTouch.currentPos) == false)
                        {
                            if (onPressed != null)
                                currentTouch.expired = onPressed(currentTouch);
                        }
						break;
					// Stationary touches count as moves, so onMoved fires every frame a finger
					// stays down.
					case TouchPhase.Stationary:
					case TouchPhase.Moved:
						if (onMoved != null)
							onMoved(currentTouch);
						break;
					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						if (onReleased != null)
							onReleased(currentTouch);
						break;
					default:
						break;
				}
				currentTouch = null;
			}
		}

    }

    /// <summary>
    /// Returns false when collider checks are off or no camera exists. If cam2d is unset, it takes
    /// the first camera found and runs the check again; otherwise it casts a 2D ray along the
    /// camera ray through the screen point.
    /// </summary>
    private bool IsHit2dCollision(Vector2 screenPos)
    {
        if (ignoreTouchOnPress2dCollider == false)
        {
            if (cam2d == null)
            {
                cam2d = FindObjectOfType<Camera>();
                if (cam2d != null)
                    return IsHit2dCollision(screenPos);
                else
                    return false;
            }

            Ray ray = cam2d.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
            RaycastHit2D hit2d = Physics2D.Raycast(ray.origin, ray.direction);
            return hit2d.collider != null;
        }
        else
            return false;
    }

    /// <summary>
    /// Handlers are combined with those already registered, and a null argument adds nothing. The
    /// collider flag is overwritten by the latest call. With several onPressed handlers, only the
    /// last one's return value reaches expired.
    /// </summary>
    public void AddTrackingTouchInput(bool ignore2dColliderOnPress, Func<TouchInfo, bool> onPressed = null, Action<TouchInfo> onReleased = null, Action<TouchInfo> onMoved = null)
    {
        ignoreTouchOnPress2dCollider = ignore2dColliderOnPress;
        this.onPressed += onPressed;
        this.onReleased += onReleased;
        this.onMoved += onMoved;
    }

    public void ClearTouchInput()
    {
        onPressed = null;
        onReleased = null;
        onMoved = null;
    }

    public class TouchInfo
    {
        public int fingerId { get; private set; }
        public TouchPhase phase { get; private set; }
        public Vector2 startPos { get; private set; }

        private Vector2 beforePos;
        private Vector2 _currentPos;
        /// <summary>
        /// Each set moves the old value into beforePos, so updateDelta is the change since the
        /// previous update: x of 100 then 130 gives 30.
        /// </summary>
        public Vector2 currentPos
        {
            get { return _currentPos; }
            private set
            {
                beforePos = _currentPos;
                _currentPos = value;
            }
        }
        public Vector2 updateDelta { get { return currentPos - beforePos; } }
        public Vector2 delta { get { return currentPos - startPos; } }
        public float deltaDistance { get { return Vector2.Distance(currentPos, startPos); } }
        /// <summary>
        /// True once the distance from startPos exceeds 40; a point 30 right and 40 up is 50 away
        /// and counts as a drag.
        /// </summary>
        public bool dragProcessed { get { return TOUCH_DRAG_THRESHOLD < deltaDistance; } }

        public bool expired = false;

        public void UpdateTouchInfo(Touch touch)
        {
            fingerId = touch.fingerId;
            phase = touch.phase;
            if (touch.phase == TouchPhase.Began)
            {
                startPos = touch.position;
                expired = false;
            }
            currentPos = touch.position;
        }

		/// <summary>
		/// Mouse counterpart of the Touch overload, with the id, position and phase passed in.
		/// </summary>
		public void UpdateTouchInfo(int fingerId, Vector2 current, TouchPhase touchPhase)
        {
            this.fingerId = fingerId;
            phase = touchPhase;
            if (phase == TouchPhase.Began)
            {
                startPos = current;
                expired = false;
            }
            currentPos = current;
        }
    }
}
