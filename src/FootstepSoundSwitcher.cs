/*
 * Sets every PlayerFootsteps under the player to stone or non-stone floor sounds. A plain trigger
 * sets non-stone on entry and stone on exit. A barracks trigger sets non-stone on exit and, while
 * the player is inside, checks height each frame.
 */
using UnityEngine;

public class FootStepSoundSwitcher : MonoBehaviour {

	public bool barracks;

	private Transform player;
	private bool playerInside = false;

	void Start () {
	
		player = Convenience.GetPlayer();

	}
	
	void Update () {

		if(barracks) {
			if(playerInside) {
				// For an object at y 2, stone applies at player y 2.1 or below, and non-stone
				// above that.
				if(player.transform.position.y <= transform.position.y + 0.1) {
					foreach(PlayerFootsteps steps in player.GetComponentsInChildren<PlayerFootsteps>()) {
						steps.SetStoneFloor(true);
					}
				} else {
					foreach(PlayerFootsteps steps in player.GetComponentsInChildren<PlayerFootsteps>()) {
						steps.SetStoneFloor(false);
					}
				}
			}
		}

	}

	void OnTriggerEnter(Collider other) {
		
		if(other.tag == "Player") {

			if(barracks) {
				playerInside = true;
			} else {
				foreach(PlayerFootsteps steps in player.GetComponentsInChildren<PlayerFootsteps>()) {
					steps.SetStoneFloor(false);
				}
			}

		}
		
	}

	void OnTriggerExit(Collider other) {
		
		if(other.tag == "Player") {

			if(barracks) {
				playerInside = false;
				foreach(PlayerFootsteps steps in player.GetComponentsInChildren<PlayerFootsteps>()) {
					steps.SetStoneFloor(false);
				}
			} else {
				foreach(PlayerFootsteps steps in player.GetComponentsInChildren<PlayerFootsteps>()) {
					steps.SetStoneFloor(true);
				}
			}
		}
		
	}

}
