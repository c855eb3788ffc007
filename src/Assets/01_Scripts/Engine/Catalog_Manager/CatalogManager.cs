using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Rewired;
using UnityEngine;

/// <summary>
/// Catalog Manager is a key-value pair object that is used as a manager to hold all the text that could appear in the game during its execution.
/// This manager has the capability to be used to support many languages by the use of language catalogue files.
/// Each catalogue holds all key-value pair (text tokens with their respective text entry) that are used in the game in its respective language.
/// Catalog Manager has a singleton that can be accessed by calling CatalogManager.Self
///
/// It also features a conversion engine that allows the display of controls represented by text inside a LanguageText component.
/// This is done by adding tokens to the left side of the token that relate to the respective Key on the Game's input system.
/// For example, adding [interact] in a dialog entry will display the currently mapped input button for action Pickup.
/// This pattern is also used in some dialog go to text that feature control messages (GUIInteractDisplay)
/// </summary>
public class CatalogManager
{
	public delegate void OnLanguageSwap(string newLanguage);
	#region private fields
	protected static CatalogManager _self;
	protected static Dictionary<string, string> _catalog;
	private static string _currentLanguage;
	public static string[] languages;
	#endregion

	public static OnLanguageSwap onLanguageSwap;

	public static string error;

	/// <value>If true, conversion tables are built before retrieving a translated message from the game, from an input device buttons.
	/// if false, conversion tables are built when the conversionTablesAreDirty flag is set to true, which casuses the method buildControlsConversionTables() to rebuild the control tables used to retrieve a translated message from the game, from an input device buttons. </value>
	public static bool conversionTablesAreDirty = true;

	#region Singleton Pattern
	/// <value>Singleton accessor. Returns the CatalogManager instance, creates and returns a new instance if the class has not yet been instanciated.</value>
	public static CatalogManager Self
	{
		// Instance creation is lazy and not locked. All catalog data is static; the instance
		// exists only to serve the indexers.
		get
		{
			if (_self == null)
				_self = new CatalogManager();
			return _self;
		}
	}
	#endregion

	/// <value>returns the currently loaded CatalogManager language as a string.</value>
	public static string currentLanguage
	{
		get
		{
			return _currentLanguage;
		}
	}

	/// <summary>
	/// inits the Catalog Manager by creating a static object catalog, a collection of key-value pairs that can be loaded with data coming from a catalog files.
	/// </summary>
	public static void init()
	{
		if (_catalog == null)
		{
			_catalog = new Dictionary<string, string>();
		}
		else
		{
			_catalog.Clear();
		}

		// GetFiles throws DirectoryNotFoundException if the Languages folder is missing. languages
		// holds file names without the .lang extension.
		DirectoryInfo directory = new DirectoryInfo(Application.streamingAssetsPath + "/Languages/");
		FileInfo[] files = directory.GetFiles("*.lang");
		List<string> fileList = new List<string>();
		foreach (FileInfo fi in files)
		{
			fileList.Add(Path.GetFileNameWithoutExtension(fi.Name));

		}

		CatalogManager.languages = fileList.ToArray();
	}


	/// <summary>
	/// Loads the current Language Catalogue from StreamingAssets/Languages
	/// Current language is taken from the saved preference, otherwise from the system's language or GameOptions. If the file is not found, the fallback language is used.
	/// </summary>
	public static void loadCurrentLanguageCatalog()
	{
		CatalogManager.init();
		// A saved preference takes priority over both the system language and GameOptions. Only an
		// empty preference falls through to them.
		if (String.IsNullOrEmpty(EvilPlayerPrefs.GetString("Language")))
		{
			if (GameOptions.Self.useSystemLanguage)
			{
				// The SystemLanguage enum name must match a .lang file name, otherwise loadCatalog
				// uses the fallback.
				CatalogManager.loadCatalog(Application.systemLanguage.ToString());
			}
			else
			{
				CatalogManager.loadCatalog(GameOptions.Self.gameLanguage.ToString());
			}
		}
		else
		{
			CatalogManager.loadCatalog(EvilPlayerPrefs.GetString("Language"));
		}
	}

