// Stands in for LitJson's JsonData, IJsonWrapper and JsonType: real: a JSON value (object with ordered keys, array,
// string, number or boolean) that reads and writes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace LitJson
{
	public enum JsonType
	{
		None,
		Object,
		Array,
		String,
		Int,
		Long,
		Double,
		Boolean
	}

	// What JsonMapper.ToWrapper fills from JSON text and writes back: a list when an array, an ordered dictionary when an object.
	public interface IJsonWrapper : IList, IOrderedDictionary
	{
		void SetJsonType(JsonType type);
		void SetBoolean(bool value);
		void SetInt(int value);
		void SetLong(long value);
		void SetDouble(double value);
		void SetString(string value);
		void ToJson(JsonWriter writer);
	}

	public class JsonData : IJsonWrapper
	{
		JsonType type;
		internal object value;
		List<JsonData> list;
		List<KeyValuePair<string, JsonData>> properties;

		public JsonData() { }
		public JsonData(bool value) { SetBoolean(value); }
		public JsonData(int value) { SetInt(value); }
		public JsonData(long value) { SetLong(value); }
		public JsonData(double value) { SetDouble(value); }
		public JsonData(string value) { SetString(value); }

		public static implicit operator JsonData(bool value) { return new JsonData(value); }
		public static implicit operator JsonData(int value) { return new JsonData(value); }
		public static implicit operator JsonData(long value) { return new JsonData(value); }
		public static implicit operator JsonData(double value) { return new JsonData(value); }
		public static implicit operator JsonData(string value) { return new JsonData(value); }
		public static explicit operator int(JsonData data) { return Convert.ToInt32(data.Scalar(JsonType.Int)); }

		public bool IsObject { get { return type == JsonType.Object; } }
		public bool IsArray { get { return type == JsonType.Array; } }

		public int Count { get { return IsArray ? list.Count : Properties.Count; } }
		public ICollection<string> Keys { get { return Properties.Select(p => p.Key).ToList(); } }

		public JsonData this[string key]
		{
			get { return Properties.FirstOrDefault(p => p.Key == key).Value; }
			set
			{
				int i = Properties.FindIndex(p => p.Key == key);
				if (i < 0) properties.Add(new KeyValuePair<string, JsonData>(key, value));
				else properties[i] = new KeyValuePair<string, JsonData>(key, value);
			}
		}

		public JsonData this[int index]
		{
			get { return IsArray ? list[index] : Properties[index].Value; }
			set
			{
				if (IsArray) list[index] = value;
				else properties[index] = new KeyValuePair<string, JsonData>(properties[index].Key, value);
			}
		}

		public bool ContainsKey(string key) { return IsObject && properties.Any(p => p.Key == key); }

		public int Add(object value)
		{
			List.Add(ToData(value));
			return list.Count - 1;
		}

		public void SetJsonType(JsonType type)
		{
			if (this.type == type) return;
			this.type = type;
			list = type == JsonType.Array ? new List<JsonData>() : null;
			properties = type == JsonType.Object ? new List<KeyValuePair<string, JsonData>>() : null;
			value = type == JsonType.Boolean ? (object)false : type == JsonType.Int ? (object)0 : type == JsonType.Long ? (object)0L : type == JsonType.Double ? (object)0.0 : null;
		}

		public void SetBoolean(bool value) { SetScalar(JsonType.Boolean, value); }
		public void SetInt(int value) { SetScalar(JsonType.Int, value); }
		public void SetLong(long value) { SetScalar(JsonType.Long, value); }
		public void SetDouble(double value) { SetScalar(JsonType.Double, value); }
		public void SetString(string value) { SetScalar(JsonType.String, value); }

		public string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			ToJson(writer);
			return writer.ToString();
		}

		public void ToJson(JsonWriter writer)
		{
			switch (type)
			{
				case JsonType.Object:
					writer.WriteObjectStart();
					foreach (KeyValuePair<string, JsonData> p in properties)
					{
						writer.WritePropertyName(p.Key);
						JsonMapper.ToJson(p.Value, writer);
					}
					writer.WriteObjectEnd();
					break;
				case JsonType.Array:
					writer.WriteArrayStart();
					foreach (JsonData d in list) JsonMapper.ToJson(d, writer);
					writer.WriteArrayEnd();
					break;
				case JsonType.Boolean: writer.Write((bool)value); break;
				case JsonType.Int: writer.Write((int)value); break;
				case JsonType.Long: writer.Write((long)value); break;
				case JsonType.Double: writer.Write((double)value); break;
				default: writer.Write((string)value); break;
			}
		}

		public override string ToString()
		{
			return IsObject || IsArray ? ToJson() : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		void SetScalar(JsonType type, object value)
		{
			SetJsonType(type);
			this.value = value;
		}

		object Scalar(JsonType wanted)
		{
			if (IsObject || IsArray || (type == JsonType.String) != (wanted == JsonType.String) || (type == JsonType.Boolean) != (wanted == JsonType.Boolean))
				throw new InvalidCastException("JsonData of type " + type + " does not hold a " + wanted);
			return value;
		}

		List<JsonData> List
		{
			get
			{
				SetJsonType(JsonType.Array);
				return list;
			}
		}

		List<KeyValuePair<string, JsonData>> Properties
		{
			get
			{
				SetJsonType(JsonType.Object);
				return properties;
			}
		}

		static JsonData ToData(object value)
		{
			if (value == null || value is JsonData) return (JsonData)value;
			if (value is bool) return (bool)value;
			if (value is int) return (int)value;
			if (value is long) return (long)value;
			if (value is double || value is float) return Convert.ToDouble(value);
			if (value is string) return (string)value;
			throw new ArgumentException("JsonData cannot hold a " + value.GetType());
		}

		// The collection interfaces, as an array (IList) or as an object (IOrderedDictionary).
		bool IList.IsFixedSize { get { return false; } }
		bool IList.IsReadOnly { get { return false; } }
		bool IDictionary.IsFixedSize { get { return false; } }
		bool IDictionary.IsReadOnly { get { return false; } }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }
		ICollection IDictionary.Keys { get { return (ICollection)Keys; } }
		ICollection IDictionary.Values { get { return Properties.Select(p => p.Value).ToList(); } }
		object IList.this[int index] { get { return this[index]; } set { this[index] = ToData(value); } }
		object IOrderedDictionary.this[int index] { get { return this[index]; } set { this[index] = ToData(value); } }
		object IDictionary.this[object key] { get { return this[(string)key]; } set { this[(string)key] = ToData(value); } }
		void IList.Clear() { List.Clear(); }
		void IDictionary.Clear() { Properties.Clear(); }
		bool IList.Contains(object value) { return List.Contains(value); }
		bool IDictionary.Contains(object key) { return ContainsKey((string)key); }
		int IList.IndexOf(object value) { return List.IndexOf(value as JsonData); }
		void IList.Insert(int index, object value) { List.Insert(index, ToData(value)); }
		void IList.Remove(object value) { List.Remove(value as JsonData); }
		void IList.RemoveAt(int index) { List.RemoveAt(index); }
		void IOrderedDictionary.RemoveAt(int index) { Properties.RemoveAt(index); }
		void IOrderedDictionary.Insert(int index, object key, object value) { Properties.Insert(index, new KeyValuePair<string, JsonData>((string)key, ToData(value))); }
		void IDictionary.Add(object key, object value) { this[(string)key] = ToData(value); }
		void IDictionary.Remove(object key) { Properties.RemoveAll(p => p.Key == (string)key); }
		void ICollection.CopyTo(Array array, int index) { (IsArray ? (ICollection)list : Properties.Select(p => p.Value).ToList()).CopyTo(array, index); }
		IDictionaryEnumerator IOrderedDictionary.GetEnumerator() { return new OrderedDictionaryEnumerator(Properties.GetEnumerator()); }
		IDictionaryEnumerator IDictionary.GetEnumerator() { return new OrderedDictionaryEnumerator(Properties.GetEnumerator()); }
		IEnumerator IEnumerable.GetEnumerator() { return IsObject ? new OrderedDictionaryEnumerator(properties.GetEnumerator()) : (IEnumerator)List.GetEnumerator(); }
	}
}
