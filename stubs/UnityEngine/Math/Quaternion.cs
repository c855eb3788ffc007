// Stands in for Unity's engine (UnityEngine.Quaternion): skeleton, filled in by the maths part of the stand-in.
namespace UnityEngine
{
	public partial struct Quaternion
	{
		public float x, y, z, w;
	}
}
