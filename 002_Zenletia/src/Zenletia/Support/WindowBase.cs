/*
 * Abstract base for NGUI windows and popups. Initialize runs the subclass hooks, sets any
 * UIPanel's alpha to 0 and activates the object. The subclass then calls Show to fade (and
 * optionally scale) it in, which clears SceneManager.instance.onPlayAnim and runs the caller's
 * callback. Release and Hide destroy the window, run the callback, then notify the window behind
 * it through the OnActivatedFromBack delegates.
 */
using UnityEngine;
using System.Collections;

using ZenleTia.Extensions;

namespace Zenletia.Support
{
	public abstract class WindowBase : MonoBehaviour
	{
	    [HideInInspector]
	    public string param;

	    public enum Direction
	    {
	        //내부 계산용 디렉션. 직/가로만 쓰기 때문에 NONE의 경우 notify 외의 케이스에서 쓰지 않도록함
	        NONE,
	        TOP,
	        BOTTOM,
	        LEFT,
	        RIGHT
	    };

	    private int depth;

	    private TweenPosition tween;

	    /// <summary>
	    /// 팝업 창으로 부터 활성화
	    /// </summary>
	    public DelegateActivated OnActivatedFromBack;
	    /// <summary>
	    /// 팝업 창으로 부터 활성화 (팝업의 변수가 참조되야할 때)
	    /// </summary>
	    public DelegateActivated2 OnActivatedFromBack2;
	    /// <summary>
	    /// 비활성화
	    /// </summary>
	    public __OnDeactivated OnDeactivated;

	    [HideInInspector]
	    public string SortingLayerName;
	    [HideInInspector]
	    public int SortingOrderMin;
	    [HideInInspector]
	    public int SortingOrderMax;
	    [HideInInspector]
	    public int DepthMax;

	    private float width = 720;
	    private float height = 1280;

	    public delegate void DelegateActivated();
	    public delegate void DelegateActivated2(string sParam);
	    public delegate void __OnDeactivated();

	    public void OnDestory()
	    {
		    OnActivatedFromBack = null;
	    }

	    /// <summary>
	    /// Subclass hooks run before alpha is zeroed and the object activated, so the window stays
	    /// invisible until Show fades it in.
	    /// </summary>
	    public virtual void Initialize(params object[] param)
	    {
	        GetRefObject();
	        SetActiveStatus();
	        if (GetComponent<UIPanel>() != null) GetComponent<UIPanel>().alpha = 0;
	        gameObject.SetActive(true);
	    }

	    protected virtual void GetRefObject()
	    {
	    }

		protected virtual void SetActiveStatus()
		{
		}
		
	    protected void Show(System.Action action = null, bool withAnimation = true)
	    {
	        if (withAnimation)
	        {
	            StartCoroutine(ShowingAnimation(action));
	        }
	        else
	        {
	            // Starts the fade unless a TweenAlpha is already running, so it does not start a
	            // second one; a finished one from an earlier show is started again.
	            if (gameObject.GetComponent<TweenAlpha>() == null || !gameObject.GetComponent<TweenAlpha>().enabled)
	                TweenAlpha.Begin(gameObject, 0.2f, 1.0f);
				
	            OnCompleteShow(action);
	        }
	    }

	    /// <summary>
	    /// Without a UIPanel no tween runs: the object is just activated and completed at once.
	    /// </summary>
	    IEnumerator ShowingAnimation(System.Action action)
	    {
	        var panel = GetComponent<UIPanel>();
	        if (panel)
	        {
				transform.SetLocalpositionY(0);
	            
				if ( panel )
					panel.alpha = 0f;
				
	            transform.localScale = new Vector3(.5f, .5f, 1f);
	            // Waits one frame and then to the frame's end before starting the tweens.
	            yield return null;
	            yield return new WaitForEndOfFrame();

	            // Fade lasts 0.2s and ignores time scale; the scale tween below goes 0.7 to 1 over
	            // 0.2s but follows time scale.
	            TweenAlpha ta = TweenAlpha.Begin(gameObject, 0.2f, 1.0f);
	            ta.ignoreTimeScale = true;

	            ta.method = UITweener.Method.EaseOut;

	            TweenScale t = TweenScale.Begin(gameObject, 0.2f, new Vector3(1, 1, 1));
	            t.from =new Vector3(0.7f,0.7f,1);
	            t.method = UITweener.Method.EaseOut;
	            t.ignoreTimeScale = false;
	            
	        }
	        gameObject.SetActive(true);
	        // Runs as soon as the tweens are started, not when they finish.
	        OnCompleteShow(action);
	    }

	    private void OnCompleteShow(System.Action action)
	    {
	        SceneManager.instance.onPlayAnim = false;

	        if (action != null)
	        {
	            action();
	        }
	    }

		public virtual void Release(System.Action action)
		{
			Hide(action);
		}

	    /// <summary>
	    /// Destroys first, then runs the caller's action, then wakes the window behind, so the
	    /// action completes before the previous window is notified.
	    /// </summary>
	    protected void Hide(System.Action action = null, Hashtable ht = null)
	    {
	        NGUITools.Destroy(gameObject);

	        if (action != null)
	        {
	            action();
	        }

	        if (OnActivatedFromBack != null)
	        {
	            OnActivatedFromBack();
	        }

            if (OnActivatedFromBack2 != null)
	        {
		        OnActivatedFromBack2(this.param);
	        }
	    }

	    /// <summary>
	    /// 자동으로 닫힐 수 있는 팝업인가?
	    /// </summary>
	    public virtual bool Closeable
		{
	        // Defaults to not auto-closeable; subclasses override to opt in.
	        get
	        {
	            return false;
	        }
	    }

	    public virtual void CloseByButton()
	    {
	    }
	}
}
