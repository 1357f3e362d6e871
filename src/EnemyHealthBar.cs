using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Class for Enemy Health
/// </summary>
public class EnemyHealthBar : MonoBehaviour
{
    [SerializeField] private Slider healthSlider;

    /// <summary>
    /// Expects a slider ranged 0 to 1; health 50 of 100 gives 0.5. A max of zero yields infinity or
    /// NaN.
    /// </summary>
    public void UpdateHealth(float currentHealth, float maxHealth)
    {
        healthSlider.value = currentHealth / maxHealth;
    }
}
