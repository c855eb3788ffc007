// Stands in for LitJson's JsonWriter: real: writes JSON text, handing the formatting on to Newtonsoft.Json.
using System.IO;
using System.Text;
using NJ = Newtonsoft.Json;

namespace LitJson
{
	public class JsonWriter
	{
		NJ.JsonTextWriter writer;

		public TextWriter TextWriter { get; private set; }

		public JsonWriter() : this(new StringBuilder())
		{
		}

		public JsonWriter(StringBuilder sb) : this(new StringWriter(sb))
		{
		}

		public JsonWriter(TextWriter writer)
		{
			TextWriter = writer;
			this.writer = new NJ.JsonTextWriter(writer);
		}

		public void WriteObjectStart() { writer.WriteStartObject(); }
		public void WriteObjectEnd() { writer.WriteEndObject(); }
		public void WriteArrayStart() { writer.WriteStartArray(); }
		public void WriteArrayEnd() { writer.WriteEndArray(); }
		public void WritePropertyName(string name) { writer.WritePropertyName(name); }
		public void Write(bool value) { writer.WriteValue(value); }
		public void Write(int value) { writer.WriteValue(value); }
		public void Write(long value) { writer.WriteValue(value); }
		public void Write(double value) { writer.WriteValue(value); }
		public void Write(string value) { writer.WriteValue(value); }

		// The text written so far.
		public override string ToString()
		{
			writer.Flush();
			return TextWriter.ToString();
		}
	}
}
