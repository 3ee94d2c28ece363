/*
 * Shared base for enemies. Awake rolls an element, loads a matching animator controller, and
 * caches the hitbox, sprite, graphics child and optional pathfinding agent. Each frame Update
 * checks life force and runs a small state machine, while FixedUpdate turns the movement vector,
 * or the knockback vector, into rigidbody velocity. Player attack triggers apply damage and
 * knockback; knockback holds the enemy in crowd control for half a second. Zero life force leaves
 * a soul orb and starts a two-second dying phase, after which the object is destroyed.
 */
using Pathfinding;
using UnityEngine;

public class Enemy : Actor
{
    protected Collider2D mHitbox;
    protected GameObject soul_orb;
    protected SpriteRenderer sr;
    [SerializeField] protected Element mType;
    [SerializeField] protected bool has_death_anim;

    protected Transform mGFX;

    /// <summary>
    /// Seconds the DYING state lasts before Dead runs; it only counts down and is never reset.
    /// </summary>
    private float death_timer = 2f;

    /// <summary>
    /// Optional pathfinding agent; every use checks for null because enemies without an AIPath
    /// child leave it unset.
    /// </summary>
    private AIPath pathing;


    /// <summary>
    /// States read by UpdateStates and Movement; subclasses run their own behaviour states
    /// alongside these and drive them through mMovement.
    /// </summary>
    protected enum EnemyState
    {
        IDLE,
        MOVING,
        CROWD_CONTROLLED,
        DYING
    }
    protected EnemyState mState;

    protected override void Awake()
    {
        base.Awake();
        mHitbox = gameObject.GetComponent<BoxCollider2D>();
        soul_orb = Resources.Load("Prefabs/Soul Orb") as GameObject;
        sr = gameObject.GetComponentInChildren<SpriteRenderer>();

        mGFX = transform.Find("GFX");

        anim = transform.GetComponentInChildren<Animator>();

        // Randomly Choose Element
        // Apply to appropriate gameObject
       
        float element_seed = Random.Range(0f, 1f);

        // The roll splits [0,1] into five equal bands, so each element has a 20% chance; e.g. a
        // seed of 0.45 lands in the third band and gives EARTH. Range(0f, 1f) can return exactly
        // 1, which falls to the else branch and gives WATER.
        if (element_seed >= 0f && element_seed < 0.2f)
        {
            mType = Element.DEFAULT;
        }
        else if (element_seed >= 0.2f && element_seed < 0.4f)
        {
            mType = Element.AIR;
        }
        else if (element_seed >= 0.4f && element_seed < 0.6f)
        {
            mType = Element.EARTH;
        }
        else if (element_seed >= 0.6f && element_seed < 0.8f)
        {
            mType = Element.FIRE;
        }
        else
        {
            mType = Element.WATER;
        }
        soul_orb.GetComponent<SoulOrb>().SetElement(mType);

        // Builds the per-type folder from the object name: text before the first whitespace, then
        // before any '(', so a clone named "Ghost(Clone)" gives "Ghost/".
        string gameObjectPath = gameObject.name.Split()[0];
        gameObjectPath = gameObjectPath.Split('(')[0];
        gameObjectPath += "/";
        // The element name is recased, e.g. FIRE becomes "Fire". If nothing loads at that path,
        // the animator keeps its existing controller.
        RuntimeAnimatorController animOverride = Resources.Load("Assets/EnemyAssets/Stage 1/EnemySprites/" + gameObjectPath + mType.ToString()[0] + mType.ToString().ToLower().Substring(1) + "/Animations/Controller") as RuntimeAnimatorController;

        if (animOverride != null)
        {
            anim.runtimeAnimatorController = animOverride;
        }
        else
        {
            Debug.Log("Animator Override could not be found.");
        }


        AIPath localPathing = transform.GetComponentInChildren<AIPath>();
        if (localPathing != null)
        {
            pathing = localPathing;
        }
    }

    protected virtual void FixedUpdate()
    {
        Movement();
    }

    protected override void Update()
    {
        base.Update();
        // PrepareDeath sets mState to DYING, so this check makes it run once; later frames with
        // life force still at or below zero skip it.
        if ((mStats[StatType.LIFEFORCE] <= 0) && mState != EnemyState.DYING)
        {
            PrepareDeath();
        }

        UpdateStates();
    }

