/*
 * Plays one music clip on two AudioSources added at Start, so the loop can overlap itself. The
 * active source fades in over the first 4% of the clip and then holds at maximumVolume. Once it
 * passes 90%, the other source becomes active and is told to play, while the old one fades to
 * silence over the last 10%. volumeMultiplier scales both sources after each frame's volumes are
 * set, and CrossfadeCrossfaders sets it on two faders from one control value.
 */
using UnityEngine;

public class CrossFader : MonoBehaviour
{
    public AudioClip music;
    public float maximumVolume = 0.5f, volumeMultiplier = 1f;

    /// <summary>
    /// aSource1 and aSource2 are the two added sources; activeSource and inactiveSource point at
    /// them and swap roles.
    /// </summary>
    private AudioSource aSource1, aSource2, activeSource, inactiveSource;
    private float trackPosition;

    // Use this for initialization
    void Start()
    {
        aSource1 = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        aSource1.playOnAwake = false;
        aSource1.clip = music;
        aSource2 = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        aSource2.playOnAwake = false;
        aSource2.clip = music;

        aSource1.volume = 0;
        aSource1.Play();
        activeSource = aSource1;
        inactiveSource = aSource2;
    }

    void Update()
    {

        // Fraction of the clip played, from 0 at the start to 1 at the end.
        trackPosition = activeSource.time / activeSource.clip.length;

        if (trackPosition < 0.04f)
        {
            // Linear fade-in: at 2% of the clip the volume is half of maximumVolume, and at 4% it
            // is full.
            activeSource.volume = ((activeSource.time / (activeSource.clip.length * 0.04f)) * maximumVolume);
        }
        else if (trackPosition > 0.90f)
        {
            if (activeSource == aSource1)
            {
                activeSource = aSource2;
                inactiveSource = aSource1;
            }
            else
            {
                activeSource = aSource1;
                inactiveSource = aSource2;
            }
            activeSource.Play();
        }
        else
        {
            activeSource.volume = maximumVolume;
        }

        if ((inactiveSource.time / inactiveSource.clip.length) > 0.90f)
        {
            // The drop is the maximum times the seconds past 90% over 10% of the length. With
            // 100 s and a maximum of 0.5, the volume is 0.5 at 90 s, 0.25 at 95 s and 0 at the end.
            inactiveSource.volume = maximumVolume - maximumVolume * (((inactiveSource.time - (inactiveSource.clip.length*0.90f))) / (inactiveSource.clip.length * 0.10f));
        }
        else
        {
            inactiveSource.volume = 0;
        }

        // Applied after this frame's volume for each source has been worked out.
        activeSource.volume *= volumeMultiplier;
        inactiveSource.volume *= volumeMultiplier;
    }

    public static void CrossfadeCrossfaders(CrossFader crossFade1, CrossFader crossFade2, float fadeControl)
    {
        crossFade1.volumeMultiplier = Mathf.Clamp(1 - fadeControl, 0f, 1f);
        // A fadeControl of 0 gives multipliers of 1 and 0, and 0.25 gives 0.75 and 0.5. From 0.5
        // up the second is at full, while the first falls to 0 at 1.
        crossFade2.volumeMultiplier = Mathf.Clamp(fadeControl * 2, 0f, 1f);
    }
}
