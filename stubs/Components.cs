// Stand-in for Unity's engine components and the packages the scripts use (URP 2D lights, audio
// mixer, TextMeshPro), written for this project: not Unity's code. No rendering, no sound output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Only circles: a collider reaches as far as its radius from its transform.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual float Reach => 0f;
        public bool OverlapPoint(Vector2 point) => Vector2.Distance(point, transform.position) <= Reach;
        internal bool Touches(Collider2D other) => Vector2.Distance(transform.position, other.transform.position) <= Reach + other.Reach;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Reach => radius;
    }

    /// <summary>Orthographic, on a 1920x1080 screen.</summary>
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float orthographicSize = 5f;
        public static Camera main => Engine.Find<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var eye = transform.position;
            float unit = orthographicSize / 540f;
            return new Vector3(eye.x + (position.x - 960f) * unit, eye.y + (position.y - 540f) * unit, eye.z + position.z);
        }
    }

    /// <summary>Plays a state at once; the host gives each state's length in "states".</summary>
    public class Animator : Behaviour
    {
        [SerializeField] Dictionary<string, float> states = new Dictionary<string, float>();
        string current;
        public void Play(string stateName) => current = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(current != null && states.TryGetValue(current, out var length) ? length : 0f);
    }

    public readonly struct AnimatorStateInfo
    {
        public float length { get; }
        internal AnimatorStateInfo(float length) => this.length = length;
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play()
        {
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            isPaused = isPlaying;
            isPlaying = false;
        }

        public void Stop() => isPlaying = isPaused = false;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays nothing aloud: it counts as playing until the clip's length (stretched by pitch) has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool loop, playOnAwake = true;
        float startedAt = -1f, pausedAt = -1f;

        public bool isPlaying => clip != null && startedAt >= 0f && pausedAt < 0f &&
                                 (loop || Time.time - startedAt < clip.length / Math.Abs(pitch));

        public void Play()
        {
            startedAt = Time.time;
            pausedAt = -1f;
        }

        public void Stop() => startedAt = pausedAt = -1f;

        public void Pause()
        {
            if (isPlaying) pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (pausedAt < 0f) return;
            startedAt += Time.time - pausedAt;
            pausedAt = -1f;
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Holds the exposed parameters the host names; others are refused.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            foreach (var parameter in exposedParameters) exposed[parameter] = 0f;
        }

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour { }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value;
    }
}
