/*
 * Opens the door's animation when the player enters its trigger and closes it when they leave,
 * with the same door sound both ways; the SoundManager is found by tag at start.
 */
using UnityEngine;

public class CommonDoor : MonoBehaviour
{
    private Animator _animator;

    [SerializeField]
    private SoundManager _soundManager;
    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponent<Animator>();
        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player" && other.GetComponent<Player>() != null){
            OpenDoor();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Unlike entry, exit checks only the tag and not the Player component, so any
        // Player-tagged collider leaving closes the door.
        if(other.tag == "Player" ){
            CloseDoor();
        }
    }

    public void OpenDoor()
    {
        _animator.SetTrigger("OpenDoor");
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
    }

    public void CloseDoor()
    {
        _animator.SetTrigger("CloseDoor");
        _soundManager.PlayInteractObjectSound(_soundManager.doorOpenCloseSound);
    }
}
