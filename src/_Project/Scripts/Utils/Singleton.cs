using UnityEngine;

namespace _Project.Scripts.Utils
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        /// <summary>
        /// The first one becomes the instance; the GameObject of any later duplicate is destroyed.
        /// </summary>
        protected virtual void Awake()
        {
            if (Instance == null)
                Instance = this as T;
            else if (Instance != this)
                Destroy(gameObject);
        }
    }
}
