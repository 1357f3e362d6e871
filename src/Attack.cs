/*
 * Calls Damage on an IDamageable trigger it touches, then ignores further contacts for 0.2 seconds
 * until the ResetDamage coroutine clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Attack : MonoBehaviour
{
    bool _canDamage = true;
    private void OnTriggerEnter2D(Collider2D other)
    {
       IDamageable hit = other.GetComponent<IDamageable>();
        if (hit != null && _canDamage == true)
        {
            hit.Damage();
            _canDamage = false;
            StartCoroutine(ResetDamage());
        }
    }

    IEnumerator ResetDamage()
    {
        yield return new WaitForSeconds(0.2f);
        _canDamage = true;
    }
}
