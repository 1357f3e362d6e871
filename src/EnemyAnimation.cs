/*
 * Thin wrapper that sets and reads enemy Animator parameters, playing an attack sound alongside
 * the attack trigger.
 */
using UnityEngine;
/// <summary>
/// Class for Enemy Animation using animator to trigger
/// </summary>
public class EnemyAnimation : MonoBehaviour
{
    public Animator enemyAnim;
    private SoundManager _soundManager;
    private void Awake()
    {
        _soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
    }

    void Start()
    {
        // Replaces any Animator assigned in the Inspector with the first found on this object or
        // its children, so triggers need Start to have run.
        enemyAnim = GetComponentInChildren<Animator>();
    }

    //Method calling using animator trigger type
    public void Idle()
    {
        enemyAnim.SetTrigger("EnemyIdle");
    }

    public void PlayIdleAnimation()
    {
        // Sets the same trigger as Idle.
        enemyAnim.SetTrigger("EnemyIdle");
    }

    public void Attack()
    {
        enemyAnim.SetTrigger("EnemyAttack");
        // Plays the chomper attack clip whatever enemy this is attached to.
        _soundManager.PlayEnemyAttackSound(_soundManager.chomperEnemyAttackSound);
    }

    public void Death()
    {
        enemyAnim.SetTrigger("Death");
    }

    //Method calling using animator bool type
    public void SetInBattle(bool inBattle)
    {
        enemyAnim.SetBool("InBattle", inBattle);
    }

    public bool GetBool(string boolName)
    {
        // Reads any bool parameter by name, such as InBattle.
        return enemyAnim.GetBool(boolName);
    }

    public void CheckIdleState()
    {
        if (enemyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            bool isInBattle = enemyAnim.GetBool("InBattle");
            {
                return;
            }
        }
    }
}
