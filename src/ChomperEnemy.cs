using UnityEngine;
/// <summary>
/// Chomper inherits from EnemyAI 
/// </summary>
public class ChomperEnemy : EnemyAI, IDamageable
{
    private EnemyHealthBar healthBar;
    /// <summary>
    /// Calls an interface/abstraction for damageable class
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
        base.Movement();
    }

    public override void EventPlayAttackSound()
    {
        _soundManager.PlayEnemyAttackSound(_soundManager.chomperEnemyAttackSound);
    }

    /// <summary>
    /// Each hit removes a fixed 25, so an enemy with health 100 dies on the fourth hit, when Health
    /// reaches 0.
    /// </summary>
    public void Damage()
    {
        if (isDead) return;
        _soundManager.PlayEnemyHurtSound(_soundManager.chomperEnemyHurtSound);
        Health -= 25f;
        enemyAnim.SetTrigger("TakeHit");
        isDamaged = true;
        enemyAnim.SetBool("InBattle", true);
        healthBar.UpdateHealth(Health, health);

        // Below 1 rather than at or below 0 catches fractional leftovers such as 0.5 from an odd
        // starting health.
        if (Health < 1f)
        {
            isDead = true;
            enemyAnim.SetTrigger("Death");
            _soundManager.PlayEnemyDeathSound(_soundManager.chomperEnemyDeathSound);
            // A 0.4 second delay lets the death trigger and sound start before the object is
            // removed.
            Destroy(this.gameObject, 0.4f);

            //Instantiating 3d gold coins to drop after killing enemy and add coins in UI count while in game
            GameObject newGold = Instantiate(goldPrefab, transform.position, Quaternion.identity);
            // The coin carries this enemy's roll from Start, so each kill drops between 6 and 9.
            Gold addGold = newGold.GetComponent<Gold>();
            addGold.golds = golds;
            
        }
    }

}
