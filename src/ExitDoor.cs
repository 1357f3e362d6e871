/*
 * An exit door gated by the exit-door key in GameManager. Without the key, touching it shows an
 * "inactive" message for 2.5 seconds. With the key, the first touch shows an activate button; the
 * button or F opens a confirm panel answered by its buttons or Y and T, and confirming plays
 * "KeyOpenDoor" and marks it unlocked. After that each entry opens the door and each exit closes
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ExitDoor : MonoBehaviour
{
    private Animator _doorAnimator;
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
    /// <summary>
    /// Serialized so they can be preset in the Inspector; with isUnlocked already true, a key
    /// holder's touch opens the door directly.
    /// </summary>
    [SerializeField]
    private bool isDoorOpen;
    [SerializeField]
    private bool isUnlocked;

    private bool isCollide;
    private bool isConfirmUnlocked;

    [SerializeField]
    private SoundManager _soundManager;

    void Start()
    {
        _doorAnimator = GetComponent<Animator>();
   
        _doorLockedPanel.SetActive(false);

        _confirmUnlockedPanel.SetActive(false);
        // Depends on hierarchy order: the activate-button canvas must be child 1 here, and the
        // confirm and cancel buttons children 1 and 2 of the confirm panel.
        _canvasButtonActivateDoor = transform.GetChild(1).gameObject;
        _buttonActivateDoor = _canvasButtonActivateDoor.transform.GetChild(0).gameObject;
        _buttonActivateDoor.gameObject.GetComponent<Button>().onClick.AddListener(ConfirmUnlockPanel);
        _confirmUnlockedButton = _confirmUnlockedPanel.transform.GetChild(1).gameObject.GetComponent<Button>();
        _confirmUnlockedButton.onClick.AddListener(() =>KeyOpenExitDoor());
        _cancelUnlockedButton = _confirmUnlockedPanel.transform.GetChild(2).gameObject.GetComponent<Button>();
        _cancelUnlockedButton.onClick.AddListener(() =>CancelUnlock());


        DeactivateButtonActivateDoor();

        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();


    }

    void Update()
    {
        if( isCollide && GameManager.Instance.hasKeyToOpenExitDoor && Input.GetKeyDown(KeyCode.F) && isUnlocked == false){
            // As at the entrance, only F sets isConfirmUnlocked, so Y and T are read only after F
            // opened the panel.
            isConfirmUnlocked = true;
            ConfirmUnlockPanel();
        }
        if( isConfirmUnlocked == true && GameManager.Instance.hasKeyToOpenExitDoor == true && Input.GetKeyDown(KeyCode.Y)){
            KeyOpenExitDoor();
        }

        if( isConfirmUnlocked == true && GameManager.Instance.hasKeyToOpenExitDoor == true && Input.GetKeyDown(KeyCode.T)){
            CancelUnlock();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player" && other.GetComponent<Player>() != null ){        
            // With the key and still locked, the touch offers the activate button instead of
            // opening.
            if(GameManager.Instance.hasKeyToOpenExitDoor == true && isUnlocked == false ){
                isCollide = true;
                ButtonActivateDoor();   
            }
            else if (GameManager.Instance.hasKeyToOpenExitDoor == true && isUnlocked == true ){
                OpenDoor();
            }
            else{
                // isCollide is set here too, but the F check in Update also needs the key, so F
                // does nothing until it is held.
                isCollide = true;
                DoorLocked();           
            }
            
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if(other.tag == "Player"){            
            // Closes only if opened; otherwise hides the activate button and the confirm panel.
            if(isDoorOpen == true){
                CloseDoor();
            }  
            else{
                // A player who walks away with the door shut loses the activate button and any
                // open confirm panel.
                DeactivateButtonActivateDoor(); 
                CancelUnlock();
            }


        }
    }

    void ButtonActivateDoor(){
        if(GameManager.Instance.hasKeyToOpenExitDoor == true ){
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
    // Clearing isCollide means F cannot reopen the panel before another touch.
    isCollide = false;
    _confirmUnlockedText.text = "Would you like to activate the door?";
    _confirmUnlockedPanel.SetActive(true);
    DeactivateButtonActivateDoor();
    }
    
    //NHẤN NÚT XÁC NHẬN KẾ BÊN
    public void KeyOpenExitDoor(){
    
        if(GameManager.Instance.hasKeyToOpenExitDoor == true){ 
            isConfirmUnlocked = false;
            _confirmUnlockedPanel.SetActive(false); 
            isUnlocked = true;
            // The first opening uses a separate "KeyOpenDoor" trigger and the activating sound;
            // later entries go through OpenDoor.
            _doorAnimator.SetTrigger("KeyOpenDoor");
            _soundManager.PlayInteractObjectSound(_soundManager.doorActivatingSound);
            // Setting isDoorOpen makes the next exit take CloseDoor.
            isDoorOpen = true;

        }
    }

    public void OpenDoor(){
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
        _doorAnimator.SetTrigger("OpenDoor");
        isDoorOpen = true;
    }
    public void CloseDoor(){
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
        _doorAnimator.SetTrigger("CloseDoor");
        isDoorOpen = false; 
    }



    public void CancelUnlock(){
        
      isConfirmUnlocked = false;
      _confirmUnlockedPanel.SetActive(false);

        
    }

    void DoorLocked(){
        _doorLockedText.text = "The door is inactive. You need a key to activate it!";
        _doorLockedPanel.SetActive(true);
        // The text object is enabled as well as the panel; the coroutine later hides only the
        // panel.
        _doorLockedText.gameObject.SetActive(true);
        StartCoroutine(DoorLockedPanelRoutine());     
    }
        IEnumerator DoorLockedPanelRoutine()//hàm kiểm soát text khi chạm cửa bị khóa.
    {
        float displayTime = 2.5f;
        yield return new WaitForSeconds(displayTime);
        _doorLockedPanel.SetActive(false);
    }
    public void EventPlayOpenLockedDoor(){
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
    }




}
