/*
 * Implements the player-controlled actor. It turns input-system actions into Rigidbody2D movement,
 * a held melee attack and three cooldown abilities, and runs a small state machine for idle,
 * moving, dashing, hit and invincible. It also tracks per-element experience and levels, and each
 * level-up raises stats. Awake builds stats, level tables and ability copies, then registers one
 * persistent instance that rebinds camera and gate on every scene change. OnEnable hooks the input
 * handlers, Update ticks timers, levels, states, lifeforce drain, the death check and the HUD, and
 * FixedUpdate turns mState into velocity. Trigger and collision callbacks wake rooms, collect soul
 * orbs, start the next scene and apply contact damage, all sharing mState with the input handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;
using Cinemachine;
using Pathfinding;

/*
 * Description: Contains the implementation of the Player character.
 * References:
 * https://www.youtube.com/watch?v=6Fml9C-3_xA - movement efficiency
 * https://assetstore.unity.com/packages/vfx/particles/souls-particles-193066 - particle effects
 */
public class Player : Actor
{
    /// <summary>
    /// Different player states which control certain movement abilities and visuals.
    /// </summary>
    protected enum PlayerState {MOVING, IDLE, DASHING, CROWD_CONTROLLED, HIT, INVINCIBLE};

    /// <summary>
    /// The current state of the player.
    /// </summary>
    protected PlayerState mState = PlayerState.IDLE;

    /// <summary>
    /// Player's singleton instance.
    /// </summary>
    public static Player instance;

    /// <summary>
    /// Reset value for the camera damping timer.
    /// </summary>
    private float mCamTimerReset = 0.6f;

    /// <summary>
    /// Invincibility frame timer.
    /// </summary>
    protected float mInvTimer = 0.5f;

    /// <summary>
    /// Reset value for invincibility frame timer.
    /// </summary>
    protected float mInvReset = 0.5f;

    /// <summary>
    /// Dash timer to control the length of the dash.
    /// </summary>
    private float mDashTimer = 0.5f;

    /// <summary>
    /// Input actions for the player.
    /// </summary>
    protected PlayerInput mInput;
    /// <summary>
    /// Cached from mInput.Player in OnEnable; movement is read as a Vector2 by FixedUpdate,
    /// UpdateStates, SendHUDInfo and StartDash, and attack supplies the swing direction in
    /// AttackHeld.
    /// </summary>
    protected InputAction movement;
    protected InputAction attack;

    /// <summary>
    /// Direction of the player's dash.
    /// </summary>
    protected Vector2 mDashDir = new Vector2(1, 0);

    /// <summary>
    /// Reset value for the dash timer.
    /// </summary>
    public float mDashReset = 0.5f;

    /// <summary>
    /// The gate of the current room.
    /// </summary>
    public GameObject gate;

    /// <summary>
    /// Basic statistics for the player.
    /// </summary>
    [SerializeField]
    protected float baseAttackRange,
                    baseAttackSpeed,
                    basePiercing,
                    baseLifeDrain;

    /// <summary>
    /// Virtual camera for following the player.
    /// </summary>
    public CinemachineVirtualCamera mVirtualCam;

    /// <summary>
    /// Attack visualization data.
    /// </summary>
    [SerializeField] protected GameObject mAttackHitbox;
    /// <summary>
    /// Swing bookkeeping for AttackHeld: mAttackLength is the time left in the current swing window
    /// and only counts down in Update while the button is held, mAttackLengthReset refills it when
    /// a new swing starts, and the visualizer fields hold the last swing's placement.
    /// </summary>
    protected Vector2 mVisualizerScale;
    protected float mVisualizerAngle;
    protected Vector2 mVisualizerPos;
    [SerializeField] protected GameObject mAttackEffect;
    protected float mAttackLength = 0.1f;
    protected float mAttackLengthReset = 0.1f;
    protected bool mAttackHeld;
    protected Vector3 mAttackDir;
    /// <summary>
    /// Set through SetHasHitThisAttack and cleared by AttackHeld when a swing window runs out, so
    /// it marks whether the current swing has already landed.
    /// </summary>
    public bool hasHitThisAttack;

    /// <summary>
    /// Various ability prefabs which are cloned for the HUD.
    /// </summary>
    public Ability dash_ability,
                   spectral_ability,
                   zenith_ability;
    /// <summary>
    /// Copies made in Awake; readiness checks, StartCooldown calls and the Water level cooldown
    /// cuts all act on these copies, while the Perform and End methods read effect_data from the
    /// assigned originals.
    /// </summary>
    protected Ability dash_ability_clone,
                      spectral_ability_clone,
                      zenith_ability_clone;

    /// <summary>
    /// Maximum amount of resource the player can have.
    /// </summary>
    public float max_resource;

