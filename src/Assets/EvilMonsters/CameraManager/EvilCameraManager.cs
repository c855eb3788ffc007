/*
 * Covers the screen with a tinted quad and tweens its alpha to fade the view. The quad hangs just
 * in front of a chosen camera. Initialize builds the quad the first time it is needed, and every
 * public fade method calls it first, so fades work even before Start. curFadeColor is shared:
 * FadeOutColor and SetColor store the tint that a later FadeIn reuses when it is given no color.
 * Fades run as Easing tweens, and the tween is returned so callers can chain callbacks. The three
 * public flags in Update trigger test fades from the inspector.
 */
using UnityEngine;

public class EvilCameraManager : MonoBehaviour {


	protected static EvilCameraManager _self;
	/// <summary>
	/// Lazily finds the scene instance on first access and caches it.
	/// </summary>
	public static EvilCameraManager Self
	{
		get
		{
			if(_self == null)
			{
				_self = FindObjectOfType(typeof(EvilCameraManager)) as EvilCameraManager;
			}
			return _self;
		}
	}

	/// <summary>
	/// Camera whose view the fade quad is built for and attached to; it must be assigned before the
	/// first Initialize.
	/// </summary>
	public Camera fadePlaneCamera;

	GameObject myPlane;
	Material myPlaneMat;
	Renderer myPlaneRenderer;
	bool planeVisible = false;

	/// <summary>
	/// Tint used by the fades; the alpha is supplied per frame by the tween value.
	/// </summary>
	Color curFadeColor;

	Camera myCam;
	void Start () 
	{
		Initialize();
	}

	public bool fadein = false;
	public bool fadeout = false;
	public bool setcolor = false;
    /// <summary>
    /// Each flag fires its action once and then resets itself, so ticking it in the inspector acts
    /// like a button.
    /// </summary>
    void Update () 
	{
		if (fadeout) {
			FadeOutColor (Color.blue, 2, EasingType.Linear);
			fadeout = false;
		}
		if (fadein) {
			FadeIn (2, EasingType.Linear);
			fadein = false;
		}
		if (setcolor) {
			SetColor (Color.red);
			setcolor = false;
		}

    }

	public void Initialize()
	{
		// myCam doubles as the "already built" marker, so the quad is created only once unless
		// CreateFadePlane is called directly.
		if(myCam == null)
		{
			myCam = fadePlaneCamera;
			CreateFadePlane();
		}
	}

	public void CreateFadePlane()
	{
		// Rebuilding first destroys the previous quad and its cloned material so they do not pile
		// up.
		if(myPlaneMat!=null)
		{
			Destroy(myPlaneMat);
		}
		if(myPlane!=null)
		{
			Destroy(myPlane);
		}
		
		myPlane = new GameObject("EvilGuiCameraFadePlane");
		myPlane.layer = GameOptions.evilGuiLayer;
		
		// The arrays have room for three quads, but AddPlane fills only the first quad's 4
		// vertices and 6 indices; the other entries keep their default zero.
		int rectCount = 3;

		Vector3[] newVertices = new Vector3[4*rectCount];
		Vector2[] newUV = new Vector2[4*rectCount];
		int[] newTriangles = new int[6*rectCount];
		
		Mesh mesh = new Mesh();
		// Viewport coordinates -0.1 and 1.1 place the corners 10% beyond each screen edge, at
		// near-clip depth, so the quad fully covers the view.
		Vector3 _BL = myCam.ViewportToWorldPoint(new Vector3(-0.1f,-0.1f,myCam.nearClipPlane));
		Vector3 _BR = myCam.ViewportToWorldPoint(new Vector3(1.1f,-0.1f,myCam.nearClipPlane));
		Vector3 _TL = myCam.ViewportToWorldPoint(new Vector3(-0.1f, 1.1f, myCam.nearClipPlane));
		Vector3 _TR = myCam.ViewportToWorldPoint(new Vector3(1.1f, 1.1f, myCam.nearClipPlane));
		

		AddPlane(newVertices, newTriangles, newUV, _BL, _BR, _TL, _TR);
		
		mesh.vertices = newVertices;
		mesh.uv = newUV;
		mesh.triangles = newTriangles;
		
		mesh.RecalculateNormals();
		
		// Parenting to the camera keeps the quad in front of it as the camera moves.
		myPlane.transform.parent = myCam.transform;
		
		myPlane.AddComponent<MeshFilter>();
		MeshFilter mf = myPlane.GetComponent<MeshFilter>();
		mf.mesh = mesh;
		
		myPlaneRenderer = myPlane.AddComponent<MeshRenderer>();
		myPlaneRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		myPlaneRenderer.receiveShadows = false;
		
		// Cloning the loaded material means colour changes affect only this quad, not the shared
		// asset.
		Material fadePlaneMat = (Material)Resources.Load("DistributionPlaneMat", typeof(Material));
		myPlaneMat = Instantiate(fadePlaneMat) as Material;
		myPlaneMat.SetColor("_Color", new Color(1,1,1,0));
		// The quad starts hidden and fully transparent white.
		myPlaneRenderer.enabled = false;
		
		myPlane.GetComponent<MeshRenderer>().material = myPlaneMat;
	}

