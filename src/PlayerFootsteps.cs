/*
 * Plays footstep sounds on this object's AudioSource when the player's animator signals a step.
 * The sinister flag picks the left-foot curve, otherwise the right one, and SetStoneFloor picks
 * stone or metal clips.
 */
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour
{
	private Transform player;
	private Animator anim;
	public AudioClip[] footStepsOnStone;
	public AudioClip[] footStepsOnMetal;
	private bool stoneFloor;
	public bool sinister;

	void Start()
	{
		player = Convenience.GetPlayer();
		anim = player.GetComponentInChildren<Animator>();
	}
	
	void Update()
	{
		// The animator may not exist yet at Start, so it is looked up again until found.
		if (anim == null)
		{
			anim = player.GetComponentInChildren<Animator>();
		}
		else
		{
			if (sinister)
			{
				// A value above 0.5 marks the step, and waiting until the source is silent keeps a
				// sound from restarting mid-play. Pitch varies from 0.8 to 1.2.
				if (anim.GetFloat("footstepleft") > 0.5f && !audio.isPlaying)
				{
					if (stoneFloor)
					{
						audio.clip = footStepsOnStone[Random.Range(0, footStepsOnStone.Length)];
					}
					else
					{
						audio.clip = footStepsOnMetal[Random.Range(0, footStepsOnMetal.Length)];
					}

					audio.pitch = Random.Range(0.8f, 1.2f);
					audio.Play();
				}
			}
			else
			{
				if (anim.GetFloat("footstepright") > 0.5f && !audio.isPlaying)
				{
					if (stoneFloor)
					{
						audio.clip = footStepsOnStone[Random.Range(0, footStepsOnStone.Length)];
					}
					else
					{
						audio.clip = footStepsOnMetal[Random.Range(0, footStepsOnMetal.Length)];
					}

					audio.pitch = Random.Range(0.8f, 1.2f);
					audio.Play();
				}
			}
		}
	}

	/// <summary>
	/// Called with no argument, it selects stone.
	/// </summary>
	public void SetStoneFloor(bool stone = true)
	{
		stoneFloor = stone;
	}
}
