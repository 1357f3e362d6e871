/*
 * On the player's first entry into this trigger, stops player movement, freezes time, marks the
 * gold tutorial started and has the GoldTutorial object found by name show its first panel.
 */
using UnityEngine;

public class HandleGoldTutorial : MonoBehaviour
{
    GoldTutorial _goldTutorial;

    private void Start()
    {
        _goldTutorial = GameObject.Find("GoldTutorial").GetComponent<GoldTutorial>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && !GameManager.Instance.hasStartGoldTutorial)
        {
            GameManager.Instance.hasPlayerMove = false;
            Time.timeScale = 0f;
            GameManager.Instance.hasStartGoldTutorial = true;
            _goldTutorial.GoldTutorialPanel01();
        }
    }
}
