/*
 * Does the same one-time platform switch as ActivationPlatformA, but is gated by
 * hasKeyActivatePlatformB. Start hides the panels and the HUD marker and disables every platform.
 * A player collision shows either the confirmation panel or a 1.5 second warning, depending on the
 * key flag. ActivatedPlatform enables the platforms, swaps the sprite, hides the key image and
 * shows the HUD marker. This variant has no separate key panel object to hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ActivationPlatformB : MonoBehaviour
{
  [SerializeField] private SpriteRenderer gadgetSpriteRenderer;
  [SerializeField] private Sprite activationSprite;
  [SerializeField] private Sprite deactivationSprite;

  [SerializeField] private Image keyImage;
  [SerializeField] private GameObject warningPanelDeactivated;
  [SerializeField] TextMeshProUGUI _warningDeactivationText;
  [SerializeField] GameObject confirmationActivatingPanel;

  [SerializeField] private GameObject[] _platforms;
  [SerializeField] private GameObject _imageAActivationPlatformB;
  [SerializeField] private bool isActivated = false;

  [SerializeField] private SoundManager _soundManager;

  private void Start()
  {
    // Overrides the inspector reference with the first SpriteRenderer on this object or its
    // children.
    gadgetSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
    gadgetSpriteRenderer.sprite = deactivationSprite;
    warningPanelDeactivated.SetActive(false);
    _warningDeactivationText.gameObject.SetActive(false);
    confirmationActivatingPanel.SetActive(false);
    _imageAActivationPlatformB.SetActive(false);
    DeactivatedPlatform();
    _soundManager.GetComponent<SoundManager>();
  }

  void OnCollisionEnter2D(Collision2D other)
  {
    if (other.gameObject.tag == "Player")
    {
      if (other.gameObject.GetComponent<Player>() != null)
      {
        // isActivated stays true once set, so later touches do nothing.
        if (!isActivated)
        {
          if (GameManager.Instance.hasKeyActivatePlatformB)
          {
            confirmationActivatingPanel.SetActive(true);
          }
          else if (!GameManager.Instance.hasKeyActivatePlatformB)
          {
            warningPanelDeactivated.SetActive(true);
            _warningDeactivationText.text = "You need a key to activate the platform!";
            _warningDeactivationText.gameObject.SetActive(true);
            // Overlapping touches start overlapping timers, and the earliest one hides the shared
            // panel.
            StartCoroutine(WarningPanelRoutine());
          }
        }
      }
    }
  }

  void OnCollisionExit2D(Collision2D other)
  {
    if (other.gameObject.tag == "Player")
    {
      // The confirmation only opens when the key flag is set, so closing is tied to the same
      // check.
      if (GameManager.Instance.hasKeyActivatePlatformB)
      {
        confirmationActivatingPanel.SetActive(false);
      }
    }
  }

  public void DeactivatedPlatform()
  {
    for (int i = 0; i < _platforms.Length; i++)
    {
      _platforms[i].SetActive(false);
    }
  }

  public void ActivatedPlatform()
  {
    // Without the key, this call changes nothing and the gadget can still be prompted later.
    if (GameManager.Instance.hasKeyActivatePlatformB)
    {
      for (int i = 0; i < _platforms.Length; i++)
      {
        _platforms[i].SetActive(true);
      }
      isActivated = true;
      gadgetSpriteRenderer.sprite = activationSprite;
      confirmationActivatingPanel.SetActive(false);
      //play sound effect for interactable objects
      _soundManager.PlayInteractObjectSound(_soundManager.GadgetActivatingSound);

      // turn off key image activation in single scene only when activated
      keyImage.enabled = false;

      // turn on the image a activation persistent HUD
      _imageAActivationPlatformB.SetActive(true);
    }
  }

  public void CancelActivating()
  {
    confirmationActivatingPanel.SetActive(false);
  }

  IEnumerator WarningPanelRoutine()
  {
    // Counts scaled time, so a paused game keeps the warning visible.
    yield return new WaitForSeconds(1.5f);
    warningPanelDeactivated.SetActive(false);
    _warningDeactivationText.gameObject.SetActive(false);
  }
}
