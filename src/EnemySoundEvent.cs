/*
 * Relays sound requests to the EnemyAI on this object or a parent, so each enemy subclass picks
 * which clip plays or stops.
 */
using UnityEngine;

public class EnemySoundEvent : MonoBehaviour
{
    private EnemyAI _enemyAI;

    private void Start()
    {
        // Only set once Start has run.
        _enemyAI = GetComponentInParent<EnemyAI>();
    }

    public void PlayAttackSound()
    {
        _enemyAI.EventPlayAttackSound();
    }

    public void StopAttackSound()
    {
        _enemyAI.EventStopAttackSound();
    }

    public void PlayEnemyHurtSound()
    {
        _enemyAI.EventPlayEnemyHurtSound();
    }

    public void StopEnemyHurtSound()
    {
        _enemyAI.EventStopEnemyHurtSound();
    }

    public void PlayEnemyDeathSound()
    {
        _enemyAI.EventPlayEnemyDeathSound();
    }

    public void StopEnemyDeathSound()
    {
        _enemyAI.EventStopEnemyDeathSound();
    }

    //For Spitter Enemy Only
    public void PlaySpewsSound()
    {
        // Among the enemies here only SpitterEnemy overrides the spew hooks; others reach the
        // empty base methods.
        _enemyAI.EventSpewsSound();
    }

    public void StopSpewsSound()
    {
        _enemyAI.EventStopSpewsSound();
    }
}
