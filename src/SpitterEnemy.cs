using UnityEngine;
/// <summary>
/// Spitter inherits from EnemyAI 
/// </summary>
public class SpitterEnemy : EnemyAI, IDamageable
{
    /// <summary>
    /// Instantiated at this enemy's position each time the attack animation event fires.
    /// </summary>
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
    /// Empty so the enemy stays in place; Update still calls this while not idle.
    /// </summary>
    public override void Movement()
    {
        //This enemy doesn't have movement but still inherit from parent class EnemyAI base class for communication with other enemy subclasses such as damage, death, and hit
    }

    /// <summary>
    /// The spawned hazard is not tracked here; its own script handles its lifetime.
    /// </summary>
    public override void EventAttack()
    {
        Instantiate(spitterHazardPrefab, transform.position, Quaternion.identity);
    }

    #region Sounds
    public override void EventPlayAttackSound()
    {
        base.EventPlayAttackSound();
        _soundManager.PlaySpitterEnemyAttackSound();
    }

    public override void EventStopAttackSound()
    {
        _soundManager.StopSpitterEnemyAttackSound();
    }

    public override void EventSpewsSound()
    {
        base.EventSpewsSound();
        _soundManager.PlaySpitterEnemySpewsSound();
    }

    public override void EventStopSpewsSound()
    {
        base.EventStopSpewsSound();
        _soundManager.StopSpitterEnemySpewsSound();        
    }
    #endregion

    /// <summary>
    /// Unlike the others no TakeHit trigger or InBattle flag is set, so a hit does not change this
    /// enemy's animation until death.
    /// </summary>
    public void Damage()
    {
        if (isDead) return;
        _soundManager.PlayEnemyHurtSound(_soundManager.spitterEnemyHurtSound);
        Health -= 25f;
        healthBar.UpdateHealth(Health, health);

        // Below 1 counts as dead; health 100 dies on the fourth hit.
        if (Health < 1f)
        {
            isDead = true;
            enemyAnim.SetTrigger("Death");
            _soundManager.PlayEnemyDeathSound(_soundManager.spitterEnemyDeathSound);
            // A short 0.4 second delay, matching the chomper.
            Destroy(this.gameObject, 0.4f);

            //Instantiating 3d gold coins to drop after killing enemy and add coins in UI count while in game
            GameObject newGold = Instantiate(goldPrefab, transform.position, Quaternion.identity);
            // The coin carries this enemy's 6 to 9 gold roll.
            Gold addGold = newGold.GetComponent<Gold>();
            addGold.golds = golds;
        }
    }

}
