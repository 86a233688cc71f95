/*
 * Loads scenes by build index behind a fade animation. LoadScene ignores calls while a load runs;
 * SceneLoading plays FadeIn and waits its length in real time, loads the scene in the background
 * with activation held back until it is ready, activates it and plays FadeOut. When the active
 * scene is build index 0 it loads build index 1 right away.
 */
using System.Collections;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Project.Scripts
{
    public class SceneLoader : Singleton<SceneLoader>
    {
        [SerializeField]
        private Animator animator;
        
        /// <summary>
        /// Guards LoadScene so only one SceneLoading coroutine runs at a time.
        /// </summary>
        private bool _isLoading;
        private const string FADE_IN = "FadeIn";
        private const string FADE_OUT = "FadeOut";

        private void Start()
        {
            if (SceneManager.GetActiveScene().buildIndex == 0)
                LoadScene(1);
        }

        private IEnumerator FadeInCoroutine()
        {
            animator.Play(FADE_IN);
            // The state info is read a frame after Play, once the animator has entered FadeIn;
            // in the same frame its length would still be that of the previous state.
            yield return null;
            float animationLength = animator.GetCurrentAnimatorStateInfo(0).length;
            
            // Real time, so the wait ends even when Time.timeScale is 0, as in the paused game.
            yield return new WaitForSecondsRealtime(animationLength);
        }

        IEnumerator FadeOutCoroutine()
        {
            // Starts the animation and ends after one frame; nothing waits for the animation to
            // finish.
            animator.Play(FADE_OUT);
            
            yield return null;
        }
        
        public void LoadScene(int index)
        {
            if (_isLoading)
                return;

            StartCoroutine(SceneLoading(index));
        }

        private IEnumerator SceneLoading(int sceneIndex)
        {
            _isLoading = true;

            yield return StartCoroutine(FadeInCoroutine());

            var asyncLoad = SceneManager.LoadSceneAsync(sceneIndex);
            
            if (asyncLoad == null)
                yield break;
            
            // Holding activation lets the load finish in the background before the scene switches.
            asyncLoad.allowSceneActivation = false;

            // With activation held, Unity's async progress stops at 0.9, so 0.9 marks a finished
            // load; a higher threshold would never be reached.
            while (asyncLoad.progress < 0.9f)
            {
                yield return null;
            }

            asyncLoad.allowSceneActivation = true;
            
            // FadeOut is not awaited and _isLoading is cleared at once, so a new LoadScene is
            // accepted while FadeOut still plays.
            StartCoroutine(FadeOutCoroutine());

            _isLoading = false;
        }
    }
    
}
