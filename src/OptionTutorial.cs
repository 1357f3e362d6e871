/*
 * Runs a one-time options-menu tutorial that starts when an object tagged Player enters this
 * trigger after GameManager reports the movement tutorial finished. PanelTutorial01 pauses the
 * game and marks the tutorial started. The options tutorial button then opens a second panel whose
 * sub-panels (resume, two audio steps, data, quiz, quit) advance one button at a time. The second
 * audio step temporarily swaps the tutorial options panel for the real options panel's audio
 * container. FinishTutorialOptionTutorial resumes time, sets the finished flag and unlocks the
 * real options button; if that flag is already set at Start, the same cleanup runs immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionTutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject _optionsTutorialPanel;

    [SerializeField]
    private GameObject _optionsPanel;

    [SerializeField]
    private GameObject _optionsPanelBackground;

    [SerializeField]
    private GameObject _optionsOptionsContainer;

    [SerializeField]
    private GameObject _optionsAudioContainer;

    [SerializeField]
    private GameObject _btCloseOptionsAudioContainer;

    [SerializeField]
    private GameObject _closeTextOptionsAudioContainer;

    [SerializeField]
    private Button _optionButton;

    [SerializeField]
    private Button _optionTutorialButton;

    [SerializeField]
    private GameObject _panelTutorialOptions;

    [SerializeField]
    private GameObject _panelTutorial01;

    [SerializeField]
    private GameObject _panelTutorial02;

    [SerializeField]
    private GameObject _closeTextOptionsTutorialPanel01;

    [SerializeField]
    private GameObject _closeTextOptionsTutorialPanel02;

    [SerializeField]
    private GameObject _resumeSubPanelTutorial02;

    [SerializeField]
    private Button _btCloseResumeSubPanelTutorial02;

    [SerializeField]
    private GameObject _audioSubPanel01Tutorial02;

    [SerializeField]
    private Button _btCloseAudioSubPanel01Tutorial02;

    [SerializeField]
    private GameObject _audioSubPanel02Tutorial02;

    [SerializeField]
    private Button _btCloseAudioSubPanel02Tutorial02;

    [SerializeField]
    private GameObject _dataSubPanelTutorial02;

    [SerializeField]
    private Button _btCloseDataSubPanelTutorial02;

    [SerializeField]
    private GameObject _quizSubPanelTutorial02;

    [SerializeField]
    private Button _btCloseQuizSubPanelTutorial02;

    [SerializeField]
    private GameObject _quitSubPanelTutorial02;

    [SerializeField]
    private Button _btFinishOptionsTutorial;

    void Start()
    {
        Init();
    }

    #region INIT

    /// <summary>
    /// The real options button stays locked until the tutorial ends, and each sub-panel button is
    /// wired to open the next step.
    /// </summary>
    private void Init()
    {
        if (!GameManager.Instance.hasFinishOptionsTutorial)
        {
            _optionButton.interactable = false;
            _panelTutorial01.SetActive(false);
            _panelTutorial02.SetActive(false);
            _panelTutorialOptions.SetActive(false);
            _closeTextOptionsTutorialPanel02.SetActive(false);

            _optionTutorialButton.onClick.AddListener(PanelTutorial02);
            _btCloseResumeSubPanelTutorial02.onClick.AddListener(CloseResumeAndOpenAudioSubPanel01);
            _btCloseAudioSubPanel01Tutorial02.onClick.AddListener(CloseAudioSubPanel01AndOpenAudioSubPanel02);
            _btCloseAudioSubPanel02Tutorial02.onClick.AddListener(CloseAudioSubPanel02AndOpenDataSubPanel);
            _btCloseDataSubPanelTutorial02.onClick.AddListener(CloseDataSubPanelAndOpenQuizSubPanel);
            _btCloseQuizSubPanelTutorial02.onClick.AddListener(CloseQuizSubPanelAndOpenQuitSubPanel);
            _btFinishOptionsTutorial.onClick.AddListener(FinishTutorialOptionTutorial);
        }
        else
        {
            _optionButton.interactable = true;
            // These three objects exist only for the second audio step and are removed exactly as
            // FinishTutorialOptionTutorial removes them.
            Destroy(_btCloseAudioSubPanel02Tutorial02.gameObject);
            Destroy(_audioSubPanel02Tutorial02);
            Destroy(_closeTextOptionsTutorialPanel02);

            // The root tutorial panel and this object go after a 0.5 s scaled wait.
            StartCoroutine(InitDestroyDelayOptionsTutorial());
        }
    }

    IEnumerator InitDestroyDelayOptionsTutorial()
    {
        yield return new WaitForSeconds(.5f);

        Destroy(_panelTutorialOptions);
        Destroy(gameObject);
    }

    #endregion

    #region INIT TUTORIAL

    /// <summary>
    /// Uses enter rather than stay, so it fires once per entry; hasStartOptionsTutorial is set in
    /// PanelTutorial01, which stops a later entry from restarting the tutorial.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") &&
            GameManager.Instance.hasFinishMoveTutorial &&
            !GameManager.Instance.hasStartOptionsTutorial)
        {
            GameManager.Instance.hasPlayerMove = false;
            PanelTutorial01();
        }
    }

    #endregion

    #region PANEL TUTORIAL

    /// <summary>
    /// Panel 2 is hidden explicitly so only panel 1 shows when the tutorial opens.
    /// </summary>
    public void PanelTutorial01()
    {
        Time.timeScale = 0;
        GameManager.Instance.hasStartOptionsTutorial = true;
        _panelTutorialOptions.SetActive(true);
        _panelTutorial01.SetActive(true);
        _panelTutorial02.SetActive(false);
    }

    public void PanelTutorial02()
    {
        _panelTutorial01.SetActive(false);
        _panelTutorial02.SetActive(true);
        _resumeSubPanelTutorial02.SetActive(true);
    }

    public void CloseResumeAndOpenAudioSubPanel01()
    {
        _resumeSubPanelTutorial02.SetActive(false);
        _audioSubPanel01Tutorial02.SetActive(true);
    }

    /// <summary>
    /// Shows the real options panel with only its audio container, hiding its background, main
    /// container, close button and close text, so the tutorial's own close button is the only way
    /// forward. The next step reverses each of these toggles.
    /// </summary>
    public void CloseAudioSubPanel01AndOpenAudioSubPanel02()
    {
        _closeTextOptionsTutorialPanel01.SetActive(false);
        _closeTextOptionsTutorialPanel02.SetActive(true);
        _audioSubPanel01Tutorial02.SetActive(false);
        _audioSubPanel02Tutorial02.SetActive(true);
        _optionsTutorialPanel.SetActive(false);
        _optionsPanel.SetActive(true);
        _optionsPanelBackground.SetActive(false);
        _optionsOptionsContainer.SetActive(false);
        _optionsAudioContainer.SetActive(true);
        _btCloseOptionsAudioContainer.SetActive(false);
        _closeTextOptionsAudioContainer.SetActive(false);
        _btCloseAudioSubPanel02Tutorial02.gameObject.SetActive(true);
    }

    /// <summary>
    /// Undoes every toggle from the previous step: tutorial close text 1 and the tutorial options
    /// panel return, the real options panel is hidden, and its background, container, close button
    /// and close text are re-enabled.
    /// </summary>
    public void CloseAudioSubPanel02AndOpenDataSubPanel()
    {

        _closeTextOptionsTutorialPanel01.SetActive(true);
        _closeTextOptionsTutorialPanel02.SetActive(false);
        _audioSubPanel02Tutorial02.SetActive(false);
        _dataSubPanelTutorial02.SetActive(true);
        _optionsTutorialPanel.SetActive(true);
        _optionsPanelBackground.SetActive(true);
        _optionsOptionsContainer.SetActive(true);
        _optionsPanel.SetActive(false);
        _optionsAudioContainer.SetActive(false);
        _btCloseOptionsAudioContainer.SetActive(true);
        _closeTextOptionsAudioContainer.SetActive(true);
        _btCloseAudioSubPanel02Tutorial02.gameObject.SetActive(false);
    }

    public void CloseDataSubPanelAndOpenQuizSubPanel()
    {
        _dataSubPanelTutorial02.SetActive(false);
        _quizSubPanelTutorial02.SetActive(true);
    }

    public void CloseQuizSubPanelAndOpenQuitSubPanel()
    {
        _quizSubPanelTutorial02.SetActive(false);
        _quitSubPanelTutorial02.SetActive(true);
    }

    public void FinishTutorialOptionTutorial()
    {
        // Time is resumed before the delayed cleanup starts, because its wait counts scaled time.
        GameManager.Instance.hasPlayerMove = true;
        Time.timeScale = 1;
        GameManager.Instance.hasFinishOptionsTutorial = true;
        _optionButton.interactable = true;
        _panelTutorialOptions.SetActive(false);
        Destroy(_btCloseAudioSubPanel02Tutorial02.gameObject);
        Destroy(_audioSubPanel02Tutorial02);
        Destroy(_closeTextOptionsTutorialPanel02);

        StartCoroutine(FinishDestroyDelayOptionsTutorial());
    }

    IEnumerator FinishDestroyDelayOptionsTutorial()
    {
        yield return new WaitForSeconds(.5f);

        Destroy(_panelTutorialOptions);
        Destroy(gameObject);
    }

    #endregion
}