	/// <summary>
	/// Picks the language, saves it to the "Language" preference and loads its file. If no file
	/// exists for the requested language, the fallback language is stored instead, so later starts
	/// load the fallback directly.
	/// </summary>
	public static void loadCatalog(string language)
	{

		if (File.Exists(Application.streamingAssetsPath + "/Languages/" + language + ".lang"))
		{
			CatalogManager._currentLanguage = language;
		}
		else
		{
			CatalogManager._currentLanguage = GameOptions.Self.fallbackLanguage.ToString();
		}

		EvilPlayerPrefs.SetString("Language", _currentLanguage);
		// Clears the catalog before loading. If load then fails, the catalog stays empty and get()
		// returns every key unchanged.
		CatalogManager.init();
		EvilLogger.log("Loading catalogs for: " + CatalogManager._currentLanguage);
		CatalogManager.load(CatalogManager._currentLanguage);
	}

	public string[] getKeys()
	{
		List<string> keys = new List<string>(_catalog.Keys);
		return keys.ToArray();
	}

	/// <summary>
	/// Adds a key-value pair to the loaded catalogue using the string entry key as a key, assigns entry value to the new key's value.
	/// </summary>
	/// <param name="key">Token to be added to the CatalogMaanger</param>
	public static void addKey(string key)
	{
		// Stores the key as its own value until modifyValue sets the text. Throws
		// ArgumentException if the key already exists. Every edit rewrites the whole
		// current-language file.
		_catalog.Add(key, key);
		CatalogManager.save();
	}

	/// <summary>
	/// Deletes a key-value pair given a key value.
	/// </summary>
	/// <param name="key">key to delete</param>
	public static void deleteKey(string key)
	{
		_catalog.Remove(key);
		CatalogManager.save();
	}

	/// <summary>
	/// Modifies the value of an existing key-value pair given by its key.
	/// </summary>
	/// <param name="key">key to update</param>
	/// <param name="value">value for the key to store</param>
	public static void modifyValue(string key, string value)
	{
		_catalog[key] = value;
		CatalogManager.save();
	}

	private static void save()
	{
		// FileMode.Create truncates the file, so the file always holds exactly the in-memory
		// catalog for _currentLanguage.
		Stream catalogFileStream = File.Open(Application.streamingAssetsPath + "/Languages/" + _currentLanguage + ".lang", FileMode.Create);

		BinaryFormatter bf = new BinaryFormatter();
		bf.Binder = new VersionDeserializationBinder();
		bf.Serialize(catalogFileStream, _catalog);

		catalogFileStream.Close();
	}

	private static void load(string languageToLoad)
	{
		Stream catalogFileStream = null;
		try
		{
			catalogFileStream = File.Open(Application.streamingAssetsPath + "/Languages/" + languageToLoad + ".lang", FileMode.Open, FileAccess.Read);

			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new VersionDeserializationBinder();
			// Replaces the dictionary instance rather than filling the cleared one. Code holding
			// the previous dictionary will not see the new language.
			CatalogManager._catalog = (Dictionary<string, string>)bf.Deserialize(catalogFileStream);

			catalogFileStream.Close();

			// Listeners are told only when the file deserialized without error. A failed load
			// leaves the error in the static error field and raises no event.
			if (onLanguageSwap != null)
				onLanguageSwap(languageToLoad);

		}
		catch (Exception e)
		{
			error = "CatalogManager - Could not load current language: " + languageToLoad + "\n" + e.ToString();
			Debug.LogWarning("CatalogManager - Could not load current language: " + languageToLoad + "\n" + e.ToString());

			if (catalogFileStream != null)
				catalogFileStream.Close();
		}
	}

	/// <summary>
	/// Checks if the current CatalogManager has a temporary record for a specific key.
	/// </summary>
	/// <param name="key">key to look for on the current CatalogManager</param>
	/// <returns>True if the key is found, False if it is not</returns>
	public static bool containKey(string key)
	{
		return _catalog.ContainsKey(key);
	}

