// Stand-in for Unity's built-in components that only keep state here (no rendering, no sound, no
// particles): Animator, AudioSource, AudioClip, ParticleSystem, Renderer, SpriteRenderer, Sprite,
// Grid, RuntimeAnimatorController and StateMachineBehaviour. Audio prints one line through the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip reports one second here, whereas Unity takes a clip's length from its audio
        /// data.
        /// </summary>
        public float length = 1f;
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
        public Color color = Color.white;
    }

    public class Grid : Behaviour
    {
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        private bool m_playing;

        public bool isPlaying => m_playing;

        public void Play()
        {
            m_playing = true;
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            m_playing = false;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        private bool m_playing;

        public bool isPlaying => m_playing;

        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop, whereas Unity's isPlaying turns
        /// false once a clip that does not loop has ended.
        /// </summary>
        public void Play()
        {
            m_playing = true;
            Engine.Print("[audio] play " + (clip ? clip.name : "(no clip)"));
        }

        public void PlayDelayed(float delay)
        {
            m_playing = true;
            Engine.Print("[audio] play " + (clip ? clip.name : "(no clip)") + " after " + delay.ToString("0.##") + " s");
        }

        public void Stop()
        {
            m_playing = false;
            Engine.Print("[audio] stop " + (clip ? clip.name : "(no clip)"));
        }
    }

    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(float length)
        {
            this.length = length;
        }

        public float length { get; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// Keeps parameters; on its first update it enters its one state, calling the behaviours the
    /// host gave it with state_length.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public StateMachineBehaviour[] behaviours;
        public float state_length = 1f;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private bool entered;

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// Triggers are stored but never reset, and no parameter drives a transition here, unlike
        /// Unity, where a transition that fires consumes its trigger.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;

        internal void Tick()
        {
            if (entered)
            {
                return;
            }
            entered = true;
            foreach (StateMachineBehaviour b in behaviours)
            {
                b.OnStateEnter(this, new AnimatorStateInfo(state_length), 0);
            }
        }
    }
}
