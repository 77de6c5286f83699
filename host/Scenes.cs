// The scenes as the engine would load them: "LoadingScene" holds the LoadingScene object;
// "PlayScene" holds the root objects that nothing else in the game creates.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static readonly Type[] PlaySceneRoots = { };

    public static void Start(string dataPath, string scene)
    {
        Engine.Reset(dataPath);
        Engine.RegisterScene("LoadingScene", () => new GameObject("LoadingScene").AddComponent<LoadingScene>());
        Engine.RegisterScene("PlayScene", BuildPlayScene);
        SceneManager.LoadScene(scene);
    }

    /// <summary>Every root is made inactive first, so all exist before any Awake, as in Unity.</summary>
    public static void BuildPlayScene()
    {
        var roots = new GameObject[PlaySceneRoots.Length];
        for (int i = 0; i < roots.Length; i++)
        {
            roots[i] = new GameObject(PlaySceneRoots[i].Name);
            roots[i].SetActive(false);
            roots[i].AddComponent(PlaySceneRoots[i]);
        }
        foreach (GameObject root in roots) root.SetActive(true);
    }
}
