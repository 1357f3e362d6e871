/*
 * Exit door key pickup. The key occupies the lowest-index free InventoryKey slot, shows
 * exitDoorKeySprite there and sets hasKeyToOpenExitDoor, which ExitDoorKeyActivated checks before
 * clearing its objects. It then shows the notification and destroys itself. With no free slot, the
 * handler falls through and the key remains in the scene.
 */
using TMPro;
using UnityEngine;

public class ExitDoorKey : MonoBehaviour
{
    [SerializeField]
    private GameObject _keyPanel;
    [SerializeField]
    private GameObject _keyPanelNotif;

    [SerializeField]
    private TextMeshProUGUI _keyText;

    [SerializeField]
    private GameObject exitDoorKeySprite;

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
            // Both components are read from the collider's own object, so InventoryKey must sit
            // beside Player rather than on a child.
            InventoryKey inventoryKey = other.GetComponent<InventoryKey>();

            if(player != null && inventoryKey != null)
            {
                for(int i = 0; i < inventoryKey.keySlots.Length; i++)
                {
                    // isFull is indexed by the keySlots count, so it needs at least as many
                    // entries as keySlots.
                    if(!inventoryKey.isFull[i])
                    {
                        inventoryKey.isFull[i] = true;

                        Instantiate(exitDoorKeySprite, inventoryKey.keySlots[i].transform, false);
                        // The flag is set only after a slot is claimed, so a full inventory leaves
                        // the exit door key unowned.
                        GameManager.Instance.hasKeyToOpenExitDoor = true;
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
