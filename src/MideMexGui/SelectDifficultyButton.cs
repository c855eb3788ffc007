/*
 * Builds one difficulty option from a prefab, fills its title, description and details labels from
 * GameDifficulty for its stored index, and passes that index to a callback when clicked. create
 * must run before Start, because Start reads the index and callback that create sets. reset and
 * enable hide or show the confirmation texture that marks the chosen option.
 */
using UnityEngine;

public class SelectDifficultyButton : MonoBehaviour {
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel detailsLabel;
	public GameObject hint;
	public UISprite selector;
	public UITexture confirmTexture;

	private int difficulty;
	private OnSelection onSelection;

	public delegate void OnSelection(int difficulty);

	/// <summary>
	/// The option starts with its confirmation texture hidden. SetParent with false keeps the
	/// prefab's local position, rotation and scale under the new parent.
	/// </summary>
	public static SelectDifficultyButton create(Transform parent,int difficulty, OnSelection onSelection){
		GameObject go = Instantiate((GameObject)Resources.Load("GuiPrefabs/SelectDifficultyButtonGui"));
		SelectDifficultyButton self = go.GetComponent<SelectDifficultyButton> ();
		self.difficulty = difficulty;
		self.onSelection = onSelection;

		self.reset ();

		go.transform.SetParent (parent,false);

		return self;
	}

	// Use this for initialization
	void Start () {
		GetComponent<SimpleGameMenuButtonBehaviour> ().setOnClick ((GameObject sender) => {
			if(onSelection != null) onSelection(difficulty);
		});

		titleLabel.text 		=	GameDifficulty.getDifficultyName(GameDifficulty.difficulties[difficulty]);
		descriptionLabel.text 	= 	GameDifficulty.getDifficultyDescription(GameDifficulty.difficulties[difficulty]);
		detailsLabel.text 		= 	GameDifficulty.getDifficultyDetails(GameDifficulty.difficulties[difficulty]);
	}
	
	// Update is called once per frame
	void Update () {
		// The hint is shown only while the selector sprite is enabled, and it is checked again
		// every frame.
		hint.SetActive (selector.enabled);
	}

	public void reset(){
		confirmTexture.enabled = false;
	}

	public void enable(){
		confirmTexture.enabled = true;
	}
}
