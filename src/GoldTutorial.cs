using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GoldTutorial : MonoBehaviour
{
    public GameObject goldTutorialPanel;
    public GameObject tutorialPanelGold01;
    public GameObject ambilGoldPanel;
    [SerializeField] private Button _finishTutorialButton;

    private void Start()
    {
        Init();
    } // this function is responsible of initialize the instance

    private void Init()
    {
        if (!GameManager.Instance.hasFinishGoldTutorial)
        {
            goldTutorialPanel.SetActive(false);
            tutorialPanelGold01.SetActive(false);
            ambilGoldPanel.SetActive(false);


            // Only the finish button ends this tutorial; GoldTutorialPanel01 is opened by
            // HandleGoldTutorial.
            _finishTutorialButton.onClick.AddListener(FinishGoldTutorial);
        }
        else
        {
            InitDestroyGoldTutorial();
        }
    } // initialize the instance based on the game has already cleared the gold tutorial or not yet

    private void InitDestroyGoldTutorial()
    {
        Destroy(ambilGoldPanel);

        StartCoroutine(InitDestroyDelayGoldTutorial());
    } //if the gold tutorial has cleared, destroy the panel and instance itself

    IEnumerator InitDestroyDelayGoldTutorial()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(goldTutorialPanel);
        Destroy(this.gameObject);
    } // the destroy instance but it has a delay, so it won't destroy yet if it's called in other function, the destroy instance would a delay.

    /// <summary>
    /// The caller has already frozen time and movement; FinishGoldTutorial undoes both.
    /// </summary>
    public void GoldTutorialPanel01()
    {
        ambilGoldPanel.SetActive(false);
        goldTutorialPanel.SetActive(true);
        tutorialPanelGold01.SetActive(true);
    } // it will trigger after player reach the gold tutorial collider region. The purpose of this function is display the first tutorial, gold.

    public void FinishGoldTutorial()
    {
        GameManager.Instance.hasPlayerMove = true;
        GameManager.Instance.hasFinishGoldTutorial = true;
        Time.timeScale = 1f;

        goldTutorialPanel.SetActive(false);
        tutorialPanelGold01.SetActive(false);
        Destroy(ambilGoldPanel);

        StartCoroutine(FinishDestroyDelayGoldTutorial());
    } // this function will trigger when the player has picked up the gold. The Gold tutorial state will be finished.

    IEnumerator FinishDestroyDelayGoldTutorial()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(goldTutorialPanel);
        Destroy(this.gameObject);
    } // wait for seconds and destroy the game object
}
