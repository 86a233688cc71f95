/*
 * Button handlers that quit the application, reload the active scene, or load the scene at build
 * index 1, both loads going through SceneLoader.
 */
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Project.Scripts
{
    public class PauseMenu : MonoBehaviour
    {
        public void Quit()
        {
            // Application.Quit has no effect when running in the Unity editor.
            Application.Quit();
        }

        public void LevelRestart()
        {
            Singleton<SceneLoader>.Instance.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        
        public void GameRestart()
        {
            Singleton<SceneLoader>.Instance.LoadScene(1);
        }
    }
}
