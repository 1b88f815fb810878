/*
 * Logs a message and loads the scene named MainScene when PlayGame is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartButton : MonoBehaviour
{
    public void PlayGame()
    {
        Debug.Log("StartGame pressed");
        SceneManager.LoadScene("MainScene");
    }
}
