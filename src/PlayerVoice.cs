/*
 * Plays the player's voice clips through this object's AudioSource. Each frame it moves to the
 * current model's position, which PlayerStats replaces on respawn, so the sounds come from the
 * model. The jump and attack clips are picked at random.
 */
using UnityEngine;

public class PlayerVoice : MonoBehaviour {

	public AudioClip hitSound;
	public AudioClip deathSound;
	public AudioClip[] jumpSounds;
	public AudioClip[] attackSounds;

	private PlayerStats player;

	// Use this for initialization
	void Start () {
		player = Convenience.GetPlayer().GetComponent<PlayerStats>();
	}
	
	// Update is called once per frame
	void Update () {
		if (player.thisModel != null)
		{
			transform.position = player.thisModel.position;
		}
	}

	public void Hit()
	{
		audio.PlayOneShot(hitSound, 0.5f);
	}

	public void Jump()
	{
		// The integer Random.Range excludes its upper bound, so any index in the array can be
		// chosen.
		audio.PlayOneShot(jumpSounds[Random.Range(0, jumpSounds.Length)], 0.2f);
	}

	public void Attack()
	{
		audio.PlayOneShot(attackSounds[Random.Range(0, attackSounds.Length)], 0.2f);
	}

	public void Death()
	{
		audio.PlayOneShot(deathSound, 0.5f);
	}
}
