/*
 * Keeps one instance of T per scene. Instance finds an active T on first use and caches it, and
 * Awake destroys any other copy.
 */
using UnityEngine;
/// <summary>
/// Singleton mono behaviour.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    Debug.Log(typeof(T) + "is nothing");
                }
            }
            return instance;
        }
        set
        {
            instance = value;
        }
    }


    protected virtual void Awake()
    {
        CheckInstance();
    }


    protected bool CheckInstance()
    {
        if (this == Instance)
        {
            return true;
        }
        // Destroys the whole GameObject, so every other component on it goes too.
        Destroy(this.gameObject);
        return false;
    }
}
