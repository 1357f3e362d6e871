/*
 * Shuttles a platform between two transforms only while the player stands in its trigger, and
 * carries them by parenting. When the player leaves, the platform stops where it is and its
 * lights, which are off at start, turn on.
 */
using UnityEngine;

public class MovingPlatformType02 : MonoBehaviour
{
    [SerializeField] private Transform _pointA;
    [SerializeField] private Transform _pointB;
    [SerializeField] private GameObject[] _platformLight;
    [SerializeField] private float _speed = 1f;
    private Vector2 _currentTarget;
    private bool _isMoving;

    void Start()
    {
        _currentTarget = _pointA.position;
        LightOff();
    }

    void FixedUpdate()
    {
        // Only the trigger handlers set _isMoving, so an empty platform pauses mid-route and later
        // resumes toward the same target.
        if(_isMoving){
            if(transform.position == _pointA.position){
                _currentTarget = _pointB.position;
            }else if(transform.position == _pointB.position){
                _currentTarget = _pointA.position;
            }

            // Inside FixedUpdate, Time.deltaTime gives the fixed step, so at speed 1 and a 0.02 s
            // step the platform moves 0.02 units per call.
            transform.position = Vector3.MoveTowards(transform.position, _currentTarget, _speed * Time.deltaTime);
        }
        
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.CompareTag("Player")){
            other.transform.SetParent(transform);
            _isMoving = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(other.CompareTag("Player")){
            other.transform.SetParent(null);
            _isMoving = false;
            LightOn();
        }
    }

    void LightOn(){
        foreach(var lights in _platformLight){
            lights.SetActive(true);
        }
    }

    void LightOff(){
        foreach(var lights in _platformLight){
            lights.SetActive(false);
        }
    }
}
