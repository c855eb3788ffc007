// The start's boot: does what Unity did when the game was launched. It points the engine at the game's data folder
// (Assets/, holding Resources/ and StreamingAssets/) and opens the boot scene: every prefab in
// Resources/BootScene/ is one of its root objects, made in name order. Another engine scene that the game loads by
// name (SceneManager.LoadScene) is built the same way from Resources/UnityScenes/<name>/, when there is one.
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameHost
{
	public static class Boot
	{
		// The data folder: the first Assets/ holding Resources/ found walking up from the working folder, then from
		// the program's folder.
		public static string FindDataFolder()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string assets = Path.Combine(d.FullName, "Assets");
					if (Directory.Exists(Path.Combine(assets, "Resources")))
					{
						return assets;
					}
				}
			}
			throw new DirectoryNotFoundException("no Assets/Resources/ above " + Directory.GetCurrentDirectory());
		}

		public static void PointAtData(bool editor)
		{
			string assets = FindDataFolder();
			Application.dataPath = assets;
			Resources.root = Path.Combine(assets, "Resources");
			Application.isEditor = editor;
		}

		// The boot scene's objects, with the values the scene gave them.
		public static void OpenBootScene()
		{
			OpenScene("BootScene");
		}

		static void OpenScene(string folder)
		{
			foreach (GameObject prefab in Resources.LoadAll<GameObject>(folder))
			{
				GameObject go = Object.Instantiate(prefab);
				go.name = prefab.name;
			}
		}

		public static void Start(bool editor)
		{
			PointAtData(editor);
			UnityEngine.Host.sceneBuilder = name => OpenScene("UnityScenes/" + name);
			OpenBootScene();
		}
	}
}
