/*
 * Drives a heart icon's frame from an energy value, fetching the texture and UV slider lazily and
 * caching them. setEnergyValue shows frame ev and compares it with lastStatus, which starts at 0.
 * It then picks the max-energy hooks for masks or the energy hooks otherwise, and finally stores
 * ev.
 */
using UnityEngine;

public class GuiHeartHelper : MonoBehaviour {
	protected UITexture _myTexture;
	public UITexture myTexture{
		get{
			if( _myTexture == null ){
				_myTexture = GetComponent<UITexture>();
			}
			return _myTexture;
		}
	}
	protected UITextureUvSlider _slider;
	public UITextureUvSlider slider{
		get{
			if( _slider == null ){
				_slider = GetComponent<UITextureUvSlider>();
			}
			return _slider;
		}
	}
	[HideInInspector]
	public int lastStatus;
	public bool isMask;


	public void setEnergyValue( int ev ){
		slider.setFrame(ev);
		if( isMask ){
			if( ev > lastStatus ){
				triggerMaxEnergyUp();
			}
			if( ev < lastStatus ){
				triggerMaxEnergyDown();
			}
		}else{
			if( ev > lastStatus ){
				triggerEnergyUp();
			}
			if( ev < lastStatus ){
				triggerEnergyDown();
			}
		}
		lastStatus = ev;
	}
	
	public void triggerEnergyUp(){
		
	}
	
	public void triggerEnergyDown(){
		
	}
	
	public void triggerMaxEnergyUp(){
		
	}
	
	public void triggerMaxEnergyDown(){
		
	}
}
