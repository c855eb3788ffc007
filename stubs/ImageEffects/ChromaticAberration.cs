// Stands in for Colorful's ChromaticAberration image effect: plain: keeps its settings, renders nothing.
using UnityEngine;

namespace Colorful
{
	public class ChromaticAberration : MonoBehaviour
	{
		public float RedRefraction = 1f;
		public float BlueRefraction = 1f;
	}
}
