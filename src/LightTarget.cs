/*
 * Holds the per-light settings that Beatle reads when scoring lights. It registers with
 * LightManager while enabled and unregisters when disabled.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class LightTarget : MonoBehaviour {
    [Header("Priority Settings")]
    [Range(0, 100)]
    public int priority = 1;
    public float attractionRadius = 6f;

    [Header("Window Settings")]
    public bool isWindow = false;

    [Header("OnOff")]
    public bool isActive = true;
    
    public int loadSceneIndex = 1;
    
    void OnEnable() {
        if (LightManager.Instance != null)
            LightManager.Instance.Register(this);
    }

    void OnDisable() {
        if (LightManager.Instance != null)
            LightManager.Instance.Unregister(this);
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.red;
        // Draws the attraction radius, beyond which Beatle ignores this light.
        Gizmos.DrawWireSphere(transform.position, attractionRadius);
    }
}
