/*
 * Door key pickup that stores itself in the player's inventory. On player contact it takes the
 * first empty InventoryKey slot, places a key sprite in that slot, sets hasKeyToOpenEnterDoor,
 * plays the pickup sound and shows the shared notification before destroying itself. If every slot
 * is full, nothing changes and the key stays in the scene.
 */
using TMPro;
using UnityEngine;

public class EnterDoorKey : MonoBehaviour
{
    [SerializeField]
    private GameObject _keyPanel;
    [SerializeField]
    private GameObject _keyPanelNotif;

    [SerializeField]
    private TextMeshProUGUI _keyText;

    [SerializeField]
    private GameObject firstDoorKeySprite;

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
                // Slots are scanned in order, e.g. with isFull = {true, false, false} the key
                // lands in slot 1.
                for(int i = 0; i < inventoryKey.keySlots.Length; i++)
                {
                    if(!inventoryKey.isFull[i])
                    {
                        inventoryKey.isFull[i] = true;

                        // Passing false keeps the sprite's prefab-local position and scale
                        // relative to the slot instead of its world placement.
                        Instantiate(firstDoorKeySprite, inventoryKey.keySlots[i].transform, false);
                        GameManager.Instance.hasKeyToOpenEnterDoor = true;
                        soundManager.PlayInteractObjectSound(soundManager.keyPickupSound);
                        _keyText.text = "You got the key to open the door!";
                        _keyText.enabled = true;

                        _keyPanelNotif.SetActive(true);
                        Destroy(gameObject);
                        // Returning here stops the loop, so one pickup fills exactly one slot.
                        return;
                    }
                }
            }
        }
    }


}
