/*
 * Sets three exposed AudioMixer parameters from linear levels and writes the resulting values to
 * PlayerPrefs after each change.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace _Project.Scripts
{
    public class AudioMixerController : MonoBehaviour
    {
        [SerializeField]
        private AudioMixer audioMixer;
        
        public void SetMasterVolume(float level)
        {
            // Log10(level) × 20 converts a linear level to decibels: 1 gives 0 dB, 0.5 about −6
            // dB, 0.1 gives −20 dB; a level of 0 gives negative infinity.
            audioMixer.SetFloat("masterVolume", Mathf.Log10(level) * 20);
            SaveVolume();
        }

        public void SetSoundVolume(float level)
        {
            audioMixer.SetFloat("soundVolume", Mathf.Log10(level) * 20);
            SaveVolume();
        }
        
        public void SetMusicVolume(float level)
        {
            audioMixer.SetFloat("musicVolume", Mathf.Log10(level) * 20);
            SaveVolume();
        }
        
        /// <summary>
        /// Reads back all three parameters and stores them in decibels under keys equal to the
        /// parameter names, so each setter rewrites all three.
        /// </summary>
        public void SaveVolume()
        {
            audioMixer.GetFloat("masterVolume", out var masterVolume);
            PlayerPrefs.SetFloat("masterVolume", masterVolume);
            
            audioMixer.GetFloat("soundVolume", out var soundVolume);
            PlayerPrefs.SetFloat("soundVolume", soundVolume);
            
            audioMixer.GetFloat("musicVolume", out var musicVolume);
            PlayerPrefs.SetFloat("musicVolume", musicVolume);
        }
    }
}
