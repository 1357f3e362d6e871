/*
 * Glides a platform back to a reset position whenever the player enters this trigger, and lights
 * the gadget while the player stays inside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResetPlatformT02B : MonoBehaviour
{
    [SerializeField] private GameObject gadgetPlatformlightOn;
    [SerializeField] private GameObject gadgetPlatformlightOff;
    [SerializeField] private GameObject platform;
    [SerializeField] private Transform resetPosition;
    [SerializeField] private float _speed = 1f;

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.CompareTag("Player")){
            gadgetPlatformlightOn.SetActive(true);
            gadgetPlatformlightOff.SetActive(false);
            // Each entry restarts the one coroutine that moves the platform.
            StopAllCoroutines();
            StartCoroutine(ResetPlatform());
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(other.CompareTag("Player")){
            gadgetPlatformlightOn.SetActive(false);
            gadgetPlatformlightOff.SetActive(true);
        }
    }

    IEnumerator ResetPlatform(){
        // Stops once within 0.05 units, so the platform may rest that close to the target; leaving
        // the trigger does not stop the glide. At speed 1 and 60 frames per second, each step is
        // about 0.017 units.
        while (Vector3.Distance(platform.transform.position, resetPosition.position) > 0.05f){
            platform.transform.position = Vector3.MoveTowards(platform.transform.position, resetPosition.position, _speed * Time.deltaTime);
            yield return null;
        }
    }
}
