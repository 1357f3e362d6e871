using System.Collections;
using UnityEngine;

/// <summary>
/// FoodTutorialHandle
/// 
/// This class is responsible of a scripts that responsible checking the player state of what tutorial food should be displayed, 
/// it will display the correct panel based on the player stage of the tutorial, and then it disables the current panel after the 
/// gameobject in the tutorial is got picked by the player. 
/// After the game object is dissapeared, it will display a next tutorial with a new Tutorial panel based on the progress of the player in the 
/// tutorial, it's a continuous state tutorial.
/// 
/// In conclusion, this class handles the management and control of panels, interactions, and sequencing within the food tutorial, 
/// providing a guided experience to the player regarding the mechanics of picking up and utilizing food in the game.
/// </summary>

public class FoodTutorialHandle : MonoBehaviour
{
    FoodTutorial foodTutorial; // Tutorial related to the food, either to give or to get it.
    private void Start()
    {
        foodTutorial = GetComponentInParent<FoodTutorial>();
    }// this function initialize the variable
    private void OnTriggerEnter2D(Collider2D other)
    {
        // The pickup step starts only after the food tutorial has begun, and the pickup flag makes
        // it fire only once.
        if (other.tag == "Player" && GameManager.Instance.hasStartFoodTutorial && !GameManager.Instance.hasPickUpFoodTutorial)
        {
            GameManager.Instance.hasPickUpFoodTutorial = true;
            foodTutorial.ambilMakananPanel.SetActive(false);
            StartCoroutine(DellayActive());
        }
    } // it will run the food tutorial after Starting food tutorial
    IEnumerator DellayActive()
    {
        // A 2 second scaled wait lets the pickup finish before the game freezes for panel02.
        yield return new WaitForSeconds(2f);
        GameManager.Instance.hasPlayerMove = false;
        Time.timeScale = 0f;
        foodTutorial.foodTutorialPanel.SetActive(true);
        foodTutorial.tutorialPanelFood02.SetActive(true);
        foodTutorial.animalRubah.SetActive(true);
        // The handle object is destroyed, and since this coroutine runs on it, nothing can be
        // placed after this line.
        Destroy(foodTutorial.handleFoodTutorial);

    } // it will trigger when the player get the food.
}
