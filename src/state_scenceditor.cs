/*
 * Hosts the in-game scene editor as a plain State rather than a menu. On entry it stops music,
 * fades the camera, turns on editor mode and starts gameplay with no arguments. On exit it tears
 * the game down. Its update and GUI methods do nothing.
 */
using UnityEngine;

public class State_SceneEditor: State
{
	
	public State_SceneEditor()
	{
	}
	
	//=================================
	

	override public void update()
	{
		handleControls();
	}
	
	override public void resetState()
	{
		
	}
	
	override public void onStateEnter()
	{
		EvilAudioManager.Self.StopMusic();
		EvilCameraManager.Self.FadeIn(0.5f, EasingType.Linear);
		EvilCameraManager.Self.FadeInGuiEffect(1f, true);
		
		// Editor mode is switched on before initializeGamePlay, so initialisation already runs
		// with the editor enabled.
		GamePlayManager.Self.enableEditor();	
		GamePlayManager.Self.initializeGamePlay(null, null);
		
		EvilCameraManager.Self.FadeIn(2f, EasingType.InQuadratic);
	}
	
	override public void onStateExit()
	{
		GamePlayManager.Self.tearDownGame();
	}
	
	override public void onStateAdded()
	{
	}
	
	//=================================
	
	public void handleControls()
	{

	}
	
	public void createGUI()
	{

	}
	
	public Easing destroyGUI()
	{
		return new Easing();
	}
}
