/*
 * World pickup for one food kind. A Player-tagged collider that has both Player and InventoryFood
 * components adds foodName to that inventory, fires the pickup animation, and destroys this object
 * 1.75 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Food : MonoBehaviour
{
    protected Animator foodAnim;
    public InventoryFood.FoodName foodName;
    private bool isPickedUp = false;
    private bool isEating = false;
    void Start()
    {
        foodAnim = GetComponent<Animator>();
    }


    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            var player = other.GetComponent<Player>();

            // isPickedUp stops a second add if the player re-enters before the delayed destroy,
            // and isEating blocks pickup once an animal has claimed the food.
            if(player != null && isPickedUp == false && isEating == false)
            {
                isPickedUp = true;

                var inventoryFood = other.GetComponent<InventoryFood>();

                if (inventoryFood != null)
                {
                    inventoryFood.AddFood(foodName); 
                    foodAnim.SetTrigger("PickUpByPlayer");
                    StartCoroutine(DestroyFood());
                }

            }
        }

        // HewanRubah contact only sets isEating and fires PickUpByHewan after 0.5 seconds; nothing
        // here destroys the object.
        if (other.tag == "HewanRubah" && isPickedUp == false)
        {
            isEating = true;
            StartCoroutine(DelayDestroyAnim());
        }

    }

    IEnumerator DestroyFood()
    {
        yield return new WaitForSeconds(1.75f); //KALAU DIRUBAH! CEK FOODAnim di Wait for parent

        Destroy(this.gameObject);
    }

    IEnumerator DelayDestroyAnim()
    {
        yield return new WaitForSeconds(0.5f);

        foodAnim.SetTrigger("PickUpByHewan");

    }

}
