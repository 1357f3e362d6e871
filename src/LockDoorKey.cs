/*
 * Lock door key pickup using the same slot flow as the other door keys. On player contact it
 * claims the first empty InventoryKey slot, parents a copy of keySprite under it, sets
 * hasKeyToOpenLockDoor, plays the pickup sound and shows the notification, then destroys itself.
 * Start replaces any Inspector-assigned panel and sound manager references with objects found by
 * tag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LockDoorKey : MonoBehaviour
{
    [SerializeField]
    private GameObject _keyPanel;
    [SerializeField]
    private GameObject _keyPanelNotif;

    [SerializeField]
    private TextMeshProUGUI _keyText;

    [SerializeField]
    private GameObject keySprite;

    [SerializeField]
    private SoundManager soundManager;

    private void Start() 
    {
        _keyPanel = GameObject.FindWithTag("KeyPanel");
        if(_keyPanel != null)
        {
            _keyPanelNotif = _keyPanel.transform.GetChild(0).gameObject;

            if(_keyPanelNotif != null)
            {
                _keyText = _keyPanelNotif.GetComponentInChildren<TextMeshProUGUI>(true);
            }
        }
        _keyPanelNotif.SetActive(false);
        // The text starts disabled, and each pickup sets its own message before enabling it.
        _keyText.enabled = false;
    
        soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    }
    

    private void OnTriggerEnter2D(Collider2D other) 
    {
        if(other.tag == "Player")
        {
            Player player = other.GetComponent<Player>();
            InventoryKey inventoryKey = other.GetComponent<InventoryKey>();

            if(player != null && inventoryKey != null)
            {
                for(int i = 0; i < inventoryKey.keySlots.Length; i++)
                {
                    // If all slots are full, the loop ends without side effects and the key
                    // remains for a later try.
                    if(!inventoryKey.isFull[i])
                    {
                        inventoryKey.isFull[i] = true;

                        // Passing false lays the sprite out relative to the slot rather than
                        // keeping its world position.
                        Instantiate(keySprite, inventoryKey.keySlots[i].transform, false);
                        GameManager.Instance.hasKeyToOpenLockDoor = true;
                        soundManager.PlayInteractObjectSound(soundManager.keyPickupSound);
                        _keyText.text = "You got the key to activate the door!";
                        _keyText.enabled = true;

                        _keyPanelNotif.SetActive(true);
                        Destroy(gameObject);
                        return;
                    }
                }
            }
        }
    }
    
}
