/*
 * A belief tree menu button that tints its widget white when selected, dark grey when not, and
 * black when unknown. A click is ignored unless the master selector allows the mouse; otherwise it
 * fires onClick and plays the click sound if one is set.
 */
using UnityEngine;

public class BeliefTreeButtonBehaviour : SimpleGameMenuButtonBehaviour
{
	private UIWidget myWidget;
	[HideInInspector]
	public int beliefNumber;
	
	private void Awake()
	{
		
		// Cached once here. The colour setters assume a UIWidget sits on the same object.
		myWidget = GetComponent<UIWidget>();
	}
	
	public void toggleSelection(bool selected)
	{
		if(selected)
		{
			myWidget.color = new Color(1f,1f,1f,1);
		}
		else
		{
			myWidget.color = new Color(0.25f,0.25f,0.25f,1);
		}
		
	}
	
	public void setUnknown()
	{
		myWidget.color = new Color(0,0,0,1);
	}
	
	public override void OnClick()
	{
		if(masterSelector.mouseAllowed == false)
			return;
		
		if(onClick != null)
		{
			onClick(gameObject);
		}
		
		if(!StringExt.IsNullOrEmpty(onClickAudio))
		{
			EvilAudioManager.Self.PlaySFX("GLOBAL", onClickAudio, EvilAudioManager.LoopType.NoLoop);
		}
	}
	
	/// <summary>
	/// An empty override, so pressing does nothing on these buttons.
	/// </summary>
	public override void OnPressed()
	{
		
	}
}
