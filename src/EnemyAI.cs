/*
 * Shared behaviour for every enemy subclass: patrol between two points, stop and fight when the
 * player is close, face the player, and mirror the attack collider to match. Start finds the sound
 * manager, rolls the gold reward, then calls Init, which subclasses extend to set their health and
 * health bar. Update runs Movement each frame unless the Animator is in Idle outside battle or the
 * enemy is dead. The empty Event methods are hooks that subclasses override for their own sounds
 * or attacks.
 */
using UnityEngine;

/// <summary>
/// This is the base class and defines the general behaviors of enemy A.I.
/// Serves as basis and is inherited by the derived class and contains the virtual, not-implemented methods.
/// Abstraction is applied here.
/// </summary>

public abstract class EnemyAI : MonoBehaviour
{
    /// <summary>
    /// Starting and maximum health; subclasses copy it into Health in Init and divide by it for the
    /// health bar.
    /// </summary>
    [SerializeField] protected float health;
    [SerializeField] protected float speed;
    public GameObject goldPrefab;
    public float _randomGold;
    /// <summary>
    /// Gold handed to the dropped coin; Start replaces the serialized value with the random roll.
    /// </summary>
    [SerializeField] protected float golds;
    [SerializeField] protected Transform pointA;
    [SerializeField] protected Transform pointB;
    [SerializeField] protected GameObject attackCollider;
    /// <summary>
    /// Patrol point being walked to; Movement swaps it between pointA and pointB on arrival.
    /// </summary>
    protected Vector3 currentTarget;
    protected Animator enemyAnim;
    protected SpriteRenderer enemySpriteRendererLook;
    /// <summary>
    /// While true the enemy holds position instead of patrolling; hits and the player coming within
    /// 1 unit set it, and it is cleared beyond 2 units or when the player dies.
    /// </summary>
    protected bool isDamaged;
    protected bool isDead;
    protected Player player;
    protected SoundManager _soundManager;

    public virtual void Init()
    {
        enemyAnim = GetComponentInChildren<Animator>();
        enemySpriteRendererLook = GetComponentInChildren<SpriteRenderer>();
        // Needs an object tagged Player that carries a Player component in the scene.
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        
    }

    public virtual void Start()
    {
        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
        // The int overload excludes the upper bound, so the roll is 6 to 9.
        _randomGold = Random.Range(6, 10);
        golds = _randomGold;
        // Init runs here so enemyAnim and player are set before the first Update.
        Init();
    }

    public virtual void Update()
    {
        // Arriving at a patrol point fires EnemyIdle, so the enemy waits here until the Animator
        // leaves Idle, unless it is in battle.
        if (enemyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle") && !enemyAnim.GetBool("InBattle"))
        {
            return;
        }

        if (!isDead)
        {
            Movement();
        }
    }

    public virtual void Movement()
    {
        // Faces left while heading to pointA and right otherwise; the battle check further down
        // can override this.
        if (currentTarget == pointA.position)
        {
            enemySpriteRendererLook.flipX = true;
        } else
        {
            enemySpriteRendererLook.flipX = false;
        }

        // Equality holds because MoveTowards lands exactly on the target once it is within one
        // step.
        if (transform.position == pointA.position)
        {
            currentTarget = pointB.position;
            enemyAnim.SetTrigger("EnemyIdle");

        } else if (transform.position == pointB.position)
        {
            currentTarget = pointA.position;
            enemyAnim.SetTrigger("EnemyIdle");
        }

        if (!isDamaged)
        {
            transform.position = Vector2.MoveTowards(transform.position, currentTarget, speed * Time.deltaTime);
        }

        // Between 1 and 2 units neither branch runs, so battle state carries over: an enemy that
        // engaged at 0.8 stays engaged at 1.5 and only resumes patrolling past 2.
        float distance = Vector2.Distance(transform.localPosition, player.transform.localPosition);

        if (distance > 2f)
        {
            isDamaged = false;
            enemyAnim.SetBool("InBattle", false);
        }
        
        if (distance < 1f)
        {
            isDamaged = true;
            enemyAnim.SetBool("InBattle", true);
            enemyAnim.SetTrigger("EnemyIdle");
        }

        // Checked after the distance tests so a dead player ends battle even at close range.
        if (player.IsDead)
        {
            isDamaged = false;
            enemyAnim.SetBool("InBattle", false);
        }        

        //look and face at player indicator
        Vector2 direction = player.transform.localPosition - transform.localPosition;

        // In battle the sprite turns toward the player; direction.x of exactly 0 keeps the
        // previous facing.
        if (direction.x > 0 && enemyAnim.GetBool("InBattle"))
        {
            enemySpriteRendererLook.flipX = false;
        } else if (direction.x < 0 && enemyAnim.GetBool("InBattle"))
        {
            enemySpriteRendererLook.flipX = true;
        }

        //to adjust the attack position depend on the facing of sprite/ps sprite flip
        Vector2 attackColliderLocation = attackCollider.transform.localPosition;

        // Puts the attack collider 0.6 units on the side the sprite faces; subclasses may move it
        // again after calling base.
        if (enemySpriteRendererLook.flipX == true)
        {
            attackColliderLocation.x = -0.6f;
        } else
        {
            attackColliderLocation.x = 0.6f;
        }

        attackCollider.transform.localPosition = attackColliderLocation;
    }

    #region Event And Sound
    /// <summary>
    /// Empty hooks that subclasses override; EnemyAttackEvent and EnemySoundEvent forward their
    /// calls to these.
    /// </summary>
    public virtual void EventAttack()
    {

    }

    public virtual void EventPlayAttackSound()
    {

    }

    public virtual void EventStopAttackSound()
    {

    }

    public virtual void EventPlayEnemyHurtSound()
    {

    }

    public virtual void EventStopEnemyHurtSound()
    {

    }

    public virtual void EventPlayEnemyDeathSound()
    {

    }

    public virtual void EventStopEnemyDeathSound()
    {

    }

    //For Spitter Enemy Only
    public virtual void EventSpewsSound()
    {

    }

    public virtual void EventStopSpewsSound()
    {

    }

    #endregion
}
