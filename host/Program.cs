// The start: `dotnet run --project host [-- --editor]` boots the game as Unity did and runs frames with commands
// from stdin (`help` lists them) until the game quits or the input ends. `--import-catalog LANGUAGE` instead
// rebuilds Assets/StreamingAssets/Languages/LANGUAGE.lang from the `key,value` lines of LANGUAGE.csv beside it.
using System;
using System.IO;
using UnityEngine;

namespace GameHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int import = Array.IndexOf(args, "--import-catalog");
			if (import >= 0)
			{
				return ImportCatalog(args[import + 1]);
			}
			Boot.Start(Array.IndexOf(args, "--editor") >= 0);
			if (Array.IndexOf(args, "--demo") >= 0)
			{
				GameOptions.Self.demoMode = true;
			}
			UnityEngine.Host.RunFrame();
			PrintLog();
			string line;
			while (!Application.quitRequested && (line = System.Console.ReadLine()) != null)
			{
				bool goOn = Commands.Run(line, System.Console.Out);
				PrintLog();
				if (!goOn)
				{
					break;
				}
			}
			return 0;
		}

		// The console's new lines, as the game's log.
		static void PrintLog()
		{
			foreach (string logLine in Screen.NewLogLines())
			{
				System.Console.WriteLine("console: " + logLine);
			}
		}

		// The catalog through the game's own CatalogManager.import, which saves it; prefs go to a scratch folder.
		static int ImportCatalog(string language)
		{
			Boot.PointAtData(true);
			Application.persistentDataPath = Directory.CreateTempSubdirectory("scm-catalog").FullName;
			string folder = Application.streamingAssetsPath + "/Languages/";
			if (!File.Exists(folder + language + ".lang"))
			{
				File.WriteAllBytes(folder + language + ".lang", new byte[0]);
			}
			CatalogManager.loadCatalog(language);
			CatalogManager.import(folder + language + ".csv");
			System.Console.WriteLine("wrote " + folder + language + ".lang");
			return 0;
		}
	}
}
