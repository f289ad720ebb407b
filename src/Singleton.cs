using UnityEngine;

/// <summary>
/// Keeps the first instance of T across scene loads and destroys the GameObject of any later copy.
/// Subclasses set up in OnAwakeCallback, which only the kept instance runs.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this as T;
        DontDestroyOnLoad(gameObject);
        OnAwakeCallback();
    }

    protected virtual void OnAwakeCallback()
    {
    }
}
