/*
 * Configures post effects on a given camera through one scene-wide instance. Each setter looks up
 * the matching effect component on the camera, adds it if absent, and forwards the call, so a
 * camera holds at most one component per effect and repeated calls reuse it.
 */
using UnityEngine;

public class EvilPostEffectsManager : MonoBehaviour {
	protected static EvilPostEffectsManager _self;
	/// <summary>
	/// Searches the scene only while the cached reference is null, which includes after the cached
	/// object is destroyed. It returns null when no instance exists.
	/// </summary>
	public static EvilPostEffectsManager Self {
		get {
			if(_self == null){
				_self = GameObject.FindObjectOfType(typeof(EvilPostEffectsManager)) as EvilPostEffectsManager;
			}
			return _self;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	public void setColorReductionEffect(Camera _camera, float _colorReductionType){
	}
		
		
	/// <summary>
	/// The type change loads its texture immediately and is applied to the material on the camera's
	/// next rendered frame.
	/// </summary>
	public void setDitheringType(Camera _camera, EvilDithering.DitherTypeEnum _ditherType){
		EvilDithering evilDithering = _camera.GetComponent<EvilDithering>();
		
    	if (evilDithering == null){
        	evilDithering = _camera.gameObject.AddComponent<EvilDithering>();
		}
		evilDithering.setType(_ditherType);
	}
	
	/// <summary>
	/// On a camera without the component, this adds one whose type is still None, so the image
	/// passes through unchanged until setDitheringType is called.
	/// </summary>
	public void setDitheringParams(Camera _camera, float _videoIntensity, float _contrast, float _bw2Color, float _grain){
		EvilDithering evilDithering = _camera.GetComponent<EvilDithering>();
		
    	if (evilDithering == null){
        	evilDithering = _camera.gameObject.AddComponent<EvilDithering>();
		}
		evilDithering.setParams(_videoIntensity, _contrast, _bw2Color, _grain);
	}
	
	
	
	/// <summary>
	/// Same find-or-add pattern as the dithering setters, here for EvilCRT.
	/// </summary>
	public void setCRTEffect(Camera _camera, EvilCRT.CRTTypeEnum _crtType){
		EvilCRT evilCRT = _camera.GetComponent<EvilCRT>();

		if (evilCRT == null){
			evilCRT = _camera.gameObject.AddComponent<EvilCRT>();
		}
		evilCRT.setType (_crtType);

	}
	
	public void setCRTScanlineParams(Camera _camera, float _scanlineIntensity, float _videoIntensity){
		EvilCRT evilCRT = _camera.GetComponent<EvilCRT>();

		if (evilCRT == null){
			evilCRT = _camera.gameObject.AddComponent<EvilCRT>();
		}

		evilCRT.setScanlineParams (_scanlineIntensity, _videoIntensity);
	}
	
	public void setApertureParams(Camera _camera, float _apertureIntensity, float _videoIntensity){
		EvilCRT evilCRT = _camera.GetComponent<EvilCRT>();

		if (evilCRT == null){
			evilCRT = _camera.gameObject.AddComponent<EvilCRT>();
		}

		evilCRT.setApertureParams (_apertureIntensity, _videoIntensity);	
	}
	
	
	/// <summary>
	/// Same find-or-add pattern, here for EvilColorReduction.
	/// </summary>
	public void setColorReductionType(Camera _camera, EvilColorReduction.ColorReductionTypeEnum _type){
		EvilColorReduction evilColorReduction = _camera.GetComponent<EvilColorReduction>();
		
    	if (evilColorReduction == null){
        	evilColorReduction = _camera.gameObject.AddComponent<EvilColorReduction>();
		}
		evilColorReduction.setType(_type);
	}

}
