/*
 * Keeps one instance of T alive across scene loads. The instance getter finds an existing T or
 * creates a GameObject named after the type, while Awake registers the first instance and destroys
 * later duplicates. Both paths call Initialize, which marks the object DontDestroyOnLoad and runs
 * OnInitializeSingleton.
 */
using UnityEngine;

/// <summary>
/// 게임 시작부터 끝까지 살아 있는 싱글톤 객체
/// </summary>
public class AlwaysOnMonoBehaviour<T> : MonoBehaviour where T : AlwaysOnMonoBehaviour<T>
{
    private static T _instance;
    /// <summary>
    /// AddComponent in the getter runs Awake, which already initializes, before the getter calls
    /// Initialize again; this flag makes the second call a no-op.
    /// </summary>
    private bool initialized;
    
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                var t = typeof (T);
                _instance = FindObjectOfType(t) as T;
                if (_instance == null)
                {
                    GameObject singleton = new GameObject(t.Name);
                    _instance = singleton.AddComponent<T>();
                }
                _instance.Initialize();
            }
            
            return _instance;
        }
    }

    protected virtual void OnInitializeSingleton()
    {
    }
        
    private void Initialize()
    {
        if (!initialized)
        {
            initialized = true;
            DontDestroyOnLoad(gameObject);
            
            OnInitializeSingleton();
        }
    }
    
    protected void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        Initialize();
    }

    protected void OnDestroy()
    {
        // Clearing the reference lets the next instance access find or create a fresh one.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
