// Stands in for Unity's engine (UnityEngine.Scripting.PreserveAttribute): plain: marks code to keep when stripping.
using System;

namespace UnityEngine.Scripting
{
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public class PreserveAttribute : Attribute
	{
	}
}
