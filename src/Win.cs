/*
 * Entering this trigger as Player loads WinScene, and MainMenuButton loads the MainMenu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Win : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other) {
        if(other.CompareTag("Player")) {
            SceneManager.LoadScene("WinScene");
        }
    }

    public void MainMenuButton() {
        SceneManager.LoadScene("MainMenu");
    }
}
