/*
 * Loads the next scene in build order behind a loading panel, updating a slider, a fill image and
 * a percent label every frame until the load completes. A direct synchronous load of build index 1
 * and a quit action are also offered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MainMenu : MonoBehaviour
{
  public GameObject loadingPanel;
  public Slider loadingProgressSlider;
  public Image loadingProgressFill;
  public TextMeshProUGUI loadingProgressText;
  public void PlayGame()
  {
    StartCoroutine(LoadPlayGameAsync());
  }

  IEnumerator LoadPlayGameAsync()
  {

    AsyncOperation asyncLoadGame = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
    loadingPanel.SetActive(true);

    // Holding activation lets the bar reach 100% before the scene switches.
    asyncLoadGame.allowSceneActivation = false;

    while (!asyncLoadGame.isDone)
    {
      float progressValue = 0f;

      // Unity reports progress only up to 0.9 while activation is held, so dividing by 0.9 maps it
      // to 0–1. For example, 0.45 displays as 50%.
      progressValue = Mathf.Clamp01(asyncLoadGame.progress / 0.9f);
      loadingProgressFill.fillAmount = progressValue;
      loadingProgressSlider.value = progressValue;
      loadingProgressText.text = (progressValue * 100f).ToString("0") + "%";

      if (asyncLoadGame.progress >= 0.9f)
      {
        // Releasing activation lets isDone become true, which ends the loop.
        asyncLoadGame.allowSceneActivation = true;
      }

      yield return null;
    }
  }

  public void PlayButton()
  {
    SceneManager.LoadScene(1);
  }

  public void QuitButton()
  {
    Application.Quit();
  }
}
