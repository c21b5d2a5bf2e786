/*
 * Base class that gives each T one shared component reachable through instance. The getter finds
 * an existing T in the loaded scenes or creates a GameObject named '_' plus the type name. Attach
 * and Create let callers choose the host object, and a component enabled while another instance is
 * registered destroys itself. A controller can also create, track and drop other singletons as its
 * children.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class SingletonGameobject<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Each closed type T has its own static field.
    /// </summary>
    protected static T _instance;

    public static T instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<T>();
            }

            if (!_instance)
            {
				var go = new GameObject("_" + typeof(T).ToString());
                _instance = go.AddComponent<T>();
            }

            return _instance;
        }
    }

    protected virtual void OnEnable()
    {
        if (_instance != null && _instance != this)
        {
            // Only the duplicate component is destroyed; its GameObject stays.
            Destroy(this);
        }
    }

    #endregion

    #region Create

    public static T Attach(GameObject go)
    {
        _instance = go.AddComponent<T>();
        return _instance;
    }

    public static T Attach<Y>(GameObject go) where Y : T
    {
        _instance = go.AddComponent<Y>();
        return _instance;
    }

    public static T Create(GameObject parent = null)
    {
        // Reading instance may find or create the object. A given parent is then applied with
        // local position, rotation and scale kept.
        if (instance )
        {
            if(parent)
			{
				_instance.transform.SetParent(parent.transform, false);
			}
        }

        return _instance;
    }

    protected void _dontDestroyOnLoad()
    {
        DontDestroyOnLoad(gameObject);
    }

    #endregion Create

    #region Delete

    private void DestroyMyself()
    {
        Destroy(gameObject);
    }

    public static bool IsInstanceExists
    {
        get
        {
            return _instance != null;
        }
    }

    #endregion Delete

    #region Child Controllers

    List<MonoBehaviour> childControllers = new List<MonoBehaviour>();

    public Y CreateChildController<Y>() where Y : SingletonGameobject<Y>
    {
        // The child is the shared Y singleton moved under this object, so repeated calls return
        // the same one and the list does not grow.
        var chCon = SingletonGameobject<Y>.Create(this.gameObject);
		
        if (chCon != null && !childControllers.Contains(chCon))
	        childControllers.Add(chCon);
		
        return chCon;
    }

    public bool HasChildController<Y>() where Y : SingletonGameobject<Y>
    {
        if (childControllers != null)
        {
            return (childControllers.Find(m => m is Y) != null);
        }

        return false;
    }

    public void RemoveChildController<Y>() where Y : SingletonGameobject<Y>
    {
        if (childControllers != null)
        {
            // Only stops tracking the children; their objects and components remain.
            childControllers.RemoveAll(m => m is Y);
        }
    }

    #endregion Child Controllers
}
