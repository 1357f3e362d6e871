using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HurtTutorial
/// 
/// This class manages the interactive hurt tutorial within a game. 
/// It initializes and destroys tutorial elements based on game progress, allows the player to interact with tutorial panels, and controls the flow between different tutorial stages, 
/// focusing on health decrease due to obstacles/unwanted things, and collection of health items. 
/// It processes user inputs for closing tutorial panels, finishing tutorials, proceeding, and sets game states accordingly.
/// </summary>

public class HurtTutorial : MonoBehaviour
{ // this part of code are needed (reference) for the tutorial panel is handled (destroy,activate, deactivate, and many other things) 
    [SerializeField] private GameObject bd;
    [SerializeField] private GameObject bd02;
    [SerializeField] private GameObject obstacleHurt;
    [SerializeField] private GameObject obstacleHurtBG;
    Animator obstacleHurtBGAnim;
    [SerializeField] private GameObject healLiveTutorial;
    [SerializeField] private GameObject healthFullWarning;
    [SerializeField] private GameObject hurtTutorialPanel;
    [SerializeField] private GameObject hurtTutorialPanel01bag01;
    [SerializeField] private GameObject hurtTutorialPanel01bag02;
    [SerializeField] private Button _btCloseHurtTutorialPanel01;
    [SerializeField] private GameObject hurtTutorialPanel02;
    [SerializeField] private Button _btCloseHurtTutorialPanel02;
    [SerializeField] private GameObject finishTutorialPanel;
    [SerializeField] private Button _finishTutorialButton;
    [SerializeField] private GameObject ambilHealthPanel;
    private void Start()
    {
        Init();
    } // this function initialize the instance hurt tutorial.

    private void Init()
    {
        if (!GameManager.Instance.hasFinishHurtTutorial)
        {
            // this game will Initialize the state of game objects that related with the hurt tutorial instance. 
            hurtTutorialPanel.SetActive(false);
            hurtTutorialPanel01bag01.SetActive(false);
            hurtTutorialPanel01bag02.SetActive(false);
            hurtTutorialPanel02.SetActive(false);
            ambilHealthPanel.SetActive(false);
            healLiveTutorial.SetActive(false);
            healthFullWarning.SetActive(false);
            bd.SetActive(true);
            obstacleHurt.SetActive(false);
            obstacleHurtBG.SetActive(false);
            obstacleHurtBGAnim = obstacleHurtBG.GetComponent<Animator>();

            // listeners of the UI buttons that close the tutorial panels.
            _btCloseHurtTutorialPanel01.onClick.AddListener(ClosePanel01AndOpenPanel02);
            _btCloseHurtTutorialPanel02.onClick.AddListener(ClosePanel02AndOpenHealthPanel);
            _finishTutorialButton.onClick.AddListener(FinishHurtTutorial);
        }
        else // if the players have pass the hurt tutorial.
        {
            InitDestroyHurtTutorial();
        }
    }

    private void InitDestroyHurtTutorial()
    {
        Destroy(obstacleHurt);
        Destroy(hurtTutorialPanel01bag02);
        Destroy(bd);
        Destroy(bd02);

        StartCoroutine(InitDestroyDelayHurtTutorial());
    } // clean up if players have finished the HurtTutorial

    IEnumerator InitDestroyDelayHurtTutorial()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(hurtTutorialPanel);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// OnTriggerStay2D starts the tutorial even if the player is already inside the trigger when
    /// the jump tutorial finishes; the start flag makes it fire once.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player") && GameManager.Instance.hasFinishJumpTutorial && !GameManager.Instance.hasStartHurtTutorial)
        {
            GameManager.Instance.hasStartHurtTutorial = true;
            obstacleHurt.SetActive(true);
            hurtTutorialPanel01bag02.SetActive(true);
        }
    }

    public void ActivePanel01()
    {
        hurtTutorialPanel.SetActive(true);
        hurtTutorialPanel01bag01.SetActive(true);
        hurtTutorialPanel01bag02.SetActive(false);
        obstacleHurtBG.SetActive(true);
        obstacleHurtBGAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    /// <summary>
    /// This does not resume time; the game stays frozen until panel02 is closed.
    /// </summary>
    public void ClosePanel01AndOpenPanel02()
    {
        hurtTutorialPanel01bag01.SetActive(false);
        hurtTutorialPanel02.SetActive(true);
        healLiveTutorial.SetActive(true);
    }

    /// <summary>
    /// Time and movement resume here so the player can walk to the health pickup, which HandleHeal
    /// watches.
    /// </summary>
    public void ClosePanel02AndOpenHealthPanel()
    {
        GameManager.Instance.hasPlayerMove = true;
        Time.timeScale = 1f;

        bd.SetActive(false);
        obstacleHurt.SetActive(false);
        hurtTutorialPanel.SetActive(false);
        hurtTutorialPanel02.SetActive(false);
        hurtTutorialPanel01bag02.SetActive(true);
        ambilHealthPanel.SetActive(true);
    }

    /// <summary>
    /// Called from HandleHeal after the full-health warning; it freezes the game again until the
    /// finish button is pressed.
    /// </summary>
    public void FinishPanel()
    {
        GameManager.Instance.hasPlayerMove = false;
        Time.timeScale = 0f;
        hurtTutorialPanel01bag02.SetActive(false);
        ambilHealthPanel.SetActive(false);
        hurtTutorialPanel.SetActive(true);
        finishTutorialPanel.SetActive(true);
        healthFullWarning.SetActive(true);
        healLiveTutorial.SetActive(false);
    }

    /// <summary>
    /// The objects are destroyed immediately, while hurtTutorialPanel is only hidden and then
    /// destroyed after 0.5 seconds together with this object.
    /// </summary>
    void FinishHurtTutorial()
    {
        GameManager.Instance.hasPlayerMove = true;
        GameManager.Instance.hasFinishHurtTutorial = true;
        Time.timeScale = 1f;

        Destroy(hurtTutorialPanel01bag02);
        Destroy(ambilHealthPanel);
        Destroy(bd);
        Destroy(bd02);

        hurtTutorialPanel.SetActive(false);
        finishTutorialPanel.SetActive(false);
        healthFullWarning.SetActive(false);

        StartCoroutine(FinishDestroyDelayHurtTutorial());
    }
    IEnumerator FinishDestroyDelayHurtTutorial()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(hurtTutorialPanel);
        Destroy(this.gameObject);
    }
}
