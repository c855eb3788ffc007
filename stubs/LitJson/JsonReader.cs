// Stands in for LitJson's JsonReader, JsonToken and JsonException: real: the lexing is handed on to Newtonsoft.Json.
using System;
using System.IO;
using NJ = Newtonsoft.Json;

namespace LitJson
{
	public enum JsonToken
	{
		None,
		ObjectStart,
		PropertyName,
		ObjectEnd,
		ArrayStart,
		ArrayEnd,
		Int,
		Long,
		Double,
		String,
		Boolean,
		Null
	}

	public class JsonException : Exception
	{
		public JsonException(string message) : base(message)
		{
		}

		public JsonException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	// Reads JSON text one token at a time: Token says what was read, Value holds its value.
	public class JsonReader
	{
		NJ.JsonTextReader reader;

		public JsonToken Token { get; private set; }
		public object Value { get; private set; }

		public JsonReader(string json) : this(new StringReader(json))
		{
		}

		public JsonReader(TextReader reader)
		{
			this.reader = new NJ.JsonTextReader(reader) { DateParseHandling = NJ.DateParseHandling.None, FloatParseHandling = NJ.FloatParseHandling.Double };
		}

		// Reads the next token; false at the end of the input.
		public bool Read()
		{
			try
			{
				do
				{
					if (!reader.Read())
					{
						Token = JsonToken.None;
						Value = null;
						return false;
					}
				} while (reader.TokenType == NJ.JsonToken.Comment);
			}
			catch (NJ.JsonReaderException e)
			{
				throw new JsonException(e.Message, e);
			}
			Value = reader.Value;
			switch (reader.TokenType)
			{
				case NJ.JsonToken.StartObject: Token = JsonToken.ObjectStart; break;
				case NJ.JsonToken.EndObject: Token = JsonToken.ObjectEnd; break;
				case NJ.JsonToken.StartArray: Token = JsonToken.ArrayStart; break;
				case NJ.JsonToken.EndArray: Token = JsonToken.ArrayEnd; break;
				case NJ.JsonToken.PropertyName: Token = JsonToken.PropertyName; break;
				case NJ.JsonToken.String: Token = JsonToken.String; break;
				case NJ.JsonToken.Boolean: Token = JsonToken.Boolean; break;
				case NJ.JsonToken.Null: Token = JsonToken.Null; break;
				case NJ.JsonToken.Float: Token = JsonToken.Double; break;
				case NJ.JsonToken.Integer:
					long n = Convert.ToInt64(Value);
					Token = n >= int.MinValue && n <= int.MaxValue ? JsonToken.Int : JsonToken.Long;
					Value = Token == JsonToken.Int ? (object)(int)n : n;
					break;
				default: throw new JsonException("Unexpected JSON token " + reader.TokenType);
			}
			return true;
		}
	}
}