    // STATUS EFFECT SCRIPTING /////////////////////////////////////
    protected bool invulnerable;                 // Disclude damage from being taken
    ////////////////////////////////////////////////////////////////

    protected bool has_died;

    /// <summary>
    /// Found in Awake as the child named DashParticles; StartDash only plays it when it was found.
    /// </summary>
    private ParticleSystem dash_particles;

    // ELEMENTAL STAT MODIFIER SCRIPTING /////////////////////////
    public Dictionary<Element, int> mLevels = new Dictionary<Element, int>();
    public Dictionary<Element, float> mExp = new Dictionary<Element, float>();
    public Dictionary<Element, float> mExpNeeded = new Dictionary<Element, float>();
    public Dictionary<Element, float> mExpMod = new Dictionary<Element, float>();
    /// <summary>
    /// Shape the level curve in DetermineExpNeeded: needed = (level / 0.2)^1.05, about 5.42 at
    /// level 1 and 11.22 at level 2.
    /// </summary>
    protected float x_factor = 0.2f;
    protected float y_factor = 1.05f;
    ///////////////////////////////////////////////////////////////

    // SOUND SCRIPTING /////////////////////////////////////////////
    protected float mHitAmount;
    ////////////////////////////////////////////////////////////////

    // Stage Scripting /////////////////////////////////////////////
    [SerializeField]
    public bool mLifeDrainActive = true;
    public bool reload;
    /// <summary>
    /// Counts down after entering a room; while positive the camera confiner keeps the damping of 1
    /// set on entry, and once it reaches 0 Update sets damping to 0.
    /// </summary>
    private float mCamTimer;
    //////////////////////////////////////////////////////////////

