using System;
using System.Reflection;
using System.Runtime.Serialization;

/// <summary>
/// Lets BinaryFormatter read data written by another build of the game: a type is looked up by its name in the
/// game's assembly as it is now, whatever version of it wrote the data; other types where their name says.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		Type type = Type.GetType(typeName + ", " + Assembly.GetExecutingAssembly().FullName);
		if (type == null)
			type = Type.GetType(typeName + ", " + assemblyName);
		return type;
	}
}
