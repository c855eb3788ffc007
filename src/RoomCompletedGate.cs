/*
 * A room gate that opens when its room is completed or when the logic engine calls open, and
 * closes when it calls close. Each change sets the animator's "open" bool at once and switches the
 * blocking collider 0.5 seconds later.
 */
using UnityEngine;
using System.Collections;

[LogicEngineClass]
public class RoomCompletedGate : RoomObjectBehaviour {
	
	private Animator anim = null;
    public Collider gateCollider;
	
	protected override void _Start ()
	{
        anim = GetComponent<Animator>();
		
        // The gate starts out blocking, whatever the collider's serialized state.
        gateCollider.enabled = true;
	}
	
	public override void onRoomCompleted ()
	{
		openGate();
	}
	
	private void openGate ()
	{
		//Open
		anim.SetBool("open", true);
		
        // The delay lets the animation start before passage changes. If open is followed by close
        // within 0.5 s, both coroutines still run and the later one decides the collider's final
        // state.
        StartCoroutine(disableCollider());
	}

	private void closeGate()
	{
		//Close
		anim.SetBool("open", false);

		StartCoroutine(enableCollider());
	}
	
	private IEnumerator disableCollider ()
	{
		yield return new WaitForSeconds(0.5f);
		
		gateCollider.enabled = false;
	}
    
	private IEnumerator enableCollider()
    {
        yield return new WaitForSeconds(0.5f);
        
        gateCollider.enabled = true;
    }


	/// <summary>
	/// The callback argument is not used by either logic-engine method.
	/// </summary>
	[LogicEngineMethod(typeof(void))]
	public void open(LEBCallMethod.MessageCallback callback)
	{
		openGate();
	}

	[LogicEngineMethod(typeof(void))]
	public void close(LEBCallMethod.MessageCallback callback)
	{
		closeGate();
	}
}
