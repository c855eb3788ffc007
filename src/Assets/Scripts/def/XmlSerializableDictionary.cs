using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Custom.Xml.Serialization;

/// <summary>
/// A Dictionary that XmlSerializer can write and read: &lt;item&gt;&lt;key&gt;...&lt;/key&gt;&lt;value&gt;...&lt;/value&gt;&lt;/item&gt; for each
/// pair. Written on its own into a fresh XmlWriter it wraps the items in a &lt;dictionary&gt; element and flushes.
/// A value that is an IXmlDeserializationCallback hears OnXmlDeserialization once it is read.
/// </summary>
public class XmlSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
{
	private static XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
	private static XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

	public XmlSchema GetSchema()
	{
		return null;
	}

	public void ReadXml(XmlReader reader)
	{
		reader.MoveToContent();
		bool empty = reader.IsEmptyElement;
		reader.Read();
		if (empty)
			return;

		reader.MoveToContent();
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");
			reader.ReadStartElement("key");
			TKey key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();
			reader.ReadStartElement("value");
			TValue value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();
			reader.ReadEndElement();
			reader.MoveToContent();

			this[key] = value;
			IXmlDeserializationCallback callback = value as IXmlDeserializationCallback;
			if (callback != null)
				callback.OnXmlDeserialization(this);
		}
		reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
	{
		bool alone = writer.WriteState == WriteState.Start;
		if (alone)
			writer.WriteStartElement("dictionary");

		foreach (KeyValuePair<TKey, TValue> pair in this)
		{
			writer.WriteStartElement("item");
			writer.WriteStartElement("key");
			keySerializer.Serialize(writer, pair.Key);
			writer.WriteEndElement();
			writer.WriteStartElement("value");
			valueSerializer.Serialize(writer, pair.Value);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		if (alone)
		{
			writer.WriteEndElement();
			writer.Flush();
		}
	}
}
