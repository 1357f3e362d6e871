using UnityEngine;

public class HandlePlayerInside : MonoBehaviour
{
    EnterDoor _enterDoor;
    // Start is called before the first frame update
    void Start()
    {
        _enterDoor = GetComponentInParent<EnterDoor>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player" && other.GetComponent<Player>() != null ){
            // No exit handler, so this stays true until the outside trigger is entered.
            _enterDoor.isPlayerInsideCastle = true;     
        }
    }
}
