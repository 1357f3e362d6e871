/*
 * Orc that patrols with the shared EnemyAI logic, holds its attack collider near its body, plays
 * orc clips through the sound hooks, and on its final hit plays the death sound, spawns a gold
 * coin and is destroyed after a delay.
 */
using UnityEngine;

public class OrcEnemy : EnemyAI, IDamageable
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
        // The base places the collider at 0.6 either side; this runs afterwards and narrows it to
        // 0.1 within the same frame.
        base.Movement();
        Vector2 attackColliderLocation = attackCollider.transform.localPosition;

        if (enemySpriteRendererLook.flipX == true)
        {
            attackColliderLocation.x = -0.1f;
        }
        else
        {
            attackColliderLocation.x = 0.1f;
        }

        attackCollider.transform.localPosition = attackColliderLocation;
    }

    #region Sounds
    public override void EventPlayAttackSound()
    {
        base.EventPlayAttackSound();
        _soundManager.PlayEnemyAttackSound(_soundManager.orcEnemyAttackSound);
    }

    public override void EventPlayEnemyHurtSound()
    {
        base.EventPlayEnemyHurtSound();
        _soundManager.PlayEnemyHurtSound(_soundManager.orcEnemyHurtSound);
    }

    public override void EventStopEnemyHurtSound()
    {
        base.EventStopEnemyHurtSound();
        _soundManager.StopEnemyHurtSound();
    }
    #endregion

    /// <summary>
    /// The hurt sound is left to EventPlayEnemyHurtSound; this only applies the hit.
    /// </summary>
    public void Damage()
    {
        // Guards against extra hits during the removal delay dropping more gold.
        if (isDead) return;
        // Each hit costs 25, so health 60 lasts three hits: 35, 10, then -15, which is below 1.
        Health -= 25f;
        enemyAnim.SetTrigger("TakeHit");
        isDamaged = true;
        enemyAnim.SetBool("InBattle", true);
        healthBar.UpdateHealth(Health, health);

        if (Health < 1f)
        {
            isDead = true;
            enemyAnim.SetTrigger("Death");
            _soundManager.PlayEnemyDeathSound(_soundManager.orcEnemyDeathSound);
            // Removal waits 1.2 seconds after the Death trigger.
            Destroy(this.gameObject, 1.2f);

            //Instantiating 3d gold coins to drop after killing enemy and add coins in UI count while in game
            GameObject newGold = Instantiate(goldPrefab, transform.position, Quaternion.identity);
            Gold addGold = newGold.GetComponent<Gold>();
            // Copies the random 6 to 9 gold rolled in EnemyAI.Start onto the coin.
            addGold.golds = golds;
        }
    }
}
