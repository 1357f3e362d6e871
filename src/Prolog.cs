using UnityEngine;
using System.Collections;

/// <summary>
/// Prolog
/// 
/// This class is responsible for managing the game's prologue, which includes initializing the animation, invoking introduction events, 
/// running prologue text animations, and preparing the game to start.
/// </summary>

public class Prolog : MonoBehaviour
{
    [SerializeField] private GameObject prologPanel;
    [SerializeField] private GameObject prologOpeningText;
    [SerializeField] private GameObject prologSlideStart;
    [SerializeField] private GameObject prologSlideEnd;
    [SerializeField] private Animator _prologFadeAnim;
    [SerializeField] private Animator _prologSlideStartAnim;
    [SerializeField] private Animator _prologSlideEndAnim;
    [SerializeField] private MusicManager _musicManager;

    private void Start()
    {
        Init();
    } // Initializes the prologue sequence when the game starts.

    private void Init()
    {
        if (!GameManager.Instance.hasFinishProlog && !GameManager.Instance.hasFinishIntroChapter1)
        {
            // Initial state setup for prologue if it hasn't been completed.
            _musicManager.GetComponent<MusicManager>();
            _prologFadeAnim = prologPanel.GetComponent<Animator>();
            _prologSlideStartAnim = prologSlideStart.GetComponent<Animator>();
            _prologSlideEndAnim = prologSlideEnd.GetComponent<Animator>();
            WaitForProlog();
        }
        else
        {
            // Skip prologue if already finished.
            prologPanel.SetActive(false);
            Destroy(prologPanel);
            // The object is destroyed after 0.25 seconds instead of immediately so the rest of
            // this frame can run without hitting a destroyed object.
            StartCoroutine(InitDestroyDelayProlog());
        }
    }

    IEnumerator InitDestroyDelayProlog()
    {
        yield return new WaitForSeconds(0.25f);
        Destroy(this.gameObject);
    } // Destroys the prologue object after a delay.

    public void WaitForProlog()
    {
        _musicManager.SetMusicVolume(0f); // Mute music
        // Everything after this point that must keep running has to use unscaled time until
        // EndPrologSlide restores the time scale.
        Time.timeScale = 0f; // Freeze game
        StartCoroutine(WaitOpeningText());
    } // Waits for specific events to start the prologue.

    IEnumerator WaitOpeningText()
    {
        // WaitForSecondsRealtime is required here because Time.timeScale was set to 0 in
        // WaitForProlog; a scaled wait would never finish while the game is frozen.
        yield return new WaitForSecondsRealtime(2f);
        prologOpeningText.SetActive(true);
        yield return new WaitForSecondsRealtime(6f);
        prologOpeningText.SetActive(false);
        StartPrologSlide();
    } // Displays and then hides the opening text.

    public void StartPrologSlide()
    {
        StartCoroutine(WaitStartPrologSlide());
    }  // Initiates the prologue slide transition sequence.

    public IEnumerator WaitStartPrologSlide()
    {
        yield return new WaitForSecondsRealtime(1f);
        prologSlideStart.SetActive(true);
        // The sequence stops here; EndPrologSlide must be called from outside, for example an
        // animation event, to continue.
        _prologSlideStartAnim.SetBool("StartAnim", true);
    } // Shows the start slide and plays its animation.

    public void EndPrologSlide()
    {
        StartCoroutine(WaitEndSlideProlog());
    } // Finalizes the prologue and transitions to the main game.

    public IEnumerator WaitEndSlideProlog()
    {
        // The flag is set before the waits so the prologue counts as finished even if the object
        // is destroyed during the fade.
        GameManager.Instance.hasFinishProlog = true;
        _prologSlideEndAnim.SetTrigger("EndAnim");
        yield return new WaitForSecondsRealtime(3f);
        // Time scale is restored before the scaled 1.5 second wait below, otherwise that wait
        // would never complete.
        Time.timeScale = 1f;
        _prologFadeAnim.SetTrigger("FadeOut");
        // This wait runs on scaled time, which is valid only because timeScale was set back to 1
        // on the previous line.
        yield return new WaitForSeconds(1.5f);
        _musicManager.SetMusicVolume(1f);
        Destroy(prologPanel);
    } // Cleans up and plays game music after the prologue.

}
