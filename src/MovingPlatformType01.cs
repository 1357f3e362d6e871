/*
 * Moves a platform back and forth between two transforms on every physics step, whether or not
 * anyone rides it. While the player is in its trigger it carries them by parenting them to itself.
 * Entering plays an activation sound and turns the lights on. Leaving unparents the player, plays
 * a deactivation sound and turns the lights off. The lights start on.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingPlatformType01 : MonoBehaviour
{
    [SerializeField] private Transform _pointA;
    [SerializeField] private Transform _pointB;
    [SerializeField] private List<GameObject> _platformLight = new List<GameObject>();
    [SerializeField] private float _speed = 1f;
    private Vector2 _currentTarget;

    SoundManager _soundManager;

    private void Awake()
    {
        // Needs an object tagged SoundManager in the scene at awake, because both trigger handlers
        // use this cached reference.
        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    }

    void Start()
    {
        _currentTarget = _pointA.position;   
        foreach(var lights in _platformLight){
            lights.SetActive(true);
        }
    }

    void FixedUpdate()
    {
        // Reaching an end flips the target to the other end; MoveTowards lands exactly on the
        // target once it is within one step, which lets this comparison match.
        if(transform.position == _pointA.position){
            _currentTarget = _pointB.position;
        }else if(transform.position == _pointB.position){
            _currentTarget = _pointA.position;
        }

        transform.position = Vector3.MoveTowards(transform.position, _currentTarget, _speed * Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.CompareTag("Player")){
            other.transform.SetParent(transform);

            _soundManager.PlayInteractObjectSound(_soundManager.platformActivatedSound);
            foreach(var lights in _platformLight){
                lights.SetActive(true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(other.CompareTag("Player")){
            other.transform.SetParent(null);

            _soundManager.PlayInteractObjectSound(_soundManager.platformDeactivatedSound);
            foreach(var lights in _platformLight){
                lights.SetActive(false);
            }
        }
    }
}
