/*
 * Each frame this sets the fog height and ambient volume from the player's distance to this
 * object. Sun shafts, water and background rendering are switched on or off as the player enters
 * or leaves its trigger.
 */
using UnityEngine;

public class FinalAreaAtmosphere : MonoBehaviour {

	private GlobalFog fog;
	private bool isActive = false;
	private float fogDepth = -100f;

	public Transform water;
	public Transform background;

	void Start () {

		// If several fogs use AbsoluteY mode, the last one found wins.
		foreach(GlobalFog candidate in Camera.main.GetComponents<GlobalFog>()) {
			if(candidate.fogMode == GlobalFog.FogMode.AbsoluteY) {
				fog = candidate;
			}
		}
		
	}

	void Update () {
		
		// At 30 units, 80 − 30 = 50 clamps to 1; at 150 the height is −70; beyond 180 it stays at
		// −100.
		fogDepth = Mathf.Clamp((80 - Vector3.Distance(transform.position, Convenience.GetPlayer().transform.position)), -100f, 1f);
		// At 50 units, 40/200 = 0.2 clamps to 0.05; at 85 the volume is 0.025; from 90 units on it
		// is silent.
		audio.volume = Mathf.Clamp((90 - Vector3.Distance(transform.position, Convenience.GetPlayer().transform.position)) / 200, 0f, 0.05f);

		if(fog.height != fogDepth) {
			fog.height = fogDepth;
		}

	}

	void OnTriggerEnter(Collider other) {

		if(other.tag == "Player") {
			Camera.main.GetComponent<SunShafts>().sunShaftIntensity = 0.5f;
			water.GetComponent<MeshRenderer>().enabled = true;
			background.renderer.enabled = true;
		}

	}

	void OnTriggerExit(Collider other) {
		
		if(other.tag == "Player") {
			Camera.main.GetComponent<SunShafts>().sunShaftIntensity = 0;
			water.GetComponent<MeshRenderer>().enabled = false;
			background.renderer.enabled = false;
		}
		
	}

}
