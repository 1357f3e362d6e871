using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HandleLock : MonoBehaviour
{
    EnterDoor _enterDoor;

        [SerializeField]
    private GameObject _doorLockedPanel;
    [SerializeField]
    private TextMeshProUGUI _doorLockedText;
    void Start()
    {
        // Needs EnterDoor on this object or a parent; all trap state lives there.
        _enterDoor = GetComponentInParent<EnterDoor>();
        _doorLockedPanel.SetActive(false);
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player" && other.GetComponent<Player>() != null ){
            //KHI NGƯỜI CHƠI KHÔNG CÓ CHÌA KHÓA, PHÒNG ĐANG MỞ CỬA, ĐANG Ở TRONG THÀNH, CỬA KHÔNG BỊ KHÓA, VÀ KHÔNG HIỆN THÔNG BÁO BỊ KHÓA.
            if(GameManager.Instance.hasKeyToOpenEnterDoor == false && _enterDoor.isPlayerInsideCastle == true && _enterDoor.isLocked == false && _enterDoor.isTrapMessageShown == false){
                _enterDoor.CloseDoorLocked();
                _enterDoor.isTrapMessageShown = true;
                StartCoroutine(_enterDoor.ShowLockMessage(3f)); 
            }
            
        }
    }

}
