/*
 * Builds lookup tables from Audio assets set in the Inspector and hands out clips by AudioType,
 * either at a given index or picked at random. Awake creates and fills one table for sound effects
 * and one for music, so it must run before any getter is called; AudioManager calls the public
 * getters after that. The getters answer null when the type has no entry or the index is out of
 * range, and the random getters also answer null for a null or empty list.
 */
using System.Collections.Generic;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts
{
    public class AudioLibrary : MonoBehaviour
    {
        [SerializeField]
        private List<Audio> soundsList;
        [SerializeField]
        private List<Audio> musicsList;
        
        private Dictionary<AudioType, List<AudioClip>> _sounds;
        private Dictionary<AudioType, List<AudioClip>> _musics;
        
        private void Awake()
        {
            _sounds = new Dictionary<AudioType, List<AudioClip>>();
            _musics = new Dictionary<AudioType, List<AudioClip>>();

            // Music-typed entries are skipped here, and when a type repeats the first asset in the
            // list wins; the table stores that asset's list reference, not a copy.
            foreach (var audio in soundsList)
            {
                if (audio.Type != AudioType.Music && !_sounds.ContainsKey(audio.Type))
                {
                    _sounds[audio.Type] = audio.Clips;
                }
            }

            // Only entries typed Music are kept, so this table holds at most the single Music key,
            // and GetRandomMusic or GetMusic with any other type returns null.
            foreach (var audio in musicsList)
            {
                if (audio.Type == AudioType.Music && !_musics.ContainsKey(audio.Type))
                {
                    _musics[audio.Type] = audio.Clips; 
                }
            }
        }
        
        public AudioClip GetRandomSound(AudioType type) => 
            GetRandomClip(type, _sounds);
        public AudioClip GetRandomMusic(AudioType type) => 
            GetRandomClip(type, _musics);
        
        public AudioClip GetSound(AudioType type, int index) => 
            GetClip(type, _sounds, index);
        
        public AudioClip GetMusic(AudioType type, int index) => 
            GetClip(type, _musics, index);
        
        /// <summary>
        /// Rejects a missing, null or empty list before picking. Random.Range on ints excludes its
        /// upper bound, so a list of 3 clips yields index 0, 1 or 2, which GetClip then reads.
        /// </summary>
        private AudioClip GetRandomClip(AudioType audioType, Dictionary<AudioType, List<AudioClip>> audioContainer)
        {
            if (!audioContainer.ContainsKey(audioType))
                return null;
                
            if (audioContainer[audioType] == null || audioContainer[audioType].Count == 0)
                return null;
            
            return GetClip(audioType, audioContainer, Random.Range(0, audioContainer[audioType].Count));
        }
        
        private AudioClip GetClip(AudioType audioType, Dictionary<AudioType, List<AudioClip>> audioContainer, int index)
        {
            if (!audioContainer.ContainsKey(audioType))
                return null;
                
            // Index equal to Count or negative gives null: with 3 clips, index 3 or -1 returns
            // null and index 2 returns the last clip.
            if (audioContainer[audioType].Count <= index || index < 0)
                return null;
            
            return audioContainer[audioType][index];
        }
    }
}
