/*
 * Runs a one-time, three-panel inventory tutorial that starts when an object tagged Player stays
 * in this trigger after GameManager reports the options tutorial finished. Start does one of two
 * things. If the tutorial is still pending, it hides the tutorial UI and wires the panel buttons.
 * If it was already finished, it unlocks the real inventory button and removes the tutorial
 * objects. During the tutorial the game is paused with Time.timeScale 0, and each button hides one
 * panel and shows the next until FinishInventoryTutorial resumes time, sets the finished flag and
 * restores movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InventoryTutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject _inventoryTutorialPanel;

    [SerializeField]
    private GameObject _closeTextInventoryTutorialPanel;

    [SerializeField]
    private GameObject _closeTextInventoryTutorialPanel02;

    [SerializeField]
    private GameObject _inventoryTutorialPanel01;

    [SerializeField]
    private Button _closeInventoryTutorialPanel01;

    [SerializeField]
    private GameObject _inventoryTutorialPanel02;

    [SerializeField]
    private Button _closeInventoryTutorialPanel02;

    [SerializeField]
    private GameObject _inventoryTutorialPanel03;

    [SerializeField]
    private Button _btFinishInventoryTutorial;

    [SerializeField]
    private GameObject _inventoryUI;

    [SerializeField]
    private GameObject _inventoryButton;

    [SerializeField]
    private GameObject _inventoryButtonTutorial;

    void Start()
    {
        Init();
    }

    #region INIT

    /// <summary>
    /// The panel buttons get listeners only while the tutorial is pending; otherwise the tutorial
    /// objects are torn down right away.
    /// </summary>
    private void Init()
    {
        if (!GameManager.Instance.hasFinishInventoryTutorial)
        {
            // Everything the tutorial later reveals starts hidden, including the real inventory UI
            // and button; the trigger and panel methods switch them on in sequence.
            _inventoryUI.SetActive(false);
            _inventoryButton.GetComponent<Button>().interactable = false;
            _inventoryButton.gameObject.SetActive(false);
            _inventoryTutorialPanel01.SetActive(false);
            _inventoryTutorialPanel02.SetActive(false);
            _inventoryTutorialPanel03.SetActive(false);
            _inventoryTutorialPanel.SetActive(false);
            _inventoryButtonTutorial.GetComponent<Button>().interactable = false;
            _inventoryButtonTutorial.gameObject.SetActive(false);
            _btFinishInventoryTutorial.gameObject.SetActive(false);
            _closeTextInventoryTutorialPanel02.SetActive(false);

            _closeInventoryTutorialPanel01.onClick.AddListener(ClosePanel01AndOpenPanel02);
            _closeInventoryTutorialPanel02.onClick.AddListener(ClosePanel02AndOpenPanel03);
            _btFinishInventoryTutorial.onClick.AddListener(FinishInventoryTutorial);
        }
        else
        {
            InitDestroyInventoryTutorial();
        }
    }

    /// <summary>
    /// Leaves the same end state as FinishInventoryTutorial: the real inventory UI and button are
    /// on, and the finish button, second close text and third panel are gone.
    /// </summary>
    private void InitDestroyInventoryTutorial()
    {
        _inventoryUI.SetActive(true);
        _inventoryButton.gameObject.SetActive(true);
        _inventoryButton.GetComponent<Button>().interactable = true;

        Destroy(_btFinishInventoryTutorial.gameObject);
        Destroy(_closeTextInventoryTutorialPanel02);
        Destroy(_inventoryTutorialPanel03);

        // The root panel and this object are removed only after a 0.5 s wait, and WaitForSeconds
        // counts scaled time, so this needs Time.timeScale above zero.
        StartCoroutine(InitDestroyDelayInventoryTutorial());
    }

    IEnumerator InitDestroyDelayInventoryTutorial()
    {
        yield return new WaitForSeconds(.5f);

        Destroy(_inventoryTutorialPanel);
        Destroy(gameObject);
    }

    #endregion

    #region INIT TUTORIAL

    /// <summary>
    /// Runs on every physics step while overlapping; because hasStartInventoryTutorial is set
    /// inside the guard, the body runs only once.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player") &&
            GameManager.Instance.hasFinishOptionsTutorial &&
            !GameManager.Instance.hasStartInventoryTutorial)
        {
            GameManager.Instance.hasPlayerMove = false;
            GameManager.Instance.hasStartInventoryTutorial = true;
            // The inventory UI appears at once, but the paused panel sequence begins only after
            // DellayActive's one-second scaled wait.
            _inventoryUI.SetActive(true);
            StartCoroutine(DellayActive());
        }
    }

    IEnumerator DellayActive()
    {
        yield return new WaitForSeconds(1);

        InventoryTutorialPanel01();
    }

    #endregion

    #region Panels Tutorial

    /// <summary>
    /// A timeScale of 0 halts physics and scaled waits, so nothing timed advances until
    /// FinishInventoryTutorial sets it back to 1.
    /// </summary>
    public void InventoryTutorialPanel01()
    {
        Time.timeScale = 0;
        _inventoryTutorialPanel01.SetActive(true);
        _inventoryTutorialPanel.SetActive(true);
        _inventoryButtonTutorial.gameObject.SetActive(true);
    }

    public void ClosePanel01AndOpenPanel02()
    {
        _inventoryTutorialPanel01.SetActive(false);
        _inventoryTutorialPanel02.SetActive(true);
        // The tutorial inventory button shown with panel 1 stays non-interactable until this
        // second panel is open.
        _inventoryButtonTutorial.GetComponent<Button>().interactable = true;
        _closeTextInventoryTutorialPanel.SetActive(false);
    }

    public void ClosePanel02AndOpenPanel03()
    {
        _inventoryTutorialPanel02.SetActive(false);
        _inventoryTutorialPanel03.SetActive(true);
        // Swaps the tutorial inventory button for the finish button, which Init wired to
        // FinishInventoryTutorial.
        _inventoryButtonTutorial.gameObject.SetActive(false);
        _btFinishInventoryTutorial.gameObject.SetActive(true);
        _closeTextInventoryTutorialPanel02.SetActive(true);
    }

    public void FinishInventoryTutorial()
    {
        // Time is resumed before the coroutine below starts; otherwise its 0.5 s scaled wait would
        // never elapse.
        Time.timeScale = 1;
        GameManager.Instance.hasFinishInventoryTutorial = true;
        _inventoryTutorialPanel.SetActive(false);
        _inventoryButton.gameObject.SetActive(true);
        _inventoryButton.GetComponent<Button>().interactable = true;
        Destroy(_btFinishInventoryTutorial.gameObject);
        Destroy(_closeTextInventoryTutorialPanel02);
        Destroy(_inventoryTutorialPanel03);
        GameManager.Instance.hasPlayerMove = true;

        StartCoroutine(FinishDestroyDelayInventoryTutorial());
    }

    IEnumerator FinishDestroyDelayInventoryTutorial()
    {
        yield return new WaitForSeconds(.5f);

        Destroy(_inventoryTutorialPanel);
        Destroy(gameObject);
    }

    #endregion
}
