/*
 * Runs a one-time jump tutorial that starts when an object tagged Player stays in this trigger
 * after GameManager reports the attack tutorial finished. Start either hides the tutorial UI and
 * the real jump button, or, if the tutorial was already finished, enables the jump button and
 * removes the tutorial objects. After a two-second wait with bd shown, a paused first panel
 * appears. Clicking that panel resumes time and unlocks the tutorial jump button, and
 * FinishJumpTutorial sets the finished flag and cleans up after a 0.5 s delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JumpTutorial : MonoBehaviour
{
    public GameObject jumpTutorialPanel;
    public GameObject jumpTutorialPanel01;
    public GameObject jumpTutorialPanel02;
    public Button jumpButtonTutorial;
    public Button jumpButton;
    public GameObject bd;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    #region INIT

    private void Init()
    {
        if (!GameManager.Instance.hasFinishJumpTutorial)
        {
            jumpTutorialPanel.SetActive(false);
            jumpTutorialPanel01.SetActive(false);
            jumpTutorialPanel02.SetActive(false);
            jumpButton.interactable = false;
            jumpButton.gameObject.SetActive(false);
            jumpButtonTutorial.interactable = false;
            jumpButtonTutorial.gameObject.SetActive(false);
            // Panel 1 is itself the button that advances to panel 2, through its own Button
            // component.
            jumpTutorialPanel01.GetComponent<Button>().onClick.AddListener(ActivePanel02);
            bd.SetActive(false);
        }
        else
        {
            InitDestroyJumpTutorial();
        }
    }

    /// <summary>
    /// Matches FinishJumpTutorial's end state: bd gone, the real jump button enabled, and the root
    /// panel and this object removed after 0.5 s.
    /// </summary>
    private void InitDestroyJumpTutorial()
    {
        Destroy(bd);
        jumpButton.interactable = true;
        jumpButton.gameObject.SetActive(true);
        StartCoroutine(InitDestroyDelayJumpTutorial());
    }

    IEnumerator InitDestroyDelayJumpTutorial()
    {
        yield return new WaitForSeconds(.5f);
        Destroy(jumpTutorialPanel);
        Destroy(gameObject);
    }

    #endregion

    #region INIT TUTORIAL

    /// <summary>
    /// Called every physics step while overlapping; hasStartJumpTutorial is set inside the guard,
    /// so the two-second start is queued once.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player") &&
           GameManager.Instance.hasFinishAttackTutorial &&
           !GameManager.Instance.hasStartJumpTutorial)
        {
            GameManager.Instance.hasStartJumpTutorial = true;
            bd.SetActive(true);
            StartCoroutine(DellayActive());
        }
    }

    IEnumerator DellayActive()
    {
        yield return new WaitForSeconds(2f);

        ActivePanel01();
    }

    #endregion

    #region PANELS TUTORIAL

    public void ActivePanel01()
    {
        // Movement is locked and jumping allowed before the pause; ActivePanel02 gives movement
        // back and resumes time.
        GameManager.Instance.hasPlayerMove = false;
        GameManager.Instance.hasPlayerJump = true;
        
        Time.timeScale = 0;
        jumpButtonTutorial.gameObject.SetActive(true);
        jumpTutorialPanel.SetActive(true);
        jumpTutorialPanel01.SetActive(true);
    }

    public void ActivePanel02()
    {
        GameManager.Instance.hasPlayerMove = true;
        Time.timeScale = 1;
        jumpButtonTutorial.interactable = true;
        jumpTutorialPanel01.SetActive(false);
        jumpTutorialPanel02.SetActive(true);
    }

    public void FinishJumpTutorial()
    {
        GameManager.Instance.hasFinishJumpTutorial = true;
        jumpButton.interactable = true;
        jumpButton.gameObject.SetActive(true);
        jumpTutorialPanel.SetActive(false);
        jumpTutorialPanel01.SetActive(false);
        jumpTutorialPanel02.SetActive(false);
        Destroy(bd);

        // The scaled 0.5 s wait needs Time.timeScale above zero, as ActivePanel02 leaves it.
        StartCoroutine(FinishDestroyDelayJumpTutorial());
    }

    IEnumerator FinishDestroyDelayJumpTutorial()
    {
        yield return new WaitForSeconds(.5f);

        Destroy(jumpTutorialPanel);
        Destroy(gameObject);
    }

    #endregion

}
