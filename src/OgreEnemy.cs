/*
 * Ogre that patrols with the shared EnemyAI logic, keeps its attack collider close to its body,
 * plays ogre clips through the sound hooks, and loses 25 health per hit until it dies, drops gold
 * and is removed.
 */
using UnityEngine;
/// <summary>
/// Ogre inherits from EnemyAI 
/// </summary>
public class OgreEnemy : EnemyAI, IDamageable
{
    private EnemyHealthBar healthBar;
    /// <summary>
    /// Current health, copied from the serialized health in Init; the bar shows it as a fraction of
    /// that value.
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
        // Runs after base.Movement, so the base offset of 0.6 is replaced in the same frame and
        // the collider ends at 0.1 either side.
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
        _soundManager.PlayEnemyAttackSound(_soundManager.ogreEnemyAttackSound);
    }

    public override void EventPlayEnemyHurtSound()
    {
        base.EventPlayEnemyHurtSound();
        _soundManager.PlayEnemyHurtSound(_soundManager.ogreEnemyHurtSound);
    }

    public override void EventStopEnemyHurtSound()
    {
        base.EventStopEnemyHurtSound(); 
        _soundManager.StopEnemyHurtSound();
    }
    #endregion

    /// <summary>
    /// Plays no hurt sound itself; the ogre hurt clip comes only through EventPlayEnemyHurtSound.
    /// </summary>
    public void Damage()
    {
        // Hits after death are ignored, so gold drops once.
        if (isDead) return;
        // With health 100, hits leave 75, 50, 25 and 0, so the fourth kills; the bar reads 0.75,
        // 0.5, 0.25, 0.
        Health -= 25f;
        enemyAnim.SetTrigger("TakeHit");
        isDamaged = true;
        enemyAnim.SetBool("InBattle", true);
        healthBar.UpdateHealth(Health, health);

        if (Health < 1f)
        {
            isDead = true;
            enemyAnim.SetTrigger("Death");
            _soundManager.PlayEnemyDeathSound(_soundManager.ogreEnemyDeathSound);
            // The 1.2-second delay keeps the object, and its death animation, alive before
            // removal.
            Destroy(this.gameObject, 1.2f);

            //Instantiating 3d gold coins to drop after killing enemy and add coins in UI count while in game
            GameObject newGold = Instantiate(goldPrefab, transform.position, Quaternion.identity);
            Gold addGold = newGold.GetComponent<Gold>();
            // Passes on the 6 to 9 gold rolled in EnemyAI.Start.
            addGold.golds = golds;            
        }
    }
}
