/*
 * Zenith starts a last-stand window that switches off mLifeDrainActive. Update counts that window
 * down in real frame time, and when it runs out it switches life drain back on and refills the
 * timer to last_stand_max.
 */
using UnityEngine;

public class Galvarino : Player
{
    /// <summary>
    /// Starts equal to last_stand_max; after each expiry it is reset to that value.
    /// </summary>
    private float last_stand_timer = 5.0f;
    private bool last_stand_active = false;
    private float last_stand_max = 5.0f;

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
    }

    public override void EndDashAbility()
    {
        base.EndDashAbility();
    }

    protected override void PerformSpectral()
    {
        base.PerformSpectral();
    }

    public override void EndSpectral()
    {
        base.EndSpectral();
    }

    protected override void PerformZenith()
    {
        base.PerformZenith();
        // Calling this again during an active window leaves the timer running rather than
        // restarting it.
        last_stand_active = true;
        mLifeDrainActive = false;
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
        if (last_stand_active)
        {
            // Counting down at 60 fps, the window lasts about 300 frames for the 5-second default.
            last_stand_timer -= Time.deltaTime;
            if (last_stand_timer <= 0.0f)
            {
                mLifeDrainActive = true;
                last_stand_active = false;
                last_stand_timer = last_stand_max;
            }
        }
    }
}
