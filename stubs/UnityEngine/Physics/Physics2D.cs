// Stands in for Unity's engine (UnityEngine.Physics2D, Collider2D): plain: the stand-in keeps no 2D shapes, so
// no point query finds one.
namespace UnityEngine
{
	public partial class Collider2D : Behaviour
	{
	}

	public static partial class Physics2D
	{
		public const int DefaultRaycastLayers = -5;

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return null;
		}
	}
}
