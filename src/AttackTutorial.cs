/*
 * Runs a one-time attack tutorial driven by GameManager flags. On start, an unfinished tutorial
 * hides the attack buttons, tutorial enemy and panels and wires the panel01 close button; a
 * finished one instead removes the enemy, restores the attack button and destroys the panel and
 * this object after a delay. Entering the trigger shows panel01 with time frozen, closing it
 * resumes time and shows panel02, and Update treats the enemy's disappearance as completion.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AttackTutorial : MonoBehaviour
{
    [SerializeField] private GameObject _attackTutorialPanel;

    [SerializeField] private GameObject _attackTutorialPanel01;
    [SerializeField] private Button _closeAttackTutorialPanel01;
    [SerializeField] private GameObject _attackTutorialPanel02;
    [SerializeField] private Button _attackTutorialButton;
    [SerializeField] private GameObject _enemyTutorial;

    [SerializeField] private Button _attackButton;
    private void Start()
    {
        Init();
    }

    private void Init()
    {
        if (!GameManager.Instance.hasFinishAttackTutorial)
        {
            // Initial setup Attack Tutorial
            _attackButton.interactable = false;
            // The regular attack button stays hidden until FinishAttackTutorial shows it again.
            _attackButton.gameObject.SetActive(false);
            _attackTutorialButton.interactable = false;
            _attackTutorialButton.gameObject.SetActive(false);

            //Tutorial Panel
            _enemyTutorial.SetActive(false);
            _attackTutorialPanel.SetActive(false);
            _attackTutorialPanel01.SetActive(false);
            _attackTutorialPanel02.SetActive(false);

            //KomponenSpawn
            _enemyTutorial.SetActive(false);

            //BtClosePanel01
            _closeAttackTutorialPanel01.onClick.AddListener(ClosePanel01AndaOpenPanel02);
        }
        else
        {
            InitDestroyAttackTutorial();
        }
    }

    private void InitDestroyAttackTutorial()
    {
        Destroy(_enemyTutorial);
        _attackButton.gameObject.SetActive(true);
        _attackButton.interactable = true;

        StartCoroutine(InitDestroyDelayAttackTutorial());
    } // clean up if players have finished the AttackTutorial

    IEnumerator InitDestroyDelayAttackTutorial()
    {
        // WaitForSeconds counts scaled time, so this wait does not advance while Time.timeScale is
        // 0.
        yield return new WaitForSeconds(0.5f);

        Destroy(_attackTutorialPanel);
        Destroy(this.gameObject);
    } // destroy after some time

    void Update()
    {
        // Unity's overloaded equality makes a destroyed object compare equal to null, so
        // destroying the enemy satisfies this on the next frame.
        if (_enemyTutorial == null)
        {
            FinishAttackTutorial();
        } // if enemyTutorial is gone, the tutorial is finished
    } // check comand in Attack Tutorial

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Setting hasStartAttackTutorial below makes this fire only once, and only after the food
        // tutorial has finished.
        if (other.CompareTag("Player") && GameManager.Instance.hasFinishFoodTutorial && !GameManager.Instance.hasStartAttackTutorial)
        {
            GameManager.Instance.hasPlayerMove = false;

            // Time stays frozen while panel01 is shown, until ClosePanel01AndaOpenPanel02 restores
            // it to 1.
            Time.timeScale = 0f;

            GameManager.Instance.hasStartAttackTutorial = true;
            _enemyTutorial.SetActive(true);

            ActivePanel01();
        }
    } // active panel

    void ActivePanel01()
    {
        _enemyTutorial.SetActive(true);
        _attackTutorialPanel.SetActive(true);
        _attackTutorialPanel01.SetActive(true);
        _attackTutorialButton.gameObject.SetActive(true);

    } //active panel01

    void ClosePanel01AndaOpenPanel02()
    {
        GameManager.Instance.hasPlayerMove = true;

        Time.timeScale = 1f;
        _attackTutorialPanel01.SetActive(false);
        _attackTutorialPanel02.SetActive(true);
        // The tutorial attack button only becomes clickable once panel01 is closed.
        _attackTutorialButton.interactable = true;
    } // close panel01, open panel02

    void FinishAttackTutorial()
    {
        GameManager.Instance.hasFinishAttackTutorial = true;

        _attackButton.gameObject.SetActive(true);
        _attackButton.interactable = true;
        _attackTutorialPanel.SetActive(false);

        StartCoroutine(FinishDestroyDelayAttackTutorial());
    }

    IEnumerator FinishDestroyDelayAttackTutorial()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(_attackTutorialPanel);
        Destroy(this.gameObject);
    }

}
