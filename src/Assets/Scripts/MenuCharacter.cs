/*
 * Shows one randomly chosen menu character as a looping flipbook of left and right textures, with
 * its label looked up by the character's index.
 */
using UnityEngine;
using System;

public class MenuCharacter : MonoBehaviour {
	[System.Serializable]
	public class Frame {
		public Texture left;
		public Texture right;
	}

	[System.Serializable]
	public class Character {
		public Frame[] frames;
	}

	public UITexture 	left;
	public UITexture 	right;
	public UILabel		label;

	public Character[]	characters;
	int					characterI;
	int 				frameI;

	float 				startTime;
	public float 		frameTime = 0.5f;
	// Use this for initialization
	void Awake () {
		// Backdating the start by one frame time makes the first Update change frames at once.
		// Awake and that first Update both show frame 0, because frameI only advances after
		// drawing.
		startTime = Time.time - frameTime;
		characterI = UnityEngine.Random.Range( 0, characters.Length );
		label.text = CatalogManager.Self["MAINMENU_CHARACTER_" + characterI];
		left.mainTexture = characters[ characterI ].frames[ frameI ].left;
		right.mainTexture = characters[ characterI ].frames[ frameI ].right;
	}
	
	// Update is called once per frame
	void Update () {
		if ( Time.time - startTime >= frameTime ) {
			startTime = Time.time;
			left.mainTexture = characters[ characterI ].frames[ frameI ].left;
			right.mainTexture = characters[ characterI ].frames[ frameI ].right;
			frameI++;
			// Wraps to 0 after the last frame; for example, with 3 frames the sequence is 0, 1, 2,
			// 0.
			if ( frameI >= characters[ characterI ].frames.Length )
				frameI = 0;
		}
	}
}
