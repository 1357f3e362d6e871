/*
 * Plays chapter one's intro once: StartChapterI waits 3.5 real-time seconds, shows the chapter
 * panel, hides and destroys it 5.125 seconds later, then shows the objective panel after another
 * 0.125 seconds. DestroyObjectivePanel ends the intro by unlocking moving and jumping on
 * GameManager and setting the finished flag. Init reads that flag on Start so later loads skip the
 * intro.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class ChapterI : MonoBehaviour
{
    [SerializeField] private GameObject chapterIPanel;
    [SerializeField] private GameObject objectivePanel;

    private void Start()
    {
        Init();
    }

    #region All About Panel
    private void Init()
    {
        if (!GameManager.Instance.hasFinishIntroChapter1)
        {
            chapterIPanel.SetActive(false);
            objectivePanel.SetActive(false);

            return;
        }

        // After the intro is finished, both panels and this object go, as DestroyObjectivePanel
        // leaves them.
        Destroy(chapterIPanel);
        Destroy(objectivePanel);
        Destroy(this.gameObject);
    }
    
    public void StartChapterI()
    {
        StartCoroutine(WaitForChapterI());
    }

    private IEnumerator  WaitForChapterI()
    {
        // This real-time wait ignores Time.timeScale, unlike the two scaled waits that follow it.
        yield return new WaitForSecondsRealtime(3.5f);
        chapterIPanel.SetActive(true);
        // Chaining here lets one StartChapterI call run the whole sequence; at a time scale of 1
        // the objective panel appears 3.5 + 5.125 + 0.125 = 8.75 seconds after the call.
        DisableChapterI();
    }

    public void DisableChapterI()
    {
        StartCoroutine(WaitForDisableChapterI());
    }

    private IEnumerator WaitForDisableChapterI()
    {
        yield return new WaitForSeconds(5.125f);
        chapterIPanel.SetActive(false);
        StartObjectivePanel();
    }
    
    public void StartObjectivePanel()
    {
        Destroy(chapterIPanel);
        StartCoroutine(WaitForObjectivePanel());
    }

    private IEnumerator WaitForObjectivePanel()
    {
        yield return new WaitForSeconds(0.125f);
        objectivePanel.SetActive(true);
    }
    
    public void DestroyObjectivePanel()
    {
        GameManager.Instance.hasPlayerMove = true;
        GameManager.Instance.hasPlayerJump = true;
        GameManager.Instance.hasFinishIntroChapter1 = true;
        Destroy(this.gameObject);
        Destroy(objectivePanel);
    }
    #endregion
    
    
    
}
