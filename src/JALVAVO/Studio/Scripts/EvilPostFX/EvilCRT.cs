using UnityEngine;

using UnityStandardAssets.ImageEffects;

// The old-screen look of a camera: scanlines, or the aperture grille of a tube, over the picture.
[ExecuteInEditMode]
public class EvilCRT : ImageEffectBase {
	public enum CRTTypeEnum{
			None,
			Scanlines,
			ApertureGrille
		}
	public CRTTypeEnum crtType;
	public float scanlineIntensity = 50f;
	public float scanlineVideoIntensity = 100f;
	public float apertureIntensity = 50f;
	public float apertureVideoIntensity = 100f;

	void Awake() {
		shader = Shader.Find("JALVAVO/CRT");
	}

	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		if(crtType == CRTTypeEnum.None){
			Graphics.Blit (source, destination);
			return;
		}
		// x: the lines' strength, y: the picture's brightness under them, z: the kind of lines
		if(crtType == CRTTypeEnum.Scanlines){
			material.SetVector("_Data1", new Vector4(scanlineIntensity/100.0f, scanlineVideoIntensity/100.0f, (float)crtType, Screen.height));
		}else{
			material.SetVector("_Data1", new Vector4(apertureIntensity/100.0f, apertureVideoIntensity/100.0f, (float)crtType, Screen.width));
		}
		Graphics.Blit (source, destination, material);
	}

	public void setType(CRTTypeEnum _type){
		crtType = _type;
	}

	public void setScanlineParams(float _scanlineIntensity, float _videoIntensity){
		scanlineIntensity = _scanlineIntensity;
		scanlineVideoIntensity = _videoIntensity;
	}

	public void setApertureParams(float _apertureIntensity, float _videoIntensity){
		apertureIntensity = _apertureIntensity;
		apertureVideoIntensity = _videoIntensity;
	}
}
