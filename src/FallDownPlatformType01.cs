using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drops the platform a short while after the player enters its trigger.
/// </summary>
public class FalldownPlatformType01 : MonoBehaviour
{
    [SerializeField] private float _fallDelay = 0.5f;
    private Rigidbody2D _platformRb;

    // Start is called before the first frame update
    void Start()
    {
        _platformRb = GetComponent<Rigidbody2D>();
    }

    // Check our player step down the platform, that activate fall with our fall function down below.
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // Every entry starts a new coroutine; this does no harm because each one only sets the
            // body type to Dynamic.
            StartCoroutine(Falling());
        }
    }

    IEnumerator Falling()
    {
        yield return new WaitForSeconds(_fallDelay);
        // Becoming Dynamic hands the platform to gravity, so the body should start as Kinematic or
        // Static.
        _platformRb.bodyType = RigidbodyType2D.Dynamic;
    }

    //if our object collide with object name with "Spikes", it will detach from our platform
    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Spikes"))
        {
            // Touching anything tagged Spikes removes the whole platform object.
            Destroy(gameObject);
        }
    }
}
