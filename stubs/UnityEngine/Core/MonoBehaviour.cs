// Stands in for Unity's engine (UnityEngine.MonoBehaviour): skeleton, filled in by the core part of the stand-in.
namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
	}
}
