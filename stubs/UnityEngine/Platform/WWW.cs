// Stands in for Unity's engine (UnityEngine.WWW): real for file:// addresses (the file is read); there is no
// network, so any other address answers at once with an error. A coroutine may yield it (it is done at once).
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IEnumerator
	{
		byte[] bytes;
		public string error { get; private set; }

		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		public WWW(string url)
		{
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
			}
			else
				error = "Cannot connect to destination host: no network";
			if (bytes == null)
				bytes = new byte[0];
		}

		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return false; }
		void IEnumerator.Reset() { }
	}
}
