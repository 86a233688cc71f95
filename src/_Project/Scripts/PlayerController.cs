/*
 * Turns player input into events for other components and keeps the pause and lantern state. The
 * game starts paused with the lantern inactive; MouseFollower's static lantern-activated event
 * unpauses it, marks the lantern active and enables Escape as a pause toggle. Each scene load puts
 * it back to paused, lantern inactive and pausing disabled. Mouse movement is sent out as a world
 * position, and the flashlight switch is forwarded only while the lantern is active and the game
 * is not paused.
 */
using System;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace _Project.Scripts
{
    public class PlayerController : Singleton<PlayerController>
    {
        private PlayerInput _playerInput;
        private bool _isGamePaused = true;
        private bool _isLanternActive;
        /// <summary>
        /// Stays false until the lantern is activated, so Escape does nothing before then; a scene
        /// load sets it back to false.
        /// </summary>
        private bool _canPause;
        /// <summary>
        /// Captured once in Awake; if no keyboard exists then, Update never toggles pause.
        /// </summary>
        private Keyboard _keyboard;

        public bool IsGamePaused => _isGamePaused;
        public bool IsLanternActive => _isLanternActive;
        
        public event Action<Vector2> OnMouseMoveEvent;
        public event Action OnFlashLightSwitchEvent;
        public event Action<bool> OnPauseToggleEvent;
        public event Action OnLanternActivatedEvent;

        protected override void Awake()
        {
            base.Awake();
            
            // Created in Awake, which runs before OnEnable, so OnEnable can bind actions on it.
            _playerInput = new PlayerInput();
            _keyboard = Keyboard.current;

            // Static and scene events are removed in OnDestroy, since they would otherwise keep
            // calling into this destroyed object.
            MouseFollower.OnLanternActivated += OnLanternActivated;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            ResetGameState();
            _canPause = false;
        }

        private void ResetGameState()
        {
            _isLanternActive = false;
            _isGamePaused = true;
            
            // Listeners are told the game is paused again after a reload.
            OnPauseToggleEvent?.Invoke(true);
        }
        
        private void OnLanternActivated()
        {
            _isLanternActive = true;
            _isGamePaused = false;
            _canPause = true;

            OnPauseToggleEvent?.Invoke(false);
            OnLanternActivatedEvent?.Invoke();
        }

        private void Update()
        {
            if (!_canPause || !_isLanternActive || _keyboard == null)
                return;
            
            if (_keyboard.escapeKey.wasPressedThisFrame)
                TogglePause();
        }
        
        private void TogglePause()
        {
            _isGamePaused = !_isGamePaused;
            OnPauseToggleEvent?.Invoke(_isGamePaused);
        }

        private void OnDestroy()
        {
            MouseFollower.OnLanternActivated -= OnLanternActivated;
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void OnEnable()
        {
            _playerInput.Enable();
            _playerInput.GameAction.MouseMovement.performed += MouseMovementOnPerformed;
            _playerInput.GameAction.FlashLightSwitch.performed += FlashLightSwitchOnPerformed;
        }

        private void OnDisable()
        {
            _playerInput.GameAction.MouseMovement.performed -= MouseMovementOnPerformed;
            _playerInput.GameAction.FlashLightSwitch.performed -= FlashLightSwitchOnPerformed;
            _playerInput.Disable();
        }

        private void FlashLightSwitchOnPerformed(InputAction.CallbackContext obj)
        {
            if (_isLanternActive && !_isGamePaused)
                OnFlashLightSwitchEvent?.Invoke();
        }

        /// <summary>
        /// The Vector2 widens to a Vector3 with z 0, which ScreenToWorld then replaces with the
        /// near clip plane distance.
        /// </summary>
        private void MouseMovementOnPerformed(InputAction.CallbackContext context) => 
            OnMouseMoveEvent?.Invoke(Helper.ScreenToWorld(context.ReadValue<Vector2>()));
       
    }
}
