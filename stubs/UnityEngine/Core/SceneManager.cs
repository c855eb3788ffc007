// Stands in for Unity's engine (UnityEngine.SceneManagement): real: a scene load, at the end of the frame,
// destroys every root object not kept by DontDestroyOnLoad and lets Host.sceneBuilder build the new scene.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public static class SceneManager
	{
		static string pending;
		static LoadSceneMode pendingMode;

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			pending = sceneName;
			pendingMode = mode;
		}

		// Called by the player loop at the end of the frame.
		internal static void LoadPending()
		{
			if (pending == null)
			{
				return;
			}
			string scene = pending;
			pending = null;
			if (pendingMode == LoadSceneMode.Single)
			{
				Host.UnloadScene();
			}
			Host.sceneBuilder?.Invoke(scene);
		}
	}
}
