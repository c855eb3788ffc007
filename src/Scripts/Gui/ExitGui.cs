/*
 * Shows an exit prompt from a prefab and waits for a key. Return leads to onConfirm and Escape
 * leads to onClose, each called from a completion callback on the easing that close() returns. The
 * closing flag makes sure only the first key press starts a close.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ExitGui : MonoBehaviour {

	private OnClose onClose;
	private OnClose onConfirm;
	
	private bool closing = false;
	
	public static ExitGui create(OnClose onClose, OnClose onConfirm) {
		
		GameObject container = (GameObject)Instantiate(Resources.Load("GuiPrefabs/ExitGui"));
		
		ExitGui e = container.GetComponent<ExitGui>();
		
		e.onClose = onClose;
		e.onConfirm = onConfirm;
		
		return e;
		
	}
	public delegate void OnClose();

	void Update() {
		
		// Both key checks test closing, so if Return and Escape arrive in the same frame, only
		// Return is handled.
		if (!closing && Input.GetKeyDown(KeyCode.Return)) {
			
			closing = true;
		
			close().setOnEasingComplete(delegate (Easing es) {
				
				if (onConfirm != null) {
					
					onConfirm();
					
				}
				
			});
			
		}
		
		if (!closing && Input.GetKeyDown(KeyCode.Escape)) {
			
			closing = true;
		
			close().setOnEasingComplete(delegate (Easing es) {
				
				if (onClose != null) {
				onClose();
					
				}
				
			});
			
		}
		
	}
	
	private Easing close() {
		
		gameObject.AddComponent<UIFadeOut>();
		
		// Easing from 0 to 0 changes no value and serves only as a 0.2 second timer; its
		// completion destroys the prompt.
		Easing easing = Easing.easeFloat(0, 0, 0.2f, EasingType.Linear, RenderTimerType.UnityUpdate);
		
		return easing.setOnEasingComplete(delegate (Easing es) {
		
			if (gameObject!=null) Destroy(gameObject);
			
		});
			
	}
	
}
