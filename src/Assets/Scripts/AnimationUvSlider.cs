using UnityEngine;

// Shows one cell of a sprite sheet (columns x rows) on its renderer's material: the cell its animation sets,
// or, in manual mode, the one set by setManualPosition (the dialog faces of CharacterPortraitAnimator).
public class AnimationUvSlider : MonoBehaviour {

	public int columns = 4;
	public int rows = 4;

	// Animated by the clips of the Animator.
	public float animatedColumn;
	public float animatedRow;

	public bool manualMode = false;

	int manualColumn;
	int manualRow;

	Material myMaterial;

	public void setManualPosition(int column, int row) {
		manualColumn = column;
		manualRow = row;
		if (manualMode)
			setCell(column, row);
	}

	void LateUpdate () {
		if (manualMode)
			setCell(manualColumn, manualRow);
		else
			setCell(Mathf.FloorToInt(animatedColumn), Mathf.FloorToInt(animatedRow));
	}

	// Cells count from the top left of the sheet; texture offsets from its bottom left.
	void setCell(int column, int row) {
		if (myMaterial == null) {
			Renderer rend = GetComponent<Renderer>();
			if (rend == null)
				return;
			myMaterial = rend.material;
		}
		Vector2 size = new Vector2(1f / columns, 1f / rows);
		myMaterial.SetTextureScale("_MainTex", size);
		myMaterial.SetTextureOffset("_MainTex", new Vector2(column * size.x, 1f - (row + 1) * size.y));
	}
}
