/*
 * Lets the player, while inside this trigger, return a platform to a set position with a two-step
 * button. Reset shows a confirm button, ResetConfirm moves the platform there at once with a
 * sound, and ResetCancel hides the confirm button. Leaving the trigger hides both buttons and
 * switches the gadget light off.
 */
using UnityEngine;

public class ResetPlatform : MonoBehaviour
{
    [SerializeField] private GameObject gadgetPlatformlightOn;
    [SerializeField] private GameObject gadgetPlatformlightOff;
    [SerializeField] private GameObject platform;
    [SerializeField] private Transform resetPosition;
    [SerializeField] private GameObject buttonReset;
    [SerializeField] private GameObject buttonResetConfirm;

    [SerializeField] private SoundManager _soundManager;

    void Start()
    {
        _soundManager.GetComponent<SoundManager>();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.CompareTag("Player")){
            gadgetPlatformlightOn.SetActive(true);
            gadgetPlatformlightOff.SetActive(false);
            buttonReset.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(other.CompareTag("Player")){
            gadgetPlatformlightOn.SetActive(false);
            gadgetPlatformlightOff.SetActive(true);
            buttonReset.SetActive(false);
            buttonResetConfirm.SetActive(false);
        }
    }

    public void Reset(){
        buttonReset.SetActive(false);
        buttonResetConfirm.SetActive(true);
    }

    public void ResetConfirm(){
        buttonResetConfirm.SetActive(false);
        // The position is set in one step, with no travel over time.
        platform.transform.position = resetPosition.position;
        _soundManager.PlayInteractObjectSound(_soundManager.callResetPlatformSound);
    }

    public void ResetCancel(){
        buttonResetConfirm.SetActive(false);
    }
}
