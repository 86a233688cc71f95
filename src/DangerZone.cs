/*
 * When a Beatle enters this trigger, its movement is stopped and the active scene is reloaded by
 * name after restartDelay seconds. isTriggered limits this to one restart per instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DangerZone : MonoBehaviour {
    public float restartDelay = 2f;
    private bool isTriggered;

    void OnTriggerEnter2D(Collider2D other) {
        if (isTriggered) return;

        Beatle beatle = other.GetComponent<Beatle>();

        if (beatle != null) {
            isTriggered = true;

            beatle.canMove = false;

            StartCoroutine(RestartRoutine());
        }
    }

    IEnumerator RestartRoutine() {
        yield return new WaitForSeconds(restartDelay);

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
