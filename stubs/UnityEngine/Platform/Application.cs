// Stands in for Unity's engine (UnityEngine.Application, SystemLanguage): real folders on this machine; the host may
// set dataPath, persistentDataPath, isEditor; Quit records the request for the host to stop.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		private static string _dataPath, _persistentDataPath;

		// The folder holding Resources/ (Unity's Assets folder); the working folder when there is none.
		public static string dataPath
		{
			get { return _dataPath ?? (Resources.root != null ? Path.GetDirectoryName(Resources.root) : Directory.GetCurrentDirectory()); }
			set { _dataPath = value; }
		}

		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

		// $SCM_DATA, else a folder under the user's local data; made on first use.
		public static string persistentDataPath
		{
			get
			{
				if (_persistentDataPath == null)
				{
					_persistentDataPath = Environment.GetEnvironmentVariable("SCM_DATA");
					if (string.IsNullOrEmpty(_persistentDataPath))
						_persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName);
					Directory.CreateDirectory(_persistentDataPath);
				}
				return _persistentDataPath;
			}
			set { _persistentDataPath = value; }
		}

		public static bool isEditor { get; set; }
		public static bool isPlaying { get; } = true;

		public static bool runInBackground { get; set; }
		public static string productName { get; } = "SuperCaneMagicZERO";
		public static string companyName { get; } = "SuperCaneMagic";

		public static SystemLanguage systemLanguage { get; } = LanguageOf(CultureInfo.CurrentUICulture);

		private static SystemLanguage LanguageOf(CultureInfo culture)
		{
			SystemLanguage language;
			if (culture.Name.StartsWith("zh"))
				return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
			return Enum.TryParse(culture.EnglishName.Split(' ')[0], out language) ? language : SystemLanguage.English;
		}

		// Set once Quit was called; the host stops its frame loop.
		public static bool quitRequested { get; private set; }

		public static void Quit()
		{
			quitRequested = true;
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}
