using UnityEngine;

/// <summary>
/// HandleHurt
/// 
/// This class handles the Hurt Tutorial gameobject collision. 
/// When the player collides with the gameobject hurtTutorial in particularity, it triggers the hurtTutorial and fire the panel1 of the hurttutorial
/// </summary>

public class HandleHurt : MonoBehaviour
{
    HurtTutorial hurtTutorial;
    /// <summary>
    /// This allows a single hit per instance, alongside the hasGetHurtTutorial flag.
    /// </summary>
    bool _canDamage = true;

    void Start()
    {
        hurtTutorial = GetComponentInParent<HurtTutorial>();
    } //get Gameobject parent component Hurt tutorials by this component.

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player") && GameManager.Instance.hasStartHurtTutorial && !GameManager.Instance.hasGetHurtTutorial)
        {
            IDamageable idamageable = other.gameObject.GetComponent<IDamageable>();

            if (idamageable != null && _canDamage)
            {
                GameManager.Instance.hasPlayerMove = false;
                // The game freezes before ActivePanel01, which switches the background animator to
                // unscaled time so it can keep animating.
                Time.timeScale = 0f;
                GameManager.Instance.hasGetHurtTutorial = true;
                idamageable.Damage();
                _canDamage = false;
                hurtTutorial.ActivePanel01();
            }
        }
    }
}
