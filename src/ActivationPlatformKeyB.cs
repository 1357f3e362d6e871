/*
 * Platform key B pickup. On player contact it sets hasKeyActivatePlatformB, plays the key pickup
 * sound, enables key B's icon in the KeyActivation HUD and shows the shared KeyPanel notification,
 * then destroys itself. Start must run first, because the trigger handler uses the references it
 * fills in from tagged scene objects.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActivationPlatformKeyB : MonoBehaviour
{
    [SerializeField]
    private GameObject keyActivationImage;
    [SerializeField]
    private Image keyImageB;
    public Image KeyImage
    {
        get { return keyImageB; }
        set { keyImageB = value; }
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
        // mendapatkan objek game object berdasarkan tag
        keyActivationImage = GameObject.FindGameObjectWithTag("KeyActivation");
        // defend null
        if(keyActivationImage != null)
        {
            // mengambil gambar dari child object
            // 0 untuk keyA, 1 untuk keyB
            keyImageB = keyActivationImage.transform.GetChild(1).GetComponent<Image>();
        }
        // The icon is switched off at load and re-enabled only by the pickup, so the HUD shows key
        // B only once it is owned.
        keyImageB.enabled = false;

        _keyPanel = GameObject.FindWithTag("KeyPanel");
        if(_keyPanel != null)
        {
            // The notification is KeyPanel's first child, and every key script here reads that
            // same child, so they share one message box and the latest pickup's text replaces the
            // previous one.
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
        // A collider counts only if it is tagged "Player" and also carries a Player component;
        // other colliders pass through.
        if(other.tag == "Player")
        {
            Player player = other.GetComponent<Player>();

            if(player != null)
            {
                GameManager.Instance.hasKeyActivatePlatformB = true;
                soundManager.PlayInteractObjectSound(soundManager.keyPickupSound);
                _keyText.text = "You got the key to activate the platform!";
                _keyText.enabled = true;

                keyImageB.enabled = true;

                _keyPanelNotif.SetActive(true);

                // Destroying the object comes last, after the flag, sound and HUD updates have
                // been applied.
                Destroy(gameObject);
            }
        }
         
    }   
}
