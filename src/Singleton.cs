using UnityEngine;

/// <summary>
/// One live instance per scene: Instance finds the one in the scene or makes a GameObject that
/// holds it. It does not rely on Awake, which some managers override without calling the base.
/// </summary>
public class Singleton<T> : StateBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance tests false, so a new scene gets its own manager.
            if (!s_Instance)
                s_Instance = FindObjectOfType<T>();
            if (!s_Instance)
            {
                s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return s_Instance;
        }
    }

    public virtual void Awake()
    {
        if (!s_Instance)
            s_Instance = this as T;
    }
}
