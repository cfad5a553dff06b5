/*
 * Holds one set of fog and ambient-light values and pushes it into Unity's global RenderSettings
 * and the main camera. Lerp blends two sets by a factor clamped to 0..1, and Apply writes the
 * result, scaling the ambient light by the brightness setting on every call. GetCurrentState reads
 * the state index published by an AmbienceController on the object tagged "Ambience".
 */
using UnityEngine;
using System;

/// <summary>
/// Serializable lets Unity show and save instances, such as array entries, in the inspector.
/// </summary>
[Serializable]
public class Ambience
{
    public float fogStart;
    public float fogEnd;
    public Color fogColour;
    public Color ambientLightColour;

    public Ambience(float fogStartDistance, float fogEndDistance, Color fogCol, Color ambientLightCol)
    {
        fogStart = fogStartDistance;
        fogEnd = fogEndDistance;
        fogColour = fogCol;
        ambientLightColour = ambientLightCol;
    }

    /// <summary>
    /// Applies an Ambient setting to the current level, only changing fog values that differ from the current ones.
    /// </summary>
    /// <param name="amb">Ambience setting.</param>
    public static void Apply(Ambience amb)
    {
        // Only the red, green and blue channels are scaled and alpha is kept. With brightness 150
        // the multiplier is 1.5, so a channel of 0.4 becomes 0.6.
        RenderSettings.ambientLight = new Color(amb.ambientLightColour.r * Convenience.GetBrightnessMultiplier(), amb.ambientLightColour.g * Convenience.GetBrightnessMultiplier(), amb.ambientLightColour.b * Convenience.GetBrightnessMultiplier(), amb.ambientLightColour.a);
        if (!RenderSettings.fogColor.Equals(amb.fogColour))
        {
            RenderSettings.fogColor = amb.fogColour;
            // The camera background takes the fog colour too, so empty sky shows the same colour
            // as fully fogged geometry.
            Camera.main.backgroundColor = amb.fogColour;
        }
        if (!RenderSettings.fogStartDistance.Equals(amb.fogStart))
        {
            RenderSettings.fogStartDistance = amb.fogStart;
        }
        if (!RenderSettings.fogEndDistance.Equals(amb.fogEnd))
        {
            RenderSettings.fogEndDistance = amb.fogEnd;
            // The far plane follows the fog end but stays between 64 and 400: a fog end of 30
            // gives 64, and one of 1000 gives 400.
            Camera.main.farClipPlane = Mathf.Clamp(amb.fogEnd, 64, 400);
        }
    }

    public static Ambience Lerp(Ambience ambience1, Ambience ambience2, float t)
    {
        t = Mathf.Clamp(t, 0f, 1f);
        // At either end an input is returned as the same reference, so a caller that edits the
        // result edits that input.
        if (t == 0)
            return ambience1;
        if (t == 1)
            return ambience2;
        return new Ambience(
            Mathf.Lerp(ambience1.fogStart, ambience2.fogStart, t),
            Mathf.Lerp(ambience1.fogEnd, ambience2.fogEnd, t),
            Color.Lerp(ambience1.fogColour, ambience2.fogColour, t),
            Color.Lerp(ambience1.ambientLightColour, ambience2.ambientLightColour, t)
            );
    }

    public static int GetCurrentState()
    {
        // Returns 0 when there is no Ambience-tagged object or it has no AmbienceController, which
        // reads the same as state 0.
        if (GameObject.FindGameObjectWithTag("Ambience") != null && GameObject.FindGameObjectWithTag("Ambience").GetComponent<AmbienceController>() != null)
            return GameObject.FindGameObjectWithTag("Ambience").GetComponent<AmbienceController>().AmbienceState;
        return 0;
    }

}
