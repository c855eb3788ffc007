using UnityEngine;
using System.Collections.Generic;

// The ambient light and fog of a level: a level names one of the templates; resetAmbient brings back the
// settings the scene started with.
public class AmbientSettingsManager : MonoBehaviour {

	[System.Serializable]
	public class AmbientTemplate
	{
		public string name;
		public Color ambientLight = RenderSettings.ambientLight;
		public bool fog = RenderSettings.fog;
		public Color fogColor = RenderSettings.fogColor;
		public FogMode fogMode = RenderSettings.fogMode;
		public float fogDensity = RenderSettings.fogDensity;
		public float fogStartDistance = RenderSettings.fogStartDistance;
		public float fogEndDistance = RenderSettings.fogEndDistance;
	}

	protected static AmbientSettingsManager _self;
	public static AmbientSettingsManager Self
	{
		get
		{
			if(_self == null)
			{
				_self = FindObjectOfType(typeof(AmbientSettingsManager)) as AmbientSettingsManager;
			}
			return _self;
		}
	}

	public List<AmbientTemplate> templates = new List<AmbientTemplate>();

	// The scene's own settings, as they were when the manager woke.
	AmbientTemplate original;

	void Awake()
	{
		original = new AmbientTemplate();
	}

	// Applies the template of that name, or the scene's own settings when there is none.
	public void setParametersByTemplate(string templateName)
	{
		AmbientTemplate t = templates.Find(x => x.name == templateName);
		if(t == null)
		{
			Debug.LogWarning("Ambient template not found: " + templateName);
			t = original;
		}
		apply(t);
	}

	public void resetAmbient()
	{
		apply(original);
	}

	void apply(AmbientTemplate t)
	{
		RenderSettings.ambientLight = t.ambientLight;
		RenderSettings.fog = t.fog;
		RenderSettings.fogColor = t.fogColor;
		RenderSettings.fogMode = t.fogMode;
		RenderSettings.fogDensity = t.fogDensity;
		RenderSettings.fogStartDistance = t.fogStartDistance;
		RenderSettings.fogEndDistance = t.fogEndDistance;
	}
}
