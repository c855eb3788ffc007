using UnityEngine;

public class PlayerMarker : GenericGizmo {

	private Material newPointerMaterial;

	public GameObject pointer;

	private Projector prj;

	// Use this for initialization
	void Start () {
		prj = pointer.GetComponent<Projector>();
		if(newPointerMaterial == null) {
			// The material is copied so the colour tints only this marker, not every projector
			// sharing the asset.
			newPointerMaterial = new Material(prj.material);
		}
		prj.material = newPointerMaterial;
		// playerNumber is used as an index into playerColors.
		Color color = GameOptions.Self.playerColors[ownedByPlayer.playerNumber];
		newPointerMaterial.color = color;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
