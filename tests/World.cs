// Test helper: a fresh engine world in a temporary data folder, and objects made as a scene makes them.
using System;
using System.IO;
using UnityEngine;

public static class World
{
    /// <summary>A fresh world; keeps the data folder when one is given (a restart).</summary>
    public static string Fresh(string dataPath = null)
    {
        dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Engine.Reset(dataPath);
        UnityEngine.Random.InitState(0);
        return dataPath;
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
        foreach (GameObject root in roots) root.SetActive(true);
        Engine.Step();
    }
}
