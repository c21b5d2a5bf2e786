/*
 * Keeps one persistent controller object. On Awake it discards duplicates, starts the native
 * plugin for Android or iOS, creates the asset bundle, popup and version-display singletons under
 * itself, and makes localization load from the data bundle. Once OnUIRootCreated is called, it
 * finds the Layers object and, in the World scene, adds the world navigator after a short delay.
 * Each frame it turns Escape into closing the top window, pausing the board, or a promotion or
 * quit popup, with repeat presses throttled by buttonInputTime. It also shakes transforms through
 * coroutines and draws black side bars on screens wider than 9:16.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using UnityEngine.SceneManagement;
using LitJson;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Zenletia.Events;
using Zenletia.Common;
using Zenletia.Model;
using Event = Zenletia.Model.Event;
using PopupLayer = Zenletia.Common.PopupLayer;
using Logger = Zentazo.Logger;

/// <summary>
/// Game controller.
/// Manager all game element..
/// </summary>
public class FriendsGameController : SingletonGameobject<FriendsGameController>
{
	/// <summary>
	/// Seconds used both as the delay before the world navigator is added and as the minimum gap
	/// between handled Escape presses.
	/// </summary>
	const float delayedInitialzeTime = 0.6f;

	private GameObject layerObject = null;
	private Camera mainCamera = null;
	/// <summary>
	/// Width in pixels of each black side bar. It stays zero when the screen is no more than ten
	/// pixels wider than 9:16 of its height, and zero turns off drawing in OnGUI.
	/// </summary>
	int ratioDimming;
	Texture2D ratioDimTexture;
	Rect[] ratioDimRects;

	/// <summary>
	/// Starting size of the random shake offset, reduced by shakeDecay each frame: 0.03 / 0.003
	/// gives about ten frames before the position is restored.
	/// </summary>
	float shakeIntensity = 0.03f;
	float shakeDecay = 0.003f;

	/// <summary>
	/// Transforms with a running shake; a second request for the same transform is ignored until
	/// the first one ends.
	/// </summary>
	List<Transform> shaking = new List<Transform>();

	/// <summary>
	/// Time.time before which further Escape presses are ignored.
	/// </summary>
	float buttonInputTime = 0f;

    void Awake()
    {
		// Only the first instance survives; a later copy destroys its own game object and skips
		// all setup.
		if(_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startApplication();
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			IgaworksCorePluginIOS.IgaworksCoreWithAppKey("YOUR_IGAWORKS_APP_KEY", "YOUR_IGAWORKS_HASH_KEY");
			IgaworksCorePluginIOS.SetLogLevel(0);
		}

		// Made a root object before _dontDestroyOnLoad runs, since Unity keeps only root objects
		// across scene loads.
		transform.parent = null;
		_dontDestroyOnLoad();

        SingletonGameobject<AssetBundleManager>.Create(gameObject);

        this.CreateChildController<PopupManager>();
        SingletonGameobject<DisplayDevVersion>.Create(gameObject);

		// Width left over beyond a 9:16 frame of the screen height. For 1080x1920, 1920 * 0.5625 =
		// 1080 leaves 0 and no bars; for 1200x1920 it leaves 120, giving two 60-pixel bars.
		int safeArea = Screen.width - Mathf.FloorToInt(Screen.height * 0.5625f);	// 18:32;
		if (10 < safeArea)
		{
			ratioDimming = Mathf.FloorToInt(safeArea / 2f);

			// One black pixel, stretched over both bar rectangles in OnGUI.
			ratioDimTexture = new Texture2D(1, 1);
			ratioDimTexture.SetPixel(0, 0, Color.black);
			ratioDimTexture.Apply();
			ratioDimRects = new Rect[] { new Rect(0, 0, ratioDimming, Screen.height), new Rect(Screen.width - ratioDimming, 0, ratioDimming, Screen.height) };
		}

		// Re-enables UI input on every scene load.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, LoadSceneMode) => { UICamera.ignoreAllEvents = false; };

		Localization.localizationHasBeenSet = false;
		// Ignores the requested file name: each load resets the data.bundle entry in the asset
		// bundle manager, reads the Localization text asset from Data, and returns null when that
		// asset is missing.
		Localization.loadFunction =
			(string filename) =>
			{
				AssetBundleManager.instance.ResetLoadedBundles("data.bundle");

				TextAsset data = AssetBundleManager.instance.LoadFrom<TextAsset>("Data", "Localization");
				return (data != null) ? data.bytes : null;
			};
	}

	void Start()
	{
		if (Application.platform == RuntimePlatform.Android)
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
	}

    protected override void OnEnable()
    {
        base.OnEnable();
		GetCamera();
    }

    void OnDisable()
    {

    }

    void OnDestroy()
    {

    }

	#region Initialize & Start
	/// <summary>
	/// Finds the Layers object first because the delayed world navigator is parented to it. Only
	/// the World scene gets extra objects, while popups are initialized in every scene.
	/// </summary>
	public void OnUIRootCreated()
    {
		SetLayerObject();

		switch(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
		{
			case "World":
				CreateWorldObject();
				// Invoked by method name, so renaming CreateDelayedWorldObject would stop the
				// navigator from appearing without any compile error.
				Invoke("CreateDelayedWorldObject", delayedInitialzeTime);
				break;
		}

		PopupManager.instance.Initialize();
    }

	public void InitializeGame()
	{
		// Checks HasInstance first, so the cache is only cleared on a manager that already exists.
		if (Zenletia.Support.ProfilePhotoManager.HasInstance())
		{
			Zenletia.Support.ProfilePhotoManager.instance.ClearCache();
		}
	}

	void CreateWorldObject()
    {
    }

	private void CreateDelayedWorldObject()
	{
		// Nothing is added when the UI root had no Layers object or the WorldNavigator prefab
		// fails to load.
		if(layerObject)
		{
			var bgAndNavi = AssetBundleManager.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "WorldNavigator");
			if (bgAndNavi)
				NGUITools.AddChild(layerObject, bgAndNavi);
		}
	}
	#endregion

	#region Effect
	/// <summary>
	/// Coroutines cannot start on an inactive object, so shakes are skipped then. The camera is
	/// looked up again if the cached one is gone.
	/// </summary>
	public void ShakeCamera()
	{
		if (gameObject.activeInHierarchy)
		{
			if (mainCamera == null)
				GetCamera();

			if (mainCamera != null)
				StartCoroutine(ProcessShake(mainCamera.transform));
		}
    }

	public void ShakeGameObject(GameObject go)
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(ProcessShake(go.transform));
		}
	}

	/// <summary>
	/// Moves t from its starting position by a random offset each frame, until the intensity runs
	/// out or the transform is destroyed. It then puts t back at its start and releases it from the
	/// shaking list.
	/// </summary>
	IEnumerator ProcessShake(Transform t)
	{
		lock (shaking) { }

		if (!shaking.Contains(t))
		{
			shaking.Add(t);

			Vector3 originalPos = t.position;
			float currentShakeIntensity = shakeIntensity;
			while (t && currentShakeIntensity > 0)
			{
				Vector3 pos = UnityEngine.Random.insideUnitSphere * currentShakeIntensity;
				pos.z = originalPos.z;

				t.position = originalPos + pos;
				currentShakeIntensity -= shakeDecay;
				yield return null;
			}

			if (t)
				t.position = originalPos;

			shaking.Remove(t);
		}
	}
	#endregion
	/// <summary>
	/// Escape runs only while UI events are enabled and loading is off. A closable top window is
	/// closed unless a layer animation is playing. With no window open, an in-game scene pauses the
	/// board, and World or QuestWorld shows the ending promotion if one exists, or otherwise the
	/// quit popup.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !UICamera.ignoreAllEvents)
		{
			if (UnityEngine.Time.time >= buttonInputTime)
			{
				if (SceneManager.instance)
				{
					if (!SceneManager.instance.LoadingEnabled)
					{
						WindowBase window = SceneManager.instance.GetToppestLayer();
						if (window != null)
						{
							if (!SceneManager.instance.onPlayAnim && window.Closeable)
								window.CloseByButton();
						}
						else
						{
							if (ZenleTiaUtils.CurrentSceneIsIngame())
							{
								BoardController.instance.Pause();
							}
							else
							{
								var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
								if (scene.name == "World" || scene.name == "QuestWorld")
								{
									SdkManager.instance.CheckEndingPromotion((exist) =>
									{
										if (exist)
										{
											SdkManager.instance.OpenPromotion(true, null);
										}
										else
										{
											SceneManager.instance.ShowPopup(PopupLayer.PopupType.APPLICATION_QUIT, SceneManager.HidePrevLayerType.NONE, string.Empty, UIWidget.Pivot.Center, () =>
											{
												try
												{
													IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
												}
												catch (Exception e)
												{ }
												Application.Quit();
											});
										}
									});
								}
							}
						}
					}
				}
				// Set after every press that passes the time check, even when nothing was done, so
				// presses within 0.6 s of it are dropped.
				buttonInputTime = UnityEngine.Time.time + delayedInitialzeTime;
			}
		}

		// In development builds, slash clears every PlayerPrefs key, including any stored unsent game result.
		if (UnityEngine.Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Slash))
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
			Logger.LogError("All Preference Key Deleted");
		}
	}

    /// <summary>
    /// Ends the Android plugin session on pause and starts one on resume; on other platforms
    /// nothing happens.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
			if (Application.platform == RuntimePlatform.Android)
			{
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
			}
        }
        else
        {
			if (Application.platform == RuntimePlatform.Android)
			{
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
			}
        }
    }

	void OnGUI()
	{
		// ratioDimRects and the texture exist only when Awake set ratioDimming, so this check also
		// guards against nulls.
		if (ratioDimming > 0)
		{
			GUI.DrawTexture(ratioDimRects[0], ratioDimTexture, ScaleMode.StretchToFill, false);
			GUI.DrawTexture(ratioDimRects[1], ratioDimTexture, ScaleMode.StretchToFill, false);
		}
	}

	private void SetLayerObject()
	{
		// Absolute path from the scene root; layerObject becomes null when there is no UI
		// Root/Layers.
		var layers = transform.Find("/UI Root/Layers");
		layerObject = layers != null ? layers.gameObject : null;
	}

	/// <summary>
	/// Prefers the MainCamera-tagged camera and falls back to any active camera; mainCamera stays
	/// null if none exists.
	/// </summary>
	private void GetCamera()
	{
		var cam = Camera.main;
		if (cam == null)
			cam = FindObjectOfType(typeof(Camera)) as Camera;

		mainCamera = cam;
	}
}
