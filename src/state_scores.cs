/*
 * Menu state whose lifecycle methods are all empty, except changeStateEnd, which closes the
 * background when leaving.
 */
using UnityEngine;

public class State_Scores: MenuState
{
	public State_Scores()
	{
	}
	
	//=================================
	
	override public void update()
	{
		
	}
	
	override public void resetState()
	{
		
	}
	
	//=================================
	
	override public void onStateEnter()
	{
	}
	
	override public void onStateExit()
	{
	}
	
	override public void onStateAdded()
	{
	}
	
	//=================================
	
	override protected void changeStateEnd()
	{
		BackgroundGui.close();
	}
}
