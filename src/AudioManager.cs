/*
 * Keeps one persistent object that owns an AudioSource per configured Sound, and plays, delays or
 * stops those sounds by name. Awake builds the sources from each Sound's clip and settings. Play,
 * PlayDelay and Stop look the Sound up by name, reapply its settings before acting, and log a
 * warning when no name matches.
 */
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves, so callers reach one set
    /// of sources.
    /// </summary>
    public static AudioManager instance;

    public Sound[] sounds;

    void Awake()
    {
        if (instance == null)
        { instance = this; }
        else
        {
            Destroy(gameObject);
            // Returning here keeps a duplicate from adding a second set of AudioSources.
            return;
        }

        DontDestroyOnLoad(gameObject);

        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;

            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
        }
    }

    public void Play(string name, float pitch_var = 0f)
    {
        // Array.Find returns the first Sound with a matching name, so a repeated name leaves later
        // entries unreachable; with no match it returns null.
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if (s != null) 
        {
            // Gives pitch_var 0.1 with pitch 1 a pitch between 0.9 and 1.1; the default 0 keeps
            // the configured pitch.
            float pitchVariation = UnityEngine.Random.Range(-pitch_var, pitch_var);
            s.source.volume = s.volume;
            s.source.pitch = s.pitch + pitchVariation;
            s.source.loop = s.loop;
            s.source.Play(); 
        }
        else {Debug.LogWarning("Sound: " + name + " not found."); }
    }

    public void PlayDelay(string name, float delay)
    {
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if (s != null)
        {
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
            s.source.PlayDelayed(delay);
        }
        else { Debug.LogWarning("Sound: " + name + " not found."); }
    }

    public void Stop(string name) {
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if (s != null) { s.source.Stop(); }
        else {Debug.LogWarning("Sound: " + name + " not found."); }
    }
}
