/*
 * Animates a horizontal sprite sheet by shifting the material's main texture offset one frame
 * width at a time. Update advances one frame whenever more than frameTime has passed on EvilTimer
 * 0, unless the game is paused or manuallySlided is set. At the last frame, cycleType decides
 * whether to wrap, hold or recycle the object. When a pooled-object controller is found on the
 * object or its parent, each reactivation resets the frame to startingfFrame or to a random one.
 */
using UnityEngine;

public class FrameUvSlider : MonoBehaviour {

	public bool recycledByAnotherScript = false;

	public int numberOfFrames; //set this to the number of frames in your sprite sheet

	private float lastFrame = 0;
	public float frameTime;

	private int frame = 0;

	public bool oneShotSlide = false;

	public enum CycleType{
		MustBeFixed,
		Looping,
		OneShotAndRecycle
	}

	public CycleType cycleType;

	public bool manuallySlided = false;


	Material myMaterial=null;

	public bool duplicateMaterial = true;

	float uvShift;
	// Use this for initialization
	void Start () {
		// With 4 frames, uvShift is 0.25, so frame 2 sits at a U offset of 0.5.
		uvShift = 1f/numberOfFrames;

		PooledObjectControllerBehaviour poolMemory = GetComponent<PooledObjectControllerBehaviour>();
		if (poolMemory==null && transform.parent!=null){
			poolMemory = transform.parent.GetComponent<PooledObjectControllerBehaviour>();
		}
		if (poolMemory==null)
			return;
		poolMemory.onActivation += onObjectActivated;

		myRecycler = GetComponent<EffectRecycler>();
	}

	public int startingfFrame=0;
	public bool randomStartingFrame = false;

	void onObjectActivated(PooledObjectControllerBehaviour myself){
		if (randomStartingFrame)
			frame = Random.Range(0, numberOfFrames);
		else
			frame = startingfFrame;

		setFrame(frame);
	}


	EffectRecycler myRecycler;

	// Update is called once per frame
	void Update () {

		if (GamePlayManager.gamePaused || manuallySlided)
			return;

		if ((EvilTimer.time(0) - lastFrame) > frameTime) {
			if ((frame + 1 >= numberOfFrames)){
				switch (cycleType) {
				case CycleType.MustBeFixed:
					if (!oneShotSlide)
						frame = 0;
					break;
				case CycleType.Looping:
					frame=0;
					break;
				case CycleType.OneShotAndRecycle:
					if (!recycledByAnotherScript){
						if (myRecycler!=null)
							myRecycler.recycleMe();
						else
							Debug.LogError(SceneManager.Self.GetRootGameObject(transform).name);
					}
					break;
				}
			}else{
				frame++;
			}


			setFrame(frame);
		}
	
	}

	public void setFrame(int switchToFrame){
		getMaterial();
		myMaterial.SetTextureOffset ("_MainTex", new Vector2(switchToFrame*uvShift, 0));
		lastFrame = EvilTimer.time(0);
	}

	void getMaterial(){
		if (myMaterial == null){
			Renderer rend = GetComponent<Renderer>();

			if (rend){
				// rend.material gives this renderer its own material instance, so changing the
				// offset does not move other objects that share the material.
				if (duplicateMaterial)
					myMaterial = rend.material;
				else
						myMaterial = rend.sharedMaterial;
			}
		}
	}
}
