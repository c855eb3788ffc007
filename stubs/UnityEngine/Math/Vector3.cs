// Stands in for Unity's engine (UnityEngine.Vector3): skeleton, filled in by the maths part of the stand-in.
namespace UnityEngine
{
	public partial struct Vector3
	{
		public float x, y, z;
	}
}
