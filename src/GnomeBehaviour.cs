using UnityEngine;

/// <summary>
/// The gnome's body, on its root beside GnomeAI: moves it by running times speed and by
/// verticalSpeed, tells GnomeAI when the player comes into or goes out of sight, and takes shield
/// hits and death.
/// </summary>
public class GnomeBehaviour : MonoBehaviour {
	public bool isDead = false;
	public float speed = 4.0f;
	public float running = 0f; // Forward speed, negative for backwards
	public float verticalSpeed = 0f;
	public float perceptionRange = 10f;

	public AudioClip shieldSound;
	public Transform sparks;
	public Transform blood;

	private CharacterController controller;
	private GnomeAI ai;
	private Transform player;
	private bool seesPlayer = false;

	void Awake () 
	{
		controller = GetComponent<CharacterController>();
		ai = GetComponent<GnomeAI>();
		player = Convenience.GetPlayer();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!Convenience.GameIsPaused() && !isDead)
		{
			// Gravity builds up every frame; landing drops the fall speed but keeps a jump's
			// upward speed.
			verticalSpeed -= Convenience.gravity * Time.deltaTime;
			controller.Move((transform.forward * running * speed + Vector3.up * verticalSpeed) * Time.deltaTime);
			if (controller.isGrounded && verticalSpeed < 0f)
				verticalSpeed = 0f;

			// GnomeAI only hears of the frames the player is found or lost.
			bool seen = isPlayerSeen();
			if (seen && !seesPlayer)
				ai.OnPlayerFound();
			else if (!seen && seesPlayer)
				ai.OnPlayerLost();
			seesPlayer = seen;
		}
	}

	public bool isPlayerSeen()
	{
		Vector3 eyePosition = transform.position + transform.up;
		Vector3 toPlayer = (player.position + Vector3.up) - eyePosition;

		if (toPlayer.magnitude > perceptionRange)
			return false;

		// Any collider on the way that is not part of the player blocks the view.
		RaycastHit hit;
		if (Physics.Raycast(eyePosition, toPlayer, out hit, toPlayer.magnitude))
			return Convenience.GetUltimateParent(hit.collider.transform) == player;

		return true;
	}

	/// <summary>
	/// The player's blade was blocked by the shield at the given point.
	/// </summary>
	public void ShieldHit(Vector3 point)
	{
		audio.PlayOneShot(shieldSound);
		Instantiate(sparks, point, sparks.rotation);
	}

	/// <summary>
	/// This runs only once per body. The AI, animation and the controller are switched off before
	/// the ragdoll takes over.
	/// </summary>
	public void Death(Vector3 point)
	{
		if (!isDead)
		{
			isDead = true;
			gameObject.AddComponent<DeathHandler>();

			// Stop updating
			ai.enabled = false;
			GetComponentInChildren<Animator>().enabled = false;

			// Ragdoll; the controller is turned off after it, since the ragdoll enables every
			// collider
			Convenience.ToggleRagdoll(gameObject, true);
			Convenience.ToggleGravity(gameObject, true);
			controller.enabled = false;
			Instantiate(blood, point, blood.rotation);

			// Once unparented, the weapon's attack handler removes itself, so the corpse stops
			// attacking.
			GetComponentInChildren<GnomeAttackHandler>().gameObject.transform.parent = null;
		}
	}
}
