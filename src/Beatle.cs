/*
 * Steers a 2D beetle toward lights. It stays still until the lantern-activated event fires. After
 * that, each frame it either wanders to random nearby points or orbits its chosen light, and it
 * re-scores the lights every retargetTime seconds. If the chosen light is a window, it flies
 * straight at it and asks the scene loader for that light's scene. Pause events freeze both
 * movement and the animator, and any scene load puts it back to the paused, inactive state.
 */
using System;
using UnityEngine;
using _Project.Scripts;
using _Project.Scripts.Utils;
using UnityEngine.SceneManagement;

public class Beatle : MonoBehaviour {
    [Header("Control")]
    public bool canMove = true;

    [Header("Movement")]
    public float moveSpeed = 3f;
    public float orbitDistance = 1.5f;
    public float orbitSpeed = 3f;

    [Header("Behavior")]
    public float retargetTime = 0.5f;
    /// <summary>
    /// A rival light must score more than the current target's score times this value to take over,
    /// so 1.2 means at least 20% better.
    /// </summary>
    public float switchThreshold = 1.2f;
    /// <summary>
    /// Each frame the orbit's angular speed is jittered within plus or minus this many radians per
    /// second.
    /// </summary>
    public float randomness = 0.5f;

    [Header("Wander")]
    public float wanderRadius = 2f;
    public float wanderSpeed = 1.5f;

    /// <summary>
    /// Starts true so the beetle does not move before the first lantern activation clears it.
    /// </summary>
    private bool _isGamePaused = true; 
    private LightTarget currentTarget;
    private float timer;
    private float angle;
    private Vector3 wanderTarget;
    private bool escapingToWindow;
    /// <summary>
    /// Makes sure FlyToWindow requests the scene load only once.
    /// </summary>
    private bool isSceneLoad;
    private bool _isLanternActive;
    private Animator _animator;
    private SpriteRenderer _spriteRenderer;

    private void Start() {
        PickNewWanderPoint();
        _animator = GetComponent<Animator>();
        _spriteRenderer = GetComponent<SpriteRenderer>();

        MouseFollower.OnLanternActivated += OnLanternActivated;

        if (Singleton<PlayerController>.Instance != null)
            Singleton<PlayerController>.Instance.OnPauseToggleEvent += OnPauseToggle;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        ResetState();
    }

    private void ResetState() {
        // Back to paused and inactive, so in the new scene the beetle waits for another lantern
        // activation.
        _isGamePaused = true;
        _isLanternActive = false;

        currentTarget = null;
        escapingToWindow = false;
        isSceneLoad = false;
        timer = 0f;
        angle = 0f;
        
        PickNewWanderPoint();

        if (_animator != null) _animator.enabled = false;
    }

