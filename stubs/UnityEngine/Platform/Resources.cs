// Stands in for Unity's engine (UnityEngine.Resources, ResourceRequest): real: reads the game's Resources/ folder.
// A text file loads as a TextAsset; art (any other file) as a blank placeholder of the asked type (or of the type its
// extension names when none is asked), named after the file. A `.prefab` file loads as an asset GameObject (see
// Prefab.cs), or its root's component when a component type is asked.
// Paths are Unity's: relative to Resources/, without extension, any case. The same file gives the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		private static string _root;
		private static bool searched;
		private static Dictionary<string, List<string>> index;
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		private static readonly HashSet<string> textExtensions = new HashSet<string>
		{
			".txt", ".xml", ".json", ".lua", ".csv", ".bytes", ".html", ".htm", ".yaml", ".fnt", ".md"
		};

		// The engine type an art file stands for when Load asks for no type.
		private static readonly Dictionary<string, string> artTypes = new Dictionary<string, string>
		{
			{ ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".jpeg", "Texture2D" }, { ".tga", "Texture2D" },
			{ ".psd", "Texture2D" }, { ".bmp", "Texture2D" }, { ".gif", "Texture2D" }, { ".tif", "Texture2D" },
			{ ".exr", "Texture2D" }, { ".mat", "Material" }, { ".wav", "AudioClip" }, { ".ogg", "AudioClip" },
			{ ".mp3", "AudioClip" }, { ".aif", "AudioClip" }, { ".guiskin", "GUISkin" }, { ".shader", "Shader" },
			{ ".anim", "AnimationClip" }, { ".ttf", "Font" }, { ".otf", "Font" }, { ".fontsettings", "Font" }
		};

		// The Resources folder itself. Set by the host; else the first Resources/ (or Assets/Resources/) found walking
		// up from the working folder, then from the program's folder.
		public static string root
		{
			get
			{
				if (!searched)
				{
					searched = true;
					_root = Find(Directory.GetCurrentDirectory()) ?? Find(AppContext.BaseDirectory);
				}
				return _root;
			}
			set
			{
				_root = value;
				searched = true;
				index = null;
				loaded.Clear();
			}
		}

		private static string Find(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
				foreach (string found in new[] { Path.Combine(d.FullName, "Resources"), Path.Combine(d.FullName, "Assets", "Resources") })
					if (Directory.Exists(found))
						return found;
			return null;
		}

		private static string Key(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/').ToLowerInvariant();
		}

		// Asset path (lowercase, no extension) -> its files.
		private static Dictionary<string, List<string>> Index
		{
			get
			{
				if (index != null)
					return index;
				index = new Dictionary<string, List<string>>();
				if (root != null && Directory.Exists(root))
					foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
					{
						if (file.EndsWith(".meta"))
							continue;
						string rel = Path.GetRelativePath(root, file);
						string key = Key(Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)));
						List<string> files;
						if (!index.TryGetValue(key, out files))
							index[key] = files = new List<string>();
						files.Add(file);
					}
				return index;
			}
		}

		private static Object LoadFile(string file, Type type)
		{
			Object o;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".prefab")
			{
				if (!loaded.TryGetValue(file, out o))
					loaded[file] = o = Prefab.Read(file);
				return type.IsInstanceOfType(o) ? o : typeof(Component).IsAssignableFrom(type) ? ((GameObject)o).GetComponent(type) : null;
			}
			if (loaded.TryGetValue(file, out o))
				return type.IsInstanceOfType(o) ? o : null;
			Type made;
			if (textExtensions.Contains(ext))
				made = typeof(TextAsset);
			else
			{
				string artName;
				Type art = artTypes.TryGetValue(ext, out artName) ? typeof(Object).Assembly.GetType("UnityEngine." + artName) : null;
				made = art != null && type.IsAssignableFrom(art) ? art : type;
				if (made == typeof(Object) || made == typeof(TextAsset) || made.IsAbstract
					|| typeof(GameObject).IsAssignableFrom(made) || typeof(Component).IsAssignableFrom(made))
					return null;
			}
			if (!type.IsAssignableFrom(made))
				return null;
			o = made == typeof(TextAsset) ? new TextAsset(File.ReadAllBytes(file)) : Blank(made);
			o.name = Path.GetFileNameWithoutExtension(file);
			loaded[file] = o;
			return o;
		}

		// A placeholder of the type: its parameterless constructor, else its shortest one (a copy constructor last) with
		// blank arguments, numbers 1 (a texture is 1x1).
		internal static Object Blank(Type type)
		{
			ConstructorInfo ctor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.OrderBy(c => c.GetParameters().Length).ThenBy(c => c.GetParameters().Any(p => p.ParameterType == type) ? 1 : 0).First();
			object[] args = ctor.GetParameters().Select(p => p.ParameterType.IsPrimitive && p.ParameterType != typeof(bool)
				? Convert.ChangeType(1, p.ParameterType) : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
			return (Object)ctor.Invoke(args);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			List<string> files;
			if (Index.TryGetValue(Key(path), out files))
				foreach (string file in files)
				{
					Object o = LoadFile(file, systemTypeInstance);
					if (o != null)
						return o;
				}
			return null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// Every asset of the type in the folder and the folders below it, in path order.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string folder = Key(path);
			List<Object> result = new List<Object>();
			foreach (KeyValuePair<string, List<string>> entry in Index.OrderBy(e => e.Key, StringComparer.Ordinal))
				if (folder.Length == 0 || entry.Key.StartsWith(folder + "/"))
					foreach (string file in entry.Value)
					{
						Object o = LoadFile(file, systemTypeInstance);
						if (o != null)
							result.Add(o);
					}
			return result.ToArray();
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest();
			request.asset = Load(path, type);
			request.Complete();
			return request;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in loaded.Where(kv => kv.Value == (object)assetToUnload).ToList())
				loaded.Remove(kv.Key);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}
}
