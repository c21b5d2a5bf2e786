/*
 * Downloads, version-checks and caches Unity asset bundles that live under the app's persistent
 * data folder, and loads assets out of them. Each enum value maps to a base file name, which
 * GetAssetBundle lowercases and suffixes with ".bundle" before GetAssetBundleInternal either
 * returns the cached bundle or loads it from disk. Before any ordinary bundle is loaded, the
 * "info" manifest bundle is loaded so that direct dependencies can be looked up and loaded too.
 * Downloads go through the static FileDownloader events, with one info object and one set of
 * callbacks held in fields at a time. Installed versions are kept in PlayerPrefs under each bundle
 * name.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;
using Zentazo;
using Zenletia.Model;
using Zenletia.Support;
using Logger = Zentazo.Logger;

/// <summary>
/// Lives on a GameObject as a singleton; the constructor fills the name map and caches, and Awake
/// hooks it up to the downloader.
/// </summary>
public class AssetBundleManager : SingletonGameobject<AssetBundleManager>
{
	public enum ASSET_BUNDLES
	{
		/// <summary>
		/// COMMON_RANK shares the file of COMMON_PANELS, and LOADING_TIP has no entry in the name
		/// map, so GetAssetBundle returns null for it.
		/// </summary>
		COMMON_PANELS , COMMON_RANK,
		INGAME_RESULT , INGAME_NORMAL, INGAME_BLOCKS , INGAME_MOLE,
		WORLD_STAGEINFO , WORLD_SHOP , WORLD_RANK , WORLD_PET , WORLD_SETTING ,
		WORLD_REWARD , WORLD_UI , WORLD_DAILYMISSION , WORLD_BACKGROUND,
		QUESTWORLD,
		FRIENDS , MANIFEST , SOUND, BOSS, ITEMS,
		LOADING, LOADING_TIP, TREASURE, TUTORIAL, EVENT, OLD_WORLD, WORLD_INVITE
	}
	
	/// <summary>
	/// Folder under Application.persistentDataPath where bundle files are written and read.
	/// </summary>
	private const string ASSET_BUNDLE_PATH = "friendsBundle/";

	private Dictionary<ASSET_BUNDLES, string> assetBundlePath;

	/// <summary>
	/// Not read or written by the methods shown; GetExpiredAssetBundleInfos builds its own local
	/// list.
	/// </summary>
	private List<AssetBundleInfo> expiredAssetBundleInfos;
	/// <summary>
	/// Download state for the request in flight; the download handlers report whatever was stored
	/// here last.
	/// </summary>
	private AssetBundleInfo _assetBundleInfo;
	private Action<float> _progressCallback;
	private Action<AssetBundleInfo> _successCallback;
	private Action<Exception> _errorCallback;
	
    public AssetBundleManager( ) {
		assetBundlePath = new Dictionary<ASSET_BUNDLES, string> ();
		
		//MANIFEST
		assetBundlePath.Add( ASSET_BUNDLES.MANIFEST, "info" );

		//Common
		assetBundlePath.Add( ASSET_BUNDLES.COMMON_PANELS, "common_panels" );
		// Both ranking and panel assets come from the same "common_panels" bundle.
		assetBundlePath.Add( ASSET_BUNDLES.COMMON_RANK, "common_panels" );

		//World
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_STAGEINFO, "world_stageinfo" );
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_SHOP, "world_shop" );
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_RANK, "world_rank" );
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_PET, "world_pet" );
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_SETTING, "world_setting" );
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_REWARD, "world_reward" );
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_UI, "world_ui" );
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_BACKGROUND, "worldbg" );
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_DAILYMISSION, "world_dailymission" );
		assetBundlePath.Add( ASSET_BUNDLES.QUESTWORLD, "questworld" );

		//Ingame
		assetBundlePath.Add( ASSET_BUNDLES.INGAME_NORMAL, "ingame_normal" );
		assetBundlePath.Add( ASSET_BUNDLES.INGAME_RESULT, "ingame_result" );
		assetBundlePath.Add( ASSET_BUNDLES.INGAME_BLOCKS, "ingameblock" );
		assetBundlePath.Add( ASSET_BUNDLES.INGAME_MOLE, "ingame_mole" );

		//Sound
		assetBundlePath.Add( ASSET_BUNDLES.SOUND, "sound");
		
		//Friends
		assetBundlePath.Add( ASSET_BUNDLES.FRIENDS, "friends" );
		
		//Boss
		assetBundlePath.Add( ASSET_BUNDLES.BOSS, "boss" );
		
		//Item
		assetBundlePath.Add( ASSET_BUNDLES.ITEMS, "goods" );
		
		//Loading
		assetBundlePath.Add( ASSET_BUNDLES.LOADING, "loading" );
		
		//Tutorial
		assetBundlePath.Add( ASSET_BUNDLES.TUTORIAL, "tutorial" );
		
		//Event
		assetBundlePath.Add( ASSET_BUNDLES.EVENT, "event" );
		
		assetBundlePath.Add( ASSET_BUNDLES.OLD_WORLD, "world" );
		
		//Treasure
		assetBundlePath.Add( ASSET_BUNDLES.TREASURE, "treasure" );

		//Invite
		assetBundlePath.Add( ASSET_BUNDLES.WORLD_INVITE, "world_invite" );

		// Cache keys are lowercase file names ending in ".bundle", e.g. "world_shop.bundle".
		loadedAssetBundles = new Dictionary<string, AssetBundle>();
		bundleDependencies = new Dictionary<string, string[]>();
    }

	private void Awake()
	{
		_dontDestroyOnLoad();
		// FileDownloader raises static events, so this instance must unsubscribe in OnDestroy to
		// stop a destroyed object from receiving callbacks.
		FileDownloader.OnDownloadComplete += OnDownloadComplete;
		FileDownloader.OnDownloadProgressChanged += OnDownloadProgressChanged;
		FileDownloader.OnDownloadError += OnDownloadError;
	}
	
	private void OnDestroy()
	{
		FileDownloader.OnDownloadComplete -= OnDownloadComplete;
		FileDownloader.OnDownloadProgressChanged -= OnDownloadProgressChanged;
		FileDownloader.OnDownloadError -= OnDownloadError;
	}

    /// <summary>
    /// The name must be the full cache key, such as "world_shop.bundle", or nothing happens.
    /// </summary>
    public void ResetLoadedBundles( string name )
    {
        if ( loadedAssetBundles == null )
			return;
		
		if ( !loadedAssetBundles.ContainsKey( name ) )
            return;
        
        // Unload(false) frees the bundle but leaves assets already loaded from it alive.
        if ( loadedAssetBundles[ name ] != null )
            loadedAssetBundles[ name ].Unload( false );

        loadedAssetBundles.Remove( name );
        // The whole dependency cache is cleared, so every bundle looks up its dependencies again
        // on its next load.
        bundleDependencies.Clear();
    }
	
	public void ReleaseAssetBundle()
	{
		foreach ( KeyValuePair<string, AssetBundle> item in loadedAssetBundles )
		{
			if ( item.Value == null )
				continue;

			// Unload(true) also destroys every asset loaded from the bundle, so references held
			// elsewhere become invalid.
			item.Value.Unload( true );
		}
		
		loadedAssetBundles.Clear();
		bundleDependencies.Clear();

		UnityEngine.Resources.UnloadUnusedAssets();
    }
	
	/// <summary>
	/// The callback runs synchronously before this method returns.
	/// </summary>
	public void GetExpiredAssetBundleInfos(Action<List<AssetBundleInfo>> callback)
	{
		List<AssetBundleInfo> expiredAssetBundleInfos = new List<AssetBundleInfo>();

		foreach ( AssetBundleInfo assetBundleInfo in SharedData.instance.assetBundleInfos )
		{
			// A bundle never installed reads as version 0.
			int version = PlayerPrefs.GetInt( assetBundleInfo.bundleName, 0 );
			
			string path = Path.Combine( Application.persistentDataPath, ASSET_BUNDLE_PATH + assetBundleInfo.bundleName + ".bundle" );
			
			long filesize = FileDownloader.GetFilesize( path );
			
			// The stored checksum is compared against the file size in bytes, so a bundle counts
			// as expired when its size differs or its saved version differs from the server's.
			if ( filesize != assetBundleInfo.checksum || assetBundleInfo.version != version )
			{
				expiredAssetBundleInfos.Add( assetBundleInfo );
			}
		}

		callback(expiredAssetBundleInfos);
	}
	
	public void SetAssetBundleInfos()
	{
		foreach ( AssetBundleInfo assetBundleInfo in SharedData.instance.assetBundleInfos)
		{
			PlayerPrefs.SetInt( assetBundleInfo.bundleName, assetBundleInfo.version );
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Null arguments keep the previous callbacks or info, so callers that pass null inherit the
	/// last request's handlers.
	/// </summary>
	public void DownloadAssetBundle(bool useGzip, AssetBundleInfo assetBundleInfo, Action<float> progressCallback, Action<AssetBundleInfo> successCallback, Action<Exception> errorCallback)
	{
		// Only Android and the Windows player actually download; everywhere else progress and
		// success are reported at once with no file fetched.
		if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.WindowsPlayer)
		{
			progressCallback(1);
			successCallback(assetBundleInfo);
			
			return;
		}
		
		if (assetBundleInfo != null)
			_assetBundleInfo = assetBundleInfo;
		
		if (progressCallback != null)
			_progressCallback = progressCallback;
		
		if (successCallback != null)
			_successCallback = successCallback;

		if (errorCallback != null)
			_errorCallback = errorCallback;
		
		StringBuilder urlBuilder = new StringBuilder(SharedData.instance.assetBundleDownloadUrlBase);
		
		// For name "World_Shop" and version 3 this appends "world_shop.v3.bundle.gz", or
		// "world_shop.v3.bundle" without gzip; the Windows player always asks for the gzip file.
		if (Application.platform == RuntimePlatform.WindowsPlayer || useGzip == true)
		{
			urlBuilder
				.Append(assetBundleInfo.bundleName.ToLower())
				.Append(".v")
				.Append(assetBundleInfo.version)
				.Append(".bundle.gz");
		}
		else
		{
			urlBuilder
				.Append(assetBundleInfo.bundleName.ToLower())
				.Append(".v")
				.Append(assetBundleInfo.version)
				.Append(".bundle");
		}
		
		// Completion, progress and errors come back through the event handlers below rather than
		// through this call.
		FileDownloader.DownloadFile(urlBuilder.ToString(), ASSET_BUNDLE_PATH, assetBundleInfo.bundleName, assetBundleInfo.checksum, FileDownloader.DownloadType.DOWNLOAD, true);
	}
	
	private void OnDownloadComplete(string url)
	{
		if (_assetBundleInfo != null)
		{
			// The installed version is saved only after the file has downloaded, so an interrupted
			// download leaves the bundle marked as expired.
			PlayerPrefs.SetInt(_assetBundleInfo.bundleName, _assetBundleInfo.version);
			PlayerPrefs.Save();
		}
		
		if (_successCallback != null && _assetBundleInfo != null)
			_successCallback(_assetBundleInfo);
	}
	
	private void OnDownloadProgressChanged(string url, float progress)
	{
		if (_progressCallback != null)
			_progressCallback(progress);
	}
	
	private void OnDownloadError(FileDownloader.RequestState state)
	{
		// The error is logged and passed on even when no error callback is set.
		Logger.LogError(state.internalException, null);
		
		if (_errorCallback != null)
			_errorCallback(state.internalException);
	}
	

	public GameObject GetObjectInstance( ASSET_BUNDLES bundle, string objectName, GameObject parent )
	{
		GameObject obj = LoadFrom< GameObject > ( bundle, objectName );
		
		// NGUITools.AddChild instantiates the loaded prefab under the parent; the bundle's prefab
		// itself stays untouched.
		if ( obj )
			return NGUITools.AddChild( parent, obj );
			
		return null;
	}

	public T LoadFrom<T>(ASSET_BUNDLES bundle, string objectName) where T: UnityEngine.Object
	{
		AssetBundle ab = GetAssetBundle ( bundle );
		
		if ( ab != null )
		{
			// A missing asset is logged but null is still returned to the caller.
			T returnObject = ab.LoadAsset< T > ( objectName );
			
			if(returnObject == null) {
				Debug.LogError("No Asset : " + objectName);
			}
			return returnObject;
		}
		else {
			Logger.LogError ( "No asset bundles", null );
			return null;
		}		
	}
	
	public T[] LoadAllFrom<T>(ASSET_BUNDLES bundle, string objectName) where T: UnityEngine.Object
	{
		AssetBundle ab = GetAssetBundle ( bundle );
		
		if ( ab != null )
		{
			// Returns the main asset plus its sub-assets, such as every sprite sliced from one
			// texture.
			T[] returnObject = ab.LoadAssetWithSubAssets< T > ( objectName );
			
			if(returnObject == null) 
			{
				Debug.LogError(objectName);
				Debug.LogError(typeof(T));
			}
			return returnObject;
		}
		else {
			Logger.LogError ( "No asset bundles", null );
			return null;
		}		
	}

	/// <summary>
	/// Enum values with no case, such as MANIFEST, OLD_WORLD and WORLD_INVITE, give null.
	/// </summary>
	private string GetAssetBundlePath( ASSET_BUNDLES bundle )
	{
		string path = null;
		
		switch ( bundle )
		{
		case ASSET_BUNDLES.COMMON_PANELS : path = "Common/Panels"; break;
		case ASSET_BUNDLES.COMMON_RANK : path = "Common/RankingObject"; break;
		case ASSET_BUNDLES.WORLD_STAGEINFO : path = "World/StageInfo"; break;
		case ASSET_BUNDLES.WORLD_SHOP : path = "World/Shop"; break;
		case ASSET_BUNDLES.WORLD_RANK : path = "World/Rank"; break;
		case ASSET_BUNDLES.WORLD_SETTING :path = "World/Setting";  break;
		case ASSET_BUNDLES.WORLD_REWARD : path = "World/Reward"; break;
		case ASSET_BUNDLES.WORLD_UI : path = "World/UI"; break;
		case ASSET_BUNDLES.WORLD_BACKGROUND : path = "World/BackgroundImage"; break;
		case ASSET_BUNDLES.WORLD_PET:  path = "World/Pet";  break;
		case ASSET_BUNDLES.WORLD_DAILYMISSION:  path = "World/DailyMission";  break;

		case ASSET_BUNDLES.QUESTWORLD : path = "QuestWorld"; break;
		
		case ASSET_BUNDLES.INGAME_RESULT : path = "Ingame/Result"; break;
		case ASSET_BUNDLES.INGAME_NORMAL : path = "Ingame/Normal"; break;
		case ASSET_BUNDLES.INGAME_BLOCKS : path = "Ingame/Blocks"; break;
		case ASSET_BUNDLES.INGAME_MOLE : path = "Ingame/Mole"; break;
		
		case ASSET_BUNDLES.SOUND : path = "Sound"; break;
		case ASSET_BUNDLES.FRIENDS : path = "Friends"; break;
		case ASSET_BUNDLES.BOSS : path = "Boss"; break;
		case ASSET_BUNDLES.ITEMS : path = "Items"; break;
		case ASSET_BUNDLES.LOADING : path = "Loading"; break;
		case ASSET_BUNDLES.LOADING_TIP : path = "Loading/Tip"; break;
		case ASSET_BUNDLES.TREASURE : path = "Treasure"; break;
		case ASSET_BUNDLES.TUTORIAL : path = "Tutorial"; break;
		case ASSET_BUNDLES.EVENT : path = "Event"; break;
		}
		
		return path;
	}
	
	private string GetAssetBundleExt(System.Type type)
	{
		string ext = null;		

		// Matching is on the exact type, so a subclass not listed here gives null.
		Dictionary <System.Type, string > extDic = new Dictionary<System.Type, string>() 
					{ 	
						{ typeof(GameObject), ".prefab" },
						{ typeof(TextAsset), ".txt" },
						{ typeof(AudioClip), ".mp3" },
						{ typeof(Texture), ".png" },
						{ typeof(Texture2D), ".png" },
						{ typeof(Material), ".mat" },
						{ typeof(Sprite), ".png" }

					};
		
		if ( extDic.ContainsKey( type ) )
			ext = extDic[ type ]; 
		
		return ext;		
	}

	/// <summary>
	/// The name is lowercased and given ".bundle" by GetAssetBundle; failures return null with no
	/// log.
	/// </summary>
	public T LoadFrom<T>( string assetBundleName, string objectName ) where T: UnityEngine.Object
	{
		AssetBundle ab = GetAssetBundle ( assetBundleName );
		
		if ( ab == null )
			return null;

		UnityEngine.Object obj = ab.LoadAsset<T> ( objectName );
		
		return obj as T;
	}
	
    private AssetBundleManifest assetBundleManifest;
    private Dictionary<string, AssetBundle> loadedAssetBundles;
    private Dictionary<string, string[]> bundleDependencies;

    /// <summary>
    /// isManifest skips both the manifest preload and the dependency step, which is how the
    /// manifest bundle itself is loaded without recursion.
    /// </summary>
    private AssetBundle GetAssetBundleInternal ( string bundleName, bool isManifest, bool needDependencies = true )
    {
        AssetBundle ab = null;

        //로딩되어 있으면 풀에서 꺼내기
        if ( loadedAssetBundles.ContainsKey( bundleName ) && loadedAssetBundles[ bundleName ] != null )
        {
            ab = loadedAssetBundles[ bundleName ];
        }
        else
        {
			// Logged as a warning each time a bundle is read from disk instead of from the cache.
			Logger.LogWarning ( bundleName, null );

			//메니페스트 다시 로딩
            if ( assetBundleManifest == null && !isManifest )
            {
				// A null manifest is retried on every cache miss until the "info" bundle loads.
				LoadAssetbundleManifest();
            }

			if ( assetBundleManifest == null && !isManifest )
			{
				Logger.Log( "No AssetBundleManifest.", null );
				return null;
			}

			//로딩되지 않았다면 파일로 불러오기
			string path = Path.Combine(Application.persistentDataPath, ASSET_BUNDLE_PATH + bundleName);
			// LoadFromFile returns null when the file is missing or unreadable, and nothing is
			// cached in that case.
			ab = AssetBundle.LoadFromFile(path);

			if ( ab != null )
			{
				ab.name = bundleName;

				//기존에 없다면 풀에 넣기
				if ( loadedAssetBundles.ContainsKey( bundleName ) )
				{
					loadedAssetBundles[ bundleName ] = ab;
				}
				else
				{
					loadedAssetBundles.Add ( bundleName, ab );
				}
			}
        }

		#region manifest 작업
		// Runs for cached bundles too, but after the first lookup the TryGetValue hit skips all
		// further work.
		if ( ab != null && !isManifest && needDependencies )
        {
			//bundleDependencies 캐싱해서 관리하기
            string[] dependences = null;

			if ( !bundleDependencies.TryGetValue( bundleName, out dependences ) )
			{
				dependences = assetBundleManifest.GetDirectDependencies ( bundleName );

				// A bundle with no dependencies is never cached here, so the manifest is asked
				// again on each load of it.
				if ( dependences.Length > 0 )
				{
					bundleDependencies.Add ( bundleName, dependences );

					foreach ( string dependenceBundle in dependences )
					{
						Logger.LogWarning( bundleName + " <<< " + dependenceBundle, null );
						// Dependencies load with needDependencies false, so only direct
						// dependencies are loaded, not theirs; the manifest gives their names
						// already in cache-key form.
						GetAssetBundleInternal ( dependenceBundle, false, false );
					}
				}
			}
        }
		#endregion

        // Null when the bundle is not cached and its file could not be loaded.
        return ab;
    }

	/// <summary>
	/// Coroutine that preloads every mapped bundle one at a time, yielding on each async load; it
	/// neither looks up dependencies nor sets the manifest field.
	/// </summary>
	public IEnumerator LoadAssetBundlesAsync()
	{
		if ( assetBundlePath != null )
		{
			foreach ( KeyValuePair<ASSET_BUNDLES, string> abp in assetBundlePath )
			{
				//비동기 코드
				string bundleName = abp.Value + ".bundle";
				
				string path = Path.Combine(Application.persistentDataPath, ASSET_BUNDLE_PATH + bundleName);
				
				var req = AssetBundle.LoadFromFileAsync(path);

				//Use yield return
				yield return req;
				
					// A failed load gives a null bundle here, which is logged and left out of the
					// cache.
					AssetBundle ab = req.assetBundle;
					
					if ( ab )
					{
						// Names here are not lowercased; every mapped value is already lowercase,
						// so the keys match those built by GetAssetBundle.
						ab.name = bundleName;
						
						//기존에 없다면 풀에 넣기
						if ( loadedAssetBundles.ContainsKey( bundleName ) )
						{
							loadedAssetBundles[ bundleName ] = ab;
						}
						else
						{
							loadedAssetBundles.Add ( bundleName, ab );
						}

						Logger.LogWarning( "Loaded:" + bundleName, null );
					}
					else
					{
						Debug.LogError("ERROR:" + bundleName);
					}
			}
		}
		
		yield break;
	}

    private AssetBundle GetAssetBundle ( ASSET_BUNDLES bundleType, bool isManifest = false )
    {
		string path = null;

		if ( assetBundlePath.ContainsKey( bundleType ) )
			path = assetBundlePath[ bundleType ];
		
	    // Enum values with no entry in the map, such as LOADING_TIP, end here with null.
	    if ( string.IsNullOrEmpty(path) ) return null;

		path = path.ToLower() + ".bundle";

        return GetAssetBundleInternal ( path, isManifest );
    }
	
	public AssetBundle GetAssetBundle( string bundleName )
	{
		return GetAssetBundleInternal( bundleName.ToLower() + ".bundle", false );
	}

	private void LoadAssetbundleManifest()
	{
		if ( assetBundleManifest != null )
			return;
			
        // Loads "info.bundle" with isManifest set so GetAssetBundleInternal does not call back
        // into this method.
        AssetBundle ab = GetAssetBundle( ASSET_BUNDLES.MANIFEST, true );

        if ( ab == null )
			return;

        // Stays null if the bundle has no asset named "AssetBundleManifest", and later loads then
        // fail with the "No AssetBundleManifest." log.
        assetBundleManifest = ab.LoadAsset < AssetBundleManifest > ( "AssetBundleManifest" );
	}
}