    protected virtual void UpdateStates()
    {
        switch (mState)
        {
            case EnemyState.IDLE:
                if (mMovement != Vector2.zero)
                    mState = EnemyState.MOVING;
                break;
            case EnemyState.MOVING:
                // MOVING turns pathing back on after ApplyKnockback or other code has disabled it.
                if (pathing != null)
                {
                    pathing.enabled = true;
                }
                if (mMovement == Vector2.zero)
                    mState = EnemyState.IDLE;
                break;
            // ApplyKnockback sets this timer. When it runs out the enemy drops to IDLE, and on a
            // later update returns to MOVING if mMovement is nonzero.
            case EnemyState.CROWD_CONTROLLED:
                mCCTimer -= Time.deltaTime;

                if (mCCTimer <= 0f)
                    mState = EnemyState.IDLE;

                break;
            case EnemyState.DYING:
                if (pathing != null)
                {
                    pathing.enabled = false;
                }

                death_timer -= Time.deltaTime;

                // The children are detached the first time through, so later Find calls return
                // nothing and the sound and particles start only once.
                Transform particles = transform.Find("Particles");
                Transform deathSound = transform.Find("DeathSound");
                if (deathSound)
                {
                    // Detaching lets the sound outlive the enemy. It is destroyed after one clip
                    // length, with its pitch nudged by up to a quarter either way.
                    deathSound.parent = null;
                    deathSound.GetComponent<AudioSource>().pitch += Random.Range(-0.25f, 0.25f);
                    deathSound.GetComponent<AudioSource>().Play();
                    Destroy(deathSound.gameObject, deathSound.GetComponent<AudioSource>().clip.length);
                }

                if (particles)
                {
                    particles.parent = null;
                    // Once detached, the particles no longer inherit the enemy's scale, so it is
                    // reset to one.
                    particles.transform.localScale = new Vector3(1f, 1f, 1f);
                    particles.GetComponent<ParticleSystem>().Play();
                    particles.GetComponent<ParticlesDestroyer>().destroy_particles();
                }


                mHitbox.enabled = false;

                // Zeroing movement makes FixedUpdate stop the body for the rest of the dying
                // phase.
                mMovement = new Vector2(0, 0);

                if (!has_death_anim)
                    sr.enabled = false;

                if (death_timer <= 0f)
                    Dead();
                break;
        }
    }

    protected virtual void Movement()
    {
        if (mState != EnemyState.CROWD_CONTROLLED)
            mRigidBody.velocity = mMovement * mStats[StatType.SPEED] * Time.deltaTime;
        else
            mRigidBody.velocity = mCCVector;
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // Player attack detection
        if (other.tag == "PlayerAttack")
        {
            // The damage is that of the Actor of what hit (the AOE's own, else the player's for
            // its attack hitbox); the on-hit effects come from the Actor under the root object.
            ApplyDamage(other.GetComponentInParent<Actor>().GetDamage(),
                other.transform.root.GetComponentInChildren<Actor>().on_hit);

            // Knockback power and origin come from an Actor on the root object itself, so the push
            // points away from that actor's rigidbody position.
            ApplyKnockback(other.transform.root.gameObject.GetComponent<Actor>().GetKBPower(),
                          other.transform.root.gameObject.GetComponent<Actor>().GetRigidBodyPosition());
        }
    }

    protected void StopHitAnim()
    {
        anim.SetBool("Hit", false);
    }

    protected virtual void Dead()
    {
        sr.enabled = false;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Starts the death animation and drops the hitbox, then leaves a soul orb worth 5 XP whose
    /// life force equals this enemy's DAMAGE stat, and finally enters DYING.
    /// </summary>
    protected virtual void PrepareDeath()
    {
        anim.SetBool("IsDying", true);
        mHitbox.enabled = false;

        // Instantiate soul orb on enemy's location
        GameObject tempSoulOrb = Instantiate(soul_orb);
        tempSoulOrb.transform.position = gameObject.transform.position;
        tempSoulOrb.GetComponent<SoulOrb>().SetElement(mType);
        tempSoulOrb.GetComponent<SoulOrb>().SetXP(5f);
        tempSoulOrb.GetComponent<SoulOrb>().SetLifeForce(mStats[StatType.DAMAGE]);

        mState = EnemyState.DYING;
    }

    /// <summary>
    /// Knockback applies only when power exceeds KNOCKBACK_RESISTANCE, and the excess scales the
    /// offset from the attacker. E.g. power 10, resistance 4, step 0.02 and a 2-unit offset give a
    /// vector of length 0.24, held for 0.5 s. Pathing is switched off even when the hit is
    /// resisted.
    /// </summary>
    public virtual void ApplyKnockback(float val, Vector2 pos)
    {
        if (pathing != null)
        {
            pathing.enabled = false;
        }

        if (val - mStats[StatType.KNOCKBACK_RESISTANCE] > 0)
        {
            mState = EnemyState.CROWD_CONTROLLED;

            mCCTimer = 0.5f;

            // get vector
            mCCVector = (val - mStats[StatType.KNOCKBACK_RESISTANCE]) * Time.deltaTime * (mRigidBody.position - pos);
        }
    }

    public override void ApplyDamage(float dmg, System.Collections.Generic.List<StatusEffect> on_hit = null)
    {
        base.ApplyDamage(dmg, on_hit);

        // After the base damage handling, the graphics child flashes if it carries a DamageFlash.
        if (mGFX != null && mGFX.GetComponent<DamageFlash>() != null)
        {
            mGFX.GetComponent<DamageFlash>().Flash();
        }
    }
}
