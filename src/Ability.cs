/*
 * Asset holding an ability's display data, status effects, damage, range and timers, along with
 * references to its player and logic component. StartCooldown hands the asset to the
 * CooldownManager singleton, which counts currentCooldown and duration down each frame. IsReady
 * reports true once currentCooldown is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New Ability", menuName = "Ability")]
public class Ability : ScriptableObject
{
    public enum AbilityType { DASH, SPECTRAL, ZENITH };

    [Header("About This Ability")]
    public string abilityName = "New Ability";
    public string abilityDescription = "Ability Description";
    [SerializeField]
    public StatusEffect[] effect_data;
    public AbilityType mType;
    public Sprite abilitySprite;
    public Image abilityIcon;

    [Header("Ability Stats")]
    public float currentCooldown;
    public float maxCooldown;
    public float duration;
    public float maxDuration;
    public float mDamage;
    public float mRange;
   

    public GameObject playerRef;

    public AbilityLogic logic; 

    public void StartCooldown()
    {
        CooldownManager.Instance.StartCooldown(this);
    }

    public bool IsReady()
    {
        if (currentCooldown <= 0)
        {
            return true;
        }
        return false;
    }
}
