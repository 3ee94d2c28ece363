/*
 * Holds the Inspector settings for one named clip; AudioManager creates its source and applies its
 * volume, pitch and loop to it.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public bool loop;
    public AudioClip clip;

    [HideInInspector]
    public AudioSource source;

    [Range(0f, 1f)]
    public float volume = 0.5f;
    [Range(0f, 3f)]
    public float pitch = 1f;
}
