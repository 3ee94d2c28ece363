/*
 * Offers three randomly drawn evolutions on the child options of this object. Choosing one applies
 * it to the player held by LevelGenerator, enables life drain and relocks the cursor. A second
 * later it returns to the previous scene and calls LevelGenerator's Loop.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EvolutionSelect : MonoBehaviour
{
    protected Evolution[] potential_evolutions = new Evolution[3];
    private Transform current;

    private void Awake()
    {
        current = transform;

        // Load all the evolutions
        var evolutions = Resources.LoadAll<Evolution>("Prefabs/Players/Evolutions");
        for (int i = 0; i < 3; i++)
        {
            // Draws with replacement, so the same evolution can appear more than once, and the
            // folder must hold at least one.
            potential_evolutions[i] = evolutions[Random.Range(0, evolutions.Length)];
        }

        int j = 0;
        // Fills children in order against a three-slot array, so at most three options may exist
        // under this object.
        foreach (Transform option in current)
        {
            option.Find("Evolution Name").GetComponent<TextMeshProUGUI>().text = potential_evolutions[j].evolution_name;
            option.Find("Description Container").GetChild(0).GetComponent<TextMeshProUGUI>().text = potential_evolutions[j].description;
            j++;
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void prev_scene()
    {
        StartCoroutine(exit_game());
    }

    public IEnumerator exit_game()
    {
        LevelGenerator.Instance.player_ref.GetComponent<Player>().mLifeDrainActive = true;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        yield return new WaitForSeconds(1f);
        
        // load main menu
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex-1);
        // LoadScene finishes on the following frame, so Loop runs before this scene is replaced.
        Debug.Log("Looping");
        LevelGenerator.Instance.Loop();
    }

    public void apply_evolution(int index)
    {
        potential_evolutions[index].ApplyEvolution(LevelGenerator.Instance.player_ref.GetComponent<Player>());

        prev_scene();
    }
}
