/*
 * Door that opens only after activation with the key tracked by
 * GameManager.Instance.hasKeyToOpenLockDoor. Entering without the key shows a locked message for
 * 2.5 seconds; with the key, an activate button (or F) opens a confirm panel whose confirm (or Y)
 * unlocks and opens the door and whose cancel (or T) hides it. Once unlocked, the door opens on
 * entry and closes on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LockedDoor : MonoBehaviour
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
    /// Serialized so a door can start open or already unlocked; an unlocked door opens at once for
    /// a key holder.
    /// </summary>
    [SerializeField] private bool isDoorOpen;
    [SerializeField] private bool isUnlocked;
    [SerializeField] private SoundManager _soundManager;

    /// <summary>
    /// True only while a key holder stands in the trigger before the confirm panel opens; it gates
    /// the F key.
    /// </summary>
    private bool isCollide;
    /// <summary>
    /// Set only by the F path, so Y and T are read only when the panel was opened by keyboard; the
    /// button listener leaves it false.
    /// </summary>
    private bool isConfirmUnlocked;

    private void Start()
    {
        _doorAnimator = GetComponent<Animator>();
        _doorLockedPanel.SetActive(false);
        _confirmUnlockedPanel.SetActive(false);
        // Child 1 of the door must be the button canvas and its child 0 the button; these lookups
        // replace any Inspector values.
        _canvasButtonActivateDoor = transform.GetChild(1).gameObject;
        _buttonActivateDoor = _canvasButtonActivateDoor.transform.GetChild(0).gameObject;
        _buttonActivateDoor.gameObject.GetComponent<Button>().onClick.AddListener(ConfirmUnlockPanel);
        // The confirm panel's children 1 and 2 must be the confirm and cancel buttons.
        _confirmUnlockedButton = _confirmUnlockedPanel.transform.GetChild(1).gameObject.GetComponent<Button>();
        _confirmUnlockedButton.onClick.AddListener(KeyOpenLockDoor);
        _cancelUnlockedButton = _confirmUnlockedPanel.transform.GetChild(2).gameObject.GetComponent<Button>();
        _cancelUnlockedButton.onClick.AddListener(CancelUnlock);
        // Hides the activate button until a key holder enters.
        DeactivateButtonActivateDoor();
        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    }

    private void Update()
    {
        // The isUnlocked test stops F reopening the panel once the door is active.
        if (isCollide && GameManager.Instance.hasKeyToOpenLockDoor && Input.GetKeyDown(KeyCode.F) && isUnlocked == false)
        {
            isConfirmUnlocked = true;
            ConfirmUnlockPanel();
        }

        if(isConfirmUnlocked && GameManager.Instance.hasKeyToOpenLockDoor && Input.GetKeyDown(KeyCode.Y))
        {
            // F is checked first and sets isConfirmUnlocked, so pressing F and Y in the same frame
            // unlocks immediately.
            KeyOpenLockDoor();
        }

        if (isConfirmUnlocked && GameManager.Instance.hasKeyToOpenLockDoor && Input.GetKeyDown(KeyCode.T))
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
                // Key and still locked shows the button; key and unlocked opens the door; no key
                // shows the locked message.
                if(GameManager.Instance.hasKeyToOpenLockDoor && !isUnlocked)
                {
                    isCollide = true;
                    ButtonActivateDoor();
                }
                else if (GameManager.Instance.hasKeyToOpenLockDoor && isUnlocked)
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
            // Closing returns early, so the UI hide steps run only for a door that is not open.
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
        if (GameManager.Instance.hasKeyToOpenLockDoor)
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
        // Clearing isCollide, again inside DeactivateButtonActivateDoor, stops F firing while the
        // panel is up.
        isCollide = false;
        _confirmUnlockedText.text = "Would you like to activate the door?";
        _confirmUnlockedPanel.SetActive(true);
        DeactivateButtonActivateDoor();
    }

    public void KeyOpenLockDoor()
    {
        // Rechecks the key because the confirm button calls this directly, bypassing Update's
        // test.
        if (GameManager.Instance.hasKeyToOpenLockDoor)
        {
            isConfirmUnlocked = false;
            _confirmUnlockedPanel.SetActive(false);
            isUnlocked = true;
            _doorAnimator.SetTrigger("KeyOpenDoor");
            _soundManager.PlayInteractObjectSound(_soundManager.doorActivatingSound);
            // Marks the door open so leaving the trigger closes it.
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
        // Each keyless entry starts another coroutine: entering at 0 s and again at 2 s still
        // hides the panel at 2.5 s, from the first.
        StartCoroutine(DoorLockedPanelRoutine());
    }

    IEnumerator DoorLockedPanelRoutine()
    {
        float displayTime = 2.5f;
        yield return new WaitForSeconds(displayTime);
        // Only the panel is hidden; the text object stays active for the next display.
        _doorLockedPanel.SetActive(false);
    }

    public void EventPlayOpenLockedDoor()
    {
        // Plays the open/close clip without touching the animator or isDoorOpen.
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
    }
}
