/*
 * Shows an end-of-tutorial panel, then reveals three enemies and a heal object, using flags on
 * GameManager.Instance. If the finish check has not happened yet, Start hides the panel, heal and
 * enemies and connects the button. Otherwise it shows them and destroys itself after 0.6 seconds.
 * A Player in the trigger, once the hurt tutorial is done, stops movement and pauses time 0.25
 * seconds later with the panel shown. The button undoes this and destroys the panel, this object
 * and its parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialFinish : MonoBehaviour
{
    [SerializeField] private GameObject tutorialFinishPanel;
    [SerializeField] private Button btnTutorialFinish;

    [SerializeField] private GameObject healLive;

    [SerializeField] private GameObject _enemy01;
    [SerializeField] private GameObject _enemy02;
    [SerializeField] private GameObject _enemy03;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    void Init()
    {
        if (!GameManager.Instance.hasCheckFinishTutorial)
        {
            tutorialFinishPanel.SetActive(false);

            healLive.SetActive(false);

            _enemy01.SetActive(false);
            _enemy02.SetActive(false);
            _enemy03.SetActive(false);

            btnTutorialFinish.onClick.AddListener(FinishTutorial);
        }
        else
        {
            InitDestroyTutorialFinish();
        }
    }

    void InitDestroyTutorialFinish()
    {
        _enemy01.SetActive(true);
        _enemy02.SetActive(true);
        _enemy03.SetActive(true);

        healLive.SetActive(true);

        StartCoroutine(InitDestroyDelayTutorialFinish());
    }

    IEnumerator InitDestroyDelayTutorialFinish()
    {
        yield return new WaitForSeconds(0.6f);

        Destroy(tutorialFinishPanel);
        Destroy(this.gameObject);
        Destroy(this.transform.parent.gameObject);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            if(GameManager.Instance.hasFinishHurtTutorial)
            {
                if(!GameManager.Instance.hasCheckFinishTutorial)
                {
                    GameManager.Instance.hasPlayerMove = false;
                    // Setting this flag first means the coroutine starts only once, even though
                    // OnTriggerStay2D runs on every physics step while the player stays inside.
                    GameManager.Instance.hasCheckFinishTutorial = true;

                    StartCoroutine(DelayActiveTutorialFinish());
                }
            }
        }
    }

    IEnumerator DelayActiveTutorialFinish()
    {
        yield return new WaitForSeconds(0.25f);

        // The 0.25-second wait finishes before time is frozen, because WaitForSeconds counts
        // scaled time.
        Time.timeScale = 0;
        tutorialFinishPanel.SetActive(true);
    }

    void FinishTutorial()
    {
        GameManager.Instance.hasPlayerMove = true;
        GameManager.Instance.hasAllFinishTutorial = true;

        // Time must be restored before the destroy coroutine starts, or its scaled-time wait would
        // never finish.
        Time.timeScale = 1;

        _enemy01.SetActive(true);
        _enemy02.SetActive(true);
        _enemy03.SetActive(true);

        healLive.SetActive(true);

        tutorialFinishPanel.SetActive(false);

        StartCoroutine(FinishDestroyDelayFinishTutorial());        
    }

    IEnumerator FinishDestroyDelayFinishTutorial()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(tutorialFinishPanel);
        Destroy(this.gameObject);
        Destroy(this.transform.parent.gameObject);
    }
}
