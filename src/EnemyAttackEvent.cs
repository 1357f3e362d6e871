using UnityEngine;
/// <summary>
/// This class is for the communication between parent and child objects. invokes method through intermediary class
/// Referrencing the EnemyAI class to access the Attack() method
/// </summary>
public class EnemyAttackEvent : MonoBehaviour
{
    /// <summary>
    /// Sits on a child with the Animator so animation events can reach the parent enemy's
    /// EventAttack.
    /// </summary>
    private EnemyAI _enemyAI;
    private void Start()
    {
        // Resolved in Start, so an animation event fired before Start would hit a null reference.
        _enemyAI = GetComponentInParent<EnemyAI>();
    }
    public void Attack()
    {
        _enemyAI.EventAttack();
    }
}
