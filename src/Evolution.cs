/*
 * Asset describing one evolution. ApplyEvolution hands the player copies of its status effects and
 * adds its four element modifiers to the player's experience modifiers.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Evolution", menuName = "Evolution")]
public class Evolution : ScriptableObject
{
    public string evolution_name;
    public StatusEffect[] stat_evolutions;
    public StatusEffect[] on_hit_evolutions;
    public float AirMod;
    public float EarthMod;
    public float FireMod;
    public float WaterMod;
    public string description;

    public void ApplyEvolution(Player current)
    {
        // Each effect is cloned with Instantiate before it is applied, so the player never
        // receives the asset's own StatusEffect objects.
        foreach(StatusEffect status in stat_evolutions)
        {
            current.ApplyEffect(Instantiate(status));
        }
        foreach(StatusEffect status in on_hit_evolutions)
        {
            current.ApplyEffect(Instantiate(status));
        }
        // The modifiers are added, not assigned, so evolutions stack: an AirMod of 0.5 applied
        // twice raises the AIR entry by 1.0.
        current.mExpMod[Actor.Element.AIR] += AirMod;
        current.mExpMod[Actor.Element.EARTH] += EarthMod;
        current.mExpMod[Actor.Element.FIRE] += FireMod;
        current.mExpMod[Actor.Element.WATER] += WaterMod;
    }
}
