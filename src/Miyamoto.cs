/*
 * A player character whose dash fires one large slash projectile along the dash direction.
 * Spectral spawns four homing slashes, each with a random speed, a randomly delayed and pitched
 * sound, and a random enemy target; a slash is destroyed when no enemies exist. Zenith runs
 * FlowingSlice, which flashes flowing_radius briefly. It then disables the player's collider,
 * marks the player crowd-controlled and points mDashDir at the first entry of flowing_targets each
 * frame until that list empties or its head is destroyed, and finally restores the collider and
 * sets the state to IDLE.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class Miyamoto : Player
{
    public GameObject slash_projectile;
    public GameObject slash_homing;

    public GameObject flowing_radius;
    public GameObject flowing_hitbox;
    public List<Transform> flowing_targets;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void PerformDashAbility()
    {
        base.PerformDashAbility();
        // Spawning as a child places the slash at the player. Clearing the parent afterwards stops
        // it from following the player, and its scale is then doubled. A damage stat of 10 gives
        // 20 damage for 3 seconds.
        GameObject obj = Instantiate(slash_projectile, transform);
        obj.transform.parent = null;
        obj.transform.localScale *= 2.0f;
        obj.GetComponent<Projectile>().SetDamage(mStats[StatType.DAMAGE]*2);
        obj.GetComponent<Projectile>().SetHeading(mDashDir);
        obj.GetComponent<Projectile>().SetLifetime(3.0f);
    }

    public override void EndDashAbility()
    {
        base.EndDashAbility();
    }

    protected override void PerformSpectral()
    {
        base.PerformSpectral();

        for (int i = 0; i < 4; i++)
        {
            GameObject obj = Instantiate(slash_homing, transform);
            obj.transform.parent = null;
            obj.transform.localScale *= 2.0f;
            obj.GetComponent<Projectile>().SetDamage(mStats[StatType.DAMAGE]*2);
            obj.GetComponent<Projectile>().SetLifetime(3.0f);
            obj.GetComponent<Projectile>().SetSpeed(UnityEngine.Random.Range(400.0f, 750.0f));
            // Array.Find returns null when no sound has this name, and the slash is then silent.
            Sound s = System.Array.Find(sounds, sound => sound.name == "DashAbility");

            if (s != null)
            {
                float delay = UnityEngine.Random.Range(0.0f, 0.5f);
                // Each copy gets a start delay of up to 0.5 seconds and a pitch offset of up to
                // 0.15 either way, so a base pitch of 1 plays between 0.85 and 1.15.
                float pitch = UnityEngine.Random.Range(-0.15f, 0.15f);
                // Create an audio source
                var source = obj.AddComponent<AudioSource>();
                source.clip = s.clip;
                source.volume = s.volume;
                source.pitch = s.pitch + pitch;
                source.loop = s.loop;
                source.PlayDelayed(delay);

            }

            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

            if (enemies.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so the index is always valid.
                Transform target = enemies[UnityEngine.Random.Range(0, enemies.Length)].transform;
                // If the chosen object carries a Projectile component, the slash keeps no target.
                if (!target.GetComponent<Projectile>())
                {
                    obj.GetComponent<Projectile>().SetTarget(target);     
                }
            }
            else
            {
                // The audio source added above is destroyed along with the slash, so its sound
                // never plays.
                Destroy(obj);
            }
        }
    }

    public override void EndSpectral()
    {
        base.EndSpectral();
    }

    protected override void PerformZenith()
    {
        base.PerformZenith();
        StartCoroutine(FlowingSlice());
    }

    protected IEnumerator FlowingSlice()
    {
        flowing_radius.SetActive(true);
        // flowing_radius is active for only about 0.05 seconds before the dash phase begins.
        yield return new WaitForSeconds(0.05f);
        flowing_radius.SetActive(false);
        gameObject.GetComponent<Collider2D>().enabled = false;
        mState = PlayerState.CROWD_CONTROLLED;
        flowing_hitbox.SetActive(true);
        // Entries destroyed since they were added compare equal to null under Unity's equality
        // check and are dropped here.
        flowing_targets = flowing_targets.Where(x => x != null).ToList();
        // Nothing in this loop removes entries, so it ends only when the list shrinks elsewhere or
        // its head is destroyed.
        while (flowing_targets.Count > 0)
        {
            // A destroyed head target ends the whole sequence even when later targets remain.
            if (flowing_targets[0] == null)
            {
                break;
            }

            mDashDir = (flowing_targets[0].position - transform.position).normalized;
            yield return null;
        }
        flowing_hitbox.SetActive(false);
        gameObject.GetComponent<Collider2D>().enabled = true;
        // The state is set to IDLE whatever it was before the coroutine started.
        mState = PlayerState.IDLE;
    }

    public override void EndZenith()
    {
        base.EndZenith();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void Update()
    {
        base.Update();
    }
    protected override void OnTriggerEnter2D(Collider2D other)
    {
        base.OnTriggerEnter2D(other);
    }


    protected override void OnCollisionEnter2D(Collision2D other)
    {
        base.OnCollisionEnter2D(other);
    }

    protected override void OnTriggerStay2D(Collider2D other)
    {
        base.OnTriggerStay2D(other);
    }

    protected override void OnCollisionStay2D(Collision2D other)
    {
        base.OnCollisionStay2D(other);
    }
}
