/*
 * Base component for game characters, holding a table of current stats, the status effects acting
 * on it and the on-hit effects it hands to others. ApplyEffect stores an effect and builds scaled
 * on-hit copies, and each Update HandleEffects ages effects and writes their stat changes. The
 * RemoveEffect coroutine strips expired or removed effects and undoes their changes through
 * RevertEffects. ApplyDamage applies incoming on-hit effects before lowering lifeforce.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class Actor : MonoBehaviour, IEffectable
{
    public enum Element { DEFAULT, AIR, EARTH, FIRE, WATER };
    public enum StatType
    {
        LIFEFORCE,
        DAMAGE,
        SPEED,
        KNOCKBACK_POWER,
        KNOCKBACK_RESISTANCE,
        ATTACK_SPEED,
        ATTACK_RANGE,
        LIFE_DRAIN,
        PIERCING,
        RESOURCE
    }

    protected Animator anim = null;
    protected Rigidbody2D mRigidBody = null;

    public List<StatusEffect> effect_data = new List<StatusEffect>();
    public List<StatusEffect> on_hit = new List<StatusEffect>();

    [SerializeField] protected float baseLifeForce = 0.0f;
    [SerializeField] protected float baseDamage = 0.0f;
    [SerializeField] protected float baseSpeed = 0.0f;
    [SerializeField] protected float baseKnockBackResistance = 0.0f;
    [SerializeField] protected float baseKnockBackPower = 0.0f;

    protected Vector2 mCCVector = Vector2.zero, mMovement = new Vector2(0, 0);
    /// <summary>
    /// Awake adds five keys. Effect code skips stats missing from the table through ContainsKey
    /// checks, while GetDamage, GetKBPower, ApplyDamage and on-hit scaling index it directly and
    /// need their keys present.
    /// </summary>
    protected Dictionary<StatType, float> mStats = new Dictionary<StatType, float>();
    protected float mCCTimer = 0.5f;
    protected float timeSinceLastTick = 0.0f;
    public bool is_invincible;

    [SerializeField] protected Sound[] sounds = null;
   

    protected virtual void Awake()
    {
        mStats.Add(StatType.LIFEFORCE, baseLifeForce);
        mStats.Add(StatType.DAMAGE, baseDamage);
        mStats.Add(StatType.SPEED, baseSpeed);
        mStats.Add(StatType.KNOCKBACK_POWER, baseKnockBackPower);
        mStats.Add(StatType.KNOCKBACK_RESISTANCE, baseKnockBackResistance);
        

        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
        }
    }
   
    protected virtual void Update()
    {
        // On-hit copies destroyed elsewhere compare equal to null under Unity's object equality,
        // so this rebuild drops them.
        on_hit = on_hit.Where(item => item != null).ToList();
        if (effect_data.Count != 0)
        {
            HandleEffects();
        }

    }

    public virtual float GetDamage()
    {
        return mStats[StatType.DAMAGE];
    }

    public void ApplyEffect(StatusEffect effect)
    {
        // The effect object itself is stored rather than a copy, so its timers and hasBeenApplied
        // flag live on that object.
        effect_data.Add(effect);
        if (effect.EffectParticles)
        {
            GameObject.Instantiate(effect.EffectParticles, this.transform);
            
        }
        if(effect.on_hit_effects.Length != 0)
        {
            foreach(StatusEffect item in effect.on_hit_effects)
            {
                // Each template is instantiated so the scaling below changes a new object instead
                // of the asset, and the copy takes its parent as partner and shares its lifetime.
                StatusEffect temp = GameObject.Instantiate(item);
                temp.partner = effect;
                temp.Lifetime = effect.Lifetime;

                foreach(StatType type in temp.on_hit_data_application)
                {
                    // Each listed entry is multiplied by this actor's requested stat: a LIFEFORCE
                    // entry of -0.1 with DAMAGE requested, on an actor with 20 damage, becomes -2.
                    temp.stat_updates[type] = temp.stat_updates[type] * mStats[temp.on_hit_data_request];
                }

                // Copies go to on_hit rather than effect_data, so they change no stat of this
                // actor.
                on_hit.Add(temp);
            }
        }

      
    }


    /// <summary>
    /// Takes back the values FLAT and OVER_TIME effects added; for MUL effects the stored values
    /// hold the lost difference and are added back, e.g. 10 multiplied by 0.5 stores 5 and
    /// restores 10.
    /// </summary>
    protected virtual IEnumerator RevertEffects(StatusEffect e)
    {
        
        foreach (KeyValuePair<StatType, float> item in e.stat_updates)
        {
            if (mStats.ContainsKey(item.Key))
            {
                bool added = e.mType == StatusEffect.EffectType.FLAT || e.mType == StatusEffect.EffectType.OVER_TIME;
                mStats[item.Key] += added ? -item.Value : item.Value;
            }
        }

        yield return null;
    }

    public IEnumerator RemoveEffect(StatusEffect effect)
    {
        // HandleEffects starts this coroutine inside its foreach over effect_data, and code before
        // the first yield runs at once, so the wait keeps the list unchanged during that loop.
        yield return new WaitForEndOfFrame();

        // All effects sharing the name are gathered after the wait, so every stack goes when one
        // expires, and a stack another removal has already taken is not reverted again.
        List<StatusEffect> temp_list = effect_data.FindAll(x => x.effect_name == effect.effect_name);
        

        Transform temp = null;

        if (effect.EffectParticles)
        {
            temp = transform.Find(effect.EffectParticles.name + "(Clone)");
        }

        if (temp)
        {
            
            Destroy(temp.gameObject);
        }

      

        foreach (StatusEffect item in temp_list)
        {
            effect_data.Remove(item);

            if (item.imageRef != null)
            {
                Destroy(item.imageRef);
            }
           

            // Effects flagged isOnHit keep their stat changes on this actor and destroy their
            // partner along with themselves; all others are undone through RevertEffects.
            if (!item.isOnHit)
            {
                StartCoroutine(RevertEffects(item));
               
            }
            else if(item.partner != null && item.isOnHit)
            {
                Destroy(item.partner);
            }

            Destroy(item);
        }
    }

    /// <summary>
    /// Unlike the coroutine overload, this removes the matching effects at once, with no wait, no
    /// stat reversal and no particle cleanup.
    /// </summary>
    public void RemoveEffect(string effect)
    {
        List<StatusEffect> temp_list = effect_data.FindAll(x => x.effect_name == effect);
        foreach (StatusEffect item in temp_list)
        {
            effect_data.Remove(item);
            Destroy(item);
        }
    }


    protected virtual void HandleEffects()
    {
        effect_data = effect_data.Where(item => item != null).ToList();

        foreach (StatusEffect item in effect_data)
        {
            // Infinite effects never age. Once another reaches its Lifetime, removal is only
            // scheduled, so the effect still takes part in the application pass below this frame.
            if (!item.isInfinite)
            {
                item.currentLifetime += Time.deltaTime;
                if (item.currentLifetime >= item.Lifetime)
                {
                    StartCoroutine(RemoveEffect(item));
                }
            }

        }

        foreach (StatusEffect item in effect_data)
        {
            if(item.mType == StatusEffect.EffectType.FLAT && !item.hasBeenApplied)
            {
                foreach (KeyValuePair<StatType, float> keyPair in item.stat_updates)
                {
                    if (mStats.ContainsKey(keyPair.Key))
                    {
                        mStats[keyPair.Key] += keyPair.Value;
                    }
                }

                item.hasBeenApplied = true;

            }
            
            else if (item.mType == StatusEffect.EffectType.OVER_TIME)
            {
                // OVER_TIME adds its values each time tickTime reaches tickRate, then restarts
                // from zero and drops any overshoot: tickRate 1 and LIFEFORCE -2 over a Lifetime
                // of 3 give about three ticks, -6 in all.
                item.tickTime += Time.deltaTime;
                if (item.tickTime >= item.tickRate)
                {
                    foreach (KeyValuePair<StatType, float> keyPair in item.stat_updates)
                    {
                        if (mStats.ContainsKey(keyPair.Key))
                        {
                            mStats[keyPair.Key] += keyPair.Value;
                        }
                    }

                    item.tickTime = 0.0f;
                }

               
            }
            else if(item.mType == StatusEffect.EffectType.BASE_MUL && !item.hasBeenApplied)
            {
                
                item.hasBeenApplied = true;
            }
            else if(item.mType == StatusEffect.EffectType.MUL && !item.hasBeenApplied)
            {
                // The lost amounts are gathered in a separate list because writing to stat_updates
                // while enumerating it would throw.
                List<KeyValuePair<StatType, float>> temp = new List<KeyValuePair<StatType, float>>();

                foreach (KeyValuePair<StatType, float> keyPair in item.stat_updates)
                {
                    // A zero factor is skipped rather than zeroing the stat. A factor of 1.5 on 10
                    // gives 15 and stores -5, which revert adds back to reach 10.
                    if (keyPair.Value != 0 && mStats.ContainsKey(keyPair.Key))
                    {
                        float initial = mStats[keyPair.Key];
                        mStats[keyPair.Key] *= keyPair.Value;
                        temp.Add(new KeyValuePair<StatType, float>(keyPair.Key, initial - mStats[keyPair.Key]));
                    }
                }
                foreach (KeyValuePair<StatType, float> item2 in temp)
                {
                    if (item.stat_updates.ContainsKey(item2.Key))
                    {
                        item.stat_updates[item2.Key] = item2.Value;
                    }
                }

                item.hasBeenApplied = true;
            }
        }
    }


    public virtual void ApplyDamage(float dmg, List<StatusEffect> on_hit = null)
    {
        if(on_hit != null && on_hit.Count > 0)
        {
            foreach (StatusEffect item in on_hit)
            {
                ApplyEffect(item);

                // Removal waits until the frame's end, so if HandleEffects has not yet run this
                // frame the effect is still applied once.
                if (item.removeOnAttack)
                {
                    StartCoroutine(RemoveEffect(item));
                }
            }
        }
        
        // Lifeforce is lowered with no lower bound here, so it can go negative.
        mStats[StatType.LIFEFORCE] -= dmg;
    }

    public void SetDamage(float val)
    {
        mStats[StatType.DAMAGE] = val;
    }

    public float GetKBPower()
    {
        return mStats[StatType.KNOCKBACK_POWER];
    }

    public Vector2 GetRigidBodyPosition()
    {
        return mRigidBody.position;
    }
}
