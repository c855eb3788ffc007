// Stands in for Unity's engine (UnityEngine.Vector4): skeleton, filled in by the maths part of the stand-in.
namespace UnityEngine
{
	public partial struct Vector4
	{
		public float x, y, z, w;
	}
}
