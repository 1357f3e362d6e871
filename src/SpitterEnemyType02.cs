/*
 * Patrolling ranged enemy that walks between pointA and pointB, halts and enters battle state when
 * the player is within 2 units, and spawns a hazard when its attack event fires. Init copies the
 * inherited health into Health, and each Damage call removes 25 and refreshes the health bar. On
 * death it plays the death trigger and sound, drops gold carrying its golds value, and is
 * destroyed 0.4 seconds later. Sound events call the base handler first, then play or stop this
 * enemy's clips.
 */
using UnityEngine;

public class SpitterEnemyType02:EnemyAI, IDamageable
{
     public GameObject spitterHazardPrefab;
     private EnemyHealthBar healthBar;
     public float Health { get; set; }

    public override void Init()
    {
        base.Init();
        Health = health;

        healthBar = GetComponentInChildren<EnemyHealthBar>();
    }
   
    /// <summary>
    /// Replaces the base movement. It uses Time.deltaTime, so it is meant to run once per frame.
    /// </summary>
    public override void Movement()
    {
        // Faces left while heading to pointA. The battle facing at the end can override this in
        // the same call.
        if (currentTarget == pointA.position)
        {
            enemySpriteRendererLook.flipX = true;
        }
        else
        {
            enemySpriteRendererLook.flipX = false;
        }

        //move the enemy from the pointA and B in loop 
        if (transform.position == pointA.position)
        {
            // Exact position equality works because MoveTowards lands exactly on the target once
            // it is within one step.
            currentTarget = pointB.position;
            enemyAnim.SetTrigger("EnemyIdle");
        }
        else if (transform.position == pointB.position)
        {
            currentTarget = pointA.position;
            enemyAnim.SetTrigger("EnemyIdle");
        }

        // isDamaged doubles as a halt flag: it is set while hit and whenever the player is close.
        if (!isDamaged)
        {
            //move new position each frame to the target destination
            transform.position = Vector3.MoveTowards(transform.position, currentTarget, speed * Time.deltaTime);
        }

        // calculate distance from player and set current state on distance
        float enemyDistance = Vector3.Distance(transform.localPosition, player.transform.localPosition);

        // Example: at distance 2.5 battle is off and patrolling resumes, while at 1.5 it halts in
        // battle. At exactly 2 neither branch runs and the previous state stays.
        if (enemyDistance > 2)
        {
            isDamaged = false;

            enemyAnim.SetBool("InBattle", false);
        }

        if (enemyDistance < 2)
        {
            isDamaged = true;

            enemyAnim.SetBool("InBattle", true);
            enemyAnim.SetTrigger("EnemyIdle");
        }


        // calculate the local postion of the target
        Vector3 direction = player.transform.localPosition - transform.localPosition;

        // In battle the sprite turns toward the player by the sign of the x offset; an offset of 0
        // keeps the current flip.
        if (direction.x > 0 && enemyAnim.GetBool("InBattle"))
        {
            enemySpriteRendererLook.flipX = false;
        }
        else if (direction.x < 0 && enemyAnim.GetBool("InBattle"))
        {
            enemySpriteRendererLook.flipX = true;
        }
    }

    /// <summary>
    /// Attack animation event: the hazard appears at the enemy's own position with no rotation, and
    /// the prefab moves itself.
    /// </summary>
    public override void EventAttack()
    {
        Instantiate(spitterHazardPrefab, transform.position, Quaternion.identity);
    }
    public override void EventPlayAttackSound()
    {
        base.EventPlayAttackSound();
        _soundManager.PlayEnemyAttackSound(_soundManager.spitterEnemyAttackSoundClip);
    }
    public override void EventStopAttackSound()
    {
        base.EventStopAttackSound();
        _soundManager.StopEnemyAttackSound();
    }
    public override void EventSpewsSound()
    {
        base.EventSpewsSound();
        _soundManager.PlayEnemyAttackSound(_soundManager.spitterEnemySpewsSoundClip);
    }
    public override void EventStopSpewsSound()
    {
        base.EventStopSpewsSound();
        _soundManager.StopEnemyAttackSound();
    }
    public void Damage()
    {
        // Hits after death are ignored, so death handling and the gold drop happen once.
        if (isDead)
            return;

        _soundManager.PlayEnemyHurtSound(_soundManager.spitterEnemyHurtSound);

        // Example: starting at 100, four hits give 75, 50, 25 and 0, and the fourth one kills.
        Health -= 25f;

        enemyAnim.SetTrigger("TakeHit");

        isDamaged = true;

        enemyAnim.SetBool("InBattle", true);
        healthBar.UpdateHealth(Health, health);

        // Testing below 1 also treats fractional leftovers such as 0.5 as dead.
        if (Health < 1)
        {
            isDead = true;
            enemyAnim.SetTrigger("Death");
            _soundManager.PlayEnemyDeathSound(_soundManager.spitterEnemyDeathSound);
            // The delay lets the death animation start, while the gold drop is spawned
            // immediately.
            Destroy(this.gameObject, 0.4f);
            var newGold = Instantiate(goldPrefab, transform.position, Quaternion.identity);
            var addGold = newGold.GetComponent<Gold>();
            addGold.golds = golds;
        }
    }

}
