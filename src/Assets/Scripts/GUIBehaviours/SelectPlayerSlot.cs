/*
 * Makes a player slot's aura blink in a given color while the slot is selected. The aura flips
 * between that color and white on a timer, and the timer halves after each white phase until the
 * aura settles on the color.
 */
using UnityEngine;

public class SelectPlayerSlot : MonoBehaviour
{
	#region Vars	
	public UITexture[] cursorSlots;
	public GameObject aura;
	public string prefabName;
	
	#endregion

	#region MotobehaviourMessages
	// Use this for initialization
	void Start () 
	{
		for( int i = 0; i < cursorSlots.Length; i++ )
			cursorSlots[i].mainTexture = null;



		selectionTime = Time.time;
	}
	#endregion


	#region
	
	public bool selected = false;

	float selectionTime;
	bool showing = false;
	Color color;
	float deltaTime;

	public void selection( Color color )
	{
		selected = true;
		this.color = color;
		aura.GetComponent<UIWidget>().enabled = true;
		deltaTime = 0.2f;
	}

	public void deselection()
	{
		selected = false;
		aura.GetComponent<UIWidget>().enabled = false;
	}

	// Update is called once per frame
	void Update ()
	{
		// Starting from 0.2 s, the interval drops to 0.1, 0.05, 0.025, 0.0125 and then 0.00625.
		// Below 0.01 the white branch is never taken, so the aura stays colored.
		if( Time.time - selectionTime > deltaTime )
		{
			showing = !showing;
			if( selected )
			{
				if( showing || deltaTime < 0.01f )
				{
					aura.GetComponent<UIWidget>().color = color;
				}
				else
				{
					deltaTime /= 2f;
					aura.GetComponent<UIWidget>().color = Color.white;
				}
				
			}
				
			
			selectionTime = Time.time;
		}
		
	}

	#endregion


}
