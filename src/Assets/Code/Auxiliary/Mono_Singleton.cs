using UnityEngine;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// One shared instance of T: the one in the scene, or a new object made on first use. The
    /// instance's object outlives scene loads.
    /// </summary>
    public class Mono_Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
        }
    }
}
