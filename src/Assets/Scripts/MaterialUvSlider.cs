/*
 * Scrolls the main texture of one named material on this renderer by a constant UV speed on each
 * unpaused frame. Awake swaps the matching shared material for a private copy and records its
 * starting offset. If the object is pooled, each reactivation snaps the offset back to that start.
 * setNewSliderMaterial puts a newly instantiated resource material in that slot and restarts from
 * its offset.
 */
using UnityEngine;

public class MaterialUvSlider : MonoBehaviour {

	public string 	materialName;
	public Vector2	uvSlideSpeed;

	Material		myMaterial;

	Vector2			startingOffset;
	Vector2			currentOffset;

	// Use this for initialization
	void Awake () {
		getMaterial();

		startingOffset = myMaterial.GetTextureOffset( "_MainTex" );
		currentOffset = startingOffset;
	}

	public void setNewSliderMaterial(string switchCurrentMaterial)
	{
		Renderer m_renderer = GetComponent<Renderer>();
		for(int i = 0; i < m_renderer.sharedMaterials.Length; i++)
		{
			// Matches against the current materialName, which is then replaced by the new resource
			// name so later calls search for the new material.
			if(m_renderer.sharedMaterials[i].name == materialName)
			{
				materialName = switchCurrentMaterial;
				myMaterial =(Material) Instantiate(Resources.Load(switchCurrentMaterial));

				Material[] materials = m_renderer.sharedMaterials;
				materials[i] = myMaterial;
				m_renderer.sharedMaterials = materials;
				break;
			}
		}

		// If no slot matched, myMaterial is still the previous material and only its offset is
		// reset.
		startingOffset = myMaterial.GetTextureOffset( "_MainTex" );
		currentOffset = startingOffset;
	}

	// Use this for initialization
	void Start () {
		PooledObjectControllerBehaviour pooledObjectController = GetComponent<PooledObjectControllerBehaviour>();
		// The pooling controller may be on this object or on its direct parent; with neither, no
		// reset hook is registered.
		if ( pooledObjectController == null && transform.parent != null )
			pooledObjectController = transform.parent.GetComponent<PooledObjectControllerBehaviour>();
		
		if ( pooledObjectController == null )
			return;
		
		pooledObjectController.onActivation += onObjectActivated;
	}

	void onObjectActivated( PooledObjectControllerBehaviour myself ) {
		currentOffset = startingOffset;
		myMaterial.SetTextureOffset( "_MainTex", currentOffset );
	}

	// Update is called once per frame
	void Update () {
		if ( GamePlayManager.gamePaused )
			return;
		// The offset accumulates without wrapping; for example, speed (0.5, 0) over 2 seconds of
		// timer 0 adds 1.0 to x.
		currentOffset += uvSlideSpeed * EvilTimer.deltaTime( 0 );
		myMaterial.SetTextureOffset( "_MainTex", currentOffset );
	}

	void getMaterial() {
		if ( myMaterial == null ) {
			Renderer m_renderer = GetComponent<Renderer>();
			if ( m_renderer != null ) {
				for( int i = 0; i < m_renderer.sharedMaterials.Length; i++ ) {
					if ( m_renderer.sharedMaterials[ i ].name == materialName ) {
						myMaterial = new Material( m_renderer.sharedMaterials[ i ] );
						Material[] m = m_renderer.sharedMaterials;
						m[ i ] = myMaterial;
						m_renderer.sharedMaterials = m;
						break;
					}
				}
			}
		}
	}
}
