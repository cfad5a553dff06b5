/*
 * When the player enters this trigger, the end cutscene starts. One second later a seven-second
 * white fade begins through the master GUIHandler while the master volume drains. When the fade's
 * timer expires, the Finish level loads.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour {

	private float transitionTime;
	private bool theEndIsHere = false;
	private bool isFading = false;
	
	private float fadeOutDelay = 1f;


	void Start () {
	
	}
	
	void Update () {

		if(theEndIsHere) {
			fadeOutDelay -= Time.deltaTime;
		}

		if(fadeOutDelay <= 0f) {

			if(!isFading) {
				isFading = true;
				Convenience.GetMaster().transform.GetComponent<GUIHandler>().FadeOut(Color.white, 7f, false);
				transitionTime = 7f;
			}

			// This runs every frame after the delay, lowering volume by one eighth per second
			// until the level changes.
			GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioScapeController>().modifyMasterVolume(-Time.deltaTime/8);

		}
		
		if(isFading) {

			transitionTime -= Time.deltaTime;
			
			if(transitionTime <= 0) {

				Application.LoadLevel("Finish");

			}

		}

	}

	private void EndGame() {

		Convenience.ActivateEndGameCutscene();

		theEndIsHere = true;

	}

	void OnTriggerEnter(Collider other) {
		
		if(other.tag == "Player") {
			EndGame();
		}
		
	}
	
}
