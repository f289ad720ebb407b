using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// activeScene is the name of the scene shown: a scene merged over it does not change it.
/// </summary>
public static class ManagerScenes
{
    public static string activeScene;

    public static void Initialize()
    {
        activeScene = SceneManager.GetActiveScene().name;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (mode == LoadSceneMode.Single)
            activeScene = scene.name;
    }

    public static AsyncOperation LoadScene(string name)
    {
        return SceneManager.LoadSceneAsync(name);
    }

    /// <summary>
    /// Loads the scene over the current one and, once loaded, merges its objects into it.
    /// </summary>
    public static void LoadSceneAdditiveMerge(string name)
    {
        SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive).completed += ao =>
        {
            SceneManager.MergeScenes(SceneManager.GetSceneByName(name), SceneManager.GetActiveScene());
        };
    }
}
