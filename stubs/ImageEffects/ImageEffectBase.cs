// Stands in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): plain renderer parts the
// camera holds; ImageEffectBase hands its subclasses a material made from their shader.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;
		Material made;

		protected Material material
		{
			get
			{
				if (made == null) made = new Material(shader);
				return made;
			}
		}
	}

	public class BlurOptimized : MonoBehaviour
	{
	}

	public class Fisheye : MonoBehaviour
	{
	}

	public class NoiseAndScratches : MonoBehaviour
	{
	}
}
