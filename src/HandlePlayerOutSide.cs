/*
 * Clears isPlayerInsideCastle on the parent EnterDoor when the player enters this trigger, so the
 * next door touch is handled as coming from outside.
 */
using UnityEngine;

public class HandlePlayerOutSide : MonoBehaviour
{
    EnterDoor _enterDoor;
    void Start()
    {
        _enterDoor = GetComponentInParent<EnterDoor>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player" && other.GetComponent<Player>() != null ){
            _enterDoor.isPlayerInsideCastle = false;
        }
    }
}
