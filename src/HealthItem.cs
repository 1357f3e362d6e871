/*
 * Health pickup that calls HealthPickup on the player while health is below the current cap, and
 * otherwise flashes a "Health is full!" warning for one second. The cap is 5 by default and rises
 * to 6 through 10 when the matching GameManager maxHealthSize flag is set. The item is consumed
 * only when it heals.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class HealthItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _healthText;
    [SerializeField]
    private GameObject _warningHealthFull;

    [SerializeField]
    private SoundManager _soundManager;
    private void Start() 
    {
        _warningHealthFull.SetActive(false);
        _soundManager.GetComponent<SoundManager>();
    }
    private void OnTriggerEnter2D(Collider2D other) 
    {
        if(other.tag == "Player")
        {
            Player player = other.GetComponent<Player>();
            // Branches are tried in order and each flag is checked on its own, e.g. health 6 with
            // only maxHealthSize7 set fails the first two tests and heals in the third, while
            // health 6 with only maxHealthSize6 set reaches the warning.
            if(player.Health < 5)
            {
                player.HealthPickup();
                // Destroy takes effect after the current frame, so the sound call below still
                // runs.
                Destroy(this.gameObject);
                _soundManager.PlayInteractObjectSound(_soundManager.healthPickupSound);
            }
            // for lvl2x10 ability badge
            else if(player.Health < 6 && GameManager.Instance.maxHealthSize6)
            {
                player.HealthPickup();
                Destroy(this.gameObject);
                _soundManager.PlayInteractObjectSound(_soundManager.healthPickupSound);
            }
            // for lvl2x9 ability badge
            else if(player.Health < 7 && GameManager.Instance.maxHealthSize7)
            {
                player.HealthPickup();
                Destroy(this.gameObject);
                _soundManager.PlayInteractObjectSound(_soundManager.healthPickupSound);
            }
            // for lvl2x8 ability badge
            else if(player.Health < 8 && GameManager.Instance.maxHealthSize8)
            {
                player.HealthPickup();
                Destroy(this.gameObject);
                _soundManager.PlayInteractObjectSound(_soundManager.healthPickupSound);
            }
            // for lvl2x7 ability badge
            else if(player.Health < 9 && GameManager.Instance.maxHealthSize9)
            {
                player.HealthPickup();
                Destroy(this.gameObject);
                _soundManager.PlayInteractObjectSound(_soundManager.healthPickupSound);
            }
            // for lvl2x6 ability badge
            else if(player.Health < 10 && GameManager.Instance.maxHealthSize10)
            {
                player.HealthPickup();
                Destroy(this.gameObject);
                _soundManager.PlayInteractObjectSound(_soundManager.healthPickupSound);
            }
            else
            {
                ActivateWarningPanel();
            }

        }
    }

    /// <summary>
    /// The item stays in the scene after a warning, so touching it again later can still heal.
    /// </summary>
    private void ActivateWarningPanel()
    {
        _healthText.text = "Health is full!";
        _warningHealthFull.SetActive(true);
        StartCoroutine(WarningPanelRoutine());
    }

    private IEnumerator WarningPanelRoutine()
    {
        // WaitForSeconds follows Time.timeScale, so while time is frozen the warning stays up
        // until time resumes.
        yield return new WaitForSeconds(1f);
        _warningHealthFull.SetActive(false);
    }
}
