using UnityEngine;

public class AudioScapeController : MonoBehaviour {

    // Audio scape adjuster
    public CrossFader[] bGTracks;
    /// <summary>
    /// bGNumber is 0 or 1 and bGNumber + 1 is also read, so this needs three tracks and two
    /// transitions.
    /// </summary>
    public Transform[] transitions;
    public Transform theFacility;

    private Transform player;

    // END OF VARIABLES

    // Basic Functions
    // Awake: runs before Start, by itself, before scripts are synchronized.  Useful for setting up variables and the like.
    // Start: runs at Initialization, along with every other script.  Most functions are run here.
    // Update: runs every frame while the script is active.  That's a lot of things to do!

    void Start()
    {
        player = Convenience.GetPlayer();
    }

    void Update()
    {
        // During the end cutscene the multipliers are left at their last values.
        if (!Convenience.GetIsGameEnding())
        {
            int bGNumber;
            // Inside the facility collider the pair (0, 1) is crossfaded; outside it, the pair (1,
            // 2).
            if (theFacility.collider.bounds.Contains(player.transform.position))
                bGNumber = 0;
            else
                bGNumber = 1;

            Transform currentTransform = transitions[bGNumber];
            float closestDistance = GetPlayerDistanceTo(currentTransform);

            CrossFader.CrossfadeCrossfaders(
                bGTracks[bGNumber + 1],
                bGTracks[bGNumber],
                (currentTransform.collider.bounds.extents.z - closestDistance) / currentTransform.collider.bounds.size.z);
        }

    }

    public float GetPlayerDistanceTo(Transform targetTransform)
    {
        return targetTransform.InverseTransformPoint(player.position).z;
    }

    public void modifyMasterVolume(float amount)
    {
        // Update overwrites the multipliers of the two crossfaded tracks each frame unless the
        // game is ending.
        foreach (CrossFader c in bGTracks)
        {
            c.volumeMultiplier += amount;
        }
    }
}
