/*
 * Toggles a 2D light each time PlayerController raises its flashlight switch event, keeping an
 * optional child light in the opposite state. The result is mirrored into a LightTarget on the
 * same object when one exists, and a random FlashLight sound is played. The handler is attached in
 * Start, reattached on each later OnEnable and detached in OnDisable.
 */
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace _Project.Scripts
{
    [RequireComponent(typeof(Light2D))]
    public class FlashLight : MonoBehaviour
    {
        [SerializeField] 
        private Light2D childLight;
        
        private Light2D _light2D;
        private LightTarget _lightTarget;
        /// <summary>
        /// Set once Start has run; OnEnable runs before Start on the first enable, so without this
        /// flag the first activation would attach the handler twice.
        /// </summary>
        private bool _started;

        private void Awake()
        {
            _light2D = GetComponent<Light2D>();
            // May be null when the object has no LightTarget; the handler checks before using it.
            _lightTarget = GetComponent<LightTarget>();
        }

        private void Start()
        {
            _started = true;
            if (Singleton<PlayerController>.Instance != null)
                Singleton<PlayerController>.Instance.OnFlashLightSwitchEvent += OnFlashLightSwitchEvent;
        }

        private void OnEnable()
        {
            // Start makes the first subscription; a later enable renews the one OnDisable removed.
            if (_started && Singleton<PlayerController>.Instance != null)
                Singleton<PlayerController>.Instance.OnFlashLightSwitchEvent += OnFlashLightSwitchEvent;
        }

        private void OnDisable()
        {
            if (Singleton<PlayerController>.Instance != null)
                Singleton<PlayerController>.Instance.OnFlashLightSwitchEvent -= OnFlashLightSwitchEvent;
        }

        private void OnFlashLightSwitchEvent()
        {
            // After this flip the child light takes the opposite state: main on means child off,
            // and the reverse.
            _light2D.enabled = !_light2D.enabled;
            
            if (childLight != null)
                childLight.enabled = !_light2D.enabled;
            
            if (_lightTarget)
                _lightTarget.isActive = _light2D.enabled;
            
            if (Singleton<AudioManager>.Instance != null)
                Singleton<AudioManager>.Instance.PlayRandomSound2D(AudioType.FlashLight);
        }
    }
}
