using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene-wide camera helper reached through S. Initialize must run before the camera is used,
/// because it assigns myCam.
/// </summary>
public class CameraMan : MonoBehaviour {
	// BACKGROUND

	protected static CameraMan _self;

	

	/// <summary>
	/// Empty flag fields act only as section headers in the inspector.
	/// </summary>
	public bool _________SFONDO________;
	
	public float sfondoSpeedScaleHorizontal;
	

	public Transform sfondoObj;

	public  float levelWidth;
	public  float levelHeight;

	public  float sfondoWidth;
    public  float sfondoHeight;

	public float levelStartH;
	public float levelEndH;

	public float levelStartV;

	public float levelEndV;

	public float myvalH;
	public float myvalV;

	public float currentPosH;

    public  float camvalH;

	public float bottom;
	public float top;
	
	// CAMERA
	public bool _________CAMERA________;

	public Vector3 globalOffset;
    public Vector3 runtimeOffset; //this is an additional offset that another script can use to move the camera((passes its value from the camera to the model). for example you can use a raycast to detect an obstacle in the distance, and use the model to move the camera so tha it matches the right position


	public float defaultCameraSize;

    public  float cameraWidthInWorldUnits;
	public  float cameraHeightInWorldUnits;

	// TARGETS
	public bool _________TARGETS________;

	public Transform myMainTarget;  // main target to track   
	
	public float smoothFollowTime;
	public float smoothZoomTime;
	private float savedSmoothZoomTime; //quando passo ad uno zoom piu lento devo salvarmi momentaneamente il tempo dell'eventuale zoom piu veloce in corso..
	public float enemyDistanceToEngageCam;

	public float playerSpeedCameraTime;

	public float playerSpeedMultiplier;

	public float zoomMulEnemies;
	public float zoomMulShops;
	public float shopZoomDistance;

	//DEBUG
	public bool _________DEBUG_________;

	public bool initialized = false;

	bool settingZoom;

	 public float currentZoom; 
	 public float defaultZoom;

	public float wantedZoom;	
	float v=0.0f; 
	
	public bool stopped = false;

	public bool camDebug;
	public bool locatedEnemies=false;
	public bool locatedShops = false;

	public Vector3 targetSpeed = new Vector3(0.0f,0.0f,0.0f);
	public Vector3 currentSpeed = new Vector3(0.0f,0.0f,0.0f);
	
	public Camera myCam;
	
	Vector3 cv = new Vector3(0.0f,0.0f,0.0f);
	Vector3 ve = new Vector3(0.0f,0.0f,0.0f);
	Vector3 vs = new Vector3(0.0f,0.0f,0.0f);
	public float targetSpeedToCameraScale = 1.0f;

	// debug
	public GameObject debugCameraCenter;
	public List<GameObject> debugCameraEnemies;
	public GameObject debugCameraMainTarget;
	public GameObject debugCameraWantedTarget;
	public GameObject debugCameraCurrentEnemyAverage;
	public GameObject debugCameraWantedEnemyAverage;
	
	// current debugging information
	public List<int> targets;
	public Vector3 currentEnemyAverage;
	public Vector3 wantedEnemyAverage;
	


	Vector3 oldTargetPosition;
	float elapsedSpeed;


	// PROPERTIES
	public  static CameraMan S
	{
		get 
		{
			// Looked up lazily on first access. It stays null if no CameraMan exists in the scene.
			if (_self == null)
				_self = (CameraMan)FindObjectOfType(typeof(CameraMan));
			return _self;
		}
	}

	void CalcolaSfondo() { 
		
	}
	
	public void SetCameraSize(float _camerasize) {
	
	}

	// debug method
	GameObject myAddDebugSphere(Transform _parent,Color _color,Vector3 _startPosition,float _scale) {
		// Loads the prefab again on every call.
		GameObject _mydebugSphere=ResourceManager.loadGameObject("DebugSphere");
		GameObject myInstance = Instantiate(_mydebugSphere,_startPosition,Quaternion.identity) as GameObject;
		myInstance.transform.localScale = new Vector3(_scale,_scale,_scale);
		// Scale is set before parenting, so it is a world size. Assigning parent keeps the world
		// position and scale.
		myInstance.transform.parent = _parent;
		// Accessing .material gives this sphere its own material copy, so each sphere can take its
		// own colour.
		myInstance.GetComponent<Renderer>().material.SetColor("_Color",_color);
		return myInstance;
	}
	// INITIALIZE
	public void Initialize(float _zoomTime,float _followTime,float _initialZoom,float _defaultZoom,float _defaultCameraSize) { 
		locatedEnemies=false;
		locatedShops=false;		
		defaultCameraSize = _defaultCameraSize;
		smoothFollowTime=_followTime;
		smoothZoomTime = _zoomTime;
		savedSmoothZoomTime = smoothZoomTime; 
		// Needs a camera tagged MainCamera in the scene, or later calls on myCam throw.
		myCam=Camera.main;
		myCam.transparencySortMode = TransparencySortMode.Orthographic; //attivo l'ordinamento dei sorting layers anche sui trasparenti aggiungendolo in testa
		currentZoom = _initialZoom;
		wantedZoom = _initialZoom;
		defaultZoom = _defaultZoom;
		initialized = true;
		
		if (camDebug) {
			debugCameraCenter=myAddDebugSphere(myCam.transform,Color.yellow,new Vector3(myCam.transform.position.x,myCam.transform.position.y,0.0f),0.1f);
			// A null parent leaves the sphere at the scene root.
			debugCameraWantedTarget=myAddDebugSphere(null,Color.green,new Vector3(0.0f,0.0f,0.0f),0.2f);
			debugCameraCurrentEnemyAverage=myAddDebugSphere(null,Color.cyan,new Vector3(0.0f,0.0f,0.0f),0.4f);
			debugCameraWantedEnemyAverage=myAddDebugSphere(null,Color.red,new Vector3(0.0f,0.0f,0.0f),0.8f);
		} 
		CalcolaSfondo();
	} 

	public void Update() {
		
	}

	//SETZOOM  OK
	public void SetZoom(float _zoom) { 
		wantedZoom = _zoom;
	} 
	// SETMYMAINTARGET   OK
	public void SetMainTargetToFollow(Transform _target) {  
		
		myMainTarget=_target;
		if(_target!=null) { 
			oldTargetPosition = myMainTarget.transform.position;  // serve calcolare la velocita del target
			currentEnemyAverage=myMainTarget.transform.position;
		}
		
		// azzero l'offset
		runtimeOffset=new Vector3(0.0f,0.0f,0.0f);
		
		if (camDebug) {
			// With camDebug on, _target must not be null.
			debugCameraMainTarget=myAddDebugSphere(myMainTarget,Color.blue,new Vector3(myMainTarget.transform.position.x,myMainTarget.transform.position.y,0.0f),0.3f);
		}
	}
	
	public void SetPosition(Vector3 _position) {
		// Only x and y are taken; the camera keeps its own z, so the view distance does not
		// change.
		myCam.transform.position = new Vector3(_position.x, _position.y,myCam.transform.position.z);
	}

	/// <summary>
	/// Unlike the other overload, this one needs a non-null _target, keeps the given offset and
	/// does not reset currentEnemyAverage or add a debug sphere.
	/// </summary>
	public void SetMainTargetToFollow(Transform _target,Vector3 _offset) {  
		myMainTarget=_target;
		runtimeOffset=_offset;
		oldTargetPosition = myMainTarget.transform.position;
	}
    
	public Vector3 ScreenToWorldPoint(Vector3 _screen)
	{
		return myCam.ScreenToWorldPoint(_screen);
	}

	
}
