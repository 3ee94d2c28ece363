/*
 * Chains ability behaviour for subclasses: PerformAbility runs every preceding_logic entry's
 * PerformAbility, and EndAbility runs each post_logic entry's PerformAbility.
 */
using UnityEngine;

public class AbilityLogic : MonoBehaviour
{

    public GameObject playerRef;

    public AbilityLogic[] preceding_logic; 

    public AbilityLogic[] post_logic; 

    public virtual void PerformAbility()
    {
        foreach (AbilityLogic item in preceding_logic)
        {
            item.PerformAbility();
        }
    }
    
    public virtual void EndAbility()
    {
        foreach (AbilityLogic item in post_logic)
        {
            item.PerformAbility();
        }
    }

}
