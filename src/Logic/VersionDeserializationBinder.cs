using System;
using System.Reflection;
using System.Runtime.Serialization;

/// <summary>
/// Lets BinaryFormatter read data written by another build of the game: a type is looked up by its name in the
/// game's assembly as it is now, whatever version of it wrote the data; other types where their name says. Only the
/// game's and the engine's own types and plain data (primitives, strings, arrays and the generic collections of these)
/// are read: any other type is refused, as the data may come from a file or a peer that nobody checked.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		Type type = Type.GetType(typeName + ", " + Assembly.GetExecutingAssembly().FullName);
		if (type == null)
			type = Type.GetType(typeName + ", " + assemblyName);
		if (type == null || !isDataType(type))
			throw new SerializationException("Type not allowed in saved data: " + typeName);
		return type;
	}

	private static bool isDataType(Type type)
	{
		if (type.IsArray)
			return isDataType(type.GetElementType());
		if (type.IsGenericType && !Array.TrueForAll(type.GetGenericArguments(), isDataType))
			return false;
		return type.Assembly == Assembly.GetExecutingAssembly() || type.Assembly == typeof(UnityEngine.Vector3).Assembly
			|| type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object)
			|| type.Namespace == "System.Collections.Generic";
	}
}
