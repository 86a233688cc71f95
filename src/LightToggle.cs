/*
 * Lets the player click an object to switch its lights on or off. Awake caches the LightTarget,
 * Light2D and ParticleSystem of each target object and subscribes to lantern, pause and scene-load
 * events. Start subscribes to mouse moves. Clicks count only after the lantern is activated and
 * while the game is not paused. A toggle flips each cached LightTarget's isActive flag, then sets
 * every target object's light and particles to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using _Project.Scripts;
using _Project.Scripts.Utils;
using UnityEngine.SceneManagement;

public class LightToggle : MonoBehaviour {
    public List<GameObject> targetObjects = new List<GameObject>();
    public float detectionRadius = 0.5f;

    private List<LightTarget> _lightTargets = new List<LightTarget>();
    private List<Light2D> _light2Ds = new List<Light2D>();
    private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

    private bool _isGamePaused = true;

    private Vector2 _currentMousePos;
    private Mouse _mouse;
    private Collider2D _collider;
    private bool _isLanternActive;


    private void Awake() {
        _mouse = Mouse.current;
        _collider = GetComponent<Collider2D>();

        // With no objects assigned, this object itself is the only target.
        if (targetObjects.Count == 0) {
            targetObjects.Add(gameObject);
        }

        foreach (GameObject go in targetObjects) {
            if (go == null) continue;

            LightTarget target = go.GetComponent<LightTarget>();
            if (target != null) _lightTargets.Add(target);

            Light2D light2D = go.GetComponentInChildren<Light2D>();
            if (light2D != null) _light2Ds.Add(light2D);

            ParticleSystem particles = go.GetComponentInChildren<ParticleSystem>();
            if (particles != null) _particleSystems.Add(particles);
        }
        MouseFollower.OnLanternActivated += OnLanternActivated;
        if (Singleton<PlayerController>.Instance != null)
            Singleton<PlayerController>.Instance.OnPauseToggleEvent += OnPauseToggle;

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void Start() {
        if (Singleton<PlayerController>.Instance != null)
            Singleton<PlayerController>.Instance.OnMouseMoveEvent += UpdateMousePos;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        ResetState();
    }

    private void ResetState() {
        _isGamePaused = true;
        _isLanternActive = false;
        // Particles are stopped on scene load, and the flags return to waiting for lantern
        // activation.
        foreach (var p in _particleSystems) if (p != null) p.Stop();
    }

    private void OnDestroy() {
        if (Singleton<PlayerController>.Instance != null) {
            Singleton<PlayerController>.Instance.OnMouseMoveEvent -= UpdateMousePos;
            Singleton<PlayerController>.Instance.OnPauseToggleEvent -= OnPauseToggle;
        }

        MouseFollower.OnLanternActivated -= OnLanternActivated;

        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    private void OnLanternActivated() {
        _isLanternActive = true;
        _isGamePaused = false;
    }

    private void OnPauseToggle(bool isPaused) {
        _isGamePaused = isPaused;
        foreach (var p in _particleSystems) {
            if (p != null) {
                if (isPaused) p.Pause();
                else {
                    // Particles of a light that is switched off stay stopped.
                    LightTarget target = p.GetComponentInParent<LightTarget>();
                    if (target == null || target.isActive) p.Play();
                }
            }
        }
    }

    private void UpdateMousePos(Vector2 newPos) {
        _currentMousePos = newPos;
    }

    private void Update() {
        if (!_isLanternActive) return;
        if (_isGamePaused) return;
        if (_mouse != null && _mouse.leftButton.wasPressedThisFrame) {
            bool isClicked = false;

            if (_collider != null) {
                // The mouse position must be in the same space as the collider for this test to
                // hit.
                isClicked = _collider.OverlapPoint(_currentMousePos);
            }
            else {
                // With no collider, a click counts when it lands within detectionRadius of this
                // object.
                isClicked = Vector2.Distance(_currentMousePos, transform.position) <= detectionRadius;
            }

            if (isClicked) {
                ToggleLightState();
            }
        }
    }

    private void ToggleLightState() {
        foreach (var target in _lightTargets) {
            if (target != null)
                target.isActive = !target.isActive;
        }

        for (int i = 0; i < targetObjects.Count; i++) {
            if (targetObjects[i] == null) continue;
            LightTarget target = targetObjects[i].GetComponent<LightTarget>();
            // An object without a LightTarget gets false here, so its light and particles are
            // always turned off.
            bool state = target != null ? target.isActive : false;

            Light2D light2D = targetObjects[i].GetComponentInChildren<Light2D>();
            if (light2D != null) light2D.enabled = state;

            ParticleSystem particles = targetObjects[i].GetComponentInChildren<ParticleSystem>();
            if (particles != null) {
                if (state) particles.Play();
                else particles.Stop();
            }
        }
    }

    private void OnDrawGizmosSelected() {
        // Shows the click radius whenever no collider is cached.
        if (_collider == null) {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, detectionRadius);
        }
    }
}
