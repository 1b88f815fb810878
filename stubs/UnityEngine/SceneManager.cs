// Stand-in for the Unity engine, which can't be had here: the loaded scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;

    public GameObject[] GetRootGameObjects() => SceneManager.objects.Where(o => o.transform.parent == null).ToArray();
}

public static class SceneManager
{
    public static readonly Dictionary<string, Action> builders = new();
    internal static readonly List<GameObject> objects = new();
    internal static Scene active;
    internal static string pending;

    /// <summary>
    /// An unknown name throws at the next frame here; Unity logs an error.
    /// </summary>
    public static void LoadScene(string sceneName) => pending = sceneName;
    public static Scene GetActiveScene() => active;
}
