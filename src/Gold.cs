/*
 * Coin pickup that adds its golds value to the touching player and removes itself; Hewan's
 * FinishEating sets golds on each coin it spawns.
 */
using UnityEngine;

public class Gold : MonoBehaviour
{
    public double golds;
    private void OnTriggerEnter2D(Collider2D other) 
    {
        // when player touch gold prefab, destroy it
        if(other.tag == "Player")
        {
            Player player = other.GetComponent<Player>();
            if(player != null)
            {
                player.AddGolds(golds);
                Destroy(this.gameObject);
            }
        }
    }
}
