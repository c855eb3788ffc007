/*
 * Applies a dithering image effect to a camera's rendered frame, using a pattern texture that
 * depends on the selected dither type and the "JALVAVO/Dithering" shader. Each frame,
 * OnRenderImage checks for a type change or a screen resolution change. When a dirty flag or
 * forceParametersUpdate is set, it sends the texture and the packed parameter vectors to the
 * material, then blits. setType loads the pattern from Resources, and setParams marks the data
 * dirty, so either change reaches the shader on the next rendered frame.
 */
using UnityEngine;

using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class EvilDithering : ImageEffectBase {
	public enum DitherTypeEnum{
			None,
			PerceptualPattern,
			SelectivePattern,
			SelectiveNoise,
			Hatch8bit,
			Hatch1bit
		}
	public DitherTypeEnum ditherType;
	public string ________________________________________PARAMS;
	public Texture2D ditheringTex;
	public float videoIntensity;
	public float contrast = 100f;
	public float bw2color;
	public float grain = 1f;
	public float widthCorrection;
	public bool forceParametersUpdate;
	
	Vector4 data1;
	Vector4 data2;
	
	bool changedTexture;
	bool changedData;
	
	int oldSW;
	int oldSH;
	
	DitherTypeEnum oldDitherType;
	
	void Awake() {
		shader = Shader.Find("JALVAVO/Dithering");
		
		changedData = true;
		changedTexture = true;
	}
	
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// oldDitherType starts at None, so a non-None type set in the inspector loads its texture
		// on the first rendered frame.
		if(oldDitherType != ditherType){
			setType(ditherType);
			changedTexture = true;
			changedData = true;
			oldDitherType = ditherType;
		}
		
		if(changedTexture || forceParametersUpdate){
			material.SetTexture("_DiTex0", ditheringTex);
			changedTexture = false;
		}
		
		if(Screen.width != oldSW || Screen.height != oldSH){
			oldSW = Screen.width;
			oldSH = Screen.height;
			changedData = true;
		}
		
		if(changedData || forceParametersUpdate){
			// A grain of zero or less is written back as 1, which keeps the divisions below
			// finite.
			if(grain <= 0){
				grain = 1.0f;
			}
			// With a width of 1920, grain 2 and widthCorrection 1, x becomes 960.
			data1.x = Screen.width/grain * widthCorrection;
			data1.y = Screen.height/grain;
			data1.z = videoIntensity/100.0f;
			
			data2.y = bw2color;
			
			data2.z = contrast/100.0f;
			
			material.SetVector("_Data1", data1);
			material.SetVector("_Data2", data2);
			
			changedData = false;
		}
		
		
		// None bypasses the material and copies the frame unchanged.
		if(ditherType == DitherTypeEnum.None){
			Graphics.Blit (source, destination);	
		}else{
			Graphics.Blit (source, destination, material);	
		}
	}
	
	
		public void setZeroEffect(){
		}
	
	public void setType(DitherTypeEnum _type){
		ditherType = _type;
		string path = string.Empty;
		
		switch(_type){
			case DitherTypeEnum.None:
				setZeroEffect();
				break;
			case DitherTypeEnum.PerceptualPattern:
				path = "Grad8_Perceptual_Pattern";
				break;
			case DitherTypeEnum.SelectivePattern:
				path = "Grad8_Selective_Pattern";
				break;
			case DitherTypeEnum.SelectiveNoise:
				path = "Grad8_Selective_Noise";
				break;
			case DitherTypeEnum.Hatch8bit:
				path = "Grad8BW_hatch";
				break;
			case DitherTypeEnum.Hatch1bit:
				path = "Grad8BW_hatchbw";
				break;
		}
		// None leaves the path empty, so the previously loaded texture stays assigned.
		if(path != string.Empty){
			ditheringTex = Resources.Load(path) as Texture2D;
			changedTexture = true;
		}
	}
	
	/// <summary>
	/// Values are stored unscaled; OnRenderImage divides intensity and contrast by 100 and clamps
	/// grain.
	/// </summary>
	public void setParams(float _videoIntensity, float _contrast, float _bw2Color, float _grain){
		changedData = true;
		
		videoIntensity = _videoIntensity;
		contrast = _contrast;
		bw2color = _bw2Color;
		grain = _grain;
	}
	
}
