using UnityEngine;

public class HandleFinishedJumpTutorial : MonoBehaviour
{
    JumpTutorial _jumpTutorial; // jump tutorial that's going to be handled, when the player enters the trigger
    private void Start()
    {
        _jumpTutorial = GetComponentInParent<JumpTutorial>(); // this line of code get the parent component of the handle finished jump tutorial
    } // get the initial component of Jump Tutorial.
    private void OnTriggerEnter2D(Collider2D other)
    {
        // The check on the finish flag keeps a second trigger entry from finishing the tutorial
        // twice.
        if (other.CompareTag("Player") && GameManager.Instance.hasStartJumpTutorial && !GameManager.Instance.hasFinishJumpTutorial)
        {
            _jumpTutorial.FinishJumpTutorial();
        }
    } // this function calls the function FinishJumpTutorial from _jumpTutorial component, because it has the gonna finished state of JumpTutorial.
}
