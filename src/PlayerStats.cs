/*
 * Keeps the player's health and runs the death and respawn cycle. Start loads the save and
 * prepares the model's rigidbodies. Each frame, Update sets health to 0 below the world floor,
 * triggers Death once when health runs out, and counts down to Respawn. Death turns the model into
 * a ragdoll; Respawn replaces it with a fresh prefab instance at the last grounded position.
 * Damage spawns a visual tinted by the remaining health, and the game is saved on quit.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour {
	public int health = 100;
	public bool isDead = false;
	private float respawnDelay = 0.0f;
	
	public Transform damageVisual;
	public Transform modelPrefab;
	public Transform thisModel;
	private Transform damagePoint;

	private PlayerVoice voice;

	// Use this for initialization
	void Start () 
	{
		SaveLoad.Load();
		Initialize();
		voice = GetComponentInChildren<PlayerVoice>();

		// A health of 0 after loading restarts the player at full health.
		if (health == 0)
			health = 100;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (transform.position.y <= Convenience.worldFloor)
			health = 0;

		// Checking isDead makes Death run only once per life.
		if (health <= 0 && !isDead)
			Death();

		if (isDead)
		{
			respawnDelay -= Time.deltaTime;
			if(respawnDelay <= 0.0f)
				Respawn();
		}
	}

	void OnApplicationQuit()
	{
		SaveLoad.Save();
	}

	void Initialize()
	{
		damagePoint = gameObject.GetComponentInChildren<HealthOrbBehaviour>().transform;

		// Find all child rigidbodies
		Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rb in rigidbodies)
		{
			// Skips the Rigidbody on this object itself. Child bodies are put to sleep with high
			// sleep thresholds, so they stay asleep unless moving fast.
			if (rb != rigidbody)
			{
				rb.Sleep();
				rb.sleepVelocity = 20.0f;
				rb.sleepAngularVelocity = 20.0f;
			}
		}
	}

	public void Damage(int damage)
	{
		if (!isDead && damage > 0)
		{
			voice.Hit();
			health -= damage;
			if(damagePoint == null)
				damagePoint = gameObject.GetComponentInChildren<HealthOrbBehaviour>().transform;
			// Parenting to damagePoint keeps the effect attached to the moving model.
			Transform damageInstance = Instantiate(damageVisual, damagePoint.position, transform.rotation) as Transform;
			damageInstance.parent = damagePoint;

			// Red rises and green falls as health drops: 100 gives (0, 1, 0), 50 gives (1, 1, 0)
			// and 25 gives (1, 0.5, 0).
			Color hurtEnergyColor = new Color(Mathf.Clamp((1-(health / 100f))*2, 0f, 1f), Mathf.Clamp((health / 100f)*2, 0f, 1f), 0f);
			damageInstance.GetComponentInChildren<Light>().color = hurtEnergyColor;
			damageInstance.GetComponentInChildren<ParticleSystem>().renderer.material.SetColor("_TintColor", hurtEnergyColor);
			Convenience.GetMaster().DamageVisual(0.8f);
		}
	}
	
	void Death()
	{
		isDead = true;
		voice.Death();
		GetComponentInChildren<Animator>().enabled = false;

		Convenience.ToggleRigidKinematics(gameObject, false);
		Convenience.ToggleRagdoll(gameObject, true);
		Convenience.ToggleGravity(gameObject, true);
		Convenience.GetMaster().DamageVisual(1f);
		Convenience.GetMaster().GetComponent<GUIHandler>().FadeOut(Color.red, 5.0f, false);
		// Gives the 5 s fade time to finish before Respawn runs.
		respawnDelay = 5.0f;
	}
	
	void Respawn()
	{
		Destroy(thisModel.gameObject);
		isDead = false;
		health = 100;
		transform.position = gameObject.GetComponent<PlayerMovement>().lastGroundedPos;
		thisModel = Instantiate(modelPrefab, transform.position, transform.rotation) as Transform;
		thisModel.parent = transform;
		// Runs again so the new model's rigidbodies sleep and damagePoint is found again.
		Initialize();
		// Both camera scripts snap to the new position, so the view does not sweep across the
		// level.
		Convenience.GetUltimateParent(Camera.main.transform).GetComponent<CameraFollow>().SnapToPosition();
		Camera.main.GetComponent<CameraControl>().SnapToPosition();
		Convenience.GetMaster().GetComponent<GUIHandler>().FadeOut(Color.red, 2.0f, true);
	}
}
