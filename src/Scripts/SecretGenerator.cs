/*
 * A singleton-style component whose Awake stores the most recently awakened instance in the static
 * Self property.
 */
using UnityEngine;
#pragma warning disable

public class SecretGenerator : MonoBehaviour {
		
	#region Singleton
	protected static SecretGenerator _self;
	public static SecretGenerator Self { get { return _self; } }
	#endregion
	
	void Awake () 
	{
		_self = this;
	}
	
	public void generate()
	{
	}
	
}
