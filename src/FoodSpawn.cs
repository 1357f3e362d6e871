/*
 * Drops one food of foodName into the world beside the player, but only while the inventory is in
 * its centered layout. The player and its inventory are found by tag once in Start.
 */
using UnityEngine;

public class FoodSpawn : MonoBehaviour
{
    [SerializeField]
    private GameObject foodPrefabSpawn;

    private Transform playerTransform;
    private SpriteRenderer playerSpriteRenderer;
    private InventoryFood inventoryFood;

    public InventoryFood.FoodName foodName;

    private Animator foodAnim;

    void Start()
    {
        playerTransform = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
        playerSpriteRenderer = playerTransform.GetComponentInChildren<SpriteRenderer>();
        inventoryFood = GameObject.FindGameObjectWithTag("Player").GetComponent<InventoryFood>();
    }

    public void SpawnFood()
    {
        if (inventoryFood.isSetMiddle)
        {
            // Example: with flipX true the direction is Vector2.left, so a player at (3, 1) drops
            // at (1, 1); otherwise the drop lands at (5, 1).
            Vector2 spawnDirection = playerSpriteRenderer.flipX ? Vector2.left : Vector2.right;
            Vector2 spawnPosition = (Vector2)playerTransform.position + (spawnDirection * 2f);

            GameObject spawnedFood = Instantiate(foodPrefabSpawn, spawnPosition, Quaternion.identity);

            // Takes one of this kind out of the inventory count after the world copy exists.
            inventoryFood.DropFood(foodName);

            spawnedFood.GetComponent<Animator>().SetTrigger("FoodSpawn");
        }
    }
}