    private void OnDestroy() {
        MouseFollower.OnLanternActivated -= OnLanternActivated;
        if (Singleton<PlayerController>.Instance != null)
            Singleton<PlayerController>.Instance.OnPauseToggleEvent -= OnPauseToggle;
        
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnLanternActivated() {
        _isLanternActive = true;
        _isGamePaused = false;
        if (_animator != null) _animator.enabled = true;
    }

    private void OnPauseToggle(bool isPaused) {
        _isGamePaused = isPaused;
        if (_animator != null) _animator.enabled = !isPaused;
    }

    private void Update() {
        if (!canMove) return;
        if (!_isLanternActive) return;
        if (_isGamePaused) return;
        // Once escaping, timing and retargeting are skipped, so the window target can no longer be
        // replaced.
        if (escapingToWindow && currentTarget != null) {
            FlyToWindow();
            return;
        }

        timer += Time.deltaTime;

        // A light switched off is dropped. Setting wanderTarget to the current position puts it
        // within 0.2, so Wander picks a fresh point this same frame.
        if (currentTarget != null && !currentTarget.isActive) {
            currentTarget = null;
            wanderTarget = transform.position;
        }

        if (timer >= retargetTime) {
            ChooseTarget();
            timer = 0f;
        }

        if (currentTarget != null)
            FlyAroundTarget();
        else
            Wander();

        if (_spriteRenderer != null && currentTarget != null) {
            _spriteRenderer.flipX = currentTarget.transform.position.x < transform.position.x;
        }
    }

    void ChooseTarget() {
        if (LightManager.Instance == null || LightManager.Instance.lights == null) return;

        LightTarget best = null;
        float bestScore = -Mathf.Infinity;

        foreach (var light in LightManager.Instance.lights) {
            if (light == null || !light.isActive) continue;

            float dist = Vector2.Distance(transform.position, light.transform.position);
            if (dist > light.attractionRadius) continue;

            // Nearer and higher-priority lights score higher: priority 10 at distance 1.9 gives 10
            // / 2.0 = 5. The 0.1 keeps the division finite at distance 0.
            float score = light.priority / (dist + 0.1f);

            if (score > bestScore) {
                bestScore = score;
                best = light;
            }
        }

        // With no current target, the best light is taken directly, even when none was in range
        // and best is null.
        if (currentTarget == null) {
            currentTarget = best;
        }
        else if (best != null) {
            if (currentTarget == null) {
                currentTarget = best;
            }
            else {
                float currentDist = Vector2.Distance(transform.position, currentTarget.transform.position);
                float currentScore = currentTarget.priority / (currentDist + 0.1f);

                // With a current score of 4 and a threshold of 1.2, a rival needs more than 4.8,
                // so a score of 5 switches.
                if (bestScore > currentScore * switchThreshold)
                    currentTarget = best;
            }
        }

        // Choosing a window commits the beetle. Only ResetState clears this flag.
        if (currentTarget != null && currentTarget.isWindow)
            escapingToWindow = true;
    }

    void FlyAroundTarget() {
        // Keeps wanderTarget on the beetle so that, if the target is lost, wandering starts from
        // here.
        wanderTarget = transform.position;
        angle += (orbitSpeed + UnityEngine.Random.Range(-randomness, randomness)) * Time.deltaTime;

        Vector3 offset = new Vector3(
            Mathf.Cos(angle),
            Mathf.Sin(angle),
            0
        ) * orbitDistance;

        Vector3 desiredPos = currentTarget.transform.position + offset;

        // The lerp factor deltaTime * moveSpeed is 0.05 at 60 fps with speed 3, so the beetle
        // closes 5% of the gap each frame and trails the orbit point.
        transform.position = Vector3.Lerp(
            transform.position,
            desiredPos,
            Time.deltaTime * moveSpeed
        );
    }

    void FlyToWindow() {
        // Keeps the beetle's own z so movement stays in the xy plane.
        Vector3 target = new Vector3(
            currentTarget.transform.position.x,
            currentTarget.transform.position.y,
            transform.position.z
        );

        transform.position = Vector3.MoveTowards(
            transform.position,
            target,
            moveSpeed * Time.deltaTime
        );

        // Counts as arrived within 0.5 units in xy.
        if (Vector2.Distance(currentTarget.transform.position, transform.position) < 0.5f && isSceneLoad == false) {
            isSceneLoad = true;
            
            Singleton<SceneLoader>.Instance.LoadScene(currentTarget.loadSceneIndex);
        }
    }

    void Wander() {
        if (Vector3.Distance(transform.position, wanderTarget) < 0.2f)
            PickNewWanderPoint();

        transform.position = Vector3.Lerp(
            transform.position,
            wanderTarget,
            Time.deltaTime * wanderSpeed
        );
    }

    void PickNewWanderPoint() {
        // The new point lies within wanderRadius of the current position, with z unchanged.
        Vector2 rand = UnityEngine.Random.insideUnitCircle * wanderRadius;
        wanderTarget = transform.position + new Vector3(rand.x, rand.y, 0);
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        // Touching the window's collider also loads its scene, even before FlyToWindow's distance
        // check is met.
        if (escapingToWindow && currentTarget != null && collision.gameObject == currentTarget.gameObject) {
            Singleton<SceneLoader>.Instance.LoadScene(currentTarget.loadSceneIndex);
        }
    }
}
