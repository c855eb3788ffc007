// Stands in for Unity's engine (UnityEngine.SceneManagement): real: a scene load, at the end of the frame,
// destroys every root object not kept by DontDestroyOnLoad and lets Host.sceneBuilder build the new scene.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		static Scene active = new Scene { name = "", buildIndex = 0 };
		static Scene? pending;
		static LoadSceneMode pendingMode;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return active;
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			pending = new Scene { name = sceneName, buildIndex = -1 };
			pendingMode = mode;
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			pending = new Scene { name = sceneBuildIndex.ToString(), buildIndex = sceneBuildIndex };
			pendingMode = mode;
		}

		// Called by the player loop at the end of the frame.
		internal static void LoadPending()
		{
			if (pending == null)
			{
				return;
			}
			Scene scene = pending.Value;
			pending = null;
			if (pendingMode == LoadSceneMode.Single)
			{
				Host.UnloadScene();
				active = scene;
			}
			Host.sceneBuilder?.Invoke(scene.name);
			sceneLoaded?.Invoke(scene, pendingMode);
		}
	}
}
