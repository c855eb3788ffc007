// Stands in for Unity's engine (UnityEngine.LayerMask): real: a table of the 32 layer names, with Unity's
// built-in layers at their usual indices; any other name takes the first free slot from 8 up when first used.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct LayerMask
	{
		int m_Mask;

		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < 32 ? names[layer] : "";
		}
	}
}
