/*
 * Lets the player cycle through serialized character prefabs and shows the chosen one's name and
 * sprite in a "Current Selection" panel. After a one-second wait it either loads the previous
 * scene, or stores the choice in PersistentData and loads the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelection : MonoBehaviour
{
    [SerializeField]
    private GameObject[] characters;

    private int idx;
    private Transform current;

    private void Awake()
    {
        current = transform.Find("Current Selection");
        update_information();
    }

    public void increment_index()
    {
        idx = (int)nfmod(idx+1, characters.Length);
        update_information();
    }
    
    public void decrement_index()
    {
        // Floored modulo keeps negative values in range: with 3 characters, idx 0 gives -1 -
        // 3*Floor(-1/3) = 2, where % would give -1.
        idx = (int)nfmod(idx-1, characters.Length);
        update_information();
    }


    private void update_information()
    {
        current.Find("Character Name").GetComponent<TextMeshProUGUI>().text = characters[idx].name;
        
        var sprite = current.Find("Character Sprite");
        // Takes the sprite from the first SpriteRenderer in the prefab's hierarchy, so every
        // prefab needs one.
        sprite.GetComponent<Image>().sprite = characters[idx].GetComponentInChildren<SpriteRenderer>().sprite;
        sprite.GetComponent<Image>().preserveAspect = true;
        sprite.GetComponent<RectTransform>().localScale = new Vector3(5, 5, 0);
    }

    private float nfmod(float a, float b)
    {
        return a - b * Mathf.Floor(a/b);
    }

    public void prev_scene()
    {
        StartCoroutine(exit_game());
    }

    public IEnumerator exit_game()
    {
        yield return new WaitForSeconds(1f);
        
        // load main menu
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex-1);
    }

    public void next_scene()
    {
        StartCoroutine(start_game());
    }

    private IEnumerator start_game()
    {
        yield return new WaitForSeconds(1f);
        
        // Stored before the load so the next scene can read the chosen prefab.
        PersistentData.active_player_object = characters[idx];
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + 1);
    }
}
