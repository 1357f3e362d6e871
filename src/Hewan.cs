using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for animals that pace between pointA and pointB, stop to eat Food-tagged objects, and drop
/// a coin afterwards.
/// </summary>
public abstract class Hewan : MonoBehaviour
{
    [SerializeField]
    protected float speed;
    
    [SerializeField]
    protected Transform pointA, pointB;
    
    /// <summary>
    /// Starts as Vector3.zero, so the first leg heads toward the world origin unless the animal
    /// begins exactly on pointA or pointB.
    /// </summary>
    protected Vector3 currentTarget;

    protected Animator hewanAnim;
    protected SpriteRenderer hewanSpriteRendererLook;

    public bool isEating; 

    public bool canMove = true;
    public GameObject goldPrefab;
    public float golds = 10;

    [SerializeField]
    protected MusicManager musicManager;

    [SerializeField]
    protected SoundManager soundManager;

    public virtual void Init() 
    {
        // anim = move hewan
        hewanAnim = GetComponentInChildren<Animator>();
        hewanSpriteRendererLook = GetComponentInChildren<SpriteRenderer>();

        musicManager.GetComponent<MusicManager>();
        soundManager.GetComponent<SoundManager>();
    }
    // Start is called before the first frame update
    public virtual void Start()
    {
        Init();
    }

    // Update is called once per frame
    public virtual void Update()
    {

        // Skips movement while layer 0 is in the Idle state and IsWalking is still true.
        if (hewanAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle") && hewanAnim.GetBool("IsWalking"))
        {
            // Hewan is idle, do nothing
            return;
        }

        Movement();
    }



    public virtual void Movement() // virtual for polymorphism, can be override, dynamic binding
    {
        // for idle animation
        if (currentTarget == pointA.position)
        {
            // flip the sprite
            hewanSpriteRendererLook.flipX = true;
        }
        else
        {
            hewanSpriteRendererLook.flipX = false;
        }

        // Hewan will move from pointA to pointB and pointB to pointA
        if (transform.position == pointA.position)
        {
            currentTarget = pointB.position;
            hewanAnim.SetTrigger("HewanIdle");
        }else if (transform.position == pointB.position)
        {
            currentTarget = pointA.position;
            hewanAnim.SetTrigger("HewanIdle");
        }
        if (canMove == true)
        {
            // MoveTowards never overshoots, so the animal lands on the target and the approximate
            // Vector3 == above detects arrival. Writing a Vector2 sets z to 0, so pointA and
            // pointB need z 0 or arrival never matches.
            transform.position = Vector2.MoveTowards(transform.position, currentTarget, speed * Time.deltaTime);
        }
    }

    // OnTriggerEnter2D is called when the Collider other enters the trigger.
    public virtual void OnTriggerEnter2D(Collider2D other) // virtual for polymorphism, can be override, dynamic binding
    {
        // Food that touches while the animal is already eating is ignored and not destroyed.
        if (other.tag == "Food" && !isEating)
        {
            Rigidbody2D rigidbody2D = other.GetComponent<Rigidbody2D>();
            if (rigidbody2D != null)
            {
                // `Destroy()` is used to destroy the food object, with a delay of 2 seconds
                Eating();
                // The food is removed after 2 seconds, matching the eating time.
                Destroy(rigidbody2D.gameObject, 2f);

            }
        }
    }

    // eating() is called when the hewan is eating, 
    //  this method handles the hewan's eating behavior and spawns gold - call in OnTriggerEnter2
    public virtual void Eating()
    {
        if (!isEating)
        {
            isEating = true;
            canMove = false;

            // hewan have eating animation
            hewanAnim.SetTrigger("HewanIdle");
            hewanAnim.SetBool("IsWalking", false);
            hewanAnim.SetTrigger("HewanEat");

            // Start coroutine for reset movement after 2 seconds etc
            StartCoroutine(FinishEating());

        }
    }

    // FinishEating() is called after the hewan is done eating
    private IEnumerator FinishEating()
    {
        yield return new WaitForSeconds(2f);

        // Hewan back to movement and ready to eat again
        isEating = false;
        hewanAnim.SetTrigger("HewanIdle");
        hewanAnim.SetBool("IsWalking", true);
        canMove = true;

        // spawn Gold (coin) on top of the hewan
        Vector2 goldOffsetPosition = new Vector2(this.transform.position.x, this.transform.position.y + 0.5f);

        // goldPrefab must carry a Gold component. The coin appears 0.5 units above the animal and
        // is worth golds, for example 10.
        GameObject goldObject = Instantiate(goldPrefab, goldOffsetPosition, Quaternion.identity);

        Gold gold = goldObject.GetComponent<Gold>();
        gold.golds = golds;
    }
}
