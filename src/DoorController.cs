/*
 * Slides two door panels open while at least one counted body is inside this object's trigger, and
 * slides them back to their closed positions otherwise. Start records the closed positions and
 * derives the open ones. The trigger callbacks and ModifyOccupantCount all change one shared
 * occupant count, and Update reads it each frame to decide which way to move. The open sound plays
 * when the count rises from zero, and the close sound plays when an exit brings it back to zero.
 */
using UnityEngine;

public class DoorController : MonoBehaviour {
	
	public float openPositionDistance = 0.8f;
	public float speed = 1f;
	public bool opensForPlayer = true;

	public Transform doorLeft;
	public Transform doorRight;
	private Vector3 doorLeftClosedPos;
	private Vector3 doorRightClosedPos;
	private Vector3 doorLeftOpenPos;
	private Vector3 doorRightOpenPos;
	private Transform player;
	/// <summary>
	/// The count only goes up for a player (while opensForPlayer is true) or an enemy, so untagged
	/// bodies never hold the doors open.
	/// </summary>
	private int occupantCount = 0;

	public AudioClip open;
	public AudioClip close;

	void Start() {

		player = Convenience.GetPlayer ();

		doorLeftClosedPos = doorLeft.position;
		// The open target is a world position fixed once at Start. For example, closed (2,0,5),
		// forward (0,0,1) and distance 0.8 give (2,0,4.2).
		doorLeftOpenPos = doorLeftClosedPos - doorLeft.forward * openPositionDistance;

		doorRightClosedPos = doorRight.position;
		doorRightOpenPos = doorRightClosedPos - doorRight.forward * openPositionDistance;
	
	}

	void OnTriggerEnter(Collider other) {

		if((other.gameObject.tag == "Player" && opensForPlayer) || other.gameObject.tag == "Enemy") {

			// The sound plays only for the first occupant, so a second one entering an already
			// opening door is silent.
			if(occupantCount == 0) {
				audio.PlayOneShot(open);
			}

			occupantCount++;

		}

	}

	void OnTriggerExit(Collider other) {
		
		if((other.gameObject.tag == "Player" && opensForPlayer) || other.gameObject.tag == "Enemy") {
			
			// The exit uses the same tag test as the entry, so each counted entry is matched by
			// one decrement.
			occupantCount--;

			if(occupantCount == 0) {
				audio.PlayOneShot(close);
			}

		}

	}

	void Update () {
	
		if(player == null) {
			player = Convenience.GetPlayer();
		}

		if(occupantCount > 0) {

			// Open doors

			if(!Mathf.Approximately(Vector3.Distance(doorRight.position, doorRightOpenPos), 0)) {
				// The panel snaps to the target when it is within one frame's step. With speed 1
				// and deltaTime 0.02 the step is 0.02, so a panel 0.015 away lands exactly instead
				// of overshooting.
				if(Vector3.Distance(doorRight.position, doorRightOpenPos) <= speed * Time.deltaTime) {
					doorRight.position = doorRightOpenPos;
				} else {
					// The panel moves along its negative forward axis, the same direction used to
					// compute doorRightOpenPos.
					doorRight.position -= doorRight.forward * speed * Time.deltaTime;
				}
			}

			if(!Mathf.Approximately(Vector3.Distance(doorLeft.position, doorLeftOpenPos), 0)) {
				if(Vector3.Distance(doorLeft.position, doorLeftOpenPos) <= speed * Time.deltaTime) {
					doorLeft.position = doorLeftOpenPos;
				} else {
					doorLeft.position -= doorLeft.forward * speed * Time.deltaTime;
				}
			}

		} else {

			// Close doors

			if(doorRight.position != doorRightClosedPos) {
				if(Vector3.Distance(doorRight.position, doorRightClosedPos) <= speed * Time.deltaTime) {
					doorRight.position = doorRightClosedPos;
				} else {
					// Closing reverses the opening direction, moving along positive forward back
					// toward the recorded closed position.
					doorRight.position += doorRight.forward * speed * Time.deltaTime;
				}
			}

			if(doorLeft.position != doorLeftClosedPos) {
				if(Vector3.Distance(doorLeft.position, doorLeftClosedPos) <= speed * Time.deltaTime) {
					doorLeft.position = doorLeftClosedPos;
				} else {
					doorLeft.position += doorLeft.forward * speed * Time.deltaTime;
				}
			}

		}

	}

	/// <summary>
	/// Other code can hold the doors open (positive amount) or release them. Unlike the trigger
	/// path, no sound plays here.
	/// </summary>
	public void ModifyOccupantCount(int amount) {

		occupantCount += amount;

	}

}
