using System;
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a test's scene the way the player's build does: the build's scenes, then this one.</summary>
public static class Host
{
    public static void Load(Action build)
    {
        Engine.Reset();
        Scenes.AddAll();
        Engine.AddScene("Test", build);
        SceneManager.LoadScene("Test");
        Engine.Frame();
    }

    /// <summary>Starts a scene of the Core with the job's objects added, and returns the Core.</summary>
    public static Core Core(Action<Core> add = null)
    {
        Core core = null;
        Load(() => { core = Scenes.Core(); add?.Invoke(core); });
        return core;
    }

    /// <summary>No script threw in a message, coroutine or click (the host logs what it catches).</summary>
    public static void NoExceptions() => Assert.False(Engine.Log.Exists(l => l.Contains("Exception")), string.Join("\n", Engine.Log));
}
