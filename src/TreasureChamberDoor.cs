/*
 * Treasure chamber door gated by GameManager.Instance.hasKeyToOpenTreasureChamber, with the same
 * flow as LockedDoor. Without the key, entering the trigger shows a locked message for 2.5
 * seconds. With it, an activate button or F opens a confirm panel; confirm or Y activates and
 * opens the door, cancel or T hides the panel. After activation the door opens on entry and closes
 * on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TreasureChamberDoor : MonoBehaviour
{
    private Animator _doorAnimator;
    [SerializeField] private GameObject _doorLockedPanel;
    [SerializeField] private TextMeshProUGUI _doorLockedText;
    [SerializeField] private GameObject _confirmUnlockedPanel;
    [SerializeField] private TextMeshProUGUI _confirmUnlockedText;
    [SerializeField] private Button _confirmUnlockedButton;
    [SerializeField] private Button _cancelUnlockedButton;
    [SerializeField] private GameObject _canvasButtonActivateDoor;
    [SerializeField] private GameObject _buttonActivateDoor;
    /// <summary>
    /// Both flags are serialized, so a door can begin open or already activated; an activated door
    /// opens straight away for a key holder.
    /// </summary>
    [SerializeField] private bool isDoorOpen;
    [SerializeField] private bool isUnlocked;
    [SerializeField] private SoundManager _soundManager;

    /// <summary>
    /// True only while a key holder is inside the trigger and the confirm panel is not yet open; F
    /// is read only then.
    /// </summary>
    private bool isCollide;
    /// <summary>
    /// Only the F path sets this, so Y and T work only when the panel was opened by keyboard, not
    /// by clicking the button.
    /// </summary>
    private bool isConfirmUnlocked;

    private void Start()
    {
        _doorAnimator = GetComponent<Animator>();
        _doorLockedPanel.SetActive(false);
        _confirmUnlockedPanel.SetActive(false);
        // The hierarchy must put the button canvas at child 1 and the button at its child 0; these
        // lookups overwrite any Inspector assignment.
        _canvasButtonActivateDoor = transform.GetChild(1).gameObject;
        _buttonActivateDoor = _canvasButtonActivateDoor.transform.GetChild(0).gameObject;
        _buttonActivateDoor.gameObject.GetComponent<Button>().onClick.AddListener(ConfirmUnlockPanel);
        // Confirm and cancel must be children 1 and 2 of the confirm panel.
        _confirmUnlockedButton = _confirmUnlockedPanel.transform.GetChild(1).gameObject.GetComponent<Button>();
        _confirmUnlockedButton.onClick.AddListener(KeyOpenTreasureChamberDoor);
        _cancelUnlockedButton = _confirmUnlockedPanel.transform.GetChild(2).gameObject.GetComponent<Button>();
        _cancelUnlockedButton.onClick.AddListener(CancelUnlock);
        // Keeps the activate button hidden until a key holder walks in.
        DeactivateButtonActivateDoor();
        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    }

    private void Update()
    {
        // The isUnlocked check stops F reopening the panel after activation.
        if (isCollide && GameManager.Instance.hasKeyToOpenTreasureChamber && Input.GetKeyDown(KeyCode.F) && isUnlocked == false)
        {
            isConfirmUnlocked = true;
            ConfirmUnlockPanel();
        }

        // Because the F check above runs first in the same frame, pressing F and Y together
        // activates at once.
        if (isConfirmUnlocked && GameManager.Instance.hasKeyToOpenTreasureChamber && Input.GetKeyDown(KeyCode.Y))
        {
            KeyOpenTreasureChamberDoor();
        }

        if (isConfirmUnlocked && GameManager.Instance.hasKeyToOpenTreasureChamber && Input.GetKeyDown(KeyCode.T))
        {
            CancelUnlock();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            Player player = other.GetComponent<Player>();

            if (player != null)
            {
                // Three cases: key and locked shows the button; key and unlocked opens; no key
                // shows the locked panel.
                if (GameManager.Instance.hasKeyToOpenTreasureChamber && !isUnlocked)
                {
                    isCollide = true;
                    ButtonActivateDoor();
                }
                else if (GameManager.Instance.hasKeyToOpenTreasureChamber && isUnlocked)
                {
                    OpenDoor();
                }
                else
                {
                    isCollide = false;
                    DoorLocked();
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            // An open door closes and returns, skipping the UI hide steps.
            if (isDoorOpen)
            {
                CloseDoor();
                return;
            }

            DeactivateButtonActivateDoor();
            CancelUnlock();
        }
    }

    private void ButtonActivateDoor()
    {
        if (GameManager.Instance.hasKeyToOpenTreasureChamber)
        {
            _canvasButtonActivateDoor.SetActive(true);
            _buttonActivateDoor.SetActive(true);
        }
    }

    private void DeactivateButtonActivateDoor()
    {
        isCollide = false;
        _canvasButtonActivateDoor.SetActive(false);
        _buttonActivateDoor.SetActive(false);
    }

    public void ConfirmUnlockPanel()
    {
        // isCollide is cleared here and again in DeactivateButtonActivateDoor, so F cannot refire
        // while the panel shows.
        isCollide = false;
        _confirmUnlockedText.text = "Would you like to activate the door?";
        _confirmUnlockedPanel.SetActive(true);
        DeactivateButtonActivateDoor();
    }

    public void KeyOpenTreasureChamberDoor()
    {
        // The confirm button reaches this directly, so the key is tested again here.
        if (GameManager.Instance.hasKeyToOpenTreasureChamber)
        {
            isConfirmUnlocked = false;
            _confirmUnlockedPanel.SetActive(false);
            isUnlocked = true;
            _doorAnimator.SetTrigger("KeyOpenDoor");
            _soundManager.PlayInteractObjectSound(_soundManager.doorActivatingSound);
            // Flags the door open so walking out closes it.
            isDoorOpen = true;
        }
    }

    public void OpenDoor()
    {
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
        _doorAnimator.SetTrigger("OpenDoor");
        isDoorOpen = true;
    }

    public void CloseDoor()
    {
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
        _doorAnimator.SetTrigger("CloseDoor");
        isDoorOpen = false;
    }

    public void CancelUnlock()
    {
        isConfirmUnlocked = false;
        _confirmUnlockedPanel.SetActive(false);
    }

    private void DoorLocked()
    {
        _doorLockedText.text = "The door is inactive. You need a key to activate it!";
        _doorLockedPanel.SetActive(true);
        _doorLockedText.gameObject.SetActive(true);
        // Repeat keyless entries stack coroutines; entering at 0 s and at 1 s still hides the
        // panel at 2.5 s, from the first.
        StartCoroutine(DoorLockedPanelRoutine());
    }

    IEnumerator DoorLockedPanelRoutine()
    {
        float displayTime = 2.5f;
        yield return new WaitForSeconds(displayTime);
        // Hides the panel only; the text object stays active.
        _doorLockedPanel.SetActive(false);
    }

    public void EventPlayOpenLockedDoor()
    {
        // Plays the open/close clip without changing the animator or isDoorOpen.
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
    }
}
