// Boots the game once per test run, as the host does, and builds the parts that many scenes share
// with the values a designer would set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "trains-tests-" + Guid.NewGuid().ToString("N"));
    public static string ProfileFile { get { return Path.Combine(DataPath, "Saves", "UserInfo" + Main.GameName + ".binary"); } }
    public static string BootProfileFile { get { return Path.Combine(DataPath, "boot-profile.binary"); } }

    /// <summary>Boots once, on a Spanish-speaking phone, and keeps a copy of the profile made at boot.</summary>
    public static void Boot()
    {
        if (Host.Main != null) return;
        CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
        Screen.SetResolution(1280, 720, false);
        Host.Boot(DataPath);
        File.Copy(ProfileFile, BootProfileFile);
    }

    /// <summary>Lets what the last test left running (fades, transitions, a level that ends on its
    /// own and goes through its finish screen) settle, then registers a scene's builder and shows
    /// the scene, as the game does by name.</summary>
    public static void Load(string name, Action build)
    {
        Boot();
        Engine.Run(4f);
        Engine.RunUntil(() => Host.FinishScreen == null && !Host.Transition.transitionsPanel.activeSelf, 10f);
        Input.SetMouseButton(0, false);
        Engine.Step();
        if (build != null) SceneManager.Register(name, build);
        SceneManager.LoadScene(name);
        Engine.Step();
    }

    /// <summary>The lines the game logs while body runs.</summary>
    public static List<string> Logged(Action body)
    {
        var lines = new List<string>();
        Application.LogCallback log = (line, stack, type) => lines.Add(line);
        Application.logMessageReceived += log;
        try { body(); }
        finally { Application.logMessageReceived -= log; }
        return lines;
    }

    public static ProgressBar Bar(Transform parent = null)
    {
        GameObject go = Host.UI("Bar", parent, typeof(ProgressBar));
        var bar = go.GetComponent<ProgressBar>();
        bar.barColor = Host.UI<Image>("Color", go.transform);
        bar.contentMask = Host.UI<Image>("Mask", go.transform);
        bar.contentParent = bar.contentMask.transform;
        bar.content = Host.UI("Content", bar.contentParent);
        bar.contentRect = (RectTransform)bar.content.transform;
        return bar;
    }

    public static Hand Hand(Transform parent = null)
    {
        GameObject go = Host.UI("Hand", parent, typeof(Hand));
        go.GetComponent<Hand>().animator = go.AddComponent<Animator>();
        return go.GetComponent<Hand>();
    }
}
