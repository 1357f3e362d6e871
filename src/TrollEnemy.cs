/*
 * Melee enemy that runs the inherited movement and then mirrors two attack collider objects to the
 * side its sprite faces. Damage removes 25 health per hit and refreshes the health bar. Below 1
 * health it plays the death trigger and sound, drops gold carrying golds, and is destroyed 1.2
 * seconds later.
 */
using UnityEngine;

public class TrollEnemy : EnemyAI, IDamageable
{
    private EnemyHealthBar healthBar;

    [SerializeField]
    private GameObject attackCollider2; //attackCollider position

    [SerializeField]
    private GameObject attackCollider3;
    public float Health { get; set; }

    // Init properties
    public override void Init()
    {
        base.Init();
        Health = health;

        healthBar = GetComponentInChildren<EnemyHealthBar>();
    }


    public override void Movement()
    {
        // The base runs first, so the collider side follows the facing set during this frame's
        // movement.
        base.Movement();

        var collider2Position = attackCollider2.transform.localPosition;
        var collider3Position = attackCollider3.transform.localPosition;
        // Example: with flipX true the colliders sit at local x -1.09 and -0.72, otherwise at 1.09
        // and 0.72. Only x is written back, and y and z keep their values.
        if (enemySpriteRendererLook.flipX == true)
        {
            collider2Position.x = -1.09f;
            collider3Position.x = -0.72f;


        }
        else
        {
            collider2Position.x = 1.09f;
            collider3Position.x = 0.72f;
        }
        attackCollider2.transform.localPosition = collider2Position;
        attackCollider3.transform.localPosition = collider3Position;
    }


    public override void EventPlayAttackSound()
    {
        base.EventPlayAttackSound();
        _soundManager.PlayEnemyAttackSound(_soundManager.trollEnemyAttackSound);
    }
    public override void EventPlayEnemyHurtSound()
    {
        base.EventPlayEnemyHurtSound();
        _soundManager.PlayEnemyHurtSound(_soundManager.trollEnemyHurtSound);
    }
    public override void EventStopEnemyHurtSound()
    {
        base.EventStopEnemyHurtSound();
        _soundManager.StopEnemyHurtSound();
    }
    public void Damage()
    {
        // Hits after death are ignored, so death handling and the gold drop run once.
        if (isDead)
            return;

        Health -= 25f;

        enemyAnim.SetTrigger("TakeHit");

        isDamaged = true;

        enemyAnim.SetBool("InBattle", true);
        healthBar.UpdateHealth(Health, health);

        // Testing below 1 also treats fractional leftovers as dead. Starting at 100, the fourth
        // hit reaches 0.
        if (Health < 1)
        {
            isDead = true;
            enemyAnim.SetTrigger("Death");
            _soundManager.PlayEnemyDeathSound(_soundManager.trollEnemyDeathSound);

            // The delay lets the death animation play before removal, while the gold is spawned at
            // once.
            Destroy(this.gameObject, 1.2f);
            var newGold = Instantiate(goldPrefab, transform.position, Quaternion.identity);
            var addGold = newGold.GetComponent<Gold>();
            addGold.golds = golds;
        }
    }

}
