/*
 * ScriptableObject asset describing a status effect: its type, lifetime and tick timing, stacking
 * and HUD data, per-stat modifiers, particles and on-hit effects. Awake copies the nine serialized
 * modifier fields into the stat_updates dictionary that Actor reads and rewrites, and OnDestroy
 * destroys the effect's HUD image object.
 */
using System.Collections.Generic;
using UnityEngine;
using static Actor;

[CreateAssetMenu(fileName = "New Effect", menuName = "Status Effect")]
public class StatusEffect : ScriptableObject
{
    /// <summary>
    /// Actor changes this dictionary in place when scaling on-hit copies or storing MUL
    /// differences, so it holds the live effect's values rather than the modifier fields.
    /// </summary>
    public Dictionary<StatType, float> stat_updates = new Dictionary<StatType, float>();

    public enum EffectType { FLAT, OVER_TIME, BASE_MUL, MUL };
    public EffectType mType;

    public StatusEffect[] on_hit_effects;

    /// <summary>
    /// Names the holder's stat that scales on-hit copies; on_hit_data_application lists which
    /// stat_updates entries Actor.ApplyEffect multiplies by it.
    /// </summary>
    public StatType on_hit_data_request;

    public StatType[] on_hit_data_application;

    /// <summary>
    /// Set once a FLAT, BASE_MUL or MUL effect has been applied, so HandleEffects does not apply it
    /// again; OVER_TIME ignores it.
    /// </summary>
    public bool hasBeenApplied;

    public bool isOnHit;

    public bool removeOnAttack;

    public StatusEffect partner;

    public bool isInfinite;
    public bool isStackable;
    public int maxStacks;
    public int stackAmount;
    public bool isFirstHUDCall = true;
    public bool isBuff = true;
    public string effect_name;
    public Sprite Icon;
    public GameObject imageRef = null;
    public float Lifetime = 0.0f;
    public float currentLifetime;
    public float tickRate;
    public float tickTime;


    public float mLifeForceMod = 0.0f;
    public float mLifeDrainMod = 0.0f;
    public float mDamageMod = 0.0f;
    public float mSpeedMod = 0.0f;
    public float mKnockBackResMod = 0.0f;
    public float mKnockBackPowMod = 0.0f;
    public float mAttackRangeMod = 0.0f;
    public float mAttackSpeedMod = 0.0f;
    public float mPiercingMod = 0.0f;
    public GameObject EffectParticles;
    public GameObject ParticlesRef;


    private void Awake()
    {
        stat_updates.Add(StatType.LIFEFORCE, mLifeForceMod);
        stat_updates.Add(StatType.LIFE_DRAIN, mLifeDrainMod);
        stat_updates.Add(StatType.DAMAGE, mDamageMod);
        stat_updates.Add(StatType.SPEED, mSpeedMod);
        stat_updates.Add(StatType.KNOCKBACK_RESISTANCE, mKnockBackResMod);
        stat_updates.Add(StatType.KNOCKBACK_POWER, mKnockBackPowMod);
        stat_updates.Add(StatType.ATTACK_RANGE, mAttackRangeMod);
        stat_updates.Add(StatType.ATTACK_SPEED, mAttackSpeedMod);
        stat_updates.Add(StatType.PIERCING, mPiercingMod);
    }

    private void OnDestroy()
    {
        Destroy(imageRef);
    }
}
