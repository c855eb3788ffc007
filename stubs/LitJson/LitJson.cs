// Stands in for the rest of LitJson: only the three types that the first commit's LitJson pieces name, with no
// members, since nothing calls one: JsonWriter (ExporterFunc), IJsonWrapper (WrapperFactory) and JsonData
// (OrderedDictionaryEnumerator).
namespace LitJson
{
	public class JsonWriter
	{
	}

	public interface IJsonWrapper
	{
	}

	public class JsonData
	{
	}
}
