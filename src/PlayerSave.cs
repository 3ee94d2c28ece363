/*
 * Holds player stats and per-element levels and experience in dictionaries on a single instance
 * kept across scene loads. Once an air level is stored, it logs that level every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSave : MonoBehaviour
{
    public static PlayerSave Instance { get; private set; }


    public Dictionary<Actor.StatType, float> mStats = new Dictionary<Actor.StatType, float>();

    public Dictionary<Actor.Element, int> mLevels = new Dictionary<Actor.Element, int>();
    public Dictionary<Actor.Element, float> mExp = new Dictionary<Actor.Element, float>();
    public Dictionary<Actor.Element, float> mExpNeeded = new Dictionary<Actor.Element, float>();
    public Dictionary<Actor.Element, float> mExpMod = new Dictionary<Actor.Element, float>();


    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            // Removes only this component from a duplicate, not its game object.
            Destroy(this);
        }
    }

    private void Update()
    {
        if (mLevels.ContainsKey(Actor.Element.AIR))
            Debug.Log("PLAYER SAVE: " + mLevels[Actor.Element.AIR]);
    }
}
