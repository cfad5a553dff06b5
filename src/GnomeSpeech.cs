using UnityEngine;

/// <summary>
/// A gnome's voice, on a child of the gnome.
/// </summary>
public class GnomeSpeech : MonoBehaviour {

	public AudioClip[] gruntSounds;

	public void AttackGrunt()
	{
		// Random.Range with ints excludes the upper bound, so every index is valid.
		audio.PlayOneShot(gruntSounds[Random.Range(0, gruntSounds.Length)], 0.2f);
	}
}
