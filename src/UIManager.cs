/*
 * Holds the scene's HUD and shop references behind a static instance. It formats gold amounts,
 * moves the shop selection marker, shows one heart image per remaining life, toggles the two key
 * images, and enables or disables panels and buttons on request. Start reads the tagged Player's
 * gold and hides the keys and quiz buttons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
  //for singleton
  private static UIManager _instance;
  //for instance
  public static UIManager Instance
  {
    // Logs an error when no instance exists, but still returns null, so callers before Awake must
    // handle that.
    get
    {
      if (_instance == null)
      {
        Debug.LogError("UIManager is null");

      }
      return _instance;
    }
  }

  public TextMeshProUGUI playerGoldCountText;
  public Image selectionImage;
  public TextMeshProUGUI goldCountText;

  public Image[] lives;

  // keyImage on persistent HUD
  [SerializeField] private Image keyImageA;
  [SerializeField] private Image keyImageB;

  public Button optionQuizDataButton;
  public Button quizDataRubahButton;

  public GameObject rubahLearning;
  public GameObject rubahPanelLearning;

  private void Awake()
  {
    // The latest object to wake becomes the instance.
    _instance = this;
  }

  // Start is called before the first frame update
  void Start()
  {
    Player _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
    // The "#,##0" format rounds and groups thousands. For example, 12345.6 shows as "12,346".
    goldCountText.text = _player.golds.ToString("#,##0");

    keyImageA.enabled = false;
    keyImageB.enabled = false;

    optionQuizDataButton.interactable = false;
    quizDataRubahButton.interactable = false;
  }

  public void OpenShop(double playerGold)
  {
    playerGoldCountText.text = playerGold.ToString("#,##0") + " G";
  }

  public void UpdateSelection(int xPos, int yPos)
  {
    selectionImage.rectTransform.anchoredPosition = new Vector2(xPos, yPos);
  }

  // method update UI text gold midpoint in game
  public void UpdateGoldCount(double gold)
  {
    goldCountText.text = gold.ToString("#,##0");
  }

  // method to update life on HUD
  public void UpdateLives(float livesRemaining)
  {
    int len = lives.Length;
    for (int i = 0; i < len; i++)
    {
      lives[i].enabled = false;
    }

    // Clears all hearts first, then enables the first min(livesRemaining, len). Fractions round
    // up: with 5 hearts, 2.5 enables indices 0, 1 and 2, while 0 or less shows none.
    for (int i = 0; i < Mathf.Min(livesRemaining, len); i++)
    {
      lives[i].enabled = true;
    }
  }

  //method to update keyImage on HUD
  public void SetKeyImageA(bool hasKey)
  {
    keyImageA.enabled = hasKey;
  }

  public void SetKeyImageB(bool hasKey)
  {
    keyImageB.enabled = hasKey;
  }

  // for setting active and inactive panel
  public void SetPanelActive(GameObject panel)
  {
    panel.SetActive(true);
  }

  public void SetPanelInactive(GameObject panel)
  {
    panel.SetActive(false);
  }

  public void SetInteractable(Button button)
  {
    button.interactable = true;
  }

  public void SetNotInteractable(Button button)
  {
    button.interactable = false;
  }

}
