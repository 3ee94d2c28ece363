/*
 * Starts a run as a chosen character and checks movement, combat and progression by pressing input
 * actions, stepping fixed frames and reading private state by reflection. Enemies are slimes with
 * speed zero, so positions and hits stay predictable. Several tests turn off the life drain so
 * that life changes come only from what is under test. Ability timing is read from the copies the
 * player keeps for dash, spectral and zenith. Character indices follow the order of the selection
 * screen.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PlayExtensions;

/// <summary>
/// The player's dash, attack, abilities, soul orbs and status effects.
/// </summary>
public class PlayerTests
{
    /// <summary>
    /// Each index is the number of times StartRun steps the selection forward from Miyamoto.
    /// </summary>
    private const int MIYAMOTO = 0, GALVARINO = 1, MELANKOMAS = 2, FLAMMA = 3;

    /// <summary>
    /// Reads the private state and compares it by name, for example "DASHING" or "IDLE".
    /// </summary>
    private static string State(Player p) => Play.Get<object>(p, "mState").ToString();

    /// <summary>
    /// The player keeps its per-run ability copies in fields named like dash_ability_clone.
    /// </summary>
    private static Ability Clone(Player p, string ability) => Play.Get<Ability>(p, ability + "_ability_clone");

    private static Slime StillSlime(float x, float y, float life = 100f)
    {
        Slime slime = Spawn<Slime>(Enemy("Slime"), new Vector3(x, y, 0));
        // Speed zero keeps the slime in place. The default life of 100 lets damage be read as a
        // difference, and a life of 0 makes the slime die on the next step.
        Play.SetStat(slime, Actor.StatType.SPEED, 0f);
        Play.SetStat(slime, Actor.StatType.LIFEFORCE, life);
        return slime;
    }

    /// <summary>
    /// Not ready and its HUD icon empty at once, then ready and full once its cooldown has run.
    /// </summary>
    private static void AssertCooldown(Player p, string ability)
    {
        Ability clone = Clone(p, ability);
        Assert.False(clone.IsReady());
        Assert.True(clone.abilityIcon.fillAmount < 1f);
        // Waits for the remaining cooldown plus 0.1 s rather than the full maximum, because part
        // of the cooldown has already run.
        Play.Wait(clone.currentCooldown + 0.1f);
        Assert.True(clone.IsReady());
        Assert.Equal(1f, clone.abilityIcon.fillAmount);
    }

    [Fact]
    public void DashRunsAtTwoAndAHalfTimesSpeedWithItsEffectForItsDuration()
    {
        Player p = Play.StartRun(GALVARINO);
        // Galvarino's base speed is 300. During the dash the Swift effect raises it to 360, and
        // the rigidbody moves at 2.5 times that per frame: 360 × 2.5 × deltaTime.
        Play.Press("Movement", 1, 0);
        Play.Press("Dash");
        Assert.Equal("DASHING", State(p));
        Assert.True(p.transform.Find("DashParticles").GetComponent<ParticleSystem>().isPlaying);
        Assert.Contains("[audio] play Dash", Engine.log);
        Assert.Contains("[audio] play DashAbility", Engine.log);
        Play.Wait(0.1f);
        Assert.Equal(360f, Play.Stat(p, Actor.StatType.SPEED), 1);
        Assert.Equal(360f * 2.5f * Time.deltaTime, p.GetComponent<Rigidbody2D>().velocity.x, 2);
        Assert.Contains(p.effect_data, e => e.effect_name == "Swift");
        // By 0.4 s Swift has expired and speed is back to 300, and by 0.6 s the player is moving
        // normally again.
        Play.Wait(0.3f);
        Assert.Empty(p.effect_data);
        Assert.Equal(300f, Play.Stat(p, Actor.StatType.SPEED), 1);
        Play.Wait(0.2f);
        Assert.Equal("MOVING", State(p));
        AssertCooldown(p, "dash");
        Play.NoErrors();
    }

    [Fact]
    public void HeldAttackSwingsTheHitboxAndHitsEnemiesWithDamageKnockbackAndFlash()
    {
        Player p = Play.StartRun(GALVARINO);
        // With the player at x = 10 and the slime at 8.8, the slime is 1.2 units to the left,
        // inside a swing aimed at (-1, 0).
        p.transform.position = new Vector3(10, 0, 0);
        Slime slime = StillSlime(8.8f, 0);
        Play.Wait(Engine.FIXED_STEP);
        Play.Press("Attack", -1, 0);
        Dictionary<GameObject, float> swings = new Dictionary<GameObject, float>();
        float life = Play.Stat(slime, Actor.StatType.LIFEFORCE);
        // Steps 100 fixed frames, recording when each new attack effect appears and checking the
        // first hit as it lands.
        for (int i = 0; i < 100; i++)
        {
            Play.Wait(Engine.FIXED_STEP);
            foreach (GameObject effect in Engine.Roots.Where(g => g.name == "Attack Effect(Clone)" && !swings.ContainsKey(g)))
            {
                swings[effect] = Time.time;
            }
            // Only the first drop is checked: 10 damage, crowd control pushing the slime left, and
            // a red flash on its sprite.
            if (life == 100f && Play.Stat(slime, Actor.StatType.LIFEFORCE) < life)
            {
                life = Play.Stat(slime, Actor.StatType.LIFEFORCE);
                Assert.Equal(100f - 10f, life);
                Assert.Equal("CROWD_CONTROLLED", Play.Get<object>(slime, "mState").ToString());
                Assert.True(Play.Get<Vector2>(slime, "mCCVector").x < 0);
                Assert.Equal(Color.red, slime.transform.Find("GFX").GetComponent<SpriteRenderer>().color);
                Assert.True(p.hasHitThisAttack);
            }
        }
        // Only one hit lands over the whole loop, and the knockback has moved the slime left of
        // its starting spot.
        Assert.Equal(90f, life);
        Assert.True(slime.transform.position.x < 8.8f);
        float[] times = swings.Values.OrderBy(t => t).ToArray();
        Assert.True(times.Length >= 3);
        // Consecutive swings are 0.5 s apart (0.4 + 0.1), checked to one decimal place. The first
        // interval is not checked.
        Assert.Equal(0.4f + 0.1f, times[2] - times[1], 1);

        Play.Release("Attack");
        // Releasing the attack hides and disables the hitbox, so a slime placed on it takes no
        // damage over the next second.
        GameObject hitbox = Play.Get<GameObject>(p, "mAttackHitbox");
        Assert.False(hitbox.GetComponent<SpriteRenderer>().enabled || hitbox.GetComponent<Collider2D>().enabled);
        life = Play.Stat(slime, Actor.StatType.LIFEFORCE);
        slime.transform.position = hitbox.transform.position;
        Play.Wait(1f);
        Assert.Equal(life, Play.Stat(slime, Actor.StatType.LIFEFORCE));
        Play.NoErrors();
    }

    [Fact]
    public void SpectralAbilityOfEachCharacter()
    {
        Player miyamoto = Play.StartRun(MIYAMOTO);
        // Miyamoto's dash spawns one Slash. His spectral ability then fires four homing slashes,
        // and each one targets one of the two slimes.
        StillSlime(5, 0);
        StillSlime(-5, 3);
        Play.Press("Movement", 1, 0);
        Play.Press("Dash");
        Assert.Equal(1, Count("Slash(Clone)"));
        Play.Press("SpectralAbility");
        Play.Wait(Engine.FIXED_STEP);
        Projectile[] slashes = Engine.Roots.Where(g => g.name == "Homing Slash(Clone)").Select(g => g.GetComponent<Projectile>()).ToArray();
        Assert.Equal(4, slashes.Length);
        Assert.All(slashes, s => Assert.IsType<Slime>(Play.Get<Transform>(s, "mTarget").GetComponent<Enemy>()));
        AssertCooldown(miyamoto, "spectral");

        Player galvarino = Play.StartRun(GALVARINO);
        Play.Press("SpectralAbility");
        Play.Wait(0.1f);
        // Galvarino's spectral raises damage from 10 to 15 for less than 2.1 s.
        Assert.Equal(15f, galvarino.GetDamage(), 1);
        Play.Wait(2f);
        Assert.Equal(10f, galvarino.GetDamage(), 1);

        Player melankomas = Play.StartRun(MELANKOMAS);
        Play.Press("Movement", 0, 1);
        Play.Press("Dash");
        // Melankomas's dash moves him 7 units in the movement direction, here straight up. The
        // slime is then placed 1.5 units to his right.
        Assert.Equal(7f, melankomas.transform.position.y, 1);
        Play.Release("Movement");
        Slime slime = StillSlime(1.5f, 7);
        Play.Press("SpectralAbility");
        GameObject aoe = melankomas.transform.Find("AOE").gameObject;
        Assert.True(aoe.activeSelf);
        Play.Wait(Engine.FIXED_STEP);
        // The AOE deals 1.5 × 10 = 15 damage within one fixed step and switches off again by about
        // 2.1 s.
        Assert.Equal(100f - 1.5f * 10f, Play.Stat(slime, Actor.StatType.LIFEFORCE));
        Play.Wait(2.1f);
        Assert.False(aoe.activeSelf);

        Player flamma = Play.StartRun(FLAMMA);
        Play.Press("SpectralAbility");
        Play.Wait(Engine.FIXED_STEP);
        // Flamma's spectral adds a Bash effect and turns on the AOE. The effect list is empty
        // again within 2 s, and the spectral is then checked to come off cooldown.
        Assert.Contains(flamma.effect_data, e => e.name == "Bash(Clone)");
        Assert.True(flamma.transform.Find("AOE").gameObject.activeSelf);
        Play.Wait(2f);
        Assert.Empty(flamma.effect_data);
        AssertCooldown(flamma, "spectral");
        Play.NoErrors();
    }

    [Fact]
    public void ZenithOfEachCharacter()
    {
        Player miyamoto = Play.StartRun(MIYAMOTO);
        Play.Press("SpectralZenith");
        // With no enemy in range, Miyamoto's zenith ends at once and leaves him idle and
        // collidable.
        Play.Wait(0.2f);
        Assert.Equal("IDLE", State(miyamoto));
        Assert.True(miyamoto.GetComponent<Collider2D>().enabled);

        Player galvarino = Play.StartRun(GALVARINO);
        float life = Play.Stat(galvarino, Actor.StatType.LIFEFORCE);
        Play.Press("SpectralZenith");
        // Galvarino's zenith holds his life steady for 5 s: it is unchanged at 4.9 s, and the
        // drain is running again by 5.1 s.
        Play.Wait(4.9f);
        Assert.Equal(life, Play.Stat(galvarino, Actor.StatType.LIFEFORCE));
        Play.Wait(0.2f);
        Assert.True(galvarino.mLifeDrainActive);
        AssertCooldown(galvarino, "zenith");

        Player melankomas = Play.StartRun(MELANKOMAS);
        // With the drain off, the zenith's invulnerability means the slime at his position costs
        // Melankomas no life for 4.5 s, but it does cost life by 5.1 s.
        melankomas.mLifeDrainActive = false;
        life = Play.Stat(melankomas, Actor.StatType.LIFEFORCE);
        Play.Press("SpectralZenith");
        StillSlime(0, 0);
        Play.Wait(4.5f);
        Assert.Equal(life, Play.Stat(melankomas, Actor.StatType.LIFEFORCE));
        Play.Wait(0.6f);
        Assert.True(Play.Stat(melankomas, Actor.StatType.LIFEFORCE) < life);

        Player flamma = Play.StartRun(FLAMMA);
        Play.Press("SpectralZenith");
        Play.Wait(0.1f);
        // Flamma's zenith lifts damage to 15, and it is back to 10 by 5.1 s.
        Assert.Equal(15f, flamma.GetDamage(), 1);
        Play.Wait(5f);
        Assert.Equal(10f, flamma.GetDamage(), 1);
        Play.NoErrors();
    }

    [Fact]
    public void MiyamotosZenithDashesThroughTheEnemiesInsideItsRadius()
    {
        Miyamoto miyamoto = (Miyamoto)Play.StartRun(MIYAMOTO);
        // Two slimes lie within the zenith's reach and a third at x = 20 lies outside it.
        Slime[] slimes = { StillSlime(4, 0), StillSlime(-3, 3) };
        StillSlime(20, 0);
        Play.Wait(Engine.FIXED_STEP);
        Play.Press("SpectralZenith");
        Play.Wait(0.1f);
        // Miyamoto targets only the two near slimes and turns off his collider while he dashes
        // between them. Each target takes three hits of 10, leaving 70.
        Assert.Equal(2, miyamoto.flowing_targets.Count);
        Assert.False(miyamoto.GetComponent<Collider2D>().enabled);
        Play.Wait(2f);
        Assert.All(slimes, s => Assert.Equal(100f - 3 * 10f, Play.Stat(s, Actor.StatType.LIFEFORCE)));
        Assert.Empty(miyamoto.flowing_targets);
        Assert.True(miyamoto.GetComponent<Collider2D>().enabled);
        Assert.Equal("IDLE", State(miyamoto));
        Play.NoErrors();
    }

    [Fact]
    public void FlammasBashActsThroughTriggerContacts()
    {
        Player flamma = Play.StartRun(FLAMMA);
        // With the drain off, the 5 life lost in 0.1 s comes only from the slime placed on top of
        // Flamma.
        flamma.mLifeDrainActive = false;
        flamma.transform.position = new Vector3(10, 0, 0);
        float life = Play.Stat(flamma, Actor.StatType.LIFEFORCE);
        Slime slime = StillSlime(10, 0);
        Play.Wait(0.1f);
        Assert.Equal(life - 5f, Play.Stat(flamma, Actor.StatType.LIFEFORCE));

        // The slime is moved away before Bash starts, so the bash first touches it when it is
        // moved back to 9.5, half a unit left of Flamma.
        slime.transform.position = new Vector3(14, 0, 0);
        Play.Wait(0.5f);
        Play.Press("SpectralAbility");
        Play.Wait(Engine.FIXED_STEP);
        float before = Play.Stat(slime, Actor.StatType.LIFEFORCE);
        slime.transform.position = new Vector3(9.5f, 0, 0);
        Play.Wait(Engine.FIXED_STEP);
        // That contact costs the slime 15 plus 10, gives Flamma 1 resource and knocks the slime
        // left, while Flamma takes no further damage.
        Assert.Equal(before - 15f - 10f, Play.Stat(slime, Actor.StatType.LIFEFORCE));
        Assert.Equal(1f, Play.Stat(flamma, Actor.StatType.RESOURCE));
        Assert.Equal("CROWD_CONTROLLED", Play.Get<object>(slime, "mState").ToString());
        Assert.True(Play.Get<Vector2>(slime, "mCCVector").x < 0);
        Assert.Equal(life - 5f, Play.Stat(flamma, Actor.StatType.LIFEFORCE));

        // A ghost projectile is spawned on Flamma only to check that its trigger contact logs no
        // error.
        GameObject bolt = Play.Get<GameObject>(((GameObject)Resources.Load(Enemy("Ghost"))).GetComponent<Ghost>(), "GhostProjectile");
        Object.Instantiate(bolt, flamma.transform.position, Quaternion.identity);
        Play.Wait(0.04f);
        Play.NoErrors();
    }

    [Fact]
    public void SoulOrbsFlyToThePlayerAndRaiseElementLevelsShownInTheHud()
    {
        Player p = Play.StartRun(GALVARINO);
        p.mLifeDrainActive = false;
        float before = Play.Stat(p, Actor.StatType.LIFEFORCE);
        // A slime with 0 life dies on the next step and leaves a soul orb where it stood. The orb
        // flies toward the player and is gone within 3.5 s, adding 5 exp in total and 5 life.
        Slime slime = StillSlime(4, 0, 0f);
        Play.Wait(Engine.FIXED_STEP);
        SoulOrb orb = Engine.Roots.Single(g => g.name == "Soul Orb(Clone)").GetComponent<SoulOrb>();
        Assert.Equal(slime.transform.position, orb.transform.position);
        Play.Wait(0.5f);
        Assert.True(orb.transform.position.x < 4f);
        Play.Wait(3f);
        Assert.True(orb == null);
        Assert.Equal(5f, p.mExp.Values.Sum(), 3);
        Assert.Equal(before + 5f, Play.Stat(p, Actor.StatType.LIFEFORCE));

        Play.Wait(1f);
        foreach (Actor.Element e in new[] { Actor.Element.AIR, Actor.Element.EARTH, Actor.Element.WATER })
        {
            p.mExp[e] = 0;
        }
        // All four experience pools are cleared so that the next orbs are the only source of
        // experience.
        p.mExp[Actor.Element.FIRE] = 0;
        void Orbs(int count, Actor.Element element, float xp, float life_force)
        {
            for (int i = 0; i < count; i++)
            {
                SoulOrb added = Object.Instantiate((GameObject)Resources.Load("Prefabs/Soul Orb"), new Vector3(2, 0, 0), Quaternion.identity).GetComponent<SoulOrb>();
                added.SetElement(element);
                added.SetXP(xp);
                added.SetLifeForce(life_force);
            }
        }
        // Two fire orbs of 5 exp each take fire to level 2 while the other elements stay at 1.
        // Damage becomes 10 + 3 × (0.7 + 0.0175), and the next fire level needs (2 / 0.2)^1.05 =
        // 10^1.05 ≈ 11.22 exp.
        Orbs(2, Actor.Element.FIRE, 5f, 5f);
        Play.Wait(3f);
        Transform elements = HUDHandler.Instance.transform.Find("Elements");
        string Level(string name) => elements.Find(name).GetComponentInChildren<TextMeshProUGUI>().text;
        Assert.Equal(2, p.mLevels[Actor.Element.FIRE]);
        Assert.Equal("2", Level("FireLevel"));
        Assert.Equal(new[] { "1", "1", "1" }, new[] { Level("AirLevel"), Level("EarthLevel"), Level("WaterLevel") });
        Assert.Equal(10f + 3 * (0.7f + 0.0175f), p.GetDamage(), 3);
        Assert.Equal((float)System.Math.Pow(2 / 0.2f, 1.05f), p.mExpNeeded[Actor.Element.FIRE], 3);
        // The fire slider's fill is the current fire exp divided by the exp needed.
        Assert.Equal(p.mExp[Actor.Element.FIRE] / p.mExpNeeded[Actor.Element.FIRE], elements.Find("FireProgress/Slider").GetComponent<Image>().fillAmount, 4);
        float life = Play.Stat(p, Actor.StatType.LIFEFORCE);
        Transform meter = HUDHandler.Instance.transform.Find("AbilityBar/LifeForceUI");
        // The life text shows the life truncated to an integer, and the slider is full at the
        // current life.
        Assert.Equal(((int)life).ToString(), meter.Find("LifeText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(1f, meter.Find("Slider").GetComponent<Image>().fillAmount);
        p.mLifeDrainActive = true;
        Play.Wait(2f);
        // With the drain back on for 2 s at 5 per second, the slider falls to (life − 10) / life.
        Assert.Equal((life - 10f) / life, meter.Find("Slider").GetComponent<Image>().fillAmount, 1);

        // Twelve orbs of the default element, each worth 0.01 exp, still add to water experience.
        Orbs(12, Actor.Element.DEFAULT, 0.01f, 0f);
        Play.Wait(3f);
        Assert.True(p.mExp[Actor.Element.WATER] > 0);
        Play.NoErrors();
    }

    [Fact]
    public void StatusEffectsApplyRevertAndCarryOnHitCopies()
    {
        Player p = Play.StartRun(GALVARINO);
        p.mLifeDrainActive = false;
        float life = Play.Stat(p, Actor.StatType.LIFEFORCE);
        StatusEffect Timed(string name, float lifetime)
        {
            StatusEffect e = Object.Instantiate((StatusEffect)Resources.Load("StatusEffects/" + name));
            // Each call clones the effect asset and makes it timed, so the two Tough copies stack
            // instead of sharing one instance.
            e.isInfinite = false;
            e.Lifetime = lifetime;
            p.ApplyEffect(e);
            return e;
        }
        Timed("Tough", 1f);
        Timed("Tough", 1f);
        Timed("Haste", 1f);
        Timed("Bash", 1f);
        StatusEffect burn = Timed("Burn", 1.2f);
        burn.isOnHit = false;
        Play.Wait(0.1f);
        // Two Toughs give 20 knockback resistance and Haste gives 330 speed (300 × 1.1). All five
        // effects show as HUD icons, and Burn has not yet cost any life at 0.1 s.
        Assert.Equal(20f, Play.Stat(p, Actor.StatType.KNOCKBACK_RESISTANCE));
        Assert.Equal(330f, Play.Stat(p, Actor.StatType.SPEED), 2);
        Assert.Equal(life, Play.Stat(p, Actor.StatType.LIFEFORCE), 2);
        Assert.Equal(5, HUDHandler.Instance.transform.Find("AbilityBar/StatusEffects").childCount);
        Play.Wait(0.5f);
        Assert.Equal(20f, Play.Stat(p, Actor.StatType.KNOCKBACK_RESISTANCE));
        // By 0.6 s Burn has taken 0.1 life. By 1.1 s the one-second effects have reverted and only
        // Burn remains, and it is gone by 1.4 s with no further loss.
        Assert.Equal(life - 0.1f, Play.Stat(p, Actor.StatType.LIFEFORCE), 2);
        Play.Wait(0.5f);
        Assert.Equal(300f, Play.Stat(p, Actor.StatType.SPEED), 2);
        Assert.Equal(0f, Play.Stat(p, Actor.StatType.KNOCKBACK_RESISTANCE));
        Assert.Single(p.effect_data);
        Play.Wait(0.3f);
        Assert.Empty(p.effect_data);
        Assert.Equal(life - 0.1f, Play.Stat(p, Actor.StatType.LIFEFORCE), 2);
        Assert.Equal(0, HUDHandler.Instance.transform.Find("AbilityBar/StatusEffects").childCount);

        ((Evolution)Resources.Load("Prefabs/Players/Evolutions/Ember Blade")).ApplyEvolution(p);
        Play.Wait(Engine.FIXED_STEP);
        // Ember Blade adds one on-hit effect whose LIFEFORCE update is −0.1 × 10 = −1.
        StatusEffect copy = Assert.Single(p.on_hit);
        Assert.Equal(-0.1f * 10f, copy.stat_updates[Actor.StatType.LIFEFORCE], 3);
        Slime slime = StillSlime(1.2f, 0);
        Play.Press("Attack", 1, 0);
        Play.Wait(0.7f);
        Play.Release("Attack");
        // The attack carries that same effect object onto the slime, and it takes 1 life within
        // 0.52 s.
        Assert.Contains(copy, slime.effect_data);
        life = Play.Stat(slime, Actor.StatType.LIFEFORCE);
        Play.Wait(0.52f);
        Assert.Equal(life - 1f, Play.Stat(slime, Actor.StatType.LIFEFORCE), 2);
        Play.NoErrors();
    }
}
