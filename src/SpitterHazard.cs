/*
 * Projectile that reads flipX from the first object tagged SpriteEnemySpitter once at spawn to
 * pick left or right, moves at 2 units per second, and removes itself after 3 seconds. Touching a
 * Player-tagged collider that has an IDamageable calls Damage on it, and the projectile keeps
 * flying afterwards.
 */
using UnityEngine;

public class SpitterHazard : MonoBehaviour
{
    private GameObject spriteEnemySpitter;
    private bool isFacingLeft;
    private void Start()
    {
        spriteEnemySpitter = GameObject.FindGameObjectWithTag("SpriteEnemySpitter");
        Destroy(this.gameObject,3f);
        isFacingLeft = spriteEnemySpitter.GetComponent<SpriteRenderer>().flipX;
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
