/*
 * Static helpers shared across the game. They cover physics and corpse timing constants; accessors
 * that find the objects tagged "Game" and "Player" and read or write fields on their
 * MasterController, GUIHandler and PlayerStats; time and date strings for logs and screenshot
 * names; time-based waves; and bulk switches over the Rigidbodies and colliders under an object.
 * Every accessor repeats the tag lookup on each call rather than caching it. Several getters fall
 * back to a default (false, 0, 1 or 100) when a component is missing. The others read through the
 * lookup directly and need the tagged object and component to be present.
 */
using UnityEngine;
using System;

public class Convenience
{
    public static float worldFloor = -4f;
    public static float gravity = 12f;
    /// <summary>
    /// Seconds after death until DeathHandler puts the ragdoll to sleep and turns off its
    /// colliders. corpseFadeTime is when it begins fading the body out.
    /// </summary>
    public static float ragdollLifeTime = 5f;
    public static float corpseFadeTime = 10f;

    public static string settingsFileName = "settings.ini";

    // Player info
    /// <summary>
    /// Returns the transform of the object tagged 'Player'.
    /// </summary>
    /// <returns>Player's transform.</returns>
    public static Transform GetPlayer()
    {
        // Null when no object has the Player tag, so callers that dereference the result need a
        // player present.
        if (GameObject.FindGameObjectWithTag("Player") != null)
            return GameObject.FindGameObjectWithTag("Player").transform;
        else
            return null;
    }

    public static MasterController GetMaster()
    {
        // Requires an object tagged Game to exist.
        return GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>();
    }

    /// <summary>
    /// Is the player dead?
    /// </summary>
    /// <returns>The player's dead flag.</returns>
    public static bool PlayerIsDead()
    {
        return GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerStats>().isDead;
    }

