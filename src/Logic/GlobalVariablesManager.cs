using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// The logic engine's global variables: LEBProperty values by group and name, shared by every graph (LEVGlobal,
/// LEBSetGlobalVar). A variable asked for is made on the spot. The player's values ride in the profile savegame
/// (save, load(byte[])); the editor keeps sets of them in .gvars files (save(path), load(path)).
/// </summary>
public class GlobalVariablesManager
{
	private static GlobalVariablesManager self;

	public static GlobalVariablesManager Self
	{
		get
		{
			if (self == null)
				self = new GlobalVariablesManager();
			return self;
		}
	}

	private Dictionary<string, Dictionary<string, LEBProperty>> groups = new Dictionary<string, Dictionary<string, LEBProperty>>();

	public List<string> getGroups()
	{
		return new List<string>(groups.Keys);
	}

	public List<string> getVariables(string group)
	{
		Dictionary<string, LEBProperty> variables;
		if (!groups.TryGetValue(group, out variables))
			return new List<string>();
		return new List<string>(variables.Keys);
	}

	public void addGroup(string group)
	{
		if (!groups.ContainsKey(group))
			groups[group] = new Dictionary<string, LEBProperty>();
	}

	public void deleteGroup(string group)
	{
		groups.Remove(group);
	}

	public void deleteProperty(string group, string name)
	{
		if (groups.ContainsKey(group))
			groups[group].Remove(name);
	}

	public LEBProperty getProperty(string group, string name)
	{
		addGroup(group);
		LEBProperty property;
		if (!groups[group].TryGetValue(name, out property))
		{
			property = new LEBProperty(name);
			groups[group][name] = property;
		}
		return property;
	}

	// Keeps the values in the player's profile.
	public void save()
	{
		TorletraProfileSavegame.setGlobalVariables(toBytes());
	}

	public void save(string path)
	{
		File.WriteAllBytes(path, toBytes());
	}

	// The values of a profile; null (a profile without them) starts from none.
	public void load(byte[] data)
	{
		if (data == null)
		{
			groups = new Dictionary<string, Dictionary<string, LEBProperty>>();
			return;
		}
		groups = (Dictionary<string, Dictionary<string, LEBProperty>>)formatter().Deserialize(new MemoryStream(data));
	}

	// The values of a .gvars file at path. (The path comes as an object so that load(null) still means a profile
	// without values.)
	public void load(object path)
	{
		load(File.ReadAllBytes((string)path));
	}

	private byte[] toBytes()
	{
		MemoryStream stream = new MemoryStream();
		formatter().Serialize(stream, groups);
		return stream.ToArray();
	}

	private static BinaryFormatter formatter()
	{
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.Binder = new VersionDeserializationBinder();
		return formatter;
	}
}
