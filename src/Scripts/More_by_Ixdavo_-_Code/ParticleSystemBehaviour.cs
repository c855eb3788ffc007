/*
 * Exposes emit to the logic engine, which plays or stops this object's ParticleSystem.
 */
using UnityEngine;

[LogicEngineClass]
public class ParticleSystemBehaviour : MonoBehaviour {

	[LogicEngineMethod(typeof(void))]
	public void emit (bool emit, LEBCallMethod.MessageCallback callback) {
		if (emit) {
			GetComponent<ParticleSystem>().Play ();
		} else {
			GetComponent<ParticleSystem>().Stop ();
		}
	}
}
