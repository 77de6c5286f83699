// Test helper: a fresh engine world in a temporary data folder, started as the host starts it.
using System;
using System.IO;
using UnityEngine;

public static class World
{
    public static string NewFolder()
    {
        string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        return dataPath;
    }

    /// <summary>A fresh world and server; with a data folder given, a restart of the same player.</summary>
    public static string Fresh(string dataPath = null)
    {
        if (dataPath == null) GameServer.Reset();
        dataPath = dataPath ?? NewFolder();
        Engine.Reset(dataPath);
        UnityEngine.Random.InitState(0);
        return dataPath;
    }

    /// <summary>Starts a scene as the host does, then runs the given seconds.</summary>
    public static string Start(string scene, string dataPath = null, float seconds = 1f)
    {
        if (dataPath == null) GameServer.Reset();
        dataPath = dataPath ?? NewFolder();
        UnityEngine.Random.InitState(0);
        Scenes.Start(dataPath, scene);
        Engine.RunSeconds(seconds);
        return dataPath;
    }

    /// <summary>Opens a tab of the tab bar by a click on its button.</summary>
    public static void OpenTab(Tab tab)
    {
        MenuBar.Instance.tabButtons[(int)tab].SimulateClick();
        Engine.Step();
    }

    /// <summary>Root objects with these components, all made before any Awake, as a scene does.</summary>
    public static void Make(params Type[] types)
    {
        var roots = new GameObject[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            roots[i] = new GameObject(types[i].Name);
            roots[i].SetActive(false);
            roots[i].AddComponent(types[i]);
        }
        Engine.WakeScene(roots);
        Engine.Step();
    }
}
