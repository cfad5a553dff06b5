/*
 * Drives an enemy that heads for the player while it can see them, and otherwise wanders near, or
 * walks back to, the spot where it first stood on the ground. Each unpaused Update runs
 * LookForPlayer to refresh the sight flags, picks a target point, ramps the public `running` value
 * toward a speed cap, turns smoothly toward the target and applies its own gravity through the
 * CharacterController, which it moves only vertically. Death switches the body to a ragdoll once;
 * after that, Update only makes the rigidbodies kinematic or not to match the pause state.
 */
using UnityEngine;

public class PlaceholderAI : MonoBehaviour
{
	/// <summary>
	/// Used as the max speed of SmoothDampAngle, so it caps the turn rate in degrees per second.
	/// </summary>
	public float maxTurnAngle = 90.0f;
	public float perceptionRange = 5.0f;
	/// <summary>
	/// Compared with an unsigned angle from forward, so it is a half-width: 60 gives a cone 120
	/// degrees wide.
	/// </summary>
	public float perceptionConeAngle = 60.0f;
	public Vector3 lastGroundedPos;
	public float jumpPower = 6.0f;

	/// <summary>
	/// Rewritten whenever the target is far: 1.0 while the player is seen, 0.4 while wandering.
	/// </summary>
	private float maxSpeed = 1.0f;
	/// <summary>
	/// Within this distance of the target `running` decays to zero. It is also the radius around
	/// spawnPoint inside which wandering starts.
	/// </summary>
	private float stopDistance = 2.0f;
	private float yTurnVelocity = 0.0f;
	private float currentJumpPower = 0.0f;
	private float currentYSpeed = 0.0f;
	private Vector3 targetPosition;
	private Quaternion targetRotation;
	/// <summary>
	/// Added to both the enemy's and the player's position so range and line of sight are measured
	/// at head height.
	/// </summary>
	private Vector3 eyePosition = new Vector3(0, 1.0875f, 0);
	/// <summary>
	/// Vector3.zero means not yet set. It is captured on the first grounded frame.
	/// </summary>
	private Vector3 spawnPoint = Vector3.zero;
	public bool jumpedThisStep;
	public bool isDead;
	private bool isGrounded;
	private bool seesPlayer;
	/// <summary>
	/// foundPlayer and lostPlayer are set only on the frame that sight changes, and LookForPlayer
	/// clears them every frame.
	/// </summary>
	private bool foundPlayer;
	private bool lostPlayer;
	private bool isJumping;

	public CharacterController controller;
	private Transform player;
	public float strafing, running;
	public Material deadMaterial;
	public Transform leftHandItem;
	public Transform rightHandItem;
	public Transform rootTransform;
	public Transform blood;

	void Start()
	{
		Initialize();
	}
	
