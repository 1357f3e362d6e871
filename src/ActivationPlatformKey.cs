/*
 * A pickup that, when the player touches it, records platform key A in GameManager, plays the key
 * pickup sound, reveals key A's HUD icon and a text notification, then removes itself. Start fills
 * every reference from tagged scene objects, so "KeyActivation", "KeyPanel" and "SoundManager"
 * must exist before it runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActivationPlatformKey : MonoBehaviour
{
    [SerializeField]
    private GameObject keyActivationImage;
    [SerializeField]
    private Image keyImage;
    public Image KeyImage
    {
        get { return keyImage; }
        set { keyImage = value; }
    }

    [SerializeField]
    private GameObject _keyPanel;
    [SerializeField]
    private GameObject _keyPanelNotif;

    [SerializeField]
    private TextMeshProUGUI _keyText;

    [SerializeField]
    private SoundManager soundManager;

    private void Start() 
    {
        // Child 0 of the KeyActivation object holds key A's icon, and child 1 holds key B's icon
        // for ActivationPlatformKeyB.
        keyActivationImage = GameObject.FindGameObjectWithTag("KeyActivation");
        if(keyActivationImage != null)
        {
            keyImage = keyActivationImage.transform.GetChild(0).GetComponent<Image>();
        }
        keyImage.enabled = false;

        _keyPanel = GameObject.FindWithTag("KeyPanel");
        if(_keyPanel != null)
        {
            _keyPanelNotif = _keyPanel.transform.GetChild(0).gameObject;

            if(_keyPanelNotif != null)
            {
                // Passing true also finds the text while the notification object is still
                // inactive.
                _keyText = _keyPanelNotif.GetComponentInChildren<TextMeshProUGUI>(true);
            }
        }
        // The panel and text start hidden, and the trigger handler turns them back on.
        _keyPanelNotif.SetActive(false);
        _keyText.enabled = false;

        soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    }


    private void OnTriggerEnter2D(Collider2D other) 
    {
        if(other.tag == "Player")
        {
            Player player = other.GetComponent<Player>();

            if(player != null)
            {
                // The flag lives on the GameManager singleton, so the key state outlives this
                // pickup once it is destroyed.
                GameManager.Instance.hasKeyActivatePlatformA = true;
                soundManager.PlayInteractObjectSound(soundManager.keyPickupSound);
                _keyText.text = "You got the key to activate the platform!";
                _keyText.enabled = true;

                keyImage.enabled = true;

                _keyPanelNotif.SetActive(true);
                Destroy(gameObject);
            }
        }
    }
}
