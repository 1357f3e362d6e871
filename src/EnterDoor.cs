/*
 * A castle entrance with a trap. From outside the first touch opens it freely; child triggers set
 * isPlayerInsideCastle, and leaving the door zone from inside without the enter-door key shuts it
 * with "CloseDoorLocked" and a one-time trap message. With the key, touching it from inside shows
 * an activate button; that button or F opens a confirm panel answered by its buttons or Y and T,
 * and confirming sets isUnlocked so later touches just open it. Two coroutines show timed messages
 * on one shared panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EnterDoor : MonoBehaviour
{
    private Animator _firstDoorAnimator;
    /// <summary>
    /// Written by the HandlePlayerInside and HandlePlayerOutSide triggers; it picks the branch
    /// OnTriggerEnter2D takes.
    /// </summary>
    public bool isPlayerInsideCastle;
    public bool isDoorOpen;
    public bool isLocked;
    public bool isUnlocked;
    /// <summary>
    /// HandleLock sets this as well, so the trap message appears once whichever trigger fires
    /// first.
    /// </summary>
    public bool isTrapMessageShown;
    
    [SerializeField]
    private GameObject _doorLockedPanel;
    [SerializeField]
    private TextMeshProUGUI _doorLockedText;
    [SerializeField]
    private GameObject _confirmUnlockedPanel;
    [SerializeField]
    private TextMeshProUGUI _confirmUnlockedText;
    [SerializeField]
    private Button _confirmUnlockedButton;
    [SerializeField]
    private Button _cancelUnlockedButton;   
    [SerializeField]
    private GameObject _canvasButtonActivateDoor;
    [SerializeField]
    private GameObject _buttonActivateDoor;
    [SerializeField]
    private SoundManager _soundManager;

    /// <summary>
    /// Seconds that the locked and trap messages stay on screen.
    /// </summary>
    private float _duration = 3f;
    private bool isCollide;
    private bool isConfirmUnlocked;

    // Start is called before the first frame update
    void Start()
    {
        _firstDoorAnimator = GetComponent<Animator>();
        _doorLockedPanel.SetActive(false);
        _firstDoorAnimator.Play("FirstDoor_IDLE");

        _confirmUnlockedPanel.SetActive(false);

        // Depends on hierarchy order: the activate-button canvas must be child 4, and the confirm
        // and cancel buttons children 1 and 2 of the confirm panel.
        _canvasButtonActivateDoor = transform.GetChild(4).gameObject;
        _buttonActivateDoor = _canvasButtonActivateDoor.transform.GetChild(0).gameObject;
        _buttonActivateDoor.gameObject.GetComponent<Button>().onClick.AddListener(ConfirmUnlockPanel);

        _confirmUnlockedButton = _confirmUnlockedPanel.transform.GetChild(1).gameObject.GetComponent<Button>();
        _confirmUnlockedButton.onClick.AddListener(() =>KeyOpenEnterDoor());
        _cancelUnlockedButton = _confirmUnlockedPanel.transform.GetChild(2).gameObject.GetComponent<Button>();
        _cancelUnlockedButton.onClick.AddListener(() =>CancelUnlock());
        
        DeactivateButtonActivateDoor();

        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    
    }

    // Update is called once per frame
    void Update()
    {
        //Check inside door
        if( isCollide && GameManager.Instance.hasKeyToOpenEnterDoor && Input.GetKeyDown(KeyCode.F) && isUnlocked == false){
            // Only this F path sets isConfirmUnlocked, so Y and T are read only after F; a panel
            // opened by clicking the activate button is answered with its own buttons.
            isConfirmUnlocked = true;
            // ConfirmUnlockPanel clears isCollide, so F cannot reopen the panel until the player
            // touches the door again.
            ConfirmUnlockPanel();
        }

        if( isConfirmUnlocked == true && GameManager.Instance.hasKeyToOpenEnterDoor == true && Input.GetKeyDown(KeyCode.Y)){
            KeyOpenEnterDoor();
        }

        if( isConfirmUnlocked == true && GameManager.Instance.hasKeyToOpenEnterDoor == true && Input.GetKeyDown(KeyCode.T)){
            CancelUnlock();
        }

    }



    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player" && other.GetComponent<Player>() != null ){
            //BAN ĐẦU
            if(isPlayerInsideCastle == false && isDoorOpen == false){
                OpenDoor();
            }
            //NẾU PLAYER BƯỚC VÀO VÀ CỬA ĐANG MỞ, CHECKLOCKED
            else if(isPlayerInsideCastle == true && GameManager.Instance.hasKeyToOpenEnterDoor == true && isUnlocked == false){
                // isCollide lets the F check in Update open the confirm panel while the player
                // stays in contact.
                isCollide = true;
                ButtonActivateDoor(); 
            }
            //NẾU PLAYER BƯỚC VÀO VÀ CỬA ĐANG MỞ, CHECKLOCKED, VÀ CHÌA KHÓA ĐƯỢC MỞ
            else if(isPlayerInsideCastle == true && GameManager.Instance.hasKeyToOpenEnterDoor == true && isUnlocked == true){
                OpenDoor();
            }
            //NẾU PLAYER BƯỚC BẤT KỲ VÀO MÀ KHÔNG CÓ CHÌA KHÓA.
            else{
                // Reached from inside without the key, and also from outside while the door is
                // already open; both show the locked message for _duration seconds.
                isCollide = false;
                StartCoroutine(DoorLockedPanelRoutine(_duration));     
            }
 

        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if(other.tag == "Player"){    
            // CloseDoorLocked sets isLocked, so this trap branch runs at most once.
            if(GameManager.Instance.hasKeyToOpenEnterDoor == false && isPlayerInsideCastle == true && isLocked == false && isTrapMessageShown == false){
                CloseDoorLocked();
                isTrapMessageShown = true;
                StartCoroutine(ShowLockMessage(_duration)); 
            }
            else if(isDoorOpen == true){
                CloseDoor();
            }  
            else{
                // Leaving with the door shut hides the activate button and any open confirm panel,
                // so neither lingers after the player walks away.
                DeactivateButtonActivateDoor(); 
                CancelUnlock();
            }


        }
    }

    void ButtonActivateDoor(){
        if(GameManager.Instance.hasKeyToOpenEnterDoor == true){
            _canvasButtonActivateDoor.SetActive(true);
            _buttonActivateDoor.SetActive(true);
        }
    }
    void DeactivateButtonActivateDoor(){
      isCollide = false;
      _canvasButtonActivateDoor.SetActive(false);
      _buttonActivateDoor.SetActive(false);
    }
    public void ConfirmUnlockPanel(){ 
    isCollide = false;
    _confirmUnlockedText.text = "Do you want to open the door?";
    _confirmUnlockedPanel.SetActive(true);
    DeactivateButtonActivateDoor();
    }
    //NHẤN NÚT XÁC NHẬN KẾ BÊN
    public void KeyOpenEnterDoor(){
    
        if(GameManager.Instance.hasKeyToOpenEnterDoor == true){ 
            isConfirmUnlocked = false;
            _confirmUnlockedPanel.SetActive(false); 
            isUnlocked = true;
            OpenDoor();

        }
    }
    public void CancelUnlock(){        
      isConfirmUnlocked = false;
      _confirmUnlockedPanel.SetActive(false); 
    }
    public void OpenDoorLocked(){
        _firstDoorAnimator.SetTrigger("OpenDoor");
        isDoorOpen = true;
        _soundManager.PlayInteractObjectSound(_soundManager.doorActivatingSound);
    }
    /// <summary>
    /// Both branches fire "OpenDoor" and set isDoorOpen; only the sound differs. KeyOpenEnterDoor
    /// sets isUnlocked before calling this, so a confirmed unlock plays the ordinary door sound,
    /// not the activating one.
    /// </summary>
    public void OpenDoor(){
        if(isUnlocked == false && isPlayerInsideCastle == true){
            _firstDoorAnimator.SetTrigger("OpenDoor");
            isDoorOpen = true;
            _soundManager.PlayInteractObjectSound(_soundManager.doorActivatingSound);
        }
        else{
            _firstDoorAnimator.SetTrigger("OpenDoor");
            isDoorOpen = true; 
            _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
        }

    }
    /// <summary>
    /// Setting isLocked here also blocks the trap check in HandleLock.
    /// </summary>
    public void CloseDoorLocked(){
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
        _firstDoorAnimator.SetTrigger("CloseDoorLocked");
        isDoorOpen = false;
        isLocked = true;
    }
    public void CloseDoor(){
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
        _firstDoorAnimator.SetTrigger("CloseDoor");
        isDoorOpen = false;
    }

        /// <summary>
        /// This and ShowLockMessage share one panel and text, so if both run, whichever finishes
        /// first hides the panel.
        /// </summary>
        IEnumerator DoorLockedPanelRoutine(float duration)
    {
        _doorLockedText.text = "The door is locked. Find the key to unlock it!";
        _doorLockedPanel.SetActive(true);
        yield return new WaitForSeconds(duration);
        _doorLockedPanel.SetActive(false);
    }


    public IEnumerator ShowLockMessage(float duration)
    {
        _doorLockedText.text = "You have been trapped! Find the key to unlock the door!";
        _doorLockedPanel.SetActive(true);
        yield return new WaitForSeconds(duration);
        _doorLockedPanel.SetActive(false);
    }   
}
