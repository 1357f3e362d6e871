/*
 * Reaper that uses the base patrol unchanged and routes attack, hurt and death sounds through
 * overridden hooks, each playing or stopping the reaper clip on the shared sound manager; Damage
 * removes 25 health per hit and, once below 1, triggers death, drops gold and destroys the object.
 */
using UnityEngine;

public class ReaperEnemy : EnemyAI, IDamageable
{
    private EnemyHealthBar healthBar;
    public float Health { get; set; }

    public override void Init()
    {
        base.Init();
        Health = health;
        healthBar = GetComponentInChildren<EnemyHealthBar>();
    }

    public override void Movement()
    {
        base.Movement();
    }

    #region Sounds
    public override void EventPlayAttackSound()
    {
        base.EventPlayAttackSound();
        _soundManager.PlayEnemyAttackSound(_soundManager.reaperEnemyAttackSound);
    }

    public override void EventStopAttackSound()
    {
        base.EventStopAttackSound();
        // The stop hooks call the shared stop methods, which take no clip, unlike the play hooks.
        _soundManager.StopEnemyAttackSound();
    }

    public override void EventPlayEnemyHurtSound()
    {
        base.EventPlayEnemyHurtSound();
        _soundManager.PlayEnemyHurtSound(_soundManager.reaperEnemyHurtSound);
    }

    public override void EventStopEnemyHurtSound()
    {
        base.EventStopEnemyHurtSound(); 
        _soundManager.StopEnemyHurtSound();
    }

    public override void EventPlayEnemyDeathSound()
    {
        base.EventPlayEnemyDeathSound();
        _soundManager.PlayEnemyDeathSound(_soundManager.reaperEnemyDeathSound);
    }

    public override void EventStopEnemyDeathSound()
    {
        base.EventStopEnemyDeathSound();
        _soundManager.StopEnemyDeathSound();
    }
    #endregion

    /// <summary>
    /// Unlike the ogre and orc, no death sound is played here; the reaper death clip comes only
    /// through EventPlayEnemyDeathSound.
    /// </summary>
    public void Damage()
    {
        // Dead reapers ignore hits, so the coin spawns once.
        if (isDead) return;
        // With health 50, two hits leave 25 then 0, and the second kills.
        Health -= 25f;
        enemyAnim.SetTrigger("TakeHit");
        isDamaged = true;
        enemyAnim.SetBool("InBattle", true);
        // The bar gets current over starting health, so 25 of 50 shows half.
        healthBar.UpdateHealth(Health, health);

        if (Health < 1f)
        {
            isDead = true;
            enemyAnim.SetTrigger("Death");
            // Destroyed 1.2 seconds later, after the coin below is spawned.
            Destroy(this.gameObject, 1.2f);

            //Instantiating 3d gold coins to drop after killing enemy and add coins in UI count while in game
            GameObject newGold = Instantiate(goldPrefab, transform.position, Quaternion.identity);
            Gold addGold = newGold.GetComponent<Gold>();
            addGold.golds = golds;
        }
    }
}
