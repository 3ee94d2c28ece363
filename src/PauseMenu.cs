/*
 * Switches the game between playing and paused by setting the time scale, the cursor and three UI
 * objects, and quits back to the first scene. Start copies the serialized objects into static
 * fields and finds them by name when unassigned. The static Pause, Resume, OpenControls and
 * CloseControls therefore depend on Start having run. is_paused records the current state for
 * other code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    public static bool is_paused;

    [SerializeField] public GameObject hud;
    [SerializeField] public GameObject pause_hud;
    [SerializeField] public GameObject controls_hud;

    public static GameObject HUD;
    public static GameObject pauseHUD;
    public static GameObject controlsHUD;
    /// <summary>
    /// The first instance persists across scene loads; any later one destroys itself.
    /// </summary>
    public static PauseMenu Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        HUD = hud;
        if (HUD == null) {
            HUD = GameObject.Find("HUD");
        }
        pauseHUD = pause_hud;
        if (pauseHUD == null) {
            // With no object assigned, the root of the hierarchy holding this menu is treated as
            // the pause screen.
            pauseHUD = transform.root.gameObject;
        }
        controlsHUD = controls_hud;
        if (controls_hud == null) { 
            controlsHUD = GameObject.Find("Controls");
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public static void Resume()
    {
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        HUD.SetActive(true);
        pauseHUD.SetActive(false);
        is_paused = false;
    }

    public static void OpenControls()
    {
        pauseHUD.SetActive(false);
        controlsHUD.SetActive(true);
    }

    public static void CloseControls() {
        pauseHUD.SetActive(true);
        controlsHUD.SetActive(false);
        // Leaving the controls screen also hides a child named Notice under the HUD.
        HUD.transform.Find("Notice").gameObject.SetActive(false);
    }

    public static void Pause() {
        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        HUD.SetActive(false);
        pauseHUD.SetActive(true);
        is_paused = true;
    }

    public void QuitGame() {
        // Runs on the CooldownManager: Resume hides the pause screen, which may hold this menu
        // and would stop the coroutine with it.
        CooldownManager.Instance.StartCoroutine(exit());

    }

    public IEnumerator exit()
    {
        // Resume restores a time scale of 1 first; WaitForSeconds counts scaled time, so at scale
        // 0 the one-second wait would not end.
        Resume();
        yield return new WaitForSeconds(1);

        //Reset Stuff
        CooldownManager.Instance.Reset();
        Destroy(GameObject.FindGameObjectWithTag("Player"));
        Destroy(GameObject.Find("CooldownManager"));
        Destroy(GameObject.Find("Player Save"));
        Destroy(hud);
        Destroy(this.gameObject);

        // Build index 0 is loaded after the persistent objects above are destroyed, so the new
        // scene starts without them.
        SceneManager.LoadScene(0);

    }

}
