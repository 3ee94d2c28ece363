/*
 * Drives the persistent gameplay HUD, whose bars and containers it finds by name in Awake. Each
 * FixedUpdate it dims the ability bar while the stored direction points down, lays out status
 * effect icons and reorders and scales the four element progress bars by fill. It also refreshes
 * the level numbers and the life force meter on each step. Other code feeds it through setters for
 * life force, direction, the status effect list and element levels, and through
 * CreateAbilityIcons. The setters only store values, which the next FixedUpdate then draws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class HUDHandler : MonoBehaviour
{
    protected Transform mElementsTransform;
    protected Transform mMapTransform;
    protected Transform mAbilityBarTransform;
    protected Transform mStatusEffectsBar;

    [HideInInspector]
    public Image mFirePB;

    [HideInInspector]
    public Image mWaterPB;

    [HideInInspector]
    public Image mEarthPB;

    [HideInInspector]
    public Image mAirPB;
    protected Image mLifeForceBar;
    private float CurrentLifeForce;
    /// <summary>
    /// Highest life force seen through SetLifeForce; the meter shows the current value as a
    /// fraction of it.
    /// </summary>
    private float MaxLifeForce;

    private Vector2 mDirection;

    /// <summary>
    /// True while the ability bar images are dimmed, so dimming and resetting each run once per
    /// change instead of compounding every step.
    /// </summary>
    private bool alpha_lowered;
    
    /// <summary>
    /// Level shown per element, indexed by Element value minus one, with every slot starting at 1.
    /// </summary>
    private int[] mLevels = new int[4];

    /// <summary>
    /// The four fill images, held in a list that UpdateBarPositions re-sorts on each step.
    /// </summary>
    private List<Image> elementValues = new List<Image>();

    List<StatusEffect> current_effects = new List<StatusEffect>();

    /// <summary>
    /// Icons created for status effects; an entry turns null in Unity's sense once its icon is
    /// destroyed.
    /// </summary>
    List<GameObject> current_effect_icons = new List<GameObject>();
   
     //static reference to the game overlay
    public static HUDHandler Instance { get; private set; }

    public GameObject notice;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Destroy takes effect at the end of the frame, so a duplicate still runs the rest of
            // Awake.
            Destroy(gameObject);
        }

        mElementsTransform = transform.Find("Elements");
        mMapTransform = transform.Find("Map");
        mAbilityBarTransform = transform.Find("AbilityBar");
        // Must follow the ability bar lookup, since the status bar is found under it.
        mStatusEffectsBar = mAbilityBarTransform.Find("StatusEffects");

        FindProgressBars();

        mLifeForceBar = mAbilityBarTransform.Find("LifeForceUI/Slider").GetComponent<Image>();

        mFirePB.fillAmount = 0;
        mWaterPB.fillAmount = 0;
        mEarthPB.fillAmount = 0;
        mAirPB.fillAmount = 0;

        elementValues.Add(mFirePB);
        elementValues.Add(mAirPB);
        elementValues.Add(mWaterPB);
        // This order only seeds the first sort.
        elementValues.Add(mEarthPB);

        for (int i = 0; i < mLevels.Length; i++)
        {
            mLevels[i] = 1;
        }

        // Uses the serialized notice if one is assigned, otherwise a child named Notice.
        if(!notice)
            notice = transform.Find("Notice").gameObject;
    }

    protected void FindProgressBars()
    {
        mFirePB = mElementsTransform.Find("FireProgress/Slider").GetComponent<Image>();
        mWaterPB = mElementsTransform.Find("WaterProgress/Slider").GetComponent<Image>();
        mEarthPB = mElementsTransform.Find("EarthProgress/Slider").GetComponent<Image>();
        mAirPB = mElementsTransform.Find("AirProgress/Slider").GetComponent<Image>();
    }

    protected void FixedUpdate()
    {
        // Trigger the transparency effect
        if (mDirection.y < 0)
            LowerAbilityBarAlpha();
        else
            ResetAbilityBarAlpha();

        // If there are status effects, create their icons
        if(current_effects.Count > 0)
        {
            // Runs every step but only acts on effects still flagged isFirstHUDCall.
            CreateStatusIcons();
        }
        UpdateStatusIcons();

        // Update the values of the GUI displayed
        UpdateElements();
        UpdateLifeForceMeter();
    }

    protected void LowerAbilityBarAlpha()
    {
        if(!alpha_lowered)
        {
            Color tmp = mAbilityBarTransform.GetComponent<Image>().color;
            var images = mAbilityBarTransform.GetComponentsInChildren<Image>();
            for (int j = 0; j < images.Length; j++)
            {
                if (images[j].GetComponent<Image>().type != Image.Type.Filled)
                {
                    tmp = images[j].color;
                    // Filled images are skipped so the fills keep full alpha. The others drop to
                    // 40%, for example from 1 to 0.4, and ResetAbilityBarAlpha divides by 0.4 to
                    // restore them.
                    tmp.a *= .4f;
                    images[j].color = tmp;
                }
            }
            alpha_lowered = true;
        }
    }

    protected void ResetAbilityBarAlpha()
    {
        if(alpha_lowered)
        {
            var images = mAbilityBarTransform.GetComponentsInChildren<Image>();
            for (int j = 0; j < images.Length; j++)
            {
                if (images[j].GetComponent<Image>().type != Image.Type.Filled)
                {
                    var tmp = images[j].color;
                    tmp.a /= .4f;
                    images[j].color = tmp;
                }
            }
            alpha_lowered = false;
        }
    }

    protected void UpdateElements()
    {
        UpdateBarPositions();
        UpdateElementLevels();
    }

    /// <summary>
    /// Updates the order of the progress bar elements so that the higher value
    /// ones are underneath the lower ones.
    /// </summary>
    protected void UpdateBarPositions()
    {
        // Sorts in ascending order of fill, so index 0 holds the emptiest bar.
        elementValues.Sort(SortByFillAmount);

        int i = 0;
        foreach (Image im in elementValues)
        {
            // Later siblings draw on top in Unity UI, so the emptiest bar gets sibling index 3 and
            // sits above the fuller ones. Example: fills of earth 0.1, air 0.2, water 0.5 and fire
            // 0.8 give earth index 3 at scale 1, air 2 at 1, water 1 at 2.55 and fire 0 at 2.7.
            im.transform.parent.SetSiblingIndex(3 - i);

            // Overlap excess
            if (i == 3)
                im.transform.parent.GetComponent<RectTransform>().localScale = new Vector3(2.7f, 2.7f, 2.7f);
            else if (i == 2)
                im.transform.parent.GetComponent<RectTransform>().localScale = new Vector3(2.55f, 2.55f, 2.55f);
            else
                im.transform.parent.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

            i++;
        }
    }

    /// <summary>
    /// Updates the values of the element levels displayed above each bar.
    /// </summary>
    protected void UpdateElementLevels()
    {
        // Element starts with DEFAULT = 0, so each slot is the element's value less one: AIR 0 to
        // WATER 3, the indices Player hands to UpdateLevelIndex.
        mElementsTransform.Find("AirLevel").GetComponentInChildren<TextMeshProUGUI>().text = mLevels[(int)Actor.Element.AIR - 1].ToString();
        mElementsTransform.Find("EarthLevel").GetComponentInChildren<TextMeshProUGUI>().text = mLevels[(int)Actor.Element.EARTH - 1].ToString();
        mElementsTransform.Find("FireLevel").GetComponentInChildren<TextMeshProUGUI>().text = mLevels[(int)Actor.Element.FIRE - 1].ToString();
        mElementsTransform.Find("WaterLevel").GetComponentInChildren<TextMeshProUGUI>().text = mLevels[(int)Actor.Element.WATER - 1].ToString();
    }

    protected void UpdateLifeForceMeter()
    {
        // Example: after SetLifeForce(80) and then SetLifeForce(50), the bar fills to 50/80 =
        // 0.625 and the text reads 50. The int cast truncates, so 49.9 shows as 49.
        mLifeForceBar.fillAmount = CurrentLifeForce / MaxLifeForce;
        mLifeForceBar.transform.parent.Find("LifeText").GetComponent<TextMeshProUGUI>().text = ((int)CurrentLifeForce).ToString();
    }

    public void CreateAbilityIcons(ref Ability a1, ref Ability a2, ref Ability a3)
    {
        // Find the abilities container
        Transform abilities = mAbilityBarTransform.Find("Abilities");

        // Get the first ability in the container
        Transform ability = abilities.GetChild(0);

        // Set the first background image
        ability.GetChild(0).GetComponent<Image>().sprite = a1.abilitySprite;

        // Lower the shown transparency
        Color tmp = ability.GetChild(0).GetComponent<Image>().color;
        // In each ability slot, child 0 is the faded background and child 1 is the filled overlay,
        // which is stored in the ability's abilityIcon.
        tmp.a = .4f;
        ability.GetChild(0).GetComponent<Image>().color = tmp;

        // Set the second filled image
        ability.GetChild(1).GetComponent<Image>().sprite = a1.abilitySprite;
        ability.GetChild(1).GetComponent<Image>().type = Image.Type.Filled;
        
        // Take the image for future reference
        a1.abilityIcon = ability.GetChild(1).GetComponent<Image>();

        //---------------------------------------------------------------------------------------

        // Same thing but for ability 2
        ability = abilities.GetChild(1);
        ability.GetChild(0).GetComponent<Image>().sprite = a2.abilitySprite;
        tmp = ability.GetChild(0).GetComponent<Image>().color;
        tmp.a = .4f;
        ability.GetChild(0).GetComponent<Image>().color = tmp;
        ability.GetChild(1).GetComponent<Image>().sprite = a2.abilitySprite;
        ability.GetChild(1).GetComponent<Image>().type = Image.Type.Filled;
        a2.abilityIcon = ability.GetChild(1).GetComponent<Image>();

        //---------------------------------------------------------------------------------------

        // Same thing but for ability 3
        ability = abilities.GetChild(2);
        ability.GetChild(0).GetComponent<Image>().sprite = a3.abilitySprite;
        tmp = ability.GetChild(0).GetComponent<Image>().color;
        tmp.a = .4f;
        ability.GetChild(0).GetComponent<Image>().color = tmp;
        ability.GetChild(1).GetComponent<Image>().sprite = a3.abilitySprite;
        ability.GetChild(1).GetComponent<Image>().type = Image.Type.Filled;
        a3.abilityIcon = ability.GetChild(1).GetComponent<Image>();
    }

    public void CreateStatusIcons()
    {
        for (int i = 0; i < current_effects.Count; i++)
        {
            // The flag is cleared below, so each effect gets exactly one icon.
            if(current_effects[i].isFirstHUDCall)
            {
                StatusEffect tmp = current_effects[i];
                // Make a temporary game object so that we can hold the source sprite image.
                GameObject empty = new GameObject();
                empty.AddComponent<Image>();
                // Hold the source picture in the empty gameobject.
                empty.GetComponent<Image>().sprite = tmp.Icon;

                // Make a clone of the empty gameobject inside the status effects bar.
                GameObject newIcon = Instantiate(empty, mStatusEffectsBar);
                // Icons are spaced 50 units apart by list position, and UpdateStatusIcons
                // re-spaces them from the bar's position on each step.
                newIcon.transform.position = new Vector3(newIcon.transform.position.x + (i * 50), newIcon.transform.position.y, newIcon.transform.position.z);
                // The template object exists only to be cloned and is removed once the copy is
                // made.
                Destroy(empty);
                tmp.imageRef = newIcon;
                current_effect_icons.Add(newIcon);
                current_effects[i].isFirstHUDCall = false;
            }
        }
    }

    public void UpdateStatusIcons()
    {
        // clean up the list of the current buffs...
        current_effect_icons = current_effect_icons.Where(item => item != null).ToList();

        for (int i = 0; i < current_effect_icons.Count; i++)
        {
            // Destroyed Unity objects compare equal to null, so they drop out of the list above,
            // and re-spacing then closes the gaps. With three icons and the middle one destroyed,
            // the last moves from parent x + 100 to parent x + 50.
            current_effect_icons[i].transform.position = new Vector3(current_effect_icons[i].transform.parent.position.x + (i * 50), current_effect_icons[i].transform.position.y, current_effect_icons[i].transform.position.z);
        }
    }

    private static int SortByFillAmount(Image im1, Image im2)
    {
        return im1.fillAmount.CompareTo(im2.fillAmount);
    }

    public void SetLifeForce(float val)
    {
        CurrentLifeForce = val;
        // The maximum only grows, so the meter never goes past full.
        if (CurrentLifeForce > MaxLifeForce)
            MaxLifeForce = CurrentLifeForce;
    }

    public void SetDirection(Vector2 dir)
    {
        mDirection = dir;
    }

    public void SetStatusEffects(ref List<StatusEffect> l)
    {
        // Keeps the caller's list itself rather than a copy, so effects the caller adds later show
        // up without another call.
        current_effects = l;
    }

    public void UpdateLevelIndex(int index, int val)
    {
        // Index 0 to 3, in the order set out in UpdateElementLevels.
        mLevels[index] = val;
    }

    public void ClearImages()
    {

    }
}
