/*
 * Second reaper variant with the same patrol, sound-hook and damage logic as ReaperEnemy but
 * playing the reaper02 clips; each hit takes 25 health, and dropping below 1 marks it dead,
 * triggers the death animation, spawns gold and schedules destruction.
 */
using UnityEngine;

public class ReaperEnemy02 : EnemyAI, IDamageable
{
    private EnemyHealthBar healthBar;
    /// <summary>
    /// Set from the serialized health in Init and lowered only by Damage.
    /// </summary>
    public float Health { get; set; }

    public override void Init()
    {
        base.Init();
        Health = health;
        healthBar = GetComponentInChildren<EnemyHealthBar>();
    }

    public override void Movement()
    {
        // Adds nothing to the shared patrol, so the attack collider keeps the base 0.6 offset.
        base.Movement();
    }

    #region Sounds
    public override void EventPlayAttackSound()
    {
        base.EventPlayAttackSound();
        _soundManager.PlayEnemyAttackSound(_soundManager.reaper02EnemyAttackSound);
    }

    public override void EventStopAttackSound()
    {
        base.EventStopAttackSound();
        _soundManager.StopEnemyAttackSound();
    }

    public override void EventPlayEnemyHurtSound()
    {
        base.EventPlayEnemyHurtSound();
        _soundManager.PlayEnemyHurtSound(_soundManager.reaper02EnemyHurtSound);
    }

    public override void EventStopEnemyHurtSound()
    {
        base.EventStopEnemyHurtSound();
        _soundManager.StopEnemyHurtSound();
    }

    public override void EventPlayEnemyDeathSound()
    {
        base.EventPlayEnemyDeathSound();
        _soundManager.PlayEnemyDeathSound(_soundManager.reaper02EnemyDeathSound);
    }

    public override void EventStopEnemyDeathSound()
    {
        base.EventStopEnemyDeathSound();
        _soundManager.StopEnemyDeathSound();
    }
    #endregion

    /// <summary>
    /// Plays neither hurt nor death sound directly; those come only through the overridden hooks.
    /// </summary>
    public void Damage()
    {
        // Later hits are ignored once dead.
        if (isDead) return;
        // A health of 30 dies on the second hit: 5, then -20.
        Health -= 25f;
        enemyAnim.SetTrigger("TakeHit");
        isDamaged = true;
        enemyAnim.SetBool("InBattle", true);
        healthBar.UpdateHealth(Health, health);

        if (Health < 1f)
        {
            isDead = true;
            enemyAnim.SetTrigger("Death");
            // The 1.2-second delay leaves time before removal.
            Destroy(this.gameObject, 1.2f);

            //Instantiating 3d gold coins to drop after killing enemy and add coins in UI count while in game
            GameObject newGold = Instantiate(goldPrefab, transform.position, Quaternion.identity);
            Gold addGold = newGold.GetComponent<Gold>();
            // The coin carries the 6 to 9 gold rolled at Start.
            addGold.golds = golds;
        }
    }
}
