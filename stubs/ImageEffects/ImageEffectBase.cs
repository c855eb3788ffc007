// Stands in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): plain renderer parts that
// keep their settings; ImageEffectBase hands its subclasses a material made from their shader.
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

		// Nothing is checked or freed here; subclasses may override these messages.
		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}
	}

	public class BlurOptimized : MonoBehaviour
	{
		public int downsample = 1;
		public float blurSize = 3f;
		public int blurIterations = 2;
	}

	public class Fisheye : MonoBehaviour
	{
		public float strengthX = 0.05f;
		public float strengthY = 0.05f;
	}

	public class NoiseAndScratches : MonoBehaviour
	{
		public bool monochrome = true;
		public float grainIntensityMin = 0.1f;
		public float grainIntensityMax = 0.2f;
		public float scratchIntensityMin = 0.05f;
		public float scratchIntensityMax = 0.25f;
	}
}
