using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// HandleHeal
/// 
/// It's responsible for managing the healing tutorial when the player stepped into the collider of the Heal object. 
/// The script processes the interaction between the player and the healing pickup item, where the player's health is checked. 
/// If the player's health (Health) is fewer than 5, it heals the player (HealthPickup()), plays a heal pickup sound, and destroys the gameObject.
/// 
/// When the players heal up to 5 hp and play move to step into the heal trigger, they will trigger a warning panel that warns health has been fully restored.
/// After the warning panel, the player will finish the hurtTutorial.
/// </summary>

public class HandleHeal : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _healthText;
    [SerializeField] private GameObject _warningHealthFull;
    private SoundManager _soundManager;
    [SerializeField] private HurtTutorial _hurtTutorial;

    private void Start()
    {
        _soundManager = GameObject.FindWithTag("SoundManager").GetComponent<SoundManager>();
        _warningHealthFull.SetActive(false);
        _hurtTutorial.GetComponent<HurtTutorial>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            Player player = other.GetComponent<Player>();


            // Health below 5 heals and consumes the pickup. At full health, or once the flag is
            // set, the pickup stays and the warning leads to the finish panel.
            if (player.Health < 5f && !GameManager.Instance.hasHealPickUpTutorial)
            {
                player.HealthPickup();
                _soundManager.PlayInteractObjectSound(_soundManager.healthPickupSound);
                // The pickup is destroyed right away, so the else branch is only reached when the
                // player enters at full health.
                Destroy(this.gameObject);
            }
            else
            {
                GameManager.Instance.hasHealPickUpTutorial = true;
                _healthText.text = "Health is full!";
                _warningHealthFull.SetActive(true);
                StartCoroutine(DelayWarning());

            }
        }

    }

    IEnumerator DelayWarning()
    {
        // This is a scaled wait; time is running because ClosePanel02AndOpenHealthPanel restored
        // it.
        yield return new WaitForSeconds(1f);
        _warningHealthFull.SetActive(false);
        yield return new WaitForSeconds(0.25f);
        ActivateFinishPanel();
    } // this functiion write a warning message of health is fully restored and after some times activate the finish panel
    private void ActivateFinishPanel()
    {
        _hurtTutorial.FinishPanel();
    } // this function opens the finish panel of the hurt tutorial.


}