	void AddPlane(Vector3[] newVertices, int[] newTriangles, Vector2[] newUV,
	              Vector3 _BL, Vector3 _BR, Vector3 _TL, Vector3 _TR)
	{
		int startIndex = 0;
		int startTriangleIndex = 0;
		int startUVIndex = 0;
		
		// The vertex order is TL=0, BL=1, TR=2, BR=3, which the triangle indices below rely on.
		newVertices[startIndex] = _TL;
		startIndex = startIndex + 1;
		newVertices[startIndex] = _BL;
		startIndex = startIndex + 1;
		newVertices[startIndex] = _TR;
		startIndex = startIndex + 1;
		newVertices[startIndex] = _BR;
		startIndex = startIndex + 1;
		
		// The quad is drawn as the triangles (TL, TR, BR) and (TL, BR, BL).
		newTriangles[startTriangleIndex] = 0;
		startTriangleIndex = startTriangleIndex + 1;
		newTriangles[startTriangleIndex] = 2;
		startTriangleIndex = startTriangleIndex + 1;
		newTriangles[startTriangleIndex] = 3;
		startTriangleIndex = startTriangleIndex + 1;
		
		newTriangles[startTriangleIndex] = 0;
		startTriangleIndex = startTriangleIndex + 1;
		newTriangles[startTriangleIndex] = 3;
		startTriangleIndex = startTriangleIndex + 1;
		newTriangles[startTriangleIndex] = 1;
		startTriangleIndex = startTriangleIndex + 1;
		
		newUV[startUVIndex] = new Vector2(0,0);
		startUVIndex = startUVIndex + 1;
		newUV[startUVIndex] = new Vector2(1,0);
		startUVIndex = startUVIndex + 1;
		newUV[startUVIndex] = new Vector2(0,1);
		startUVIndex = startUVIndex + 1;
		newUV[startUVIndex] = new Vector2(1,1);
		startUVIndex = startUVIndex + 1;
	}

	/// <summary>
	/// Raises alpha from 0 to 1 over _time seconds. The renderer is left enabled at the end, so the
	/// screen stays covered until FadeIn or another call hides it.
	/// </summary>
	public Easing FadeOutColor (Color _col,float _time,EasingType _easingType)
	{
		Initialize();
		
		return Easing.easeFloat(0,1,_time,_easingType, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(delegate (Easing es, float val) 
		{
			myPlaneMat.SetColor("_Color",new Color(curFadeColor.r,curFadeColor.g,curFadeColor.b,val));
		}).setOnEasingStart(delegate (Easing es) 
		{
			// The tint is stored when the tween actually starts, with zero alpha, so the first
			// frame is transparent.
			curFadeColor = new Color(_col.r,_col.g,_col.b,0);
			myPlaneRenderer.enabled = true;
			myPlaneMat.SetColor("_Color",curFadeColor);
		});

	}

	/// <summary>
	/// Shows the tint fully opaque immediately and stores it for a later FadeIn.
	/// </summary>
	public void SetColor (Color _col)
	{
		Initialize();
		curFadeColor = new Color(_col.r,_col.g,_col.b,1);
		myPlaneMat.SetColor("_Color",curFadeColor);
		myPlaneRenderer.enabled = true;

	}

	/// <summary>
	/// The most recent GUI-effect tween; starting a new one clears the previous one, so only one
	/// runs at a time.
	/// </summary>
	Easing guiEasing = null;
	public Easing FadeInGuiEffect (float _time,bool _menuAudioEffect)
	{
		if(guiEasing != null)
		{
			guiEasing.clear();
		}
		
		Initialize();
		
		// The progress callback sets nothing here; the tween only supplies timing, and callers
		// attach behaviour to the returned Easing.
		guiEasing = Easing.easeFloat(1,0,_time,EasingType.Linear, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(delegate (Easing es, float val) 
		{
		});
		return guiEasing;
	}
	
	public Easing FadeOutGuiEffect (float _time,bool _menuAudioEffect)
	{
		if(guiEasing != null)
		{
			guiEasing.clear();
		}
		
		Initialize();
		
		guiEasing = Easing.easeFloat(0,1,_time,EasingType.Linear, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(delegate (Easing es, float val) 
		{
		}).setOnEasingStart(delegate (Easing es) 
		{
		});
		
		return guiEasing;
	}
	
	
	
	//*************************************************************//
	//************ CAMERA_FADE_IN SCREEN FADE EFFECTS *************//
    //*************************************************************//
    //assign a color and function to the color is working
	public Easing FadeIn (float _time,EasingType _easingType = EasingType.BackInCubic,Color? color = null)
	{
        // Without a color argument, the tint from the last FadeOutColor or SetColor is used;
        // before either call it is the default Color with every channel 0.
        if (color!=null)
        {
            curFadeColor = (Color)color;
        }
		Initialize();
		myPlaneRenderer.enabled = true;
		// Lowers alpha from 1 to 0 and hides the renderer on completion, so the quad stops drawing
		// once the screen is clear.
		return Easing.easeFloat(1,0,_time,_easingType, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(delegate (Easing es, float val) 
		{
			myPlaneMat.SetColor("_Color",new Color(curFadeColor.r,curFadeColor.g,curFadeColor.b,val));
		}).setOnEasingComplete(delegate (Easing es) 
		{
			myPlaneRenderer.enabled = false;
		});
	}
}
