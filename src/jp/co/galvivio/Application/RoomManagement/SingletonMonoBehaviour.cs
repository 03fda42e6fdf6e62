using UnityEngine;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Singleton that outlives scene loads: Instance is the one in the scene, or a new one on its own
    /// GameObject if there is none. DoOnApplicationQuit runs when the application quits.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (Instance != this)
            {
                // A duplicate destroys its whole GameObject.
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
        }

        private void OnApplicationQuit()
        {
            DoOnApplicationQuit();
        }

        protected virtual void DoOnApplicationQuit()
        {
        }
    }
}
