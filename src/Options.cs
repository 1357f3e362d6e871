using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pause menu that stops time and swaps between the options, audio, quiz data and quit screens.
/// </summary>
public class Options : MonoBehaviour
{
  //for singleton
  public static Options instance;

  [Header("Option Menu")]
  public GameObject optionsMenu;
  public GameObject optionsBackground;
  public GameObject optionsContainer;
  public GameObject audioContainer;
  public GameObject quizDataContainer;
  public GameObject quitContainer;

  [SerializeField] GameObject[] _hud;

  // option stats
  public bool isPaused;
  public bool isAudioMenu;
  public bool isQuizDataMenu;
  public bool isQuitMenu;

  SoundManager _soundManager;
  float _timeScaleBeforePause = 1f;

  void Start()
  {
    _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    InitializeMenu();
  }

  void InitializeMenu()
  {
    // Inactivates These options
    optionsMenu.SetActive(false);

    // Sets the initial active state for each container
    optionsContainer.SetActive(true);
    audioContainer.SetActive(false);
    quizDataContainer.SetActive(false);
    quitContainer.SetActive(false);
  }

  void Update()
  {
    HandlePause();
  }

  //this function is to pause the game and return to back previous menu
  void HandlePause()
  {
    // Escape first leaves an open sub-menu, and only closes the pause menu when no sub-menu is
    // open.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (isPaused)
      {
        // The checks run in order audio, quit, quiz data, so if several flags are set only the
        // first one listed is closed.
        if (isAudioMenu)
        {
          CloseAudioMenu();
        }
        else if (isQuitMenu)
        {
          CloseQuitMenu();
        }
        else if (isQuizDataMenu)
        {
          CloseQuizDataMenu();
        }
        else
        {
          ResumeGame();
        }
      }
      else
      {
        PauseGame();
      }
    }
  }

  // this function is to pause the game when the player presses the escape key
  public void PauseGame()
  {
    // Sets the game manager flag first so other scripts can see options mode while the menu is
    // open.
    GameManager.Instance.hasOptionsMode = true;
    isPaused = true;
    _soundManager.PlayOptionsSound(_soundManager.optionsOpenSound);
    // With timeScale at 0, WaitForSeconds coroutines stop too, while realtime input and UI still
    // work. The time scale before the pause is kept for ResumeGame.
    _timeScaleBeforePause = Time.timeScale;
    Time.timeScale = 0;
    SetHUDActivate(false);
    optionsMenu.SetActive(true);
    optionsBackground.SetActive(true);
    optionsContainer.SetActive(true);
  }

  // this function is to resume the game when the player presses the resume button
  public void ResumeGame()
  {
    GameManager.Instance.hasOptionsMode = false;
    isPaused = false;
    _soundManager.PlayOptionsSound(_soundManager.optionsCloseSound);
    // ResumeGame does not clear the sub-menu flags, so resuming from a button while a sub-menu is
    // open leaves its flag set. Time goes back to its scale before the pause, so a game frozen by a
    // dialog stays frozen.
    Time.timeScale = _timeScaleBeforePause;
    SetHUDActivate(true);
    optionsContainer.SetActive(false);
    optionsBackground.SetActive(false);
    optionsMenu.SetActive(false);
  }

  // this function opening audio menu
  public void OpenAudioMenu()
  {
    isAudioMenu = true;
    _soundManager.PlayOptionsSound(_soundManager.optionsOpenSound);
    audioContainer.SetActive(true);
    optionsContainer.SetActive(false);
  }

  // this function closing audio menu
  public void CloseAudioMenu()
  {
    isAudioMenu = false;
    _soundManager.PlayOptionsSound(_soundManager.optionsBackSound);
    audioContainer.SetActive(false);
    optionsContainer.SetActive(true);
  }

  // this function opening quiz menu
  public void OpenQuizDataMenu()
  {
    isQuizDataMenu = true;
    _soundManager.PlayOptionsSound(_soundManager.optionsOpenSound);
    quizDataContainer.SetActive(true);
    optionsContainer.SetActive(false);
  }

  // this function closing quiz menu
  public void CloseQuizDataMenu()
  {
    isQuizDataMenu = false;
    _soundManager.PlayOptionsSound(_soundManager.optionsBackSound);
    quizDataContainer.SetActive(false);
    optionsContainer.SetActive(true);
  }

  // this function opening quit menu
  public void OpenQuitMenu()
  {
    isQuitMenu = true;
    _soundManager.PlayOptionsSound(_soundManager.optionsOpenSound);
    quitContainer.SetActive(true);
    optionsContainer.SetActive(false);
  }

  // this function closing quit menu
  public void CloseQuitMenu()
  {
    isQuitMenu = false;
    _soundManager.PlayOptionsSound(_soundManager.optionsBackSound);
    quitContainer.SetActive(false);
    optionsContainer.SetActive(true);
  }

  // this function quitting the game
  public void QuitGame()
  {
    Application.Quit();
  }

  /// <summary>
  /// Shows every HUD object no matter what the pause state is.
  /// </summary>
  public void ShowHUD()
  {
    foreach (GameObject hud in _hud)
    {
      hud.SetActive(true);
    }
  }

  void SetHUDActivate(bool isActive)
  {
    foreach (GameObject hud in _hud)
    {
      hud.SetActive(isActive);
    }
  }
}
