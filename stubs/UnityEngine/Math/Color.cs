// Stands in for Unity's engine (UnityEngine.Color): skeleton, filled in by the maths part of the stand-in.
namespace UnityEngine
{
	public partial struct Color
	{
		public float r, g, b, a;
	}
}