	void Update()
	{
		if (!Convenience.GameIsPaused() && !isDead)
		{
			isGrounded = controller.isGrounded;
			jumpedThisStep = false;
			RaycastHit touchingGround;

			// A short downward ray also counts as grounded, so small gaps under the controller
			// don't clear isGrounded, which OnPlayerFound checks.
			if (!isGrounded && Physics.Raycast(new Ray(transform.position, (-transform.up) * 0.2f), out touchingGround, 0.2f))
			{
				isGrounded = true;
			}

			if (!Convenience.GameIsPaused())
			{
				LookForPlayer();

				if (seesPlayer)
				{
					targetPosition = player.position;
				}
				else
				{
					if (Vector3.Distance(transform.position, spawnPoint) <= stopDistance)
					{
						// Near spawn, a new point 2 units from spawn in a random yaw direction is
						// chosen on every such frame.
						targetPosition = spawnPoint + (Quaternion.AngleAxis(Random.Range(-180.0f, 180.0f), Vector3.up) * Vector3.forward * 2);
					}
					else
					{
						targetPosition = spawnPoint;
					}
				}

				// The target is flattened to the enemy's own height so the rotation holds only
				// yaw.
				targetRotation = Quaternion.LookRotation((new Vector3(targetPosition.x, transform.position.y, targetPosition.z)) - transform.position);

				if (Vector3.Distance(transform.position, targetPosition) >= stopDistance)
				{
					if (seesPlayer)
					{
						maxSpeed = 1.0f;
					}
					else
					{
						maxSpeed = 0.4f;
					}

					if (running < maxSpeed)
					{
						// `running` changes by 2 per second, so going from 0 up to the wandering
						// cap of 0.4 takes 0.2 s. The clamps below stop it overshooting.
						running += Time.deltaTime * 2.0f;
					}

					if (running > maxSpeed)
					{
						running = maxSpeed;
					}
				}
				else
				{
					if (running > 0.0f)
					{
						running -= Time.deltaTime * 2.0f;
					}

					if (running < 0.0f)
					{
						running = 0.0f;
					}
				}

				// Only yaw is smoothed (0.1 s smoothing time); pitch and roll are kept.
				transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x,
				Mathf.SmoothDampAngle(transform.eulerAngles.y, targetRotation.eulerAngles.y, ref yTurnVelocity, 0.1f, maxTurnAngle),
				transform.eulerAngles.z));

				// This uses the controller's own flag, not the ray-extended isGrounded, so gravity
				// resets only on real controller contact.
				if (controller.isGrounded)
				{
					lastGroundedPos = transform.position;
					// On the ground the fall starts again from rest.
					currentYSpeed = 0.0f;

					if (spawnPoint == Vector3.zero)
					{
						spawnPoint = lastGroundedPos;
					}

					if (isJumping)
					{
						jumpedThisStep = true;
						currentYSpeed = 0.0f;
						isJumping = false;	
					}
				}
				else
				{
					if (transform.position.y <= Convenience.worldFloor)
					{
						// Falling below the world floor removes the enemy.
						Destroy(gameObject);
					}
				}

				if (foundPlayer)
				{
					OnPlayerFound();
				}
				else if (lostPlayer)
				{
					OnPlayerLost();
				}

				// Gravity builds up every frame from the last grounded one. The vertical move is
				// scaled by 1.25, and upward speed is zeroed on hitting a ceiling.
				currentYSpeed -= (Convenience.gravity * Time.deltaTime);
				controller.Move(Vector3.up * currentYSpeed * Time.deltaTime * 1.25f);

				if ((controller.collisionFlags & CollisionFlags.Above) != 0 && currentYSpeed  > 0.0f)
				{
					currentYSpeed = 0.0f;
				}
			}
		}

		if (isDead)
		{
			if (Convenience.GameIsPaused())
			{
				Convenience.ToggleRigidKinematics(gameObject, true);
			}
			else
			{
				Convenience.ToggleRigidKinematics(gameObject, false);
			}
		}
	}

	public void OnPlayerFound()
	{
		if (isGrounded)
		{
			transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x, targetRotation.eulerAngles.y, transform.eulerAngles.z));
		}
	}

	public void OnPlayerLost()
	{

	}

	/// <summary>
	/// The player counts as seen only when in range, inside the cone, and when a ray from eye to
	/// eye hits nothing within that distance. The flags change only on transitions, so seesPlayer
	/// stays set between checks.
	/// </summary>
	private void LookForPlayer()
	{
		if (player == null)
		{
			player = Convenience.GetPlayer();
		}

		foundPlayer = false;
		lostPlayer = false;

		float distanceToPlayer = Vector3.Distance(transform.position + eyePosition, player.position + eyePosition);

		if (distanceToPlayer <= perceptionRange)
		{
			if (PlayerWithinVisionCone())
			{
				// Any collider hit along the segment counts as a blocked view.
				if (Physics.Raycast(new Ray(transform.position + eyePosition, Vector3.Normalize((player.position + eyePosition) - (transform.position + eyePosition)) * distanceToPlayer), distanceToPlayer))
				{
					if (seesPlayer)
					{
						seesPlayer = false;
						lostPlayer = true;
					}
				}
				else
				{
					if (!seesPlayer)
					{
						seesPlayer = true;
						foundPlayer = true;
					}
				}
			}
			else
			{
				if (seesPlayer)
				{
					seesPlayer = false;
					lostPlayer = true;
				}
			}
		}
		else
		{
			if (seesPlayer)
			{
				seesPlayer = false;
				lostPlayer = true;
			}
		}
	}

	private bool PlayerWithinVisionCone()
	{
		// The unsigned angle (0 to 180) between the forward and the direction to the player, both
		// flattened to the XZ plane.
		float angleBetweenForwardAndPlayer = Vector2.Angle(new Vector2(transform.forward.x, transform.forward.z), new Vector2(player.position.x, player.position.z) - new Vector2(transform.position.x, transform.position.z));

		// A player 90 degrees to the side gives 90, which is above 60, so it is outside.
		if (angleBetweenForwardAndPlayer <= perceptionConeAngle)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Sweeps a capsule of radius 0.25 between 1 and 1.5 units above the feet along
	/// relativePosition, for its full length. Any hit means the spot is not clear.
	/// </summary>
	private bool RelativePositionIsClear(Vector3 relativePosition)
	{
		Debug.DrawRay(transform.position + controller.center, relativePosition);

		RaycastHit hitInfo;

		if (Physics.CapsuleCast(transform.position + Vector3.up, transform.position + (Vector3.up * 1.5f), 0.25f, relativePosition, out hitInfo, relativePosition.magnitude))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs once, guarded by isDead. It stops the animator, controller and collider, enables the
	/// ragdoll under rootTransform, keeps every enabled child collider from colliding with the
	/// player, swaps the material, pushes the body, spawns blood and drops both hand items.
	/// </summary>
	public void Death(Vector3 forcePoint)
	{
		if (!isDead)
		{
			gameObject.AddComponent<DeathHandler>();
			isDead = true;

			// Stop updating
			GetComponent<GnomeControlScript>().enabled = false;
			GetComponent<Animator>().enabled = false;
			controller.enabled = false;
			rigidbody.Sleep();
			collider.enabled = false;

			// Ragdoll
			Convenience.ToggleRagdoll(rootTransform.gameObject, true);
			Convenience.ToggleGravity(rootTransform.gameObject, true);

			foreach (Collider childCollider in gameObject.GetComponentsInChildren<Collider>())
			{
				if (childCollider.enabled)
				{
					Physics.IgnoreCollision(childCollider, player.collider);
				}
			}

			renderer.material = deadMaterial;

			// With the player 5 units east, the point is 2 units east and 0.1 below the enemy, so
			// the force of 7500 within radius 12.5 pushes the body away from the player and
			// slightly upward.
			Vector3 explosionPos = (transform.position + (Vector3.Normalize(player.position - transform.position) * 2));
			explosionPos.y = transform.position.y - 0.1f;

			// Death behaviour
			rootTransform.rigidbody.AddExplosionForce(7500.0f, explosionPos, 12.5f);
			Transform spawnedBlood = Instantiate(blood, forcePoint, blood.rotation) as Transform;
			spawnedBlood.parent = rootTransform;
			spawnedBlood.forward = Vector3.Normalize(player.position - transform.position);

			// Removing the joints and unparenting lets the held items fall freely.
			Destroy(rightHandItem.GetComponent<FixedJoint>());
			rightHandItem.gameObject.AddComponent<DeathHandler>();
			rightHandItem.transform.parent = null;
			Destroy(leftHandItem.GetComponent<FixedJoint>());
			leftHandItem.gameObject.AddComponent<DeathHandler>();
			leftHandItem.transform.parent = null;
		}
	}

	void Initialize()
	{
		// Every child rigidbody except the root one is put to sleep with high sleep thresholds, so
		// the ragdoll stays still until Death wakes it.
		foreach (Rigidbody rb in gameObject.GetComponentsInChildren<Rigidbody>())
		{
			if (rb != rigidbody)
			{
				rb.Sleep();
				rb.sleepVelocity = 20;
				rb.sleepAngularVelocity = 20;
			}
		}

		// Starting with target equal to the current pose avoids any turn before the first Update.
		targetRotation = transform.rotation;
		targetPosition = transform.position;
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}
}
