using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// Builds the level as the start does, in a folder of the test's own, and runs its frames.
static class Play
{
    public static void Level()
    {
        Application.dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.dataPath);
        SaveLoad.currentFilePath = Application.dataPath + "/SaveGame.sav";
        UnityEngine.Random.seed = 1;
        // The game's clock starts again, so that no test's timing rests on those run before it.
        Time.time = 0f;
        Input.Reset();
        Host.hasQuit = false;
        global::Level.Build();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Host.hasQuit; i++)
            Host.Step(1f / 60f);
    }

    public static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    public static T Get<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponentInChildren<T>();
    }

    // What the scripts print (the sounds among it) while the action runs.
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    // A private field of a script, as the script computed it.
    public static T Field<T>(object script, string name)
    {
        return (T)script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(script);
    }
}
