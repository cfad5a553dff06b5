using UnityEngine;

/// <summary>
/// Moves a PlaceholderAI gnome by its running and strafing values. PlaceholderAI applies gravity
/// itself and disables this script at death.
/// </summary>
public class GnomeControlScript : MonoBehaviour {
	public float speed = 4.0f;

	private PlaceholderAI ai;
	private CharacterController controller;

	// Use this for initialization
	void Start () 
	{
		ai = GetComponent<PlaceholderAI>();
		controller = GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Horizontal only, since the vertical move is PlaceholderAI's.
		if (!Convenience.GameIsPaused())
			controller.Move((transform.forward * ai.running + transform.right * ai.strafing) * speed * Time.deltaTime);
	}
}
