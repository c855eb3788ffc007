/*
 * Creates two audio sources that play separate instances of one clip, at different volume
 * settings, so pressing A or S compares them.
 */
using UnityEngine;

public class audioTester2 : MonoBehaviour {

	public AudioClip audioClip;
	public AudioSource as1,as2;

	private void Start(){

		as1 = gameObject.AddComponent<AudioSource>();
		as2 = gameObject.AddComponent<AudioSource>();

		// Each source gets its own clip copy rather than sharing the asset.
		as1.clip = Instantiate(audioClip) as AudioClip;
		as2.clip = Instantiate(audioClip) as AudioClip;

		as1.volume = 1;
		as2.volume = 2;
	}

	private void Update () {
        if (Input.GetKeyDown(KeyCode.A))
		{
			as1.Play();
		}
		if (Input.GetKeyDown(KeyCode.S))
		{
			as2.Play ();
		}
	}
}
