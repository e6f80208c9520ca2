using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts one of the example's scenes on a fresh prefs file and plays input lines through the
/// example's own loop, as a player would type them.
/// </summary>
static class Play
{
    public static string Prefs;

    public static void Start(string scene, string prefs = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        PlayerPrefs.FilePath = Prefs;
        Engine.Quit = false;
        UnityEngine.Random.seed = 7;
        Input.SetFrame(new string[0], new Dictionary<string, float>());
        Scenes.Register();
        Engine.LoadLevel(scene);
    }

    /// <summary>The console output of the lines.</summary>
    public static string Lines(params string[] lines)
    {
        var output = new StringWriter();
        var before = Console.Out;
        Console.SetOut(output);
        try
        {
            Program.Run(new StringReader(string.Join("\n", lines)));
        }
        finally
        {
            Console.SetOut(before);
        }
        return output.ToString();
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static GravitationalObject Grav(string name)
    {
        return GameObject.Find(name).GetComponentInParent<GravitationalObject>();
    }
}
