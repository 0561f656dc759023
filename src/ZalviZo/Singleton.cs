/*
 * Base class for scene singletons. Instance returns the cached object, or finds and caches the
 * first loaded object of type T. Awake and Start fill the cache early. A destroyed Unity object
 * compares equal to null, so after destruction the getter searches again and may return null,
 * which is why OnDestroy handlers check it.
 */
using UnityEngine;

namespace ZalviZo
{
    public class Singleton<T> : MonoBehaviour where T : Object
    {
        private static T s_instance;

        private void Awake()
        {
            s_instance = Instance;
        }

        private void Start()
        {
            s_instance = Instance;
        }

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = (T)FindObjectOfType(typeof(T));
                    return s_instance;
                }
                return s_instance;
            }
        }
    }
}
