using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A DataModel made anew from the saved preferences, as the next launch makes it.</summary>
public class Model : DataModel
{
    public static void Forget() => _instance = null;
}

public static class Play
{
    /// <summary>The example scene on empty saved progress, with the given coins.</summary>
    public static DriftScene Fresh(int coins = 0)
    {
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        PlayerPrefs.SetInt("coin", coins);
        Model.Forget();
        return DriftScene.Build();
    }

    public static void Until(this DriftScene s, Func<bool> done)
    {
        for (int i = 0; i < 3600 && !done(); i++) s.Run(1 / 60f);
        Assert.True(done());
    }

    /// <summary>Starts a run and waits for its GO.</summary>
    public static void Go(this DriftScene s)
    {
        Assert.True(s.Click("btn_start"));
        s.Run(4.05f);
    }

    public static bool Shows(this DriftScene s, string text) => s.Show().Contains(text + "\n");

    public static AudioSource Audio(this DriftScene s, int i) => s.game.GetComponents<AudioSource>()[i];
}
