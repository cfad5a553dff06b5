using UnityEngine;

public class PropShaker : MonoBehaviour {

	private Quaternion startRot;
	public float shakeAmount = 1f;

	// Use this for initialization
	void Start () {
		startRot = transform.localRotation;
	}
	
	// Update is called once per frame
	void Update () {
		if (!Convenience.GameIsPaused())
		{
			// Resets to the start rotation each frame so the sway does not build up.
			transform.localRotation = startRot;
			transform.RotateAroundLocal(transform.right, Convenience.TimeSine(0.15f) * shakeAmount);
		}
	}
}
