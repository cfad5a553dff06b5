/*
 * Handles the hit trigger under a gnome. Attack sets the animator's attacking flag and arms one
 * hit's damage, and OnTriggerStay deals it once while damaging is positive. Update plays a random
 * swing and grunt as an attack state comes next, clears attacking once inside it, and clears
 * hitblocked after hit drops below 0.5 outside defend. Start makes the hitbox ignore the gnome's
 * root and the player's combat collider.
 */
using UnityEngine;

public class GnomeAttackHandler : MonoBehaviour {

	private PlayerStats player;
	private int currentDamage;
	private Animator anim;
	private GnomeSpeech voice;
	private GnomeBehaviour thisGnome;
	
	public int attackDamage = 10;
	public AudioClip[] swingSounds;

	void Start () {

		Physics.IgnoreCollision(collider, Convenience.GetUltimateParent(transform).collider);
		Physics.IgnoreCollision(collider, Convenience.GetPlayer().GetComponentInChildren<PlayerCombat>().collider);

		player = Convenience.GetPlayer().GetComponent<PlayerStats>();
		anim = Convenience.GetUltimateParent(transform).GetComponentInChildren<Animator>();
		thisGnome = Convenience.GetUltimateParent(transform).GetComponent<GnomeBehaviour>();
		voice = Convenience.GetUltimateParent(transform).GetComponentInChildren<GnomeSpeech>();

	}
	
	void Update () {

		// When detached from its parent, the handler removes its collider and itself. Because
		// Destroy is deferred, the rest of this Update still runs.
		if(transform.parent == null) {
			Destroy(collider);
			Destroy(this);
		}

		if(!thisGnome.isDead) {
			if(!Convenience.GameIsPaused()) {

				if(anim.GetNextAnimatorStateInfo(0).IsTag("attack")) {
					// The isPlaying check stops the swing from restarting every frame while the
					// attack transition lasts.
					if(!audio.isPlaying) {
						audio.clip = swingSounds[Random.Range(0, swingSounds.Length)];
						audio.pitch = Random.Range(0.8f, 1.0f);
						audio.Play();
						voice.AttackGrunt();
					}
				}

				if(anim.GetCurrentAnimatorStateInfo(0).IsTag("attack")) {
					anim.SetBool("attacking", false);
				}

				if(anim.GetFloat("hit") < 0.5f && anim.GetBool("hitblocked")) {
					if(!anim.GetCurrentAnimatorStateInfo(0).IsTag("defend")) {
						anim.SetBool("hitblocked", false);
					}
				}

			}
		}

	}

	void OnTriggerStay(Collider col) {

		if(!Convenience.PlayerIsDead()) {
			if(anim.GetFloat("damaging") > 0) {
				if(currentDamage > 0) {
					// This compares against the tag of the object holding PlayerStats.
					if(col.tag == player.tag) {
						player.Damage(currentDamage);
						// Zeroing the damage limits each Attack to one hit, even though
						// OnTriggerStay repeats every physics step.
						currentDamage = 0;
					}
				}
			}
		}

	}

	public void Attack() {

		if(!thisGnome.isDead) {
			if(!Convenience.GameIsPaused()) {
				
				anim.SetBool("attacking", true);
				currentDamage = attackDamage;
				
			}
		}
		
	}
	
}
