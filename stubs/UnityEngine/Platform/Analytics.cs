// Stands in for Unity's engine (UnityEngine.Analytics): plain: the game's scripts only name the namespace in a using.
namespace UnityEngine.Analytics
{
	/// <summary>
	/// Has no members, unlike Unity's Analytics class.
	/// </summary>
	public static class Analytics
	{
	}
}
