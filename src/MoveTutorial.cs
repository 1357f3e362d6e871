/*
 * Runs a one-time movement tutorial that starts when an object tagged Player stays in this trigger
 * after GameManager reports the chapter 1 intro finished. It pauses the game and walks through
 * panels 1 to 10, each closed by its own button that opens the next. Closing panel 10 resumes
 * time; a second later, movement is restored and the tutorial joystick appears with panel 11. The
 * tutorial ends when the player leaves the trigger, which sets hasFinishMoveTutorial and swaps in
 * the real joystick; if that flag is already set at Start, the swap and teardown happen
 * immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MoveTutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject _closeTextMoveTutorialPanel;

    /// <summary>
    /// Fetched from _closeTextMoveTutorialPanel only on the pending path of Init;
    /// MoveTutorialPanel01 and ClosePanel10AndOpenPanel11 rely on it being set.
    /// </summary>
    private Animator _closeTextMoveTutorialPanelAnimator;

    [SerializeField]
    private GameObject _joyStick;

    [SerializeField]
    private GameObject _joyStickTutorial;

    [SerializeField]
    private GameObject _moveTutorialPanel;

    [SerializeField]
    private GameObject _moveTutorialPanel01;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel01;

    [SerializeField]
    private GameObject _moveTutorialPanel02;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel02;

    [SerializeField]
    private GameObject _moveTutorialPanel03;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel03;

    [SerializeField]
    private GameObject _moveTutorialPanel04;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel04;

    [SerializeField]
    private GameObject _moveTutorialPanel05;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel05;

    [SerializeField]
    private GameObject _moveTutorialPanel06;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel06;

    [SerializeField]
    private GameObject _moveTutorialPanel07;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel07;

    [SerializeField]
    private GameObject _moveTutorialPanel08;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel08;

    [SerializeField]
    private GameObject _moveTutorialPanel09;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel09;

    [SerializeField]
    private GameObject _moveTutorialPanel10;

    [SerializeField]
    private Button _btCloseMoveTutorialPanel10;

    [SerializeField]
    private GameObject _moveTutorialPanel11;

    void Start()
    {
        Init();
    }

    #region INIT

    /// <summary>
    /// All eleven panels, the close text and both joysticks start hidden, but only buttons 1 to 10
    /// get listeners, because panel 11 is dismissed by leaving the trigger.
    /// </summary>
    private void Init()
    {
        if (!GameManager.Instance.hasFinishMoveTutorial)
        {
            _moveTutorialPanel.SetActive(false);
            _moveTutorialPanel01.SetActive(false);
            _moveTutorialPanel02.SetActive(false);
            _moveTutorialPanel03.SetActive(false);
            _moveTutorialPanel04.SetActive(false);
            _moveTutorialPanel05.SetActive(false);
            _moveTutorialPanel06.SetActive(false);
            _moveTutorialPanel07.SetActive(false);
            _moveTutorialPanel08.SetActive(false);
            _moveTutorialPanel09.SetActive(false);
            _moveTutorialPanel10.SetActive(false);
            _moveTutorialPanel11.SetActive(false);
            _closeTextMoveTutorialPanel.SetActive(false);

            _joyStick.SetActive(false);
            _joyStickTutorial.SetActive(false);

            _btCloseMoveTutorialPanel01.onClick.AddListener(ClosePanel01AndOpenPanel02);
            _btCloseMoveTutorialPanel02.onClick.AddListener(ClosePanel02AndOpenPanel03);
            _btCloseMoveTutorialPanel03.onClick.AddListener(ClosePanel03AndOpenPanel04);
            _btCloseMoveTutorialPanel04.onClick.AddListener(ClosePanel04AndOpenPanel05);
            _btCloseMoveTutorialPanel05.onClick.AddListener(ClosePanel05AndOpenPanel06);
            _btCloseMoveTutorialPanel06.onClick.AddListener(ClosePanel06AndOpenPanel07);
            _btCloseMoveTutorialPanel07.onClick.AddListener(ClosePanel07AndOpenPanel08);
            _btCloseMoveTutorialPanel08.onClick.AddListener(ClosePanel08AndOpenPanel09);
            _btCloseMoveTutorialPanel09.onClick.AddListener(ClosePanel09AndOpenPanel10);
            _btCloseMoveTutorialPanel10.onClick.AddListener(ClosePanel10AndOpenPanel11);

            _closeTextMoveTutorialPanelAnimator = _closeTextMoveTutorialPanel.GetComponent<Animator>();
        }
        else
        {
            InitDestroyMoveTutorial();
        }
    }

    /// <summary>
    /// Same teardown as FinishMoveTutorial minus hiding panel 11, used when the tutorial is already
    /// done at Start.
    /// </summary>
    private void InitDestroyMoveTutorial()
    {
        _joyStick.SetActive(true);
        Destroy(_joyStickTutorial);
        _moveTutorialPanel.SetActive(false);
        StartCoroutine(InitDestroyDelayMoveTutorial());
    }

    /// <summary>
    /// Destroy only marks objects for removal at the end of the frame, so the panel Destroy after
    /// Destroy(gameObject) still runs.
    /// </summary>
    IEnumerator InitDestroyDelayMoveTutorial()
    {
        yield return new WaitForSeconds(.5f);
        Destroy(gameObject);
        Destroy(_moveTutorialPanel);
    }

    #endregion

    #region INIT COLLISION

    /// <summary>
    /// Called every physics step while overlapping; hasStartMoveTutorial is set at once, so only
    /// one delayed start is queued.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player") &&
            GameManager.Instance.hasFinishIntroChapter1 &&
            !GameManager.Instance.hasStartMoveTutorial)
        {
            GameManager.Instance.hasStartMoveTutorial = true;
            StartCoroutine(DelayActiveMoveTutorialPanel());
        }
    }

    IEnumerator DelayActiveMoveTutorialPanel()
    {
        yield return new WaitForSeconds(.5f);

        // A player who has already left the trigger has finished the tutorial.
        if (!GameManager.Instance.hasFinishMoveTutorial)
            MoveTutorialPanel01();
    }

    #endregion

    #region PANELS TUTORIAL

    /// <summary>
    /// With timeScale 0 the close-text animator would freeze, so it is switched to unscaled time
    /// for the paused panels.
    /// </summary>
    void MoveTutorialPanel01()
    {
        Time.timeScale = 0;

        _moveTutorialPanel.SetActive(true);
        _moveTutorialPanel01.SetActive(true);
        _closeTextMoveTutorialPanelAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        _closeTextMoveTutorialPanel.SetActive(true);
    }

    public void ClosePanel01AndOpenPanel02()
    {
        _moveTutorialPanel01.SetActive(false);
        _moveTutorialPanel02.SetActive(true);
    }

    public void ClosePanel02AndOpenPanel03()
    {
        _moveTutorialPanel02.SetActive(false);
        _moveTutorialPanel03.SetActive(true);
    }

    public void ClosePanel03AndOpenPanel04()
    {
        _moveTutorialPanel03.SetActive(false);
        _moveTutorialPanel04.SetActive(true);
    }

    public void ClosePanel04AndOpenPanel05()
    {
        _moveTutorialPanel04.SetActive(false);
        _moveTutorialPanel05.SetActive(true);
    }

    public void ClosePanel05AndOpenPanel06()
    {
        _moveTutorialPanel05.SetActive(false);
        _moveTutorialPanel06.SetActive(true);
    }

    public void ClosePanel06AndOpenPanel07()
    {
        _moveTutorialPanel06.SetActive(false);
        _moveTutorialPanel07.SetActive(true);
    }

    public void ClosePanel07AndOpenPanel08()
    {
        _moveTutorialPanel07.SetActive(false);
        _moveTutorialPanel08.SetActive(true);
    }

    public void ClosePanel08AndOpenPanel09()
    {
        _moveTutorialPanel08.SetActive(false);
        _moveTutorialPanel09.SetActive(true);
    }

    public void ClosePanel09AndOpenPanel10()
    {
        _moveTutorialPanel09.SetActive(false);
        _moveTutorialPanel10.SetActive(true);
    }

    /// <summary>
    /// Time is resumed first so that DelayPanel11's one-second scaled wait can elapse, and the
    /// animator returns to scaled time as its close text is hidden.
    /// </summary>
    public void ClosePanel10AndOpenPanel11()
    {
        Time.timeScale = 1;

        _moveTutorialPanel10.SetActive(false);
        _closeTextMoveTutorialPanelAnimator.updateMode = AnimatorUpdateMode.Normal;
        _closeTextMoveTutorialPanel.SetActive(false);
        StartCoroutine(DelayPanel11());
    }

    /// <summary>
    /// Example: if panel 10 closes at game time t, at t plus one second the player can move and
    /// panel 11 appears with the tutorial joystick.
    /// </summary>
    IEnumerator DelayPanel11()
    {
        yield return new WaitForSeconds(1);

        GameManager.Instance.hasPlayerMove = true;
        _joyStickTutorial.SetActive(true);
        _moveTutorialPanel11.SetActive(true);
    }

    /// <summary>
    /// The flag is set before FinishMoveTutorial runs, so later exits no longer pass this guard.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player") &&
           GameManager.Instance.hasStartMoveTutorial &&
           !GameManager.Instance.hasFinishMoveTutorial)
        {
            GameManager.Instance.hasFinishMoveTutorial = true;
            FinishMoveTutorial();
        }
    }

    /// <summary>
    /// Leaves Time.timeScale alone; on the panel path, time was already resumed when panel 10
    /// closed.
    /// </summary>
    public void FinishMoveTutorial()
    {
        _moveTutorialPanel11.SetActive(false);
        _moveTutorialPanel.SetActive(false);
        _joyStick.SetActive(true);
        Destroy(_joyStickTutorial);


        // Uses the same 0.5 s scaled delay as the Start path before removing this object and the
        // root panel.
        StartCoroutine(FinishDestroyDelayMoveTutorial());
    }

    IEnumerator FinishDestroyDelayMoveTutorial()
    {
        yield return new WaitForSeconds(.5f);
        Destroy(gameObject);
        Destroy(_moveTutorialPanel);
    }

    #endregion
}
