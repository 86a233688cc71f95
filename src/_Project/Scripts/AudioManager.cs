/*
 * Plays one-shot sound effects through pooled AudioSources and music through one looping source,
 * taking clips from the AudioLibrary on the same GameObject. A sound goes from a Play call to a
 * library lookup, then to a pooled source that is configured and started, then to a
 * ReturnAfterPlay coroutine that resets the source and releases it to the pool. Music calls cancel
 * any fade in progress, then either swap the clip at once or run a crossfade. Awake must finish
 * before any play call, since it builds the pool and fetches the library.
 */
using System.Collections;
using System.Collections.Generic;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts
{
    [RequireComponent(typeof(AudioLibrary))]
    public class AudioManager : Singleton<AudioManager>
    {
        [SerializeField]
        private AudioSource soundSourcePrefab;
        [SerializeField]
        private AudioSource musicSource;
        [SerializeField]
        private float musicFadeDuration = 1.0f;
        [SerializeField]
        private AudioType startMusic;
        
        /// <summary>
        /// Maps each pooled source still playing or awaiting return to the coroutine that will
        /// release it; IsSoundPlaying and GetActiveSoundCount report its size.
        /// </summary>
        private readonly Dictionary<AudioSource, Coroutine> _activeSounds = new();
        private ObjectPool<AudioSource> _audioSourcePool;
        private AudioLibrary _audioLibrary;
        /// <summary>
        /// Running crossfade; set to null by the coroutine when it ends, or by PlayMusic, StopMusic
        /// and OnDestroy when they stop it.
        /// </summary>
        private Coroutine _crossFade;
        /// <summary>
        /// Running fade-out started by StopMusic; cleared the same way as _crossFade.
        /// </summary>
        private Coroutine _musicFadeCoroutine;

        protected override void Awake()
        {
            base.Awake();

            // The pool below is built from soundSourcePrefab, so a fallback must exist before that
            // line runs.
            if (soundSourcePrefab == null)
            {
                Debug.LogError("SoundSourcePrefab is not assigned in AudioManager!");
                CreateDefaultSoundSourcePrefab();
            }
            
            // Pooled sources are grouped under a child object of the manager.
            Transform poolParent = new GameObject("AudioSourcePool").transform;
            poolParent.SetParent(transform);
            
            _audioSourcePool = new ObjectPool<AudioSource>(soundSourcePrefab, 10, poolParent);
            _audioLibrary = GetComponent<AudioLibrary>();
            
            // Fallback music source lives on the manager itself and loops so a track repeats until
            // stopped or replaced.
            if (musicSource == null)
            {
                Debug.LogWarning("MusicSource is not assigned, creating default AudioSource");
                musicSource = gameObject.AddComponent<AudioSource>();
                musicSource.loop = true;
                musicSource.playOnAwake = false;
            }
        }

        private void Start()
        {
            // Starts at full volume with no fade; Unknown means no start music is set.
            if (startMusic != AudioType.Unknown)
                PlayMusic(startMusic, 1f, false);
        }

        /// <summary>
        /// The fallback template is kept inactive and survives scene loads, so the prefab reference
        /// held here stays valid.
        /// </summary>
        private void CreateDefaultSoundSourcePrefab()
        {
            GameObject defaultSource = new GameObject("DefaultSoundSource");
            soundSourcePrefab = defaultSource.AddComponent<AudioSource>();
            soundSourcePrefab.playOnAwake = false;
            defaultSource.SetActive(false);
            DontDestroyOnLoad(defaultSource);
        }

        public void PlaySound(AudioType audioType, Vector3 position, int index, float volume = 1f, float pitch = 1f)
        {
            var clip = _audioLibrary.GetSound(audioType, index);
            AudioSetup(clip, position, volume, pitch);
        }

        public void PlayRandomSound(AudioType audioType, Vector3 position, float volume = 1f, float pitch = 1f)
        {
            var clip = _audioLibrary.GetRandomSound(audioType);
            AudioSetup(clip, position,  volume, pitch);
        }
        
        /// <summary>
        /// A null clip from a failed lookup is dropped before a source is taken from the pool, so
        /// failed lookups never occupy a source.
        /// </summary>
        private void AudioSetup(AudioClip clip, Vector3 position, float volume, float pitch)
        {
            if (clip == null) 
                return;
            
            // The positioned overload places the source in the world; spatialBlend 1 below makes
            // its sound depend on that position.
            var source = _audioSourcePool.Get(position);
            
            if (source == null)
            {
                Debug.LogError("Failed to get AudioSource from pool for 3D sound");
                return;
            }
            
            ConfigureAudioSource(source, clip, volume, pitch, true);
            
            StartSoundWithReturn(source, clip.length);
        }
        
        public void PlaySound2D(AudioType audioType, int index, float volume = 1f, float pitch = 1f)
        {
            var clip = _audioLibrary.GetSound(audioType, index);
            AudioSetup2D(clip, volume, pitch);
        }

        public void PlayRandomSound2D(AudioType audioType, float volume = 1f, float pitch = 1f)
        {
            var clip = _audioLibrary.GetRandomSound(audioType);
            AudioSetup2D(clip, volume, pitch);
        }
        
        /// <summary>
        /// Same flow as AudioSetup but with an unpositioned source and spatialBlend 0, so the sound
        /// is heard the same from anywhere.
        /// </summary>
        private void AudioSetup2D(AudioClip clip, float volume, float pitch)
        {
            if (clip == null) 
                return;
            
            var source = _audioSourcePool.Get();
            
            if (source == null)
            {
                Debug.LogError("Failed to get AudioSource from pool for 2D sound");
                return;
            }
            
            ConfigureAudioSource(source, clip, volume, pitch, false);
            
            StartSoundWithReturn(source, clip.length);
        }

        /// <summary>
        /// volume is clamped to 0–1. With fade the switch takes two musicFadeDuration spans, one
        /// fading the current track out and one fading the new track in; without it the clip is
        /// replaced on the spot.
        /// </summary>
        public void PlayMusic(AudioType audioType, float volume, bool fade = true)
        {
            if (musicSource == null)
            {
                Debug.LogError("MusicSource is null, cannot play music");
                return;
            }

            var clip = _audioLibrary.GetRandomMusic(audioType);
            if (clip == null)
                return;
                
            // A new request cancels any crossfade or fade-out in progress, so only the latest clip
            // is faded in and nothing stops it afterwards.
            if (_crossFade != null)
            {
                StopCoroutine(_crossFade);
                _crossFade = null;
            }
            if (_musicFadeCoroutine != null)
            {
                StopCoroutine(_musicFadeCoroutine);
                _musicFadeCoroutine = null;
            }

            if (fade)
                _crossFade = StartCoroutine(MusicCrossFade(clip, Mathf.Clamp01(volume)));
            else
            {
                musicSource.clip = clip;
                musicSource.volume = Mathf.Clamp01(volume);
                musicSource.Play();
            }
        }

        /// <summary>
        /// With fade the current volume is ramped to zero over musicFadeDuration before stopping;
        /// without it playback stops at once.
        /// </summary>
        public void StopMusic(bool fade = true)
        {
            if (musicSource == null)
                return;
                
            if (_musicFadeCoroutine != null)
            {
                StopCoroutine(_musicFadeCoroutine);
                _musicFadeCoroutine = null;
            }
            // A crossfade still running would start its new clip after the stop.
            if (_crossFade != null)
            {
                StopCoroutine(_crossFade);
                _crossFade = null;
            }

            if (fade)
                _musicFadeCoroutine = StartCoroutine(MusicFadeOut());
            else
                musicSource.Stop();
        }
        
        /// <summary>
        /// Sets the source directly; a running fade writes the volume every frame, and MusicFadeOut
        /// restores its starting volume at the end, so a value set during a fade does not last.
        /// </summary>
        public void SetMusicVolume(float volume)
        {
            if (musicSource != null)
                musicSource.volume = Mathf.Clamp01(volume);
        }
       
        public void PauseMusic(bool pause)
        {
            if (musicSource != null)
            {
                if (pause)
                    musicSource.Pause();
                else
                    musicSource.UnPause();
            }
        }

        /// <summary>
        /// pitch is clamped to −3..3; loop is forced off so the source ends and ReturnAfterPlay can
        /// release it.
        /// </summary>
        private void ConfigureAudioSource(AudioSource source, AudioClip clip, float volume, float pitch, bool is3D)
        {
            source.clip = clip;
            source.volume = Mathf.Clamp01(volume);
            source.pitch = Mathf.Clamp(pitch, -3f, 3f);
            source.spatialBlend = is3D ? 1f : 0f;
            source.loop = false;
            source.Play();
        }
        
        private void StartSoundWithReturn(AudioSource source, float clipDuration)
        {
            // A source still tracked here can come back from the pool while its old return
            // coroutine is pending; that coroutine is stopped first so the source is released
            // once, after the new clip ends.
            if (_activeSounds.ContainsKey(source))
            {
                StopCoroutine(_activeSounds[source]);
                _activeSounds.Remove(source);
            }
            
            var returnCoroutine = StartCoroutine(ReturnAfterPlay(source, clipDuration));
            _activeSounds[source] = returnCoroutine;
        }
        
        /// <summary>
        /// clip.length is the duration at pitch 1, so the second wait covers slower playback: a 2 s
        /// clip at pitch 0.5 plays 4 s, waits 2 s, then waits about 2 s more while isPlaying stays
        /// true. At pitch 2 the clip ends at 1 s and the source idles until 2 s.
        /// </summary>
        private IEnumerator ReturnAfterPlay(AudioSource source, float clipDuration)
        {
            yield return new WaitForSeconds(clipDuration);
            yield return new WaitWhile(() => source != null && source.isPlaying);
            
            // Removed from tracking before release so the counts no longer include this source.
            if (_activeSounds.ContainsKey(source))
            {
                _activeSounds.Remove(source);
            }
            
            if (source != null && source.gameObject != null)
            {
                // Resets clip, blend, volume and pitch so the next user of the source starts from
                // defaults.
                source.Stop();
                source.clip = null;
                source.spatialBlend = 0f;
                source.volume = 1f;
                source.pitch = 1f;
                _audioSourcePool.Release(source);
            }
        }
        
        /// <summary>
        /// Fades linearly with scaled Time.deltaTime, so it pauses while Time.timeScale is 0.
        /// Example: musicFadeDuration 1 and frames of 0.25 s give 75%, 50%, 25%, 0% of the start
        /// volume. A duration of 0 skips the loop and stops at once.
        /// </summary>
        private IEnumerator MusicFadeOut()
        {
            if (musicSource == null)
                yield break;

            float elapsedTime = 0f;
            float startVolume = musicSource.volume;
            
            while (elapsedTime < musicFadeDuration && musicSource != null)
            {
                elapsedTime += Time.deltaTime;
                musicSource.volume = Mathf.Lerp(startVolume, 0f, elapsedTime / musicFadeDuration);
                yield return null;
            }

            if (musicSource != null)
            {
                musicSource.Stop();
                // The pre-fade volume is put back so the next Play is not silent.
                musicSource.volume = startVolume;
            }
            
            _musicFadeCoroutine = null;
        }

        /// <summary>
        /// Fades the current track out, swaps in newClip and fades it in to targetVolume, each half
        /// lasting musicFadeDuration in scaled time.
        /// </summary>
        private IEnumerator MusicCrossFade(AudioClip newClip, float targetVolume)
        {
            if (musicSource == null || newClip == null)
                yield break;

            float elapsedTime = 0f;
            float startVolume = musicSource.volume;

            while (elapsedTime < musicFadeDuration && musicSource != null)
            {
                elapsedTime += Time.deltaTime;
                // Mathf.Lerp clamps t to 1, so a last frame that overshoots the duration still
                // lands at exactly 0.
                musicSource.volume = Mathf.Lerp(startVolume, 0f, elapsedTime / musicFadeDuration);
                yield return null;
            }
            
            if (musicSource != null)
            {
                musicSource.Stop();
                musicSource.clip = newClip;
                musicSource.Play();
            }

            elapsedTime = 0f;
            while (elapsedTime < musicFadeDuration && musicSource != null)
            {
                elapsedTime += Time.deltaTime;
                // Same clamping here: the last step lands exactly on targetVolume.
                musicSource.volume = Mathf.Lerp(0f, targetVolume, elapsedTime / musicFadeDuration);
                yield return null;
            }
            
            _crossFade = null;
        }
        
        /// <summary>
        /// Stops every return coroutine so none later releases a source, empties the tracking
        /// table, then calls Clear on the pool.
        /// </summary>
        public void StopAllSounds()
        {
            foreach (var coroutine in _activeSounds.Values)
            {
                if (coroutine != null)
                    StopCoroutine(coroutine);
            }
            
            _activeSounds.Clear();
            
            if (_audioSourcePool != null)
            {
                _audioSourcePool.Clear();
            }
        }

        /// <summary>
        /// Does the same as StopAllSounds.
        /// </summary>
        public void ReturnAllActiveSounds()
        {
            StopAllSounds();
        }
        
        /// <summary>
        /// Counts tracked sources, including ones that have finished but whose return coroutine has
        /// not yet released them.
        /// </summary>
        public bool IsSoundPlaying()
        {
            return _activeSounds.Count > 0;
        }
        
        public int GetActiveSoundCount()
        {
            return _activeSounds.Count;
        }

        /// <summary>
        /// Stops both fades and all sound returns, then clears the pool and drops the reference so
        /// later calls skip it.
        /// </summary>
        private void OnDestroy()
        {
            if (_crossFade != null)
                StopCoroutine(_crossFade);
            if (_musicFadeCoroutine != null)
                StopCoroutine(_musicFadeCoroutine);
                
            StopAllSounds();
            
            if (_audioSourcePool != null)
            {
                _audioSourcePool.Clear();
                _audioSourcePool = null;
            }
        }
        
        private void OnApplicationQuit()
        {
            StopAllSounds();
        }
    }
}
