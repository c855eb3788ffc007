// Stands in for Unity's engine (UnityEngine.TextAsset): real: the text of a file under Resources/.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] _bytes;
		private string _text;

		// the blank placeholder's (Resources.Blank)
		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			_text = text ?? "";
		}

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		// UTF-8, without a byte order mark.
		public string text { get { return _text ?? (_text = Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF')); } }

		public override string ToString() { return text; }
	}
}
