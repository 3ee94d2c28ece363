/*
 * Singleton that counts down the cooldown and active duration of abilities passed to
 * StartCooldown. Each Update it drops destroyed abilities, lowers both timers and refills the
 * ability's icon. Once the duration runs out, it tells the player component to end the ability's
 * effect. An ability leaves the list when its cooldown reaches zero, and Reset ends those still
 * active and empties the list at once.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CooldownManager : MonoBehaviour
{
    public static CooldownManager Instance;
    private List<Ability> abilitiesOnCooldown = new List<Ability>();

    void Awake()
    {
        // The first instance persists across scene loads; any later one destroys its own
        // GameObject, leaving Instance on the first.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }


    void Update()
    {
        abilitiesOnCooldown = abilitiesOnCooldown.Where(item => item != null).ToList();

        for (int i = 0; i < abilitiesOnCooldown.Count; i++)
        {
            // Abilities with no player reference stay in the list without ticking or being
            // removed.
            if (abilitiesOnCooldown[i].playerRef == null) { continue; }
            abilitiesOnCooldown[i].duration -= Time.deltaTime;
            abilitiesOnCooldown[i].currentCooldown -= Time.deltaTime;

            // A maxCooldown of 4 adds a quarter of the icon per second, so it goes from 0 to full
            // in 4 seconds.
            abilitiesOnCooldown[i].abilityIcon.fillAmount += (1.0f / abilitiesOnCooldown[i].maxCooldown) * Time.deltaTime;
            if (abilitiesOnCooldown[i].abilityIcon.fillAmount <= 0.0f)
            {
                abilitiesOnCooldown[i].abilityIcon.fillAmount = 0.0f;
            }

            // End runs on each frame from the duration's end until the cooldown finishes, so the
            // player's End method can be called several times.
            if (abilitiesOnCooldown[i].duration <= 0)
            {
                End(abilitiesOnCooldown[i]);
            }

            if (abilitiesOnCooldown[i].currentCooldown <= 0)
            {
                abilitiesOnCooldown[i].currentCooldown = 0;
                abilitiesOnCooldown[i].abilityIcon.fillAmount = 1.0f;
                // Removing at index i shifts the next ability into slot i, so i steps back and
                // that ability is still updated this frame.
                abilitiesOnCooldown.Remove(abilitiesOnCooldown[i]);
                i--;
            }
           
        }
    }

    public void StartCooldown(Ability ability)
    {
        // An ability already in the list is ignored, so its timers are not restarted.
        if (!abilitiesOnCooldown.Contains(ability))
        {
            ability.currentCooldown = ability.maxCooldown;
            ability.duration = ability.maxDuration;
            ability.abilityIcon.fillAmount = 0.0f;
            abilitiesOnCooldown.Add(ability);
        }
    }

    private void End(Ability ability)
    {
        if (ability.mType == Ability.AbilityType.DASH)
        {
            ability.playerRef.GetComponent<Player>().EndDashAbility();
        }

        else if(ability.mType == Ability.AbilityType.SPECTRAL)
        {
            ability.playerRef.GetComponent<Player>().EndSpectral();
        }
        else if(ability.mType == Ability.AbilityType.ZENITH)
        {
            ability.playerRef.GetComponent<Player>().EndZenith();
        }
    }

    /// <summary>
    /// Ends every ability still running through its own End call, then makes each one ready with
    /// a full icon.
    /// </summary>
    public void Reset()
    {
        foreach(Ability item in abilitiesOnCooldown)
        {
            if (item.duration > 0 && item.playerRef != null)
            {
                End(item);
            }
            item.currentCooldown = 0;
            item.abilityIcon.fillAmount = 1.0f;
        }

        abilitiesOnCooldown.Clear();
    }
}
