/*
 * Snaps the local position once to the nearest quarter unit on each axis. For example, 1.13
 * becomes 1.25.
 */
using UnityEngine;

public class FlickerFixer : MonoBehaviour {


	void Start () {

		transform.localPosition = new Vector3(Mathf.Round(transform.localPosition.x * 4f) / 4f, Mathf.Round(transform.localPosition.y * 4f) / 4f, Mathf.Round(transform.localPosition.z * 4f) / 4f);

	}

	void Update () {

	
	}

}
