using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. It loads scene "splash" as the engine loads scene 0 and runs
/// frames from the lines typed on standard input (see README.md). The first argument names the
/// prefs file.
/// </summary>
public static class Program
{
    private static readonly List<Action> nextFrame = new List<Action>();

    public static void Main(string[] args)
    {
        PlayerPrefs.FilePath = args.Length > 0 ? args[0] : "playerprefs.json";
        Scenes.Register();
        Engine.LoadLevel("splash");
        Run(Console.In);
    }

    /// <summary>Carries out each line until the input ends or the game quits.</summary>
    public static void Run(TextReader input)
    {
        string line;
        while (!Engine.Quit && (line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            int frames;
            if (int.TryParse(words[0], out frames)) RunFrames(frames, words.Skip(1));
            else if (words[0] == "type") Input.Type(rest.Replace("\\n", "\n"));
            else if (words[0] == "click") Engine.Click = rest;
            else if (words[0] == "slide" && words.Length == 3) Slide(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
            else if (words[0] == "show") Show();
            else Console.WriteLine("Unknown input: " + line);
        }
    }

    private static void Slide(string name, float value)
    {
        nextFrame.Add(() =>
        {
            var slider = GameObject.Find(name)?.GetComponent<Slider>();
            if (slider != null) slider.value = value;
        });
    }

    /// <summary>Holds the buttons and sets the axes (Mouse_X for "Mouse X") for the frames.</summary>
    private static void RunFrames(int frames, IEnumerable<string> words)
    {
        var buttons = words.Where(w => !w.Contains('=')).ToList();
        var axes = words.Where(w => w.Contains('=')).Select(w => w.Split('='))
            .ToDictionary(p => p[0].Replace('_', ' '), p => float.Parse(p[1], CultureInfo.InvariantCulture));
        for (int i = 0; i < frames && !Engine.Quit; i++)
        {
            Input.SetFrame(buttons, axes);
            foreach (var action in nextFrame) action();
            nextFrame.Clear();
            Engine.Frame();
        }
    }

    /// <summary>An active object (name, tag, position, scale, a text or colour it shows) and its children,
    /// indented under it.</summary>
    private static void ShowObject(Transform t, string indent)
    {
        if (!t.gameObject.activeInHierarchy) return;
        string text = t.GetComponent<TextMesh>()?.text ?? t.GetComponent<Text>()?.text;
        var image = t.GetComponent<Image>();
        Console.WriteLine("{0}{1} [{2}] at {3}{4}{5}{6}", indent, t.name, t.tag, t.position,
            t.localScale == Vector3.one ? "" : " scale " + t.lossyScale,
            text == null ? "" : " text \"" + text.Replace("\n", "\\n") + "\"", image == null ? "" : " colour " + image.color);
        for (int i = 0; i < t.childCount; i++) ShowObject(t.GetChild(i), indent + "  ");
    }

    /// <summary>What a player would see: the level, the time, the active objects, the cameras'
    /// colours and the last frame's GUI draws.</summary>
    private static void Show()
    {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Level {0}, time {1:0.00} s", Engine.LoadedLevel, Engine.TimeSinceStart));
        foreach (var o in Engine.SceneObjects.Where(o => o.transform.parent == null)) ShowObject(o.transform, "  ");
        foreach (var camera in UnityEngine.Object.FindObjectsOfType<Camera>())
            Console.WriteLine("  Camera {0}: background {1}", camera.name, camera.backgroundColor);
        foreach (var draw in Engine.Draws)
            Console.WriteLine("  GUI " + draw);
    }
}
