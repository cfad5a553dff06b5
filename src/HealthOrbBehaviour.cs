using UnityEngine;

/// <summary>
/// Marks the player's health orb, where PlayerStats spawns the damage visual.
/// </summary>
public class HealthOrbBehaviour : MonoBehaviour {
}
