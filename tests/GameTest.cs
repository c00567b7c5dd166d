using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene from empty, with PlayerPrefs of its own.
public abstract class GameTest : IDisposable
{
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
    protected Main main;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile);
        Start();
    }

    // Starts the program again; PlayerPrefs stay.
    protected void Start()
    {
        Scene.Build();
        Commands.Frames(20);
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
            Commands.Run(command);
    }

    public void Dispose()
    {
        File.Delete(prefsFile);
    }
}
