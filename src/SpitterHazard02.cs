/*
 * Projectile that reads flipX from the first object tagged SpriteEnemySpitter02 once at spawn to
 * pick left or right, moves at 2 units per second, and is destroyed after 3 seconds.
 */
using UnityEngine;

public class SpitterHazard02 : MonoBehaviour
{
    /// <summary>
    /// Start overwrites this from the tag lookup, so an Inspector value is not kept.
    /// </summary>
    public GameObject spriteEnemySpitter;
    private bool isFacingLeft;
    private void Start()
    {
        spriteEnemySpitter = GameObject.FindGameObjectWithTag("SpriteEnemySpitter02");
        isFacingLeft = spriteEnemySpitter.GetComponent<SpriteRenderer>().flipX;
        Destroy(this.gameObject,3f);
    }

    void Update()
    {
        float speed = 2f;

        Vector3 direction;

        if (isFacingLeft)
        {
            direction = Vector3.left;
        }
        else
        {
            direction = Vector3.right;
        }

        transform.Translate(direction * speed * Time.deltaTime);
    }


    /// <summary>
    /// Damage is called on each entry of a Player-tagged IDamageable, and the projectile is not
    /// removed on hit.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            var player = other.GetComponent<IDamageable>();

            if(player != null)
            {
                player.Damage();
            }
        }
    }
}
