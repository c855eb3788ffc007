// Stands in for Unity's engine (UnityEngine.Object): skeleton, filled in by the core part of the stand-in.
namespace UnityEngine
{
	public partial class Object
	{
		public string name;
	}
}