	/// <summary>
	/// Exports the current CatalogManager onto a temporary custom file format that resembles a two-column csv.
	/// </summary>
	/// <param name="filename">complete path and filename to save the file</param>
	public static void export(string filename)
	{
		Stream tempCatalogfileStream = File.Open(filename, FileMode.Create);
		StreamWriter sWriter = new StreamWriter(tempCatalogfileStream);
		foreach (var keyValuePair in _catalog)
		{
			// Newlines become <br> so each entry fits on one line. import turns every <br> back
			// into a newline, including any that was literal text.
			sWriter.WriteLine(keyValuePair.Key + "," + keyValuePair.Value.Replace("\n", "<br>"));
		}
		sWriter.Close();
	}

	/// <summary>
	/// Imports a catalog from a previously exported catalog as a  temporary custom file format
	/// </summary>
	/// <param name="filename">complete path and filename to import the catalog from</param>
	public static void import(string filename)
	{
		Stream tempCatalogfileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
		StreamReader sReader = new StreamReader(tempCatalogfileStream);
		_catalog.Clear();

		while (!sReader.EndOfStream)
		{
			string item = sReader.ReadLine();
			// Splits at the first comma only, so values may contain commas but keys must not.
			int commaIndex = item.IndexOf(',');
			// Lines with no comma, or a key shorter than two characters, are skipped.
			if (commaIndex > 1)
			{
				// Dictionary.Add throws on a duplicate key. The catalog has already been cleared,
				// so a duplicate leaves it partly filled and not saved.
				_catalog.Add(item.Substring(0, commaIndex), item.Substring(commaIndex + 1).Replace("<br>", "\n"));
			}
		}
		sReader.Close();
		CatalogManager.save();
	}

	private enum ConversionType
	{
		PC,
		XBOX,
		PS

	};

	public enum ConversionTable
	{
		General,
		Mixed,
		Keyboard,
		Controller
	}

	private enum ControlsShown
	{
		Both,
		Controller,
		Keyboard
	}

