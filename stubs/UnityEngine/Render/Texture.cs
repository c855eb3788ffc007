// Stands in for Unity's engine (UnityEngine.Texture, Texture2D, RenderTexture, Sprite): plain: a blank
// placeholder that keeps the size and the pixels it is given.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point, Bilinear
	}

	public enum TextureWrapMode
	{
		Repeat
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}

	public partial class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int width;
		public int height;
	}

	public partial class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.RGBA32;
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			// A pixel outside the texture is dropped, whereas Unity clamps or repeats its
			// coordinates according to the wrap mode.
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}

		public void Apply()
		{
		}

		// Nothing is drawn, so there is no screen to read: the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		// Writes the kept pixels as a PNG file's bytes (8-bit RGBA, rows from the top).
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[height * (1 + width * 4)];
			int n = 0;
			for (int y = height - 1; y >= 0; y--)
			{
				raw[n++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw[n++] = c.r; raw[n++] = c.g; raw[n++] = c.b; raw[n++] = c.a;
				}
			}
			System.IO.MemoryStream zipped = new System.IO.MemoryStream();
			using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(zipped, System.IO.Compression.CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);
			System.IO.MemoryStream png = new System.IO.MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(new System.Span<byte>(header, 4, 4), height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", zipped.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(System.IO.Stream png, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < chunk.Length - 4; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(new System.Span<byte>(chunk, chunk.Length - 4, 4), ~crc);
			png.Write(chunk, 0, chunk.Length);
		}

		public bool LoadImage(byte[] data)
		{
			// Nothing is decoded: the call always fails and the size and pixels stay as they were,
			// whereas Unity loads PNG or JPG data, resizes the texture and returns true.
			return false;
		}
	}

	public partial class RenderTexture : Texture
	{
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public partial class Sprite : Object
	{
		public Texture2D texture;
		public Rect textureRect;
	}
}
