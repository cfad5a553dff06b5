/*
 * Writes time-stamped messages to the Unity console, prefixed with the game time from
 * Convenience.GetFormattedTime and, in one overload, with the calling component.
 */
using UnityEngine;

public class BugSlayer
{
    public static void Slay(string debug)
    {
        Debug.Log(Convenience.GetFormattedTime() + ": " + debug);
    }

    public static void Slay(string debug, MonoBehaviour caller)
    {
        Debug.Log(Convenience.GetFormattedTime() + ": " + caller + ": " + debug);
    }

    public static void Slay(Collision collision)
    {
        // Adds one name per contact point, so a collider touching at several points is listed
        // several times.
        string collisionReport = "Colliding with";
        if (collision.contacts.Length == 0)
            collisionReport += " nothing.";
        else if (collision.contacts.Length == 1)
            collisionReport += " " + collision.contacts[0].otherCollider.name + ".";
        else
        {
            // The first name is added before the loop, so "; " goes only between names.
            collisionReport += " " + collision.contacts.Length + " objects: " + collision.contacts[0].otherCollider.name;
            for (int i = 1; i < collision.contacts.Length; i++)
                collisionReport += "; " + collision.contacts[i].otherCollider.name;
            collisionReport += ".";
        }
        Debug.Log(Convenience.GetFormattedTime() + ": " + collisionReport);
    }
}
