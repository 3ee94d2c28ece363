using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Title screen; loads the next scene in build order after a short delay.
/// </summary>
public class MainMenu : MonoBehaviour
{
    public bool start_music;

    private void Start()
    {
        if (start_music)
        {
            AudioManager.instance.Play("Main");
        }

        // Remove the level loader from this scene since it isn't needed here
        Destroy(GameObject.Find("LevelLoader"));

        // Make sure that the cursor is visible
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
    
    public void next_scene()
    {
        StartCoroutine(start_game());
    }

    private IEnumerator start_game()
    {
        // Make sure that the cursor is no longer visible
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        // The one second delay lines up with the transition before loading.
        yield return new WaitForSeconds(1f);
        
        // load next scene
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void QuitGame()
    {
        // Application.Quit does nothing in the editor; only a built player closes.
        Application.Quit();
    }
}
