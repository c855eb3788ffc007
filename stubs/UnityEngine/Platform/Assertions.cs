// Stands in for Unity's engine (UnityEngine.Assertions and UnityEngine.Assertions.Must): plain: the game's scripts
// only name these namespaces in their usings and call nothing in them.
namespace UnityEngine.Assertions
{
	/// <summary>
	/// Has no methods, unlike Unity's Assert.
	/// </summary>
	public static class Assert
	{
	}
}

namespace UnityEngine.Assertions.Must
{
	public static class MustExtensions
	{
	}
}
