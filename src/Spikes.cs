/*
 * Kills a colliding object tagged Player through its Player component, ignoring anything without
 * one.
 */
using UnityEngine;

public class Spikes : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            Player _player = other.gameObject.GetComponent<Player>();
            if (_player!=null)
            {
                _player.DeadBySpike();
            }
        }
    }
}
