using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// FoodTutorial
/// 
/// This class handles the logic and sequence for a tutorial related to food items within a game. It manages the display of 
/// various tutorial panels, enables interaction with specific game objects like an animal character (e.g., a fox), and controls 
/// the flow of tutorial steps from picking up food to using it.
/// </summary>

public class FoodTutorial : MonoBehaviour
{
    [SerializeField] private GameObject _foodTutorialObject; // Gameobject that is responsible of food tutorial
    public GameObject handleFoodTutorial; // Handles the logic for the food tutorial, specifying the trigger and actions.

    public GameObject animalRubah; // A Gameobject that will appear to tell Player to give food

    public GameObject foodTutorialPanel; // Panel that belongs to the food tutorial and displays the tutorial steps. (BlackBackground for Tutorial)

    public GameObject tutorialPanelFood01; // Specific panel within the tutorial to explain the first step, 'PickUpFood,' with buttons acting as tutorial balloons for further explanation.
    public Button _closeFoodTutorialPanel01;

    public GameObject tutorialPanelFood02; // Specific panel within the tutorial to explain the second step, 'UseFood,' with buttons acting as tutorial balloons for further explanation.
    public Button _closeFoodTutorialPanel02;

    public GameObject finishTutorialPanel; // Concluding panel that appears when the player reaches the third and final step of the tutorial, signifying the completion of this segment
    public Button _finishTutorialButton;

    public GameObject ambilMakananPanel; // An instructional panel that appears when the player reaches the designated ground for the 'UseFood' step. It indicates that the player needs to pick up food to proceed with the tutorial.
    public GameObject beriMakananPanel; // An additional instructional panel that shows up after the player has picked up food
    public GameObject ambilGoldPanel;
    public GameObject bd;

    [SerializeField] private Animator _foodTutorialCanvasAnimator;
    private void Start()
    {
        Init();
    } // Function to Initialize 

    private void Init()
    {
        if (!GameManager.Instance.hasFinishFoodTutorial)
        {
            // Initial setup FoodTutorial
            _foodTutorialObject.SetActive(false);
            // The animator is looked up from the first Canvas under the food tutorial object; this
            // throws if no Canvas or Animator is found there.
            _foodTutorialCanvasAnimator = _foodTutorialObject.GetComponentInChildren<Canvas>(true).GetComponent<Animator>();

            foodTutorialPanel.SetActive(false);
            ambilMakananPanel.SetActive(false);
            beriMakananPanel.SetActive(false);

            // Food Tutorial Initialize
            bd.SetActive(true);
            tutorialPanelFood01.SetActive(false);
            tutorialPanelFood02.SetActive(false);
            finishTutorialPanel.SetActive(false);

            // OnClick menambahkan ClosePanel01AndOpenPanel02 fungsi
            _closeFoodTutorialPanel01.onClick.AddListener(ClosePanel01AndOpenPanel02);
            _closeFoodTutorialPanel02.onClick.AddListener(ClosePanel02);
            _finishTutorialButton.onClick.AddListener(FinishFoodTutorial);

            // Disable Animal Delay
            StartCoroutine(DisableDelayAfterInit());

        }
        else
        {
            InitDestroyFoodTutorial();
        }
    } // check the game has finished food tutorial

    private void InitDestroyFoodTutorial()
    {
        Destroy(_foodTutorialObject);
        Destroy(foodTutorialPanel);
        Destroy(ambilMakananPanel);
        Destroy(beriMakananPanel);
        Destroy(bd);
        StartCoroutine(InitDestroyDelayFoodTutorial());
    } // clean up if players have finished the FoodTutorial

    IEnumerator InitDestroyDelayFoodTutorial()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(foodTutorialPanel);
        Destroy(this.gameObject);
    } // destroy with delay

    /// <summary>
    /// animalRubah is hidden only after 0.5 seconds, which gives its own Start and Awake a chance
    /// to run first; it reappears later in FoodTutorialHandle.
    /// </summary>
    IEnumerator DisableDelayAfterInit()
    {
        yield return new WaitForSeconds(0.5f);

        animalRubah.SetActive(false);
    } // this function turns off the gameobject animalRubah with a delay.

    /// <summary>
    /// OnTriggerStay2D is used instead of Enter so the tutorial still starts if the player is
    /// already inside the trigger when the inventory tutorial finishes.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player") && GameManager.Instance.hasFinishInventoryTutorial && !GameManager.Instance.hasStartFoodTutorial)
        {
            GameManager.Instance.hasPlayerMove = false;
            // The start flag is set immediately so repeated Stay calls during the 1 second delay
            // start only one coroutine.
            GameManager.Instance.hasStartFoodTutorial = true;
            StartCoroutine(DellayActive());
        }
    } // this functiion triggers when the player enter the collider and ready to start food tutorial basically.

    IEnumerator DellayActive()
    {
        // This is a scaled wait; time is still running at this point, so it does complete.
        yield return new WaitForSeconds(1f);

        Time.timeScale = 0f;
        foodTutorialPanel.SetActive(true);
        tutorialPanelFood01.SetActive(true);
        _foodTutorialObject.SetActive(true);
        handleFoodTutorial.SetActive(true);
        // The canvas animator switches to unscaled time because timeScale was just set to 0, which
        // would otherwise freeze its animation.
        _foodTutorialCanvasAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
    } // this run the canvas animation that turns the timeScale to zero.

    public void ClosePanel01AndOpenPanel02()
    {
        GameManager.Instance.hasPlayerMove = true;
        Time.timeScale = 1f;
        foodTutorialPanel.SetActive(false);
        tutorialPanelFood01.SetActive(false);
        ambilMakananPanel.SetActive(true);
        // bd is destroyed and never reactivated, so this handler should run only once.
        Destroy(bd);
    } // this function closes panel01 and opens panel02.

    public void ClosePanel02()
    {
        GameManager.Instance.hasPlayerMove = true;
        Time.timeScale = 1f;
        foodTutorialPanel.SetActive(false);
        tutorialPanelFood02.SetActive(false);
        beriMakananPanel.SetActive(true);
    } // this function closes panel02.

    /// <summary>
    /// Called by the finish button that HandleGiveFood shows; this sets hasFinishFoodTutorial, and
    /// that flag makes HandleGiveFood resume time and hand over to the gold tutorial.
    /// </summary>
    public void FinishFoodTutorial()
    {
        GameManager.Instance.hasPlayerMove = true;
        Time.timeScale = 1f;
        GameManager.Instance.hasFinishFoodTutorial = true;

        Destroy(foodTutorialPanel);
        Destroy(beriMakananPanel);
        Destroy(ambilMakananPanel);
        Destroy(animalRubah);

        // This must run before the object is destroyed, because it is the player's cue for the
        // gold tutorial.
        ambilGoldPanel.SetActive(true); // this implies that the gold tutorial going to be run.

        StartCoroutine(FinishDestroyDelayFoodTutorial()); // this dissapears the food tutorial.
    } // this function finish food tutorial and proceed to other things.

    IEnumerator FinishDestroyDelayFoodTutorial()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(this.gameObject);
    } // wait for seconds to dissapear the food tutorial.
}