	/// <summary>
	/// Builds the controls conversion tables using the keys and text entries on the catalog as reference, and replacing parts of the string using the key tokens on both ends (left and right)
	/// </summary>
	private static void buildControlsConversionTables()
	{
		CatalogManager.ControlsShown controlsShown;

		// Console builds always show controller bindings, whatever devices the players use.
		switch (GameOptions.Self.getBuildPlatform())
		{
			case GameOptions.BuildPlatform.XBOXONE:
				controlsShown = ControlsShown.Controller;
				break;
			case GameOptions.BuildPlatform.PS4:
				controlsShown = ControlsShown.Controller;
				break;
			default:
				bool containsKeyboard = false;
				bool containsController = false;


				// With no players yet on PC, both bindings are shown, since it is not yet known
				// which device will be used.
				if (GamePlayManager.Self.playingPlayers.Count == 0)
				{
					controlsShown = ControlsShown.Both;
					break;
				}

				foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
				{
					if (player.controllerType == ControllerType.Keyboard)
					{
						containsKeyboard = true;
					}
					else
					{
						containsController = true;
					}
				}
				// Any player on a non-keyboard controller counts as controller. Keyboard plus
				// controller players shows both bindings.
				if (containsKeyboard && containsController)
				{
					controlsShown = ControlsShown.Both;
				}
				else if (containsController)
				{
					controlsShown = ControlsShown.Controller;
				}
				else
				{
					controlsShown = ControlsShown.Keyboard;
				}
				break;

		}


		// Each row is {token, replacement}. Mixed rows read "controller/keyboard"; for example,
		// controller binding X and keyboard binding Y give "X/Y". Adding a token means growing the
		// first dimension of this array.
		_mixedConversionTable = new string[14, 2];

		_mixedConversionTable[0, 0] = "[menuAuxiliary]";
		_mixedConversionTable[0, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Menu Auxiliary", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Menu Auxiliary", Pole.Positive);

		_mixedConversionTable[1, 0] = "[menuConfirm]";
		_mixedConversionTable[1, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Confirm", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Confirm", Pole.Positive);

		_mixedConversionTable[2, 0] = "[interact]";
		_mixedConversionTable[2, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Pickup", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Pickup", Pole.Positive);

		_mixedConversionTable[3, 0] = "[attack]";
		_mixedConversionTable[3, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Strike", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Strike", Pole.Positive);

		_mixedConversionTable[4, 0] = "[inventory]";
		_mixedConversionTable[4, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Open Inventory", Pole.Positive);

		_mixedConversionTable[5, 0] = "[inventoryDrop]";
		_mixedConversionTable[5, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Drop Item", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Drop Item", Pole.Positive);

		_mixedConversionTable[6, 0] = "[special]";
		_mixedConversionTable[6, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Special Ability", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Special Ability", Pole.Positive);

		_mixedConversionTable[7, 0] = "[map]";
		_mixedConversionTable[7, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Open Map", Pole.Positive);

		_mixedConversionTable[8, 0] = "[aim]";
		_mixedConversionTable[8, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Aim Horizontal", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Throw", Pole.Positive);

		_mixedConversionTable[9, 0] = "[prevPage]";
		_mixedConversionTable[9, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Menu Pages Left", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Menu Pages Left", Pole.Positive);

		_mixedConversionTable[10, 0] = "[nextPage]";
		_mixedConversionTable[10, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Menu Pages Right", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Menu Pages Right", Pole.Positive);

		_mixedConversionTable[11, 0] = "[drag]";
		// Throws KeyNotFoundException if the loaded catalog has no "DRAG" entry. The text is fixed
		// at build time, so a language swap keeps the old text until the tables are rebuilt.
		_mixedConversionTable[11, 1] = _catalog["DRAG"];

		_mixedConversionTable[12, 0] = "[beliefs]";
		_mixedConversionTable[12, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Open Beliefs", Pole.Positive);

		_mixedConversionTable[13, 0] = "[journal]";
		_mixedConversionTable[13, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive) + "/" + ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Open Journal", Pole.Positive);

		_keyboardConversionTable = new string[14, 2];

		_keyboardConversionTable[0, 0] = "[menuAuxiliary]";
		_keyboardConversionTable[0, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Menu Auxiliary", Pole.Positive);

		_keyboardConversionTable[1, 0] = "[menuConfirm]";
		_keyboardConversionTable[1, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Confirm", Pole.Positive);

		_keyboardConversionTable[2, 0] = "[interact]";
		_keyboardConversionTable[2, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Pickup", Pole.Positive);

		_keyboardConversionTable[3, 0] = "[attack]";
		_keyboardConversionTable[3, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Strike", Pole.Positive);

		_keyboardConversionTable[4, 0] = "[inventory]";
		_keyboardConversionTable[4, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Open Inventory", Pole.Positive);

		_keyboardConversionTable[5, 0] = "[inventoryDrop]";
		_keyboardConversionTable[5, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Drop Item", Pole.Positive);

		_keyboardConversionTable[6, 0] = "[special]";
		_keyboardConversionTable[6, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Special Ability", Pole.Positive);

		_keyboardConversionTable[7, 0] = "[map]";
		_keyboardConversionTable[7, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Open Map", Pole.Positive);

		_keyboardConversionTable[8, 0] = "[aim]";
		_keyboardConversionTable[8, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Throw", Pole.Positive);

		_keyboardConversionTable[9, 0] = "[prevPage]";
		_keyboardConversionTable[9, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Menu Pages Left", Pole.Positive);

		_keyboardConversionTable[10, 0] = "[nextPage]";
		_keyboardConversionTable[10, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Menu Pages Right", Pole.Positive);

		_keyboardConversionTable[11, 0] = "[drag]";
		_keyboardConversionTable[11, 1] = _catalog["DRAG"];

		_keyboardConversionTable[12, 0] = "[beliefs]";
		_keyboardConversionTable[12, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Open Beliefs", Pole.Positive);

		_keyboardConversionTable[13, 0] = "[journal]";
		_keyboardConversionTable[13, 1] = ControlsMenuGuiRewired.getKeyboardKeyStringForAction("Open Journal", Pole.Positive);

		// Only this table has [cmap], [prevInterface] and [nextInterface]. With the keyboard or
		// mixed table those tokens stay as literal text.
		_controllerConversionTable = new string[16, 2];

		_controllerConversionTable[0, 0] = "[menuAuxiliary]";
		_controllerConversionTable[0, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Menu Auxiliary", Pole.Positive);

		_controllerConversionTable[1, 0] = "[menuConfirm]";
		_controllerConversionTable[1, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Confirm", Pole.Positive);

		_controllerConversionTable[2, 0] = "[interact]";
		_controllerConversionTable[2, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Pickup", Pole.Positive);

		_controllerConversionTable[3, 0] = "[attack]";
		_controllerConversionTable[3, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Strike", Pole.Positive);

		_controllerConversionTable[4, 0] = "[inventory]";
		_controllerConversionTable[4, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive);

		_controllerConversionTable[5, 0] = "[inventoryDrop]";
		_controllerConversionTable[5, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Drop Item", Pole.Positive);

		_controllerConversionTable[6, 0] = "[special]";
		_controllerConversionTable[6, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Special Ability", Pole.Positive);

		_controllerConversionTable[7, 0] = "[map]";
		_controllerConversionTable[7, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive);

		_controllerConversionTable[8, 0] = "[cmap]";
		_controllerConversionTable[8, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive);

		_controllerConversionTable[9, 0] = "[aim]";
		_controllerConversionTable[9, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Aim Horizontal", Pole.Positive);

		_controllerConversionTable[10, 0] = "[prevPage]";
		_controllerConversionTable[10, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Menu Pages Left", Pole.Positive);

		_controllerConversionTable[11, 0] = "[nextPage]";
		_controllerConversionTable[11, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Menu Pages Right", Pole.Positive);

		_controllerConversionTable[12, 0] = "[prevInterface]";
		_controllerConversionTable[12, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Menu Interfaces Left", Pole.Positive);

		_controllerConversionTable[13, 0] = "[nextInterface]";
		_controllerConversionTable[13, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Menu Interfaces Right", Pole.Positive);

		_controllerConversionTable[14, 0] = "[beliefs]";
		_controllerConversionTable[14, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive);

		_controllerConversionTable[15, 0] = "[journal]";
		_controllerConversionTable[15, 1] = ControlsMenuGuiRewired.getControllerKeyStringForAction("Open Interface", Pole.Positive);

		switch (controlsShown)
		{
			//Mixed conversion table
			case ControlsShown.Both:
				CatalogManager._generalConversionTable = _mixedConversionTable;
				break;
			//Keyboard conversion table
			case ControlsShown.Keyboard:
				CatalogManager._generalConversionTable = _keyboardConversionTable;
				break;
			//Controller conversion table
			case ControlsShown.Controller:
				CatalogManager._generalConversionTable = _controllerConversionTable;
				break;
		}
	}

	/// <summary>
	/// contains the conversion table chosen for the controls currently in use.
	/// </summary>
	private static string[,] _generalConversionTable;

	/// <value>Returns the general conversion table, if the conversion tables are dirty, rebuild them before sending the table.</value>
	public static string[,] generalConversionTable
	{
		get
		{
			if (conversionTablesAreDirty)
			{
				buildControlsConversionTables();
				conversionTablesAreDirty = false;
			}
			return _generalConversionTable;
		}
	}

	/// <summary>
	/// contains a keyboard control conversion table.
	/// </summary>
	private static string[,] _keyboardConversionTable;

	/// <value>Returns the keyboard only conversion table, if the conversion tables are dirty, rebuild them before sending the table.</value>
	public static string[,] keyboardConversionTable
	{
		get
		{
			if (conversionTablesAreDirty)
			{
				buildControlsConversionTables();
				conversionTablesAreDirty = false;
			}
			return _keyboardConversionTable;
		}
	}


	/// <summary>
	/// contains a controller only control conversion table.
	/// </summary>
	private static string[,] _controllerConversionTable;

	/// <value>Returns the controller only conversion table, if the conversion tables are dirty, rebuild them before sending the table.</value>
	public static string[,] controllerConversionTable
	{
		get
		{
			if (conversionTablesAreDirty)
			{
				buildControlsConversionTables();
				conversionTablesAreDirty = false;
			}
			return _controllerConversionTable;
		}
	}

	/// <summary>
	/// contains a mixed control conversion table for keyboard and controller.
	/// </summary>
	private static string[,] _mixedConversionTable;

	/// <value>Returns the mixed control conversion table. If the conversion tables are dirty, rebuild them before sending the table.</value>
	public static string[,] mixedConversionTable
	{
		get
		{
			if (conversionTablesAreDirty)
			{
				buildControlsConversionTables();
				conversionTablesAreDirty = false;
			}
			return _mixedConversionTable;
		}
	}

	public static string get(string key)
	{
		if (_catalog.ContainsKey(key))

		{
			string entry = _catalog[key];
			string[,] table = CatalogManager.generalConversionTable;

			// Tokens are replaced in row order and every occurrence is replaced. A replacement
			// that itself contains a later token would be replaced again.
			for (int i = 0; i < table.GetLength(0); i = i + 1)
				entry = entry.Replace(table[i, 0], table[i, 1]);

			CatalogManager.globalGameConversions(ref entry);

			return entry;

		}
		else
		{
			// A missing key returns the key itself, so untranslated tokens show on screen instead
			// of throwing.
			return key;
		}
	}

	/// <summary>
	/// Same as get(key) but uses the requested table instead of the one chosen for the current
	/// players.
	/// </summary>
	public static string get(string key, ConversionTable conversionTable)
	{
		if (_catalog.ContainsKey(key))

		{
			string entry = _catalog[key];
			string[,] table = CatalogManager.getConversionTabe(conversionTable);

			for (int i = 0; i < table.GetLength(0); i = i + 1)
				entry = entry.Replace(table[i, 0], table[i, 1]);

			// Engine values are substituted after control tokens, so a [RespecCost] produced by a
			// control replacement would still be converted.
			CatalogManager.globalGameConversions(ref entry);

			return entry;

		}
		else
		{
			return key;
		}

	}


	public string this[string key]
	{
		get
		{
			return get(key);
		}
		set
		{
			// Unlike modifyValue, this setter does not write the file. The change stays in memory
			// until another call saves.
			_catalog[key] = value;
		}
	}

	public string this[string key, ConversionTable conversionTable]
	{
		get
		{
			return get(key, conversionTable);
		}
	}

	public string this[string key, GamePlayManager.PlayerEntity playerEntity]
	{
		get
		{
			// Any controller type other than Keyboard uses the controller table.
			if (playerEntity.controllerType == ControllerType.Keyboard)
				return get(key, ConversionTable.Keyboard);

			return get(key, ConversionTable.Controller);

		}

	}

	public static string[,] getConversionTabe(ConversionTable conversionTable)
	{

		switch (conversionTable)
		{
			case ConversionTable.Mixed:
				return CatalogManager.mixedConversionTable;
			case ConversionTable.Keyboard:
				return CatalogManager.keyboardConversionTable;
			case ConversionTable.Controller:
				return CatalogManager.controllerConversionTable;
			// General and any unlisted value return the table chosen for the current players.
			default:
				return CatalogManager.generalConversionTable;
		}
	}

	/// <summary>
	/// Localization entries that include tokens from the game engine, such as player names, dynamic game data, etc.
	/// This function handles that conversion .
	/// </summary>
	/// <param name="entry">reference string that will update the possible internal tokens found on the entry.</param>
	private static void globalGameConversions(ref string entry)
	{
		//[RespecCost] is replaced by the price to respec the belief tree
		entry = entry.Replace("[RespecCost]", NumberPrefixCorrector.fixValue(BeliefTreeManager.getRespecCost(), 2));
	}
}
