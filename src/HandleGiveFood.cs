using UnityEngine;

/// <summary>
/// HandleGiveFood
/// 
/// This class helps manage the game's state related to food interactions, 
/// specifically when the player has given food to an NPC. 
/// It monitors the tutorial canvas animator reference and updates the visuals to reflect the progression of the game. 
/// The class also handles the finishing of food-related tutorials and 
/// transitions to a new stage where the player is asked to pick up gold.
/// </summary>
public class HandleGiveFood : MonoBehaviour
{
    [SerializeField] private FoodTutorial _foodTutorial;

    public Animator goldAnim;
    public Animator _goldTutorialCanvasAnimator;
    public GoldTutorial _goldTutorial;

    /// <summary>
    /// While hasGiveFoodTutorial is set, this runs every frame: it freezes time until the food
    /// tutorial finishes, then applies the gold handoff state once and stops.
    /// </summary>
    void Update()
    {
        if (GameManager.Instance.hasGiveFoodTutorial)
        {
            // FindWithTag runs every frame; it throws if no object tagged "Tutorial" exists.
            goldAnim = GameObject.FindWithTag("Tutorial").GetComponent<Animator>();
            if (goldAnim != null && !GameManager.Instance.hasFinishFoodTutorial)
            {
                goldAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
                _goldTutorialCanvasAnimator = goldAnim.GetComponentInChildren<Canvas>().GetComponent<Animator>();
                _goldTutorialCanvasAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
                Time.timeScale = 0f;
                _foodTutorial.foodTutorialPanel.SetActive(true);
                _foodTutorial.finishTutorialPanel.SetActive(true);
            }
            else
            {
                Time.timeScale = 1f;
                goldAnim.updateMode = AnimatorUpdateMode.Normal;
                _goldTutorialCanvasAnimator = goldAnim.GetComponentInChildren<Canvas>().GetComponent<Animator>();
                _goldTutorialCanvasAnimator.updateMode = AnimatorUpdateMode.Normal;
                _foodTutorial.finishTutorialPanel.SetActive(false);
                _foodTutorial.foodTutorialPanel.SetActive(false);
                _goldTutorial.ambilGoldPanel.SetActive(true);
                enabled = false;
            }
        }
    } // this part is responsible If food tutorial is finished then pass to continue to the gold tutorial
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Triggered by a collider tagged Food reaching this object, not by the player; the flag
        // makes it happen only once.
        if (other.CompareTag("Food") && !GameManager.Instance.hasGiveFoodTutorial)
        {

            GameManager.Instance.hasGiveFoodTutorial = true;
            _foodTutorial.beriMakananPanel.SetActive(false);
        }

    } // this function is responsible of activating the boolean from the execution components

}
