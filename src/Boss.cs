/*
 * Enemy with an on-screen health bar. Awake loads a bar from Resources, parents it under the HUD
 * object and sets its maximum to the current lifeforce; Update copies lifeforce into it each frame
 * and OnDestroy removes it. On death it also drops soul orbs, plays its particle system and
 * activates the Looper child of its root.
 */
using UnityEngine;
using UnityEngine.UI;
using static Actor;

public class Boss : Enemy
{
    ParticleSystem ps = null;
    GameObject HealthBar = null;
    protected override void Awake()
    {
        base.Awake();
        ps = gameObject.GetComponent<ParticleSystem>();
        GameObject h = GameObject.Find("HUD");
        HealthBar = Instantiate(Resources.Load("Assets/UI/BossHealthBar") as GameObject);
        HealthBar.transform.parent = h.transform;
       
        HealthBar.GetComponent<Slider>().maxValue = mStats[StatType.LIFEFORCE];
        HealthBar.GetComponent<RectTransform>().localScale = new Vector3(4.0f, 4.0f, 0.0f);
        HealthBar.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, 380.0f, 0.0f);
        
    }

    protected override void Update()
    {
        base.Update();
        HealthBar.GetComponent<Slider>().value = mStats[StatType.LIFEFORCE];
    }

    protected override void PrepareDeath()
    {
        base.PrepareDeath();
        // Integer Random.Range excludes its upper bound, so one to three orbs drop.
        short r = (short)Random.Range(1, 4);
        for(int i = 0; i < r; i++)
        {
            GameObject orb = Instantiate(soul_orb);
            orb.transform.position = gameObject.transform.position;
            orb.GetComponent<SoulOrb>().SetElement(mType);
            orb.GetComponent<SoulOrb>().SetXP(5.0f);
            // Each orb carries the boss's element, 5 XP and a life force equal to its DAMAGE stat.
            orb.GetComponent<SoulOrb>().SetLifeForce(mStats[StatType.DAMAGE]);
        }

        if(ps != null)
        {
            ps.Play();
        }

        gameObject.transform.root.Find("Looper").gameObject.SetActive(true);
    }

    protected virtual void OnDestroy()
    {
        GameObject.Destroy(HealthBar);
    }
}
