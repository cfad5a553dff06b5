using UnityEngine;

public class AmbienceController : MonoBehaviour
{
    // Transition lists
    public Ambience[] ambiences;
    /// <summary>
    /// transitions[i] lies between ambiences[i] and ambiences[i + 1], so ambiences needs one more
    /// entry than transitions. Every transition needs a collider.
    /// </summary>
    public Transform[] transitions;
    public int AmbienceState;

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
        // Animated properties
        Transform currentTransform = transitions[0];
        float closestDistance = GetPlayerDistanceTo(currentTransform);
        int closestTransition = 0;
        // Picks the transition whose local z, ignoring sign, is closest to the player.
        for (int i = 0; i < transitions.Length; i++)
        {
            if (Mathf.Abs(GetPlayerDistanceTo(transitions[i])) < Mathf.Abs(closestDistance))
            {
                currentTransform = transitions[i];
                closestDistance = GetPlayerDistanceTo(currentTransform);
                closestTransition = i;
            }
        }
        AmbienceState = closestTransition;
        // Example: extents.z 5 and size.z 10 give t = (5 - z) / 10. At z = 5 this is 0, giving
        // ambiences[i + 1]; at z = 0 it is 0.5; at z = -5 it is 1, giving ambiences[i]. Lerp
        // clamps t beyond the box.
        Ambience.Apply(Ambience.Lerp(
            ambiences[closestTransition + 1],
            ambiences[closestTransition],
            (currentTransform.collider.bounds.extents.z - closestDistance) / currentTransform.collider.bounds.size.z));
    }

    public float GetPlayerDistanceTo(Transform targetTransform)
    {
        return targetTransform.InverseTransformPoint(player.position).z;
    }
}
