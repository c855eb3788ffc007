/*
 * Opens name readers 1 to 4 one after another, each one opened from the previous reader's
 * callback, and fires Propagate only after the fourth reader's callback runs.
 */
using System;
using UnityEngine;

/**
 * This block opens the name readers one after another, then propagates.
 */ 
[Serializable]
public class LEBOpenNameReaders : LEBlock {
	
	public LEBOpenNameReaders () : base() {
	}
	
	public override void setup() {
		addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
	}
	
		

		

	/*
	 * OnActivate: propagate
	 */
	public override bool onActivate() {
		GameGui.Self.openNameReader(1, delegate() {
			GameGui.Self.openNameReader(2, delegate() {
				GameGui.Self.openNameReader(3, delegate() {
					GameGui.Self.openNameReader(4, delegate() {
						propagate("Propagate");
					});
				});
			});
		});
		
		// Returns at once; propagation happens later, from inside the nested callbacks.
		return false;
	}
	
	
	public override string stringInfo() {
		return "Open Name Readers";
	}
	
	public override void reset() {
	}
	

	
	private void getNextPlayerOrContinue()
	{
		
	}
}
