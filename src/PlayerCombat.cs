/*
 * Reads attack input, starts the player's attack animation, and keeps this blade collider glued to
 * the mechanical arm. Curves on the player's animator decide when a new attack may start
 * ("chainattackframe"), when contact hurts ("damaging") and when a swing sound plays
 * ("playsound"). While damaging, collisions kill GnomeBehaviour enemies or, when they are in a
 * "defend" state, register a shield hit.
 */
using UnityEngine;

public class PlayerCombat : MonoBehaviour
{
	public float attackCooldown;
	public Transform slashVisual;

	private Transform mechanicalArm;
	private Transform mechBlade;
	private Animator anim;
	private bool isAttacking;
	private bool isDamaging;
	public AudioClip[] sounds;
	private bool soundPlaying;

	private CharacterController playerController;
	private PlayerVoice voice;

	void Start()
	{
		// Keeps the blade from colliding with its own wielder.
		Physics.IgnoreCollision(collider, Convenience.GetPlayer().collider);
		mechanicalArm = GameObject.FindGameObjectWithTag("MechArm").transform;
		mechBlade = GameObject.FindGameObjectWithTag("MechBlade").transform;
		voice = Convenience.GetUltimateParent(transform).GetComponentInChildren<PlayerVoice>();
	}

	void Update()
	{
		if (!Convenience.PlayerIsDead())
		{
			if (anim == null)
			{
				anim = Convenience.GetPlayerAnimator();
			}

			if (!Convenience.GameIsPaused())
			{
				// Cleared each frame, so "attacking" is set only on the frame the button is
				// pressed.
				anim.SetBool("attacking", false);

				if (Input.GetButtonDown("Attack") && !Convenience.GetIsGameEnding())
				{
					// A new swing can start outside any attack state, or as a chain once the
					// current one has passed 0.9 on its chain curve.
					if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("attack") || anim.GetFloat("chainattackframe") > 0.9f)
					{
						anim.SetBool("attacking", true);
						Transform spawnedSlash = Instantiate(slashVisual, mechBlade.position, slashVisual.rotation) as Transform;
						spawnedSlash.parent = mechBlade;
					}
				}

				// Contact does harm only while the animation's "damaging" curve is positive.
				if (anim.GetFloat("damaging") > 0.0f)
				{
					isDamaging = true;
				}
				else
				{
					isDamaging = false;
				}
			}
		}

		if (!Convenience.PlayerIsDead() && !Convenience.GameIsPaused())
		{
			if (mechanicalArm == null)
			{
				mechanicalArm = GameObject.FindGameObjectWithTag("MechArm").transform;
			}

			transform.position = mechanicalArm.transform.position;

			if (mechBlade == null)
			{
				mechBlade = GameObject.FindGameObjectWithTag("MechBlade").transform;
			}

			// soundPlaying latches so each rise of "playsound" gives one sound. It is re-armed
			// once the value is back at 0.
			if (!soundPlaying && anim.GetFloat("playsound") > 0.0f)
			{
				// A random clip with pitch between 0.95 and 1.15, plus a voice line, for each
				// swing.
				mechBlade.audio.clip = sounds[Random.Range(0, sounds.Length)];
				mechBlade.audio.pitch = Random.Range(0.95f, 1.15f);
				mechBlade.audio.Play();
				voice.Attack();
				soundPlaying = true;
			}

			if (anim.GetFloat("playsound") <= 0.0f)
			{
				soundPlaying = false;
			}

			transform.rotation = mechanicalArm.rotation;
		}
	}

	/// <summary>
	/// On first contact, a defending gnome records a blocked hit and a shield hit, and any other
	/// gnome dies.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (!Convenience.PlayerIsDead() && isDamaging)
		{
			foreach (ContactPoint contact in collision.contacts)
			{
				GnomeBehaviour script = contact.otherCollider.GetComponent<GnomeBehaviour>();

				if (script != null)
				{
					if (script.transform.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("defend"))
					{
						script.transform.GetComponentInChildren<Animator>().SetBool("hitblocked", true);
						script.ShieldHit(contact.point);
					}
					else
					{
						script.Death(contact.point);
					}
				}
			}
		}
	}

	/// <summary>
	/// Handles contacts that persist. Iterating a Transform walks its direct children, so each
	/// child with a collider is taken out of collisions with the blade once the gnome is dead or
	/// has just been killed.
	/// </summary>
	void OnCollisionStay(Collision collision)
	{
		if (!Convenience.PlayerIsDead() && isDamaging)
		{
			foreach (ContactPoint contact in collision.contacts)
			{
				GnomeBehaviour script = contact.otherCollider.GetComponent<GnomeBehaviour>();

				if (script != null)
				{
					if (script.isDead)
					{
						foreach (Transform limb in script.GetComponentInChildren<Transform>())
						{
							if (limb.collider != null)
							{
								Physics.IgnoreCollision(collider, limb.collider);
							}
						}
					}
					else
					{
						// Here a gnome dies only when its "blocking" curve is not positive.
						if (script.transform.GetComponentInChildren<Animator>().GetFloat("blocking") <= 0.0f)
						{
							script.Death(contact.point);

							foreach (Transform limb in script.GetComponentInChildren<Transform>())
							{
								if (limb.collider != null)
								{
									Physics.IgnoreCollision(collider, limb.collider);
								}
							}
						}
					}

					// "hitblocked" lets one ongoing defend register only one shield hit.
					if (script.transform.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("defend") && !script.transform.GetComponentInChildren<Animator>().GetBool("hitblocked"))
					{
						script.transform.GetComponentInChildren<Animator>().SetBool("hitblocked", true);
						script.ShieldHit(contact.point);
					}
				}
			}
		}
	}

	public bool IsAttacking()
	{
		return isAttacking;
	}

	public static bool IsInAttackAnimation()
	{
		Animator anim = Convenience.GetPlayerAnimator();
		
		// Checking the next state too makes this true during the transition into an attack.
		if (anim.GetCurrentAnimatorStateInfo(0).IsTag("attack") || anim.GetNextAnimatorStateInfo(0).IsTag("attack"))
		{
			return true;
		}

		return false;
	}
}
