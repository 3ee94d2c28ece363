/*
 * Keeps one persistent death overlay that swaps the gameplay HUD for a death HUD and pauses the
 * game. From there it either resumes and rerolls the level, or shows a gate, tears down the
 * persistent gameplay objects and loads scene 0 after one second. The HUD references live in
 * static fields set in Start, taken from the serialized fields or found by name. ShowScreen,
 * PlayAgain and QuitGame all rely on Start having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeathScreen : MonoBehaviour
{
	[SerializeField]
    public GameObject hud;
    [SerializeField]
    public GameObject dead_hud;

    private static GameObject HUD;
    private static GameObject deadHUD;

     //static reference to the game overlay
    public static DeathScreen Instance { get; private set;} 

    private void Awake()
    {
        // The first instance survives scene loads, and later ones destroy themselves.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            return;
        }
        Destroy(gameObject);
        return;
    }

    private void Start () 
    {
        HUD = hud;
        if (HUD == null) {
            // we're starting at a scene where player exists, so we need to find these objects
            HUD = GameObject.Find("HUD");
        }

        deadHUD = dead_hud;
        if (deadHUD == null) {
            deadHUD = GameObject.Find("deadHUD");
        }
        

    }

    public void ShowScreen()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        AudioManager.instance.Stop("Main");
        AudioManager.instance.Play("DeathMusic");
        // A time scale of 0 freezes scaled-time updates and physics until PlayAgain or QuitGame
        // sets it back to 1.
        Time.timeScale = 0f;

        HUD.SetActive(false);
        deadHUD.SetActive(true);
    }
    
    public void PlayAgain()
    {
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        HUD.SetActive(true);
        deadHUD.SetActive(false);
        AudioManager.instance.Stop("DeathMusic");
        AudioManager.instance.Play("Main");

        Destroy(GameObject.FindGameObjectWithTag("Player"));
        LevelGenerator.Instance.player_reset = true;
        if (LevelGenerator.Instance.CanBeRerolled())
        {
            LevelGenerator.Instance.Reroll();
        }
        else
        {
            Debug.Log("Cannot yet reroll.");
        }
    }

    public void QuitGame()
    {
        // Must come before the coroutine starts, because WaitForSeconds uses scaled time and would
        // never finish at a time scale of 0.
        Time.timeScale = 1f;
        HUD.transform.Find("Gate").gameObject.SetActive(true);
        AudioManager.instance.Stop("DeathMusic");

        StartCoroutine(exit());
    }

    public IEnumerator exit()
    {
        yield return new WaitForSeconds(1f);
        deadHUD.SetActive(false);
        CooldownManager.Instance.Reset();
        Destroy(GameObject.FindGameObjectWithTag("Player"));
        Destroy(GameObject.Find("CooldownManager"));
        Destroy(GameObject.Find("Player Save"));
        Destroy(hud);
        Destroy(gameObject);
        SceneManager.LoadScene(0);
    }

}
