// The host's part: starts the game as the player does and reads commands from standard input,
// one a line (key NAME, hold NAME SECONDS, click NAME, wait SECONDS, quit). After each it prints a
// status line, then what changed on the stand-in's screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static readonly Dictionary<GameObject, bool> shown = new Dictionary<GameObject, bool>();
    static readonly Dictionary<TMP_Text, string> texts = new Dictionary<TMP_Text, string>();
    static readonly Dictionary<AudioSource, int> sounds = new Dictionary<AudioSource, int>();
    static int logged;

    public static void Main()
    {
        Scenes.AddAll();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        Report("start");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            try { Do(words); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); continue; }
            Report(line.Trim());
            if (Engine.QuitRequested) { Console.WriteLine("the game asked to quit"); break; }
        }
    }

    static void Do(string[] w)
    {
        float Seconds(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "key":
                Engine.Press(Enum.Parse<KeyCode>(w[1]));
                Engine.Frame();
                break;
            case "hold":
                var key = Enum.Parse<KeyCode>(w[1]);
                Engine.Hold(key);
                Engine.Run(Seconds(2));
                Engine.Release(key);
                break;
            case "click":
                if (!Engine.Click(w[1])) Console.WriteLine($"? no active button {w[1]}");
                Engine.Frame();
                break;
            case "wait":
                Engine.Run(Seconds(1));
                break;
            default:
                throw new ArgumentException($"unknown command {w[0]}");
        }
    }

    static void Report(string command)
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        var ui = GameObject.Find("UIManager")?.GetComponent<UIManager>();
        string status = $"[{command}] scene {Engine.ActiveSceneName}";
        if (player != null) status += $", player at {player.transform.position}";
        if (ui != null) status += $", lives {ui.lives.Count(l => l.enabled)}, gold {ui.goldCountText.text}";
        Console.WriteLine(status);

        var objects = Engine.SceneObjects().ToList();
        foreach (var g in shown.Keys.ToList()) if (g == null) shown.Remove(g);
        var changed = objects.Where(g => shown.TryGetValue(g, out var was) && was != g.activeInHierarchy).ToHashSet();
        foreach (var g in changed)
            if (g.transform.parent == null || !changed.Contains(g.transform.parent.gameObject))
                Console.WriteLine((g.activeInHierarchy ? "  +" : "  -") + g.name);
        foreach (var g in objects) shown[g] = g.activeInHierarchy;
        foreach (var t in objects.SelectMany(Engine.Components).OfType<TMP_Text>())
        {
            if (texts.TryGetValue(t, out var was) && was != t.text) Console.WriteLine($"  {t.transform.parent?.name}/{t.name}: \"{t.text}\"");
            texts[t] = t.text;
        }
        foreach (var s in objects.SelectMany(Engine.Components).OfType<AudioSource>())
        {
            sounds.TryGetValue(s, out var was);
            foreach (var clip in s.Played.Skip(was)) Console.WriteLine($"  sound {clip.name}");
            sounds[s] = s.Played.Count;
        }
        foreach (var l in Engine.Log.Skip(logged)) Console.WriteLine("  log " + l.Split('\n')[0]);
        logged = Engine.Log.Count;
    }
}
