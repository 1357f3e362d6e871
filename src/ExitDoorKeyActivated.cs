/*
 * Gate for the exit door: it switches its listed objects on at start, and once a player arrives
 * holding the exit door key flag, it destroys them all and then itself.
 */
using TMPro;
using UnityEngine;

public class ExitDoorKeyActivated : MonoBehaviour
{
    // yield trigger activated objek untuk destroy objek tertentu
    
    [SerializeField]
    private GameObject[] deactive;

    private void Start()
    {
        Activate();
    }

    void Activate()
    {
        for (int i =0; i < deactive.Length; i++)
        {
            deactive[i].SetActive(true);
        }
    }


    private void OnTriggerEnter2D(Collider2D other) 
    {
        if(other.CompareTag("Player"))
        {
            Player player = other.GetComponent<Player>();

            // Without the key flag the player passes and nothing happens, so the objects stay
            // until the player enters again after picking up the key.
            if(player != null && GameManager.Instance.hasKeyToOpenExitDoor == true)
            {
                HarusPergi();
                Destroy(gameObject);
            }
        }
    }

    void HarusPergi()
    {
        for (int i =0; i < deactive.Length; i++)
        {
            Destroy(deactive[i]);
        }
    }
}