    public static bool GameIsPaused()
    {
        // Counts as not paused when the Game object has no MasterController. The Game object
        // itself must still exist.
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>() == null)
            return false;
        return GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().gameIsPaused;
    }

    public static float GetMouseSensitivityMultiplier()
    {
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>() == null)
            return 1f;
        // Sensitivity is a percentage: 100 gives a multiplier of 1, and 50 gives 0.5.
        return GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().mouseSensitivity / 100f;
    }

    public static int GetMouseSensitivity()
    {
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>() == null)
            return 100;
        // Rounded to the nearest whole number. The fallback of 100 matches the multiplier's
        // fallback of 1.
        return Mathf.RoundToInt(GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().mouseSensitivity);
    }

    public static void SetMouseSensitivity(int newSensitivity)
    {
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>() != null)
            GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().mouseSensitivity = newSensitivity;
    }

    public static int GetBrightness()
    {
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<GUIHandler>() == null)
            return 100;
        // Brightness is held on GUIHandler, not MasterController, and is rounded like the
        // sensitivity.
        return Mathf.RoundToInt(GameObject.FindGameObjectWithTag("Game").GetComponent<GUIHandler>().brightness);
    }

    public static float GetBrightnessMultiplier()
    {
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<GUIHandler>() == null)
            return 1f;
        // Percentage to factor: 100 gives 1, and 150 gives 1.5, the value Ambience.Apply scales
        // light by.
        return GameObject.FindGameObjectWithTag("Game").GetComponent<GUIHandler>().brightness / 100f;
    }

    public static void SetBrightness(int newBrightness)
    {
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<GUIHandler>() != null)
            GameObject.FindGameObjectWithTag("Game").GetComponent<GUIHandler>().brightness = newBrightness;
    }


    public static int GetPlayerHealth()
    {
        // A missing player or missing PlayerStats both read as 0 health.
        if (GameObject.FindGameObjectWithTag("Player") == null)
            return 0;
        if (GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerStats>() == null)
            return 0;
        return GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerStats>().health;
    }

    public static void SetPlayerHealth(int newHealth)
    {
        if (GameObject.FindGameObjectWithTag("Player") != null && GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerStats>() != null)
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerStats>().health = newHealth;
    }

    public static int GetGameState()
    {
        // Without a MasterController the state reads as 0.
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>() == null)
            return 0;
        return GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().gameState;
    }

    public static void SetGameState(int newGameState)
    {
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>() != null)
            GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().gameState = newGameState;
    }

    public static void ProgressGameState()
    {
        // Adds one to the state; no upper limit is checked here.
        if (GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>() != null)
            GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().gameState += 1;
    }

    public static void FixCameraPosition()
    {
        Transform cameraAnchor = Camera.main.transform.parent;
        // Puts the anchor 1.7 units above the player and stores that same offset in positionFix,
        // so CameraFollow keeps it there. The main camera's parent must carry a CameraFollow.
        cameraAnchor.position = GameObject.FindGameObjectWithTag("Player").transform.position + Vector3.up * 1.7f;
        cameraAnchor.GetComponent<CameraFollow>().positionFix = cameraAnchor.position - GameObject.FindGameObjectWithTag("Player").transform.position;
    }

    /// <summary>
    /// What is the date today, according to the operating system.
    /// </summary>
    /// <returns>Date Stamp: dd_mm_yyyy.</returns>
    public static string GetDate()
    {
        DateTime date = DateTime.Today;
        string dayPadding = string.Empty;
        string monthPadding = string.Empty;
        // Pads single-digit parts with a zero: day 5 of month 3 gives "05_03_" followed by the
        // year.
        if (date.Month < 10)
            monthPadding = "0";
        if (date.Day < 10)
            dayPadding = "0";
        return dayPadding + date.Day + "_" + monthPadding + date.Month + "_" + date.Year;
    }


    /// <summary>
    /// Returns the time since the game began in a readable format. 
    /// </summary>
    /// <returns>Formatted time: h:m:s.ms.</returns>
    public static string GetFormattedTime()
    {
        // Game time rounded to whole milliseconds in an int, which holds up to about 596 hours.
        int totalMilliseconds = (int)Mathf.Round(Time.time * 1000);
        int milliseconds = totalMilliseconds % 1000;
        int seconds = totalMilliseconds / 1000;
        // Subtracting the remainder first makes the division exact. At 3725.5 s the total is
        // 3725500 ms, giving 500 ms, 62 minutes, then 5 s, then 1 hour and 2 minutes:
        // "01:02:05.500".
        int minutes = (seconds - seconds % 60) / 60;
        seconds -= minutes * 60;
        int hours = (minutes - minutes % 60) / 60;
        minutes -= hours * 60;

        string millisecondsPadding = string.Empty;
        string secondsPadding = string.Empty;
        string minutesPadding = string.Empty;
        string hoursPadding = string.Empty;

        // Milliseconds are padded to three digits: 7 becomes "007" and 45 becomes "045".
        if (milliseconds < 10)
            millisecondsPadding = "00";
        else if (milliseconds < 100)
            millisecondsPadding = "0";

        if (seconds < 10)
            secondsPadding = "0";
        if (minutes < 10)
            minutesPadding = "0";
        // Hours are padded only to two digits; 100 or more hours print in full.
        if (hours < 10)
            hoursPadding = "0";

        return hoursPadding + hours + ":" + minutesPadding + minutes + ":" + secondsPadding + seconds + "." + millisecondsPadding + milliseconds;
    }


    /// <summary>
    /// Retrurns the highest parent of an object within a hierarchy.
    /// </summary>
    /// <param name="trans">Target object</param>
    /// <returns>Parent object</returns>
    public static Transform GetUltimateParent(Transform trans)
    {
        Transform result = trans;
        // Walks up until a transform has no parent; a root object returns itself.
        for (; result.parent; result = result.parent) ;
        return result;
    }

    /// <summary>
    /// Writes a time-stamped debug string to the log.
    /// </summary>
    /// <param name="debug">Message to log.</param>
    public static void BugSlayer(string debug)
    {
        Debug.Log(GetFormattedTime() + ": " + debug);
    }

    public static void BugSlayer(string debug, MonoBehaviour caller)
    {
        // A component's string form includes its object name and type.
        Debug.Log(GetFormattedTime() + ": " + caller + ": " + debug);
    }

    /// <summary>
    /// Lists one name per contact point, so a collider touching at several points appears several
    /// times. Three contacts give "Colliding with 3 objects: A; B; C."
    /// </summary>
    public static void BugSlayer(Collision collision)
    {
        string collisionReport = "Colliding with";
        if (collision.contacts.Length == 0)
            collisionReport += " nothing.";
        else if (collision.contacts.Length == 1)
            collisionReport += " " + collision.contacts[0].otherCollider.name + ".";
        else
        {
            collisionReport += " " + collision.contacts.Length + " objects: " + collision.contacts[0].otherCollider.name;
            for (int i = 1; i < collision.contacts.Length; i++)
                collisionReport += "; " + collision.contacts[i].otherCollider.name;
            collisionReport += ".";
        }
        Debug.Log(GetFormattedTime() + ": " + collisionReport);
    }

    /// <summary>
    /// Returns a float value 0-1 corresponding to the fraction of the current second that has passed.  So, for example, if the time is 01:34.6 the returned value will be 0.6.
    /// Useful for randomization and animations.
    /// </summary>
    /// <returns>0-1 float corresponding to the fraction of the current second.</returns>
    public static float CurrentSecond()
    {
        return Time.time - Mathf.Floor(Time.time);
    }

    public static float TimeSine(float timePeriod = 1f)
    {
        // A sine over a cycle of timePeriod seconds, from -1 to 1. With a period of 2 it is 1 at
        // 0.5 s and 0 at 1 s.
        return Mathf.Sin(((Time.time) % timePeriod) / timePeriod * Mathf.PI * 2);
    }

    public static float zeroToOneTimeSine(float timePeriod = 1f)
    {
        // Maps the sine onto 0..1: -1 becomes 0, 0 becomes 0.5, and 1 stays 1.
        return (TimeSine(timePeriod) / 2) + 0.5f;
    }

    public static void ToggleAllRigidBodies(GameObject targetObject, bool awake = true)
    {
        // Only bodies in the opposite state are touched, in the target and its active children.
        if (awake)
        {
            foreach(Rigidbody r in targetObject.GetComponentsInChildren<Rigidbody>())
            {
                if (r.IsSleeping())
                    r.WakeUp();
            }
        }
        else
        {
            foreach (Rigidbody r in targetObject.GetComponentsInChildren<Rigidbody>())
            {
                if(!r.IsSleeping())
                    r.Sleep();
            }
        }
    }

    public static void ToggleRigidKinematics(GameObject targetObject, bool kinematic)
    {
        foreach (Rigidbody r in targetObject.GetComponentsInChildren<Rigidbody>())
        {
            // Sets every Rigidbody found under the target, including one on the target itself.
            r.isKinematic = kinematic;
        }
    }

    public static void ToggleGravity(GameObject targetObject, bool gravityEnabled)
    {
        foreach (Rigidbody r in targetObject.GetComponentsInChildren<Rigidbody>())
        {
            r.useGravity = gravityEnabled;
        }
    }

    public static void ToggleRagdoll(GameObject targetObject, bool ragdollEnabled = true)
    {
        if (ragdollEnabled)
        {
            foreach (Transform t in targetObject.GetComponentsInChildren<Transform>())
            {
                // Every transform is visited, so a part with a collider but no Rigidbody still has
                // its collider switched.
                if (t.rigidbody != null && t.rigidbody.IsSleeping())
                    t.rigidbody.WakeUp();
                if (t.collider != null)
                    t.collider.enabled = true;
            }
        }
        else
        {
            foreach (Transform t in targetObject.GetComponentsInChildren<Transform>())
            {
                if (t.rigidbody != null && !t.rigidbody.IsSleeping())
                    t.rigidbody.Sleep();
                if (t.collider != null)
                    t.collider.enabled = false;
            }
        }
    }

    public static bool GetIsGameEnding()
    {
        // Needs both the Game object and its MasterController; unlike GameIsPaused, there is no
        // fallback.
        return GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().endCutScene;
    }

    public static void ActivateEndGameCutscene()
    {
        GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().endCutScene = true;
    }

    public static bool GetIsDebugMode()
    {
        return GameObject.FindGameObjectWithTag("Game").GetComponent<MasterController>().debugMode;
    }

    public static Animator GetPlayerAnimator()
    {
        // Returns the first Animator on the player or its children; needs a player present.
        return GetPlayer().GetComponentInChildren<Animator>();
    }
}
