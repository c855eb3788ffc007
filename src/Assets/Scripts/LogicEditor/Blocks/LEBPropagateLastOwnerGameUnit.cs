using System;

/**
 * This Block will change the currenly active GameUnitDialog to the Game Unit which started the current Dialog
 */ 
[Serializable]
public class LEBPropagateLastOwerGameUnit : LEBlockGameUnitOwned {
	public LEBPropagateLastOwerGameUnit () : base() {
	}

	public override void setup() {
		addProperty("DisableOnTrigger", LEBlockPropertyType.PTBool);
		addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
	}
	

	/**
	 * OnActivate: Set the lastGameUnitOwnerId as gameUnitOwnerId and Propagate
	 */
	public override bool onActivate () {
		// The previous owner becomes the current one before propagating, so downstream blocks act
		// on the unit that started the dialog.
		gameUnitOwnerId = lastGameUnitOwnerId;
		// "DisableOnTrigger" is passed through as the second argument of propagate.
		propagate("Propagate", getPropertyBool("DisableOnTrigger"), null);	
			
		return false;
	}

	public override string stringInfo() {
		return "Propagate Last Owner Game Unit";
	}
	
	public override void reset() {}
}
