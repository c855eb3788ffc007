using UnityEngine;

using UnityStandardAssets.ImageEffects;

// Cuts a camera's picture down to few colours: each channel is rounded to a number of levels.
[ExecuteInEditMode]
public class EvilColorReduction : ImageEffectBase {
	/// <summary>
	/// The name gives the colours in all, which is the levels per channel cubed (16 cubed is 4096).
	/// The levels come from the position in this list, so the order must not change.
	/// </summary>
	public enum ColorReductionTypeEnum{
			None,
			Colors4096,
			Colors512,
			Colors64,
			Colors8
		}
	public ColorReductionTypeEnum reductionType;

	void Awake() {
		shader = Shader.Find("JALVAVO/ColorReduction");
	}

	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		if(reductionType == ColorReductionTypeEnum.None){
			Graphics.Blit (source, destination);
			return;
		}
		// levels per channel: 16, 8, 4, 2
		material.SetFloat("_Levels", Mathf.Pow(2, 5 - (int)reductionType));
		Graphics.Blit (source, destination, material);
	}

	public void setType(ColorReductionTypeEnum _type){
		reductionType = _type;
	}
}
