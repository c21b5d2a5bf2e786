/*
 * Subclasses supply a prefab. On Start it is instantiated, named "UI Root" and activated, then
 * OnLoadComplete notifies FriendsGameController. Without a prefab, only an error is logged.
 */
using UnityEngine;

namespace Zenletia.Support
{
	public abstract class UiRootCreator : MonoBehaviour {

	    // Use this for initialization
	    void Start () {
	    
	        GameObject prefab = GetUIRootPrefab();
	        if ( prefab )
	        {
	            GameObject oUIRoot = (GameObject)Instantiate(prefab);
	            oUIRoot.name = "UI Root";
	            oUIRoot.SetActive(true);
				OnLoadComplete();
	        }else{
	            Zentazo.Logger.LogError("No Root Prefab");
	        }
	    }
	    
	    protected abstract GameObject GetUIRootPrefab();

		public virtual void OnLoadComplete() {
			SingletonGameobject<FriendsGameController>.instance.OnUIRootCreated();
		}

	}

}
