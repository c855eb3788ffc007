// Stands in for Unity's engine (UnityEngine.Light, Projector, Font, TextMesh, RenderSettings, QualitySettings,
// Graphics): plain: keeps the state it is given and lights, projects and draws nothing.
namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1, Exponential = 2, ExponentialSquared = 3
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft
	}

	public partial class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public partial class Projector : Behaviour
	{
		public Material material;
		public float orthographicSize = 10f;
	}

	public partial class Font : Object
	{
	}

	public partial class TextMesh : Component
	{
		public string text = "";
	}

	public static partial class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog;
		public static Color fogColor = Color.gray;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogDensity = 0.01f;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
	}

	public static partial class QualitySettings
	{
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 5;

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}

	public static partial class Graphics
	{
		/// <summary>
		/// Both Blit overloads copy nothing into dest, unlike Unity, which renders source into it,
		/// through mat when one is given.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
		{
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0)
		{
		}
	}
}