    protected float mAttackSpeedTimer;
    protected override void Awake()
    {
        base.Awake();

        mInput = new PlayerInput();
        mRigidBody = gameObject.GetComponent<Rigidbody2D>();
        anim = gameObject.GetComponentInChildren<Animator>();

        // The hitbox collider starts off so the attack only touches anything while AttackHeld
        // turns it on.
        mAttackHitbox.GetComponentInChildren<Collider2D>().enabled = false;

        // Looked up by name; SceneChanged repeats the lookup after each scene change because this
        // object persists between scenes.
        gate = GameObject.Find("Gate");

        // Player-only stats are added to mStats from the serialized base values; RESOURCE starts
        // at 0.
        mStats.Add(StatType.ATTACK_SPEED, baseAttackSpeed);
        mStats.Add(StatType.ATTACK_RANGE, baseAttackRange);
        mStats.Add(StatType.PIERCING, basePiercing);
        mStats.Add(StatType.LIFE_DRAIN, baseLifeDrain);
        mStats.Add(StatType.RESOURCE, 0f);

        mLevels.Add(Element.AIR, 1);
        mLevels.Add(Element.EARTH, 1);
        mLevels.Add(Element.FIRE, 1);
        mLevels.Add(Element.WATER, 1);

        mExp.Add(Element.AIR, 0);
        mExp.Add(Element.EARTH, 0);
        mExp.Add(Element.FIRE, 0);
        mExp.Add(Element.WATER, 0);

        // Zero placeholders only create the keys; the loop below replaces each with the level 1
        // threshold.
        mExpNeeded.Add(Element.AIR, 0);
        mExpNeeded.Add(Element.EARTH, 0);
        mExpNeeded.Add(Element.FIRE, 0);
        mExpNeeded.Add(Element.WATER, 0);

        mExpMod.Add(Element.AIR, 1);
        mExpMod.Add(Element.EARTH, 1);
        mExpMod.Add(Element.FIRE, 1);
        mExpMod.Add(Element.WATER, 1);

        // Enum.GetValues also returns DEFAULT, which has no dictionary entries, so it is skipped.
        foreach(Element e in Enum.GetValues(typeof(Element)))
        {
            if(e != Element.DEFAULT)
            {
                DetermineExpNeeded(e);
            }
        }

        dash_particles = transform.Find("DashParticles").GetComponent<ParticleSystem>();

        // Each ability is copied so per-run changes stay on this player's copies, and each copy
        // gets a reference back to this GameObject.
        dash_ability_clone = Instantiate(dash_ability);
        spectral_ability_clone = Instantiate(spectral_ability);
        zenith_ability_clone = Instantiate(zenith_ability);

        dash_ability_clone.playerRef = gameObject;
        spectral_ability_clone.playerRef = gameObject;
        zenith_ability_clone.playerRef = gameObject;

        // HUD level slots 0 to 3 are AIR, EARTH, FIRE and WATER in that order, the same order
        // SendHUDInfo uses each frame.
        HUDHandler.Instance.UpdateLevelIndex(0, mLevels[Element.AIR]);
        HUDHandler.Instance.UpdateLevelIndex(1, mLevels[Element.EARTH]);
        HUDHandler.Instance.UpdateLevelIndex(2, mLevels[Element.FIRE]);
        HUDHandler.Instance.UpdateLevelIndex(3, mLevels[Element.WATER]);
        HUDHandler.Instance.CreateAbilityIcons(ref dash_ability_clone, ref spectral_ability_clone, ref zenith_ability_clone);

        // The first Player keeps itself across scene loads and listens for scene changes; any
        // later Player destroys its own GameObject, after the setup above has already run on it.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.activeSceneChanged += SceneChanged;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    protected virtual void OnEnable()
    {
        // mInput is created in Awake, which Unity runs before the first OnEnable, so it exists
        // here.
        mInput.Player.Reroll.performed += RerollStage;
        mInput.Player.Dash.performed += StartDash;
        mInput.Player.SpectralAbility.performed += StartAbility;
        mInput.Player.SpectralZenith.performed += StartZenith;
        mInput.Player.Attack.performed += StartAttack;
        mInput.Player.Attack.canceled += EndAttack;
        mInput.Player.Pause.performed += PauseGame;
        mInput.Player.NextLoop.performed += NextLoop;
        movement = mInput.Player.Movement;
        attack = mInput.Player.Attack;
        mInput.Enable();
    }

    protected virtual void OnDisable()
    {
        // Mirrors OnEnable, detaching the same handlers so a disabled player ignores input.
        mInput.Player.Reroll.performed -= RerollStage;
        mInput.Player.Dash.performed -= StartDash;
        mInput.Player.SpectralAbility.performed -= StartAbility;
        mInput.Player.SpectralZenith.performed -= StartZenith;
        mInput.Player.Attack.performed -= StartAttack;
        mInput.Player.Attack.canceled -= EndAttack;
        mInput.Player.Pause.performed -= PauseGame;
        mInput.Player.NextLoop.performed -= NextLoop;
        movement.Disable();
        attack.Disable();
        mInput.Disable();
    }

    /// <summary>
    /// Runs on SceneManager.activeSceneChanged for the persistent player and rebinds the virtual
    /// camera and gate by name in the new scene; if no object named CM vcam1(Clone) exists, the
    /// previous mVirtualCam is kept.
    /// </summary>
    protected void SceneChanged(Scene arg0, Scene arg1)
    {
        GameObject pro_cam = GameObject.Find("CM vcam1(Clone)");
        gate = GameObject.Find("Gate");
        if (pro_cam != null)
        {
            mVirtualCam = pro_cam.GetComponent<CinemachineVirtualCamera>();
        }
        // Unity's overloaded equality makes this compare as null once the object is destroyed,
        // while the static event can still call this handler.
        if (this != null)
        {
            mVirtualCam.Follow = transform;
        }
    }

    protected override void Update()
    {
        base.Update();

        // The swing window only runs down while the button is held, so releasing mid-swing pauses
        // it.
        if (mAttackHeld && mAttackLength > 0)
        {
            mAttackLength -= Time.deltaTime;
        }

        if(mAttackSpeedTimer > 0)
        {
            mAttackSpeedTimer -= Time.deltaTime;
        }

        // After a room change the damping of 1 lasts mCamTimerReset seconds (0.6 by default);
        // after that damping is set to 0 on every frame.
        if(mCamTimer > 0)
        {
            mCamTimer -= Time.deltaTime;
        }
        else
        {
            if(mVirtualCam != null)
            {
                mVirtualCam.GetComponent<CinemachineConfiner>().m_Damping = 0;
            }
        }

        // Level-ups from exp gained earlier apply before the state machine runs, lifeforce drains
        // before the death check reads it, and the HUD gets the final values.
        UpdateLevels();
        UpdateStates();
        // The stage modifier is fixed at 5 here, so with LIFE_DRAIN 1 the player loses 5 lifeforce
        // per second.
        LifeForceDrain(5f);

        // has_died keeps Die from running again on later frames while lifeforce stays at or below
        // 0.
        if(mStats[StatType.LIFEFORCE] <= 0 && !has_died)
        {
            Die();
        }

        SendHUDInfo();
    }

    /// <summary>
    /// Pushes lifeforce, move direction, status effects and element levels to the HUD every frame;
    /// slot order matches Awake.
    /// </summary>
    protected void SendHUDInfo()
    {
        HUDHandler.Instance.SetLifeForce(mStats[StatType.LIFEFORCE]);
        HUDHandler.Instance.SetDirection(movement.ReadValue<Vector2>());
        HUDHandler.Instance.SetStatusEffects(ref effect_data);
        HUDHandler.Instance.UpdateLevelIndex(0, mLevels[Element.AIR]);
        HUDHandler.Instance.UpdateLevelIndex(1, mLevels[Element.EARTH]);
        HUDHandler.Instance.UpdateLevelIndex(2, mLevels[Element.FIRE]);
        HUDHandler.Instance.UpdateLevelIndex(3, mLevels[Element.WATER]);
    }

    protected virtual void FixedUpdate()
    {
        // Inside FixedUpdate Unity's Time.deltaTime returns the fixed step. With SPEED 200 and a
        // 0.02 s step, walking at full input gives 4 units/s and dashing 10 units/s along mDashDir
        // captured when the dash began; a zero mDashDir dashes in place.
        if(mState == PlayerState.DASHING || mState == PlayerState.CROWD_CONTROLLED)
        {
            mRigidBody.velocity = mDashDir * mStats[StatType.SPEED] * 2.5f * Time.deltaTime;
        }
        else if(mState != PlayerState.CROWD_CONTROLLED)
        {
            mRigidBody.velocity = movement.ReadValue<Vector2>() * mStats[StatType.SPEED] * Time.deltaTime;
            if (anim)
            {
                anim.SetFloat("Horizontal", movement.ReadValue<Vector2>().x);
                anim.SetFloat("Vertical", movement.ReadValue<Vector2>().y);
                anim.SetFloat("Speed", movement.ReadValue<Vector2>().sqrMagnitude);
            }

        }

    }

    /// <summary>
    /// Each element can gain at most one level per frame; leftover exp carries over and a second
    /// level-up waits for the next Update. Example: FIRE exp 12 at level 1 (needed 5.42) leaves
    /// 6.58, goes to level 2, needs 11.22, and the bar shows about 0.59.
    /// </summary>
    private void UpdateLevels()
    {
        if (mExp[Element.FIRE] >= mExpNeeded[Element.FIRE])
        {
            mExp[Element.FIRE] -= mExpNeeded[Element.FIRE];
            mLevels[Element.FIRE]++;
            LevelUp(Element.FIRE);
            // The bar is filled after LevelUp has recalculated mExpNeeded, so it shows the new
            // threshold.
            HUDHandler.Instance.mFirePB.fillAmount = mExp[Element.FIRE] / mExpNeeded[Element.FIRE];
        }

        if (mExp[Element.WATER] >= mExpNeeded[Element.WATER])
        {
            mExp[Element.WATER] -= mExpNeeded[Element.WATER];
            mLevels[Element.WATER]++;
            LevelUp(Element.WATER);
            HUDHandler.Instance.mWaterPB.fillAmount = mExp[Element.WATER] / mExpNeeded[Element.WATER];
        }

        if (mExp[Element.AIR] >= mExpNeeded[Element.AIR])
        {
            mExp[Element.AIR] -= mExpNeeded[Element.AIR];
            mLevels[Element.AIR]++;
            LevelUp(Element.AIR);
            HUDHandler.Instance.mAirPB.fillAmount = mExp[Element.AIR] / mExpNeeded[Element.AIR];
        }

        if (mExp[Element.EARTH] >= mExpNeeded[Element.EARTH])
        {
            mExp[Element.EARTH] -= mExpNeeded[Element.EARTH];
            mLevels[Element.EARTH]++;
            LevelUp(Element.EARTH);
            HUDHandler.Instance.mEarthPB.fillAmount = mExp[Element.EARTH] / mExpNeeded[Element.EARTH];
        }
    }

    private void UpdateStates()
    {
        switch (mState)
        {
            case PlayerState.IDLE:
                mDashTimer = mDashReset; // reset the dash timer while idle

                // check to transition from idle to moving
                if(movement.ReadValue<Vector2>() != new Vector2(0, 0))
                {
                    mState = PlayerState.MOVING;
                }

                break;
            case PlayerState.MOVING:
                // check to transition from moving to idle
                if(movement.ReadValue<Vector2>() == new Vector2(0, 0))
                {
                    mState = PlayerState.IDLE;
                }

                break;
            case PlayerState.DASHING:
                // The timer is refilled only in IDLE, so pressing dash again while DASHING does
                // not lengthen the dash.
                mDashTimer -= Time.deltaTime;

                // check to transition from dashing to idle
                if(mDashTimer <= 0)
                {
                    mState = PlayerState.IDLE;
                }

                break;
            // HIT lasts a single Update: it arms the invincibility timer (mInvReset, 0.5 s by
            // default) and moves on to INVINCIBLE.
            case PlayerState.HIT:
                mInvTimer = mInvReset;
                mState = PlayerState.INVINCIBLE;
                break;
            case PlayerState.INVINCIBLE:
                // Contact damage is blocked while INVINCIBLE; when the timer runs out the player
                // returns to IDLE and may be hurt again.
                if(mInvTimer > 0)
                {
                    mInvTimer -= Time.deltaTime;
                }
                else
                {
                    mState = PlayerState.IDLE;
                }
                break;
            // Nothing in this switch leaves CROWD_CONTROLLED; FixedUpdate keeps pushing along
            // mDashDir until something else changes mState.
            case PlayerState.CROWD_CONTROLLED:
                break;
        }
    }

    protected void LevelUp(Element e)
    {
        // Stats use the new level, which UpdateLevels has already incremented, and the next
        // threshold is computed from it.
        LevelStats(e);
        DetermineExpNeeded(e);
    }
    protected void LevelStats(Element e)
    {
        switch (e)
        {
            case Element.FIRE: // Damage and Piercing
                // Fire bonus = 3·(L−1)·(0.7 + 0.0175·(L−1)) over baseDamage: level 2 adds 2.15,
                // level 3 adds 4.41. Water and Air use the same curve scaled by 50 and 25.
                mStats[StatType.DAMAGE] = baseDamage + (3 * (mLevels[Element.FIRE] - 1) * (0.7f + 0.0175f * (mLevels[Element.FIRE] - 1)));
                mStats[StatType.PIERCING]++;
                break;
            case Element.WATER: // Cooldown and Knockback Power
                // Each Water level multiplies all three ability cooldowns by 0.9, so two levels
                // leave 81% of the starting cooldown.
                dash_ability_clone.maxCooldown *= 0.9f;
                spectral_ability_clone.maxCooldown *= 0.9f;
                zenith_ability_clone.maxCooldown *= 0.9f;
                mStats[StatType.KNOCKBACK_POWER] = baseKnockBackPower + (50 * (mLevels[Element.WATER] - 1) * (0.7f + 0.0175f * (mLevels[Element.WATER] - 1)));
                break;
            case Element.AIR: // Attack Speed and Speed
                mStats[StatType.SPEED] = baseSpeed + (25 * (mLevels[Element.AIR] - 1) * (0.7f + 0.0175f * (mLevels[Element.AIR] - 1)));
                // ATTACK_SPEED is the pause between swings in AttackHeld, so lowering it attacks
                // more often.
                mStats[StatType.ATTACK_SPEED] -= 0.1f;
                break;
            case Element.EARTH: // Life Force and Attack Size
                mStats[StatType.LIFE_DRAIN] -= 0.1f;
                // ATTACK_RANGE becomes the hitbox's y scale and the attack effect's size in
                // AttackHeld.
                mStats[StatType.ATTACK_RANGE] += 0.75f;
                break;
        }
    }
    protected void DetermineExpNeeded(Element e)
    {
        // mLevels[e] is an int but x_factor is a float, so the division is floating point, and the
        // 1.05 power makes thresholds grow slightly faster than linearly.
        mExpNeeded[e] = (float)Math.Pow(mLevels[e] / x_factor, y_factor);
    }

    /// <summary>
    /// Drains the player's lifeforce over time.
    /// </summary>
    /// <param name="stage_modifier">: The modifier determined by the stage's corruption value.</param>
    protected void LifeForceDrain(float stage_modifier)
    {
        // Loop sets this to false before loading the next scene, stopping the drain.
        if(mLifeDrainActive)
        {
            mStats[StatType.LIFEFORCE] -= Time.deltaTime * mStats[StatType.LIFE_DRAIN] * stage_modifier;
        }
    }

    protected void Die()
    {
        // has_died is set first so Update won't call this again; the notice object is only shown
        // when one is assigned.
        has_died = true;
        if (HUDHandler.Instance.notice)
        {
            HUDHandler.Instance.notice.SetActive(true);
        }
        DeathScreen.Instance.ShowScreen();
    }

    /// <summary>
    /// Handles the dashing ability.
    /// </summary>
    protected virtual void StartDash(InputAction.CallbackContext obj)
    {
        // State and movement change on every press; the cooldown only gates the extra effects and
        // sound in PerformDashAbility. Direction is the current movement input.
        mState = PlayerState.DASHING;
        if (dash_particles) dash_particles.Play();
        AudioManager.instance.Play("Dash", 0.35f) ;
        mDashDir = movement.ReadValue<Vector2>();

        if (dash_ability_clone.IsReady())
        {
            dash_ability_clone.StartCooldown();
            PerformDashAbility();
        }
    }
    protected virtual void PerformDashAbility()
    {
        Debug.Log("Dash Ability Activated.");
        // The sound plays with a random pitch offset between −0.25 and 0.25 around its configured
        // pitch; if no sound with this name exists nothing plays.
        Sound s = Array.Find(sounds, sound => sound.name == "DashAbility");
        if (s != null)
        {
            float pitchVariation = UnityEngine.Random.Range(-0.25f, 0.25f);
            s.source.pitch = s.pitch + pitchVariation;
            s.source.Play();
        }
        // Each effect is instantiated so the applied copy is separate from the asset listed on the
        // ability.
        foreach (StatusEffect effect in dash_ability.effect_data)
        {
            ApplyEffect(Instantiate(effect));
        }
    }

    public virtual void EndDashAbility()
    {
        foreach (StatusEffect effect in dash_ability.effect_data)
        {
            StartCoroutine(RemoveEffect(effect));
        }
    }

    /// <summary>
    /// Handles the attack ability.
    /// </summary>
    protected virtual void StartAttack(InputAction.CallbackContext obj)
    {
        // Each press starts a new AttackHeld coroutine; it ends on the first frame after EndAttack
        // clears mAttackHeld.
        mAttackHeld = true;
        StartCoroutine(AttackHeld());
    }

    protected virtual void EndAttack(InputAction.CallbackContext obj)
    {
        mAttackHeld = false;
        // Hides the hitbox immediately on release instead of waiting for the coroutine to exit.
        mAttackHitbox.GetComponentInChildren<SpriteRenderer>().enabled = false;
        mAttackHitbox.GetComponentInChildren<Collider2D>().enabled = false;
    }

    protected virtual System.Collections.IEnumerator AttackHeld()
    {

        // Runs once per frame while held. With ATTACK_SPEED 0.5 the hitbox shows for the 0.1 s
        // swing window while the cooldown is held at 0.5; when the window hits 0 the hitbox hides
        // and the timer runs down for 0.5 s, then a new swing refills the window, so a swing
        // starts about every 0.6 s.
        while (mAttackHeld)
        {
            mAttackDir = attack.ReadValue<Vector2>();
            mAttackHitbox.GetComponentInChildren<SpriteRenderer>().enabled = true;
            mAttackHitbox.GetComponentInChildren<BoxCollider2D>().enabled = true;
            // Enabling then disabling within the same frame keeps the hitbox off outside a swing
            // window; hasHitThisAttack resets so the next swing can land again.
            if (mAttackLength <= 0)
            {
                mAttackHitbox.GetComponentInChildren<SpriteRenderer>().enabled = false;
                mAttackHitbox.GetComponentInChildren<BoxCollider2D>().enabled = false;
                hasHitThisAttack = false;
            }
            else
            {
                // While a swing is active the cooldown is pinned at full, so it only starts
                // counting once the window ends.
                mAttackSpeedTimer = mStats[StatType.ATTACK_SPEED];
            }
            if (mAttackSpeedTimer <= 0)
            {
                mAttackLength = mAttackLengthReset;
                var attackEff = Instantiate(mAttackEffect, gameObject.transform);

                // mAttackDir is not normalized, so partial input puts the hitbox closer than 0.5
                // units; the angle minus 90 turns the hitbox's local up toward the attack
                // direction.
                mVisualizerPos = gameObject.transform.position + mAttackDir * 0.5f;
                mVisualizerAngle = Mathf.Atan2(mAttackDir.y, mAttackDir.x) * Mathf.Rad2Deg;
                mVisualizerScale = new Vector3(1, mStats[StatType.ATTACK_RANGE]);

                mAttackHitbox.transform.position = mVisualizerPos;
                mAttackHitbox.transform.localScale = mVisualizerScale;
                mAttackHitbox.transform.rotation = Quaternion.AngleAxis(mVisualizerAngle - 90, Vector3.forward);

                // The effect is spawned as a child and then detached, so it stays where the swing
                // happened instead of following the player.
                attackEff.transform.parent = null;
                attackEff.transform.position = mVisualizerPos;
                attackEff.transform.localScale = new Vector3(mVisualizerScale.y, mVisualizerScale.y, 0);
                attackEff.transform.rotation = Quaternion.AngleAxis(mVisualizerAngle + 90, gameObject.transform.forward);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Handles the spectral ability.
    /// </summary>
    private void StartAbility(InputAction.CallbackContext obj)
    {
        // A press while the ability is cooling down does nothing.
        if (spectral_ability_clone.IsReady())
        {
            spectral_ability_clone.StartCooldown();
            PerformSpectral();
        }
    }
    protected virtual void PerformSpectral()
    {
        Debug.Log("Spectral Ability Activated!");
        Sound s = Array.Find(sounds, sound => sound.name == "Spectral");
        if (s != null)
        {
            float pitchVariation = UnityEngine.Random.Range(-0.25f, 0.25f);
            s.source.pitch = s.pitch + pitchVariation;
            s.source.Play();
        }
        foreach (StatusEffect effect in spectral_ability.effect_data)
        {
            ApplyEffect(Instantiate(effect));
        }
    }
    public virtual void EndSpectral()
    {
        foreach (StatusEffect effect in spectral_ability.effect_data)
        {
            StartCoroutine(RemoveEffect(effect));
        }
    }

    /// <summary>
    /// Handles the spectral zenith ability.
    /// </summary>
    private void StartZenith(InputAction.CallbackContext obj)
    {
        if (zenith_ability_clone.IsReady())
        {
            zenith_ability_clone.StartCooldown();
            PerformZenith();
        }
    }
    protected virtual void PerformZenith()
    {
        Debug.Log("Spectral Zenith Activated!");
        Sound s = Array.Find(sounds, sound => sound.name == "Zenith");
        if (s != null)
        {
            float pitchVariation = UnityEngine.Random.Range(-0.25f, 0.25f);
            s.source.pitch = s.pitch + pitchVariation;
            s.source.Play();
        }
        foreach (StatusEffect effect in zenith_ability.effect_data)
        {
            ApplyEffect(Instantiate(effect));
        }
    }
    public virtual void EndZenith()
    {
        foreach (StatusEffect effect in zenith_ability.effect_data)
        {
            StartCoroutine(RemoveEffect(effect));
        }
    }

    private void RerollStage(InputAction.CallbackContext obj)
    {
        Debug.Log("Rerolling the stage.");
        if (HUDHandler.Instance.notice)
        {
            HUDHandler.Instance.notice.SetActive(true);
        }
        // The reset flag is set and the notice shown even when the generator refuses the reroll.
        LevelGenerator.Instance.player_reset = true;
        if (LevelGenerator.Instance.CanBeRerolled())
        {
            LevelGenerator.Instance.Reroll();
        }
        else
        {
            Debug.Log("Cannot yet reroll.");
        }
    }

    private void NextLoop(InputAction.CallbackContext obj)
    {
        // Same scene transition as touching the Finish trigger.
        StartCoroutine(Loop());
    }

    private void PauseGame(InputAction.CallbackContext obj)
    {
        // PauseMenu's static is_paused flag decides whether this press resumes or pauses.
        if (PauseMenu.is_paused)
        {
            PauseMenu.Resume();
        }
        else
        {
            PauseMenu.Pause();
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D other)
    {
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // The player's own attack hitbox is ignored by all of the trigger handling below.
        if(other.tag == "PlayerAttack")
        {
            return;
        }

        if(other.tag == "Room")
        {
            // The camera is confined to the entered room with damping for mCamTimerReset seconds,
            // after which Update drops damping to 0.
            if (mVirtualCam != null)
            {
                mVirtualCam.GetComponent<CinemachineConfiner>().m_BoundingShape2D = other.GetComponent<Collider2D>();
                mVirtualCam.GetComponent<CinemachineConfiner>().m_Damping = 1;
                mCamTimer = mCamTimerReset;
            }
            // Entering a room wakes it: its Grid is enabled, every spawner under Enemy Spawns
            // spawns, and each child except ones tagged Finish is activated.
            other.GetComponent<Grid>().enabled = true;
            Transform enemy_spawns = other.transform.Find("Enemy Spawns");
            if(enemy_spawns != null)
            {
                for(int i = 0; i < enemy_spawns.childCount; ++i)
                {
                    enemy_spawns.GetChild(i).gameObject.GetComponent<EnemySpawner>().SpawnEnemies();
                }
            }
            foreach (Transform room_transform in other.transform)
            {
                if (!room_transform.CompareTag("Finish"))
                {
                    room_transform.gameObject.SetActive(true);
                }
            }
            // The A* graph is rescanned so pathfinding sees the newly active room; skipped when no
            // AstarPath is active.
            if (AstarPath.active)
            {
                AstarPath.active.Scan();
            }
            
        }
        

        if(other.CompareTag("SoulOrb"))
        {
            bool is_found = true;
            // Lifeforce is granted once per orb, before the element loop, so turning a DEFAULT
            // element into a real one doesn't add it twice.
            mStats[StatType.LIFEFORCE] += other.gameObject.GetComponent<SoulOrb>().GetLifeForce();
            // Runs at most twice: once to turn DEFAULT into a real element, then once to add exp.
            // Exp added is the orb's XP times mExpMod; the level-up itself happens in the next
            // UpdateLevels.
            while(is_found)
            {
                is_found = false;
                Element soul_element = other.gameObject.GetComponent<SoulOrb>().GetElement();
                switch (soul_element)
                {
                    case Element.DEFAULT:
                        // A DEFAULT orb is given a random element and the loop runs again to award
                        // exp for it. Range(1, 5) with ints excludes 5, so the enum values 1 to 4
                        // can be picked.
                        other.gameObject.GetComponent<SoulOrb>().SetElement((Element)Enum.ToObject(typeof(Element), UnityEngine.Random.Range(1, 5)));
                        is_found = true;
                        break;
                    case Element.AIR:
                        mExp[Element.AIR] += other.gameObject.GetComponent<SoulOrb>().GetXP() * mExpMod[Element.AIR];
                        HUDHandler.Instance.mAirPB.fillAmount = mExp[Element.AIR] / mExpNeeded[Element.AIR];
                        break;
                    case Element.EARTH:
                        mExp[Element.EARTH] += other.gameObject.GetComponent<SoulOrb>().GetXP() * mExpMod[Element.EARTH];
                        HUDHandler.Instance.mEarthPB.fillAmount = mExp[Element.EARTH] / mExpNeeded[Element.EARTH];
                        break;
                    case Element.FIRE:
                        mExp[Element.FIRE] += other.gameObject.GetComponent<SoulOrb>().GetXP() * mExpMod[Element.FIRE];
                        HUDHandler.Instance.mFirePB.fillAmount = mExp[Element.FIRE] / mExpNeeded[Element.FIRE];
                        break;
                    case Element.WATER:
                        mExp[Element.WATER] += other.gameObject.GetComponent<SoulOrb>().GetXP() * mExpMod[Element.WATER];
                        HUDHandler.Instance.mWaterPB.fillAmount = mExp[Element.WATER] / mExpNeeded[Element.WATER];
                        break;
                }
            }
            Destroy(other.gameObject);
        }

        if(other.CompareTag("Finish"))
        {
            StartCoroutine(Loop());
        }
    }

    /// <summary>
    /// Shared by the Finish trigger and the NextLoop input: stops lifeforce drain, plays the gate
    /// closing, waits one second, then loads the next scene in build order, after which
    /// SceneChanged rebinds camera and gate.
    /// </summary>
    private IEnumerator Loop()
    {
        mLifeDrainActive = false;
        gate.GetComponent<GateAnimations>().close_gates();
        yield return new WaitForSeconds(1.0f);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if(other.tag == "Room")
        {
            foreach (Transform room_transform in other.transform)
            {
                // Leaving a room deactivates every child, including Finish-tagged ones that entry
                // left alone.
                room_transform.gameObject.SetActive(false);
            }
        }
    }


    protected virtual void OnTriggerStay2D(Collider2D other)
    {
        if(other.gameObject.tag == "PlayerAttack")
        {
            return; 
        }

        // Contact damage is applied every physics step while touching, but setting HIT starts the
        // invincibility window, and no contact hurts again while HIT. That limits damage to about
        // one hit per 0.5 seconds.
        if(other.gameObject.tag == "Enemy" && mState != PlayerState.INVINCIBLE && mState != PlayerState.HIT && !invulnerable) 
        {
            // Damage comes from an Actor on the touched collider itself, or else from one on its
            // parents.
            if (other.transform.gameObject.GetComponent<Actor>() != null)
            {
                ApplyDamage(other.GetComponent<Actor>().GetDamage(), other.GetComponent<Actor>().on_hit);
            }
            else
            {
                ApplyDamage(other.GetComponentInParent<Actor>().GetDamage(), other.GetComponentInParent<Actor>().on_hit);
            }
            // Setting HIT also flashes the child named Player GFX.
            mState = PlayerState.HIT;
            transform.Find("Player GFX").GetComponent<DamageFlash>().Flash();
        }
    }

    protected virtual void OnCollisionStay2D(Collision2D other)
    {
        if (other.gameObject.tag == "PlayerAttack")
        {
            return;
        }

        if (other.gameObject.tag == "Enemy" && mState != PlayerState.INVINCIBLE && mState != PlayerState.HIT && !invulnerable)
        {
            // Unlike the trigger path, only an Actor on the collided transform is used.
            ApplyDamage(other.transform.GetComponent<Actor>().GetDamage(), other.transform.GetComponent<Actor>().on_hit);
            mState = PlayerState.HIT;
            transform.Find("Player GFX").GetComponent<DamageFlash>().Flash();
        }
    }

    public int GetPiercingCount()
    {
        // The float stat is truncated, so 2.9 piercing counts as 2.
        return (int)mStats[StatType.PIERCING];
    }

    public void SetHasHitThisAttack()
    {
        hasHitThisAttack = true;
    }

    public float GetFireVal()
    {
        // Progress toward the next level, normally 0 to 1; it can exceed 1 between an orb pickup
        // and the next UpdateLevels.
        return mExp[Element.FIRE] / mExpNeeded[Element.FIRE];
    }

    public float GetWaterVal()
    {
        return mExp[Element.WATER] / mExpNeeded[Element.WATER];
    }

    public float GetEarthVal()
    {
        return mExp[Element.EARTH] / mExpNeeded[Element.EARTH];
    }

    public float GetAirVal()
    {
        return mExp[Element.AIR] / mExpNeeded[Element.AIR];
    }
}
