/*
 * UI sound helper that plays hover and click clips through one AudioSource, each time at a random
 * pitch within 0.15 of the source's starting pitch. With no click clip assigned, ClickSound falls
 * back to the ButtonPress sound of the AudioManager singleton.
 */
using System;
using UnityEngine;

public class ButtonSounds : MonoBehaviour
{
    public AudioSource sounds;
    public AudioClip hover;
    public AudioClip click;
    private float start_pitch;

    private void Awake()
    {
        start_pitch = sounds.pitch;
    }

    public void HoverSound()
    {
        float rand = UnityEngine.Random.Range(-0.15f, 0.15f);
        sounds.clip = hover;
        // The random offset is taken around the starting pitch, so pitch stays near it.
        sounds.pitch = start_pitch + rand;
        sounds.Play();
    }
    public void ClickSound()
    {
        if (!click)
        {
            // The fallback plays through that shared sound's own source at its configured pitch,
            // and does nothing if no sound is named ButtonPress.
            Sound selectSound = Array.Find(AudioManager.instance.sounds, sound => sound.name == "ButtonPress");
            if (selectSound != null)
            {
                float rand = UnityEngine.Random.Range(-0.15f, 0.15f);
                selectSound.source.pitch = selectSound.pitch + rand;
                selectSound.source.Play();
            }
        }
        else
        {
            float rand = UnityEngine.Random.Range(-0.15f, 0.15f);
            sounds.clip = click;
            sounds.pitch = start_pitch + rand;
            sounds.Play();
        }
    }
}
