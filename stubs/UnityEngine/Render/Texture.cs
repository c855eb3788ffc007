// Stands in for Unity's engine (UnityEngine.Texture, Texture2D, RenderTexture, Sprite): plain: a blank
// placeholder that keeps the size and the pixels it is given.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point, Bilinear, Trilinear
	}

	public enum TextureWrapMode
	{
		Repeat, Clamp, Mirror, MirrorOnce
	}

	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14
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

		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, width, height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		// The pixels it keeps are the picture: no PNG is encoded, so the bytes are empty and loading them keeps
		// the texture as it is.

		public bool LoadImage(byte[] data)
		{
			return false;
		}
	}

	public partial class RenderTexture : Texture
	{
		public int depth;
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public static RenderTexture GetTemporary(int width, int height, int depth = 0)
		{
			return new RenderTexture(width, height, depth);
		}

		public static void ReleaseTemporary(RenderTexture texture)
		{
		}
	}

	public partial class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Rect textureRect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100f;

		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}
	}
}
