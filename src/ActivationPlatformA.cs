/*
 * Turns the gadget into a one-time switch for the objects in _platforms. Start puts everything in
 * the off state. A player collision then opens a confirmation panel if GameManager reports
 * hasKeyActivatePlatformA, or otherwise flashes a warning for 1.5 seconds. ActivatedPlatform does
 * the switch: it enables the platforms, swaps the gadget sprite, hides the in-scene key image and
 * shows the HUD marker. After it sets isActivated, further collisions prompt nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class ActivationPlatformA : MonoBehaviour
{
  [SerializeField] private SpriteRenderer gadgetSpriteRenderer;
  [SerializeField] private Sprite activationSprite;
  [SerializeField] private Sprite deactivationSprite;

  // this is the panel for the key image
  [SerializeField] GameObject keyActivationImage;
  [SerializeField] private Image keyImage;
  [SerializeField] private GameObject warningPanelDeactivated;
  [SerializeField] TextMeshProUGUI _warningDeactivationText;
  [SerializeField] GameObject confirmationActivatingPanel;

  [SerializeField] private GameObject[] _platforms;
  [SerializeField] private GameObject _imageAActivationPlatformA;
  [SerializeField] private GameObject _imageBActivationPlatformA;
  [SerializeField] private bool isActivated = false;

  [SerializeField] private SoundManager _soundManager;

  private void Start()
  {
    // Replaces any inspector value with the first SpriteRenderer found on this object or its
    // children, so the gadget's sprite must sit there.
    gadgetSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
    gadgetSpriteRenderer.sprite = deactivationSprite;
    warningPanelDeactivated.SetActive(false);
    _warningDeactivationText.gameObject.SetActive(false);
    confirmationActivatingPanel.SetActive(false);
    _imageAActivationPlatformA.SetActive(false);
    _imageBActivationPlatformA.SetActive(false);
    // Platforms start disabled, so nothing is walkable until ActivatedPlatform runs.
    DeactivatedPlatform();
    _soundManager.GetComponent<SoundManager>();
  }

  void OnCollisionEnter2D(Collision2D other)
  {
    if (other.gameObject.tag == "Player")
    {
      if (other.gameObject.GetComponent<Player>() != null)
      {
        // Once activated, the gadget stays silent, so the confirmation cannot reopen after the
        // switch.
        if (!isActivated)
        {
          if (GameManager.Instance.hasKeyActivatePlatformA)
          {
            confirmationActivatingPanel.SetActive(true);
          }
          else if (!GameManager.Instance.hasKeyActivatePlatformA)
          {
            warningPanelDeactivated.SetActive(true);
            _warningDeactivationText.text = "You need a key to activate the platform!";
            _warningDeactivationText.gameObject.SetActive(true);
            // Each touch without the key starts its own timer. Touching at 0 s and again at 1 s
            // hides the panel at 1.5 s, because the first routine reaches its deadline first.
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
      // Only a player holding the key can have opened the confirmation, so only then is it closed
      // on leaving.
      if (GameManager.Instance.hasKeyActivatePlatformA)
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
    // The key flag is checked again here, so a call without the key leaves the platforms off and
    // isActivated false.
    if (GameManager.Instance.hasKeyActivatePlatformA)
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
      keyActivationImage.SetActive(false);

      // turn on the image a activation persistent HUD
      _imageAActivationPlatformA.SetActive(true);
    }
  }

  public void CancelActivating()
  {
    confirmationActivatingPanel.SetActive(false);
  }

  IEnumerator WarningPanelRoutine()
  {
    // WaitForSeconds counts scaled time, so while Time.timeScale is 0 the warning stays up.
    yield return new WaitForSeconds(1.5f);
    warningPanelDeactivated.SetActive(false);
    _warningDeactivationText.gameObject.SetActive(false);
  }
}
