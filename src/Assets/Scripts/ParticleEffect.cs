/*
 * Plays and stops a particle system when its pooled object is activated or deactivated, pauses it
 * with the game, and can recycle it once it stops. Start resolves the components and subscribes
 * the handlers, and Update syncs pause state every frame.
 */
using UnityEngine;

public class ParticleEffect : MonoBehaviour {

	EffectRecycler myRecycler;
	public bool recycleWhenFinished;
	public ParticleSystem particleSystemComp;


	// Use this for initialization
	void Start () {
		myRecycler = GetComponent<EffectRecycler>();
		if ( particleSystemComp == null )
			particleSystemComp = GetComponent<ParticleSystem>();
		
		PooledObjectControllerBehaviour pooledObjectController = GetComponent<PooledObjectControllerBehaviour>();
		// The pool controller may sit on the parent rather than on this object.
		if ( pooledObjectController == null && transform.parent != null )
			pooledObjectController = transform.parent.GetComponent<PooledObjectControllerBehaviour>();
		
		// With no controller, Play and Stop are never driven by activation.
		if ( pooledObjectController == null )
			return;
		
		pooledObjectController.onActivation += onObjectActivated;
		pooledObjectController.onDeactivation += onObjectDeactivated;
	}
	
	void onObjectActivated( PooledObjectControllerBehaviour myself ) {
		particleSystemComp.Play();
	}
	
	void onObjectDeactivated( PooledObjectControllerBehaviour myself ) {
		particleSystemComp.Stop();
	}
	
	// Update is called once per frame
	void Update () {
		if ( GamePlayManager.gamePaused ) {
			if ( !particleSystemComp.isPaused )
				particleSystemComp.Pause();
			return;
		}
		
		// Resumes playback on the first unpaused frame after a game pause.
		if ( particleSystemComp.isPaused )
			particleSystemComp.Play();
		
		// The recycler comes from this same object in Start.
		if ( particleSystemComp.isStopped && recycleWhenFinished ) {
			myRecycler.recycleMe();
		}
	}
}
