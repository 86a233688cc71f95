using System;
using UnityEngine;
using UnityEngine.InputSystem;
using _Project.Scripts;
using _Project.Scripts.Utils;

/// <summary>
/// The lantern. It stays put until a click on it activates it once; from then on it follows the
/// pointer each frame, keeping its z, except while the game is paused.
/// </summary>
public class MouseFollower : MonoBehaviour {
    public static event Action OnLanternActivated;

    public float detectionRadius = 0.5f;

    private Vector2 _currentMousePos;
    private Mouse _mouse;
    private Collider2D _collider;
    private bool _isActivated;

    private void Awake() {
        _mouse = Mouse.current;
        _collider = GetComponent<Collider2D>();
    }

    private void Start() {
        if (Singleton<PlayerController>.Instance != null)
            Singleton<PlayerController>.Instance.OnMouseMoveEvent += UpdateMousePos;
    }

    private void OnDestroy() {
        if (Singleton<PlayerController>.Instance != null)
            Singleton<PlayerController>.Instance.OnMouseMoveEvent -= UpdateMousePos;
    }

    private void UpdateMousePos(Vector2 newPos) {
        _currentMousePos = newPos;
    }

    private void Update() {
        if (!_isActivated) {
            if (_mouse != null && _mouse.leftButton.wasPressedThisFrame && IsClicked()) {
                _isActivated = true;
                OnLanternActivated?.Invoke();
            }
            return;
        }

        if (Singleton<PlayerController>.Instance != null && Singleton<PlayerController>.Instance.IsGamePaused) return;

        transform.position = new Vector3(_currentMousePos.x, _currentMousePos.y, transform.position.z);
    }

    /// <summary>
    /// Decides a click as LightToggle does: the collider when there is one, else detectionRadius.
    /// </summary>
    private bool IsClicked() {
        if (_collider != null)
            return _collider.OverlapPoint(_currentMousePos);
        return Vector2.Distance(_currentMousePos, transform.position) <= detectionRadius;
    }
}
