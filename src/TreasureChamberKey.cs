/*
 * Makes a pickup that stores a treasure chamber key in the player's first free inventory slot.
 * Start locates the notification UI under the object tagged KeyPanel. A player trigger fills a
 * slot, sets GameManager's hasKeyToOpenTreasureChamber, plays the pickup sound, shows the message
 * and destroys the pickup.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TreasureChamberKey : MonoBehaviour
{
  [SerializeField] GameObject _keyPanel;
  [SerializeField] GameObject _keyPanelNotif;
  [SerializeField] TextMeshProUGUI _keyText;

  [SerializeField] GameObject treasureChamberKeySprite;

  [SerializeField] private SoundManager soundManager;
  void Start()
  {
    _keyPanel = GameObject.FindWithTag("KeyPanel");
    if (_keyPanel != null)
    {
      // The notification is taken to be the panel's first child.
      _keyPanelNotif = _keyPanel.transform.GetChild(0).gameObject;
      if (_keyPanelNotif != null)
      {
        // Passing true also finds the label while it is inactive.
        _keyText = _keyPanelNotif.GetComponentInChildren<TextMeshProUGUI>(true);
      }
    }
    _keyPanelNotif.SetActive(false);
    _keyText.enabled = false;
    soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
  }

  void OnTriggerEnter2D(Collider2D other)
  {
    if (other.tag == "Player")
    {
      if (other.GetComponent<Player>() != null)
      {
        InventoryKey _inventoryKey = other.GetComponent<InventoryKey>();
        if (_inventoryKey != null)
        {
          // Slots are scanned in order, and isFull must be at least as long as keySlots. If every
          // slot is full, nothing happens and the key stays in the world.
          for (int i = 0; i < _inventoryKey.keySlots.Length; i++)
          {
            if (!_inventoryKey.isFull[i])
            {
              _inventoryKey.isFull[i] = true;
              // Passing false keeps the sprite's local position, so it is placed relative to the
              // slot.
              Instantiate(treasureChamberKeySprite, _inventoryKey.keySlots[i].transform, false);
              GameManager.Instance.hasKeyToOpenTreasureChamber = true;

              soundManager.PlayInteractObjectSound(soundManager.keyPickupSound);

              _keyText.text = "You got the key to open the treasure chamber!";
              _keyText.enabled = true;
              _keyPanelNotif.SetActive(true);

              Destroy(gameObject);
              // Stops after one slot, so a single pickup fills only one.
              break;
            }
          }
        }
      }
    }
  }
}
