// Stands in for Unity's engine (UnityEngine.Events): plain: the game's scripts only name the namespace in a using.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
