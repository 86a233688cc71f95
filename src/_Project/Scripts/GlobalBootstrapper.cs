/*
 * Before the first scene loads, instantiates the Resources prefab named Managers and keeps it
 * across scene changes; if the prefab is not found nothing is created.
 */
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts
{
    public static class GlobalBootstrapper
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            var prefab = Resources.Load<GameObject>("Managers");
            
            if (prefab != null)
            {
                GameObject global = GameObject.Instantiate(prefab);
                GameObject.DontDestroyOnLoad(global);
            }
        }
    }
}
