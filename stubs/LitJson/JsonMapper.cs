// Stands in for LitJson's JsonMapper: real: writes objects as JSON (public fields and read-write properties,
// lists, arrays, dictionaries) and reads JSON into JsonData, any IJsonWrapper, or objects of a given type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace LitJson
{
	public class JsonMapper
	{
		static Dictionary<Type, ExporterFunc> exporters = new Dictionary<Type, ExporterFunc>();
		static Dictionary<Type, Dictionary<Type, ImporterFunc>> importers = new Dictionary<Type, Dictionary<Type, ImporterFunc>>();
		static Dictionary<Type, List<PropertyMetadata>> members = new Dictionary<Type, List<PropertyMetadata>>();

		public static void RegisterExporter<T>(ExporterFunc<T> exporter)
		{
			exporters[typeof(T)] = (obj, writer) => exporter((T)obj, writer);
		}

		public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
		{
			if (!importers.ContainsKey(typeof(TJson))) importers[typeof(TJson)] = new Dictionary<Type, ImporterFunc>();
			importers[typeof(TJson)][typeof(TValue)] = input => importer((TJson)input);
		}

		public static string ToJson(object obj)
		{
			JsonWriter writer = new JsonWriter();
			ToJson(obj, writer);
			return writer.ToString();
		}

		public static void ToJson(object obj, JsonWriter writer)
		{
			if (obj == null) { writer.Write((string)null); return; }
			Type t = obj.GetType();
			if (exporters.ContainsKey(t)) { exporters[t](obj, writer); return; }
			if (obj is IJsonWrapper) { ((IJsonWrapper)obj).ToJson(writer); return; }
			if (obj is string || obj is char) { writer.Write(obj.ToString()); return; }
			if (obj is bool) { writer.Write((bool)obj); return; }
			if (obj is int || t.IsEnum) { writer.Write(Convert.ToInt32(obj)); return; }
			if (obj is float || obj is double || obj is decimal) { writer.Write(Convert.ToDouble(obj)); return; }
			if (t.IsPrimitive) { writer.Write(Convert.ToInt64(obj)); return; }
			if (obj is IDictionary)
			{
				writer.WriteObjectStart();
				foreach (DictionaryEntry e in (IDictionary)obj)
				{
					writer.WritePropertyName(e.Key.ToString());
					ToJson(e.Value, writer);
				}
				writer.WriteObjectEnd();
				return;
			}
			if (obj is IEnumerable)
			{
				writer.WriteArrayStart();
				foreach (object o in (IEnumerable)obj) ToJson(o, writer);
				writer.WriteArrayEnd();
				return;
			}
			writer.WriteObjectStart();
			foreach (PropertyMetadata m in Members(t))
			{
				writer.WritePropertyName(m.Info.Name);
				ToJson(m.IsField ? ((FieldInfo)m.Info).GetValue(obj) : ((PropertyInfo)m.Info).GetValue(obj, null), writer);
			}
			writer.WriteObjectEnd();
		}

		public static JsonData ToObject(string json)
		{
			return (JsonData)ToWrapper(() => new JsonData(), json);
		}

		public static T ToObject<T>(string json)
		{
			return (T)ToObject(json, typeof(T));
		}

		public static object ToObject(string json, Type type)
		{
			return ToType(ToObject(json), type);
		}

		public static IJsonWrapper ToWrapper(WrapperFactory factory, string json)
		{
			JsonReader reader = new JsonReader(json);
			if (!reader.Read()) throw new JsonException("No JSON value in the input");
			return ReadValue(factory, reader);
		}

		// The value that starts at the reader's current token; null for a JSON null.
		static IJsonWrapper ReadValue(WrapperFactory factory, JsonReader reader)
		{
			if (reader.Token == JsonToken.Null) return null;
			IJsonWrapper w = factory();
			switch (reader.Token)
			{
				case JsonToken.ArrayStart:
					w.SetJsonType(JsonType.Array);
					while (Next(reader) != JsonToken.ArrayEnd) w.Add(ReadValue(factory, reader));
					break;
				case JsonToken.ObjectStart:
					w.SetJsonType(JsonType.Object);
					while (Next(reader) != JsonToken.ObjectEnd)
					{
						string key = (string)reader.Value;
						Next(reader);
						((IDictionary)w)[key] = ReadValue(factory, reader);
					}
					break;
				case JsonToken.String: w.SetString((string)reader.Value); break;
				case JsonToken.Boolean: w.SetBoolean((bool)reader.Value); break;
				case JsonToken.Int: w.SetInt((int)reader.Value); break;
				case JsonToken.Long: w.SetLong((long)reader.Value); break;
				case JsonToken.Double: w.SetDouble((double)reader.Value); break;
				default: throw new JsonException("Unexpected " + reader.Token + " in JSON");
			}
			return w;
		}

		static JsonToken Next(JsonReader reader)
		{
			if (!reader.Read()) throw new JsonException("JSON input ends too early");
			return reader.Token;
		}

		// The JsonData as an object of type t: arrays become arrays or lists, objects dictionaries or the type's
		// fields and properties by name (keys it lacks are skipped), scalars are converted.
		static object ToType(JsonData data, Type t)
		{
			if (data == null)
			{
				if (t.IsValueType && Nullable.GetUnderlyingType(t) == null) throw new JsonException("Cannot read null as " + t);
				return null;
			}
			if (t == typeof(JsonData) || t == typeof(object) || t == typeof(IJsonWrapper)) return data;
			t = Nullable.GetUnderlyingType(t) ?? t;
			if (data.IsArray)
			{
				Type element = t.IsArray ? t.GetElementType() : (t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object));
				IList items = t.IsArray ? Array.CreateInstance(element, data.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < data.Count; i++)
				{
					if (t.IsArray) items[i] = ToType(data[i], element);
					else items.Add(ToType(data[i], element));
				}
				return items;
			}
			if (data.IsObject)
			{
				object obj = Activator.CreateInstance(t, true);
				if (obj is IDictionary)
				{
					Type[] kv = t.IsGenericType ? t.GetGenericArguments() : new Type[] { typeof(string), typeof(object) };
					foreach (string key in data.Keys) ((IDictionary)obj)[ToScalar(key, kv[0])] = ToType(data[key], kv[1]);
					return obj;
				}
				foreach (PropertyMetadata m in Members(t))
				{
					if (!data.ContainsKey(m.Info.Name)) continue;
					object v = ToType(data[m.Info.Name], m.Type);
					if (m.IsField) ((FieldInfo)m.Info).SetValue(obj, v);
					else ((PropertyInfo)m.Info).SetValue(obj, v, null);
				}
				return obj;
			}
			return ToScalar(data.value, t);
		}

		static object ToScalar(object value, Type t)
		{
			Type from = value.GetType();
			if (importers.ContainsKey(from) && importers[from].ContainsKey(t)) return importers[from][t](value);
			if (t.IsInstanceOfType(value)) return value;
			if (t.IsEnum) return value is string ? Enum.Parse(t, (string)value) : Enum.ToObject(t, value);
			try
			{
				return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				throw new JsonException("Cannot read " + from + " as " + t, e);
			}
		}

		// The public fields and the public read-write properties of a type, in declaration order.
		static List<PropertyMetadata> Members(Type t)
		{
			List<PropertyMetadata> list;
			if (members.TryGetValue(t, out list)) return list;
			list = new List<PropertyMetadata>();
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
				list.Add(new PropertyMetadata { Info = f, IsField = true, Type = f.FieldType });
			foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
					list.Add(new PropertyMetadata { Info = p, IsField = false, Type = p.PropertyType });
			members[t] = list;
			return list;
		}
	}
}
