// Stands in for Unity's engine (UnityEngine.Vector2): skeleton, filled in by the maths part of the stand-in.
namespace UnityEngine
{
	public partial struct Vector2
	{
		public float x, y;
	}
}
