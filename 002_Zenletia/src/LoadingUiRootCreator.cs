/*
 * When the object starts, loads the "UI Root" prefab from the LOADING bundle and creates a copy at
 * a fixed position, named "UI Root". It moves the copy into the scene named "Loading" and
 * activates it. If the prefab can't be loaded, nothing is created.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingUiRootCreator : MonoBehaviour {

	// Use this for initialization

	void Start () {
		GameObject objPf = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.LOADING, "UI Root");
		if (objPf != null)
		{
			GameObject newGo = GameObject.Instantiate(objPf) as GameObject;
			if (newGo)
			{
				newGo.transform.position = new Vector3(-2, -4, 0);
				newGo.name = "UI Root";

				Scene scene= UnityEngine.SceneManagement.SceneManager.GetSceneByName("Loading");
				UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(newGo, scene);

				newGo.SetActive(true);
			}
		}


	}
}
