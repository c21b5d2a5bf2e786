// Stand-in for the Unity engine (host): SceneManagement.SceneManager and Scene.
using System.Linq;
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name => sceneName;
		public bool IsValid() => sceneName != null;
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		/// <summary>
		/// Always reports LoadSceneMode.Single, however the scene was loaded.
		/// </summary>
		internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

		public static Scene GetActiveScene() => new Scene(EngineHost.currentScene);
		public static Scene GetSceneByName(string name)
			=> name == EngineHost.currentScene || EngineHost.LiveObjects().Any(g => g.sceneName == name) ? new Scene(name) : default;
		public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName, null);
		public static AsyncOperation LoadSceneAsync(string sceneName) => Application.LoadLevelAsync(sceneName);
		public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.transform.root.gameObject.sceneName = scene.name; }
	}
}
