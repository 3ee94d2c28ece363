/*
 * Checks single game rules after starting a run as Galvarino (index 1) or Melankomas (index 2).
 * The rules cover how stat effects apply and revert, how element levels grow, how the cooldown
 * manager ends abilities, how rooms pair their doors, how a level is generated, how projectiles
 * expire and collide, and how knockback compares with resistance. Most tests change a prefab, an
 * effect or a private field, advance a fixed step or a fraction of a second, and read the state
 * back by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static PlayExtensions;

/// <summary>
/// The rules the jobs rest on: effects, element levels, cooldowns, rooms, generation, projectiles
/// and knockback.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Clones the asset so that a test's changes stay off the loaded resource.
    /// </summary>
    private static StatusEffect Effect(string name) => Object.Instantiate((StatusEffect)Resources.Load("StatusEffects/" + name));

    [Fact]
    public void MulEffectsKeepWhatTheyTookAndSkipAZeroFactorAndOnHitEffectsCanGoOnAttack()
    {
        Player p = Play.StartRun(1);
        StatusEffect haste = Effect("Haste");
        // A damage factor of 0 is skipped rather than applied, so damage stays at 10 while speed
        // goes from 300 to 330.
        haste.stat_updates[Actor.StatType.DAMAGE] = 0f;
        p.ApplyEffect(haste);
        Play.Wait(Engine.FIXED_STEP);
        Assert.Equal(330f, Play.Stat(p, Actor.StatType.SPEED), 2);
        Assert.Equal(10f, Play.Stat(p, Actor.StatType.DAMAGE));
        // Once applied, the effect's SPEED update holds what it took, 300 − 330 = −30.
        Assert.Equal(300f - 330f, haste.stat_updates[Actor.StatType.SPEED], 2);
        Play.Wait(0.1f);
        // A tenth of a second later speed is still 330, so the effect stays in force.
        Assert.Equal(330f, Play.Stat(p, Actor.StatType.SPEED), 2);

        Slime slime = Spawn<Slime>(Enemy("Slime"), new Vector3(6, 6, 0));
        StatusEffect partner = Effect("Ember Edge");
        StatusEffect burn = Effect("Burn");
        // A Burn that is removed on attack and has a partner is applied through ApplyDamage. One
        // fixed step later it is gone from the slime, and both effect objects are destroyed.
        burn.removeOnAttack = true;
        burn.partner = partner;
        Play.Wait(Engine.FIXED_STEP);
        slime.ApplyDamage(1f, new List<StatusEffect> { burn });
        Assert.Contains(burn, slime.effect_data);
        Play.Wait(Engine.FIXED_STEP);
        Assert.DoesNotContain(burn, slime.effect_data);
        Assert.True(burn == null && partner == null);
        Play.NoErrors();
    }

    [Fact]
    public void ElementLevelsNeedGrowingExpAndRaiseTheirOwnStatsOneLevelAFrame()
    {
        Player p = Play.StartRun(1);
        Ability dash = Play.Get<Ability>(p, "dash_ability_clone");
        // At level 1 water needs (1 / 0.2)^1.05 = 5^1.05 ≈ 5.42 exp.
        Assert.Equal((float)System.Math.Pow(1 / 0.2, 1.05), p.mExpNeeded[Actor.Element.WATER], 4);
        p.mExp[Actor.Element.WATER] = 20f;
        p.mExp[Actor.Element.AIR] = 6f;
        p.mExp[Actor.Element.EARTH] = 6f;
        // 20 water exp covers two levels, but they arrive one per fixed step: level 2 after the
        // first step and level 3 after the second.
        Play.Wait(Engine.FIXED_STEP);
        Assert.Equal(2, p.mLevels[Actor.Element.WATER]);
        Play.Wait(Engine.FIXED_STEP);
        Assert.Equal(3, p.mLevels[Actor.Element.WATER]);
        Assert.Equal((float)System.Math.Pow(3 / 0.2, 1.05), p.mExpNeeded[Actor.Element.WATER], 3);
        // Two 0.9 factors leave the dash cooldown at 1.5 × 0.9 × 0.9 = 1.215. Knockback power
        // becomes 30 + 50 × 2 × (0.7 + 0.0175 × 2) = 103.5.
        Assert.Equal(1.5f * 0.9f * 0.9f, dash.maxCooldown, 4);
        Assert.Equal(30f + 50 * 2 * (0.7f + 0.0175f * 2), Play.Stat(p, Actor.StatType.KNOCKBACK_POWER), 3);
        Assert.Equal(2, p.mLevels[Actor.Element.AIR]);
        // 6 air exp gives one level, so speed becomes 300 + 25 × (0.7 + 0.0175) ≈ 317.94. Fire had
        // no exp and stays at level 1.
        Assert.Equal(300f + 25 * (0.7f + 0.0175f), Play.Stat(p, Actor.StatType.SPEED), 3);
        Assert.Equal(0.3f, Play.Stat(p, Actor.StatType.ATTACK_SPEED), 4);
        Assert.Equal(0.9f, Play.Stat(p, Actor.StatType.LIFE_DRAIN), 4);
        Assert.Equal(1.5f + 0.75f, Play.Stat(p, Actor.StatType.ATTACK_RANGE), 4);
        Assert.Equal(1, p.mLevels[Actor.Element.FIRE]);
        Play.NoErrors();
    }

    [Fact]
    public void CooldownManagerRepeatsEndCallsUntilTheCooldownEndsAndResetEndsRunningAbilities()
    {
        Player p = Play.StartRun(2);
        // Melankomas dashes. While the dash cooldown is running, a forced speed of 999 is put back
        // to 300 on the next step; 1.1 s later the forced 999 stays.
        Play.Press("Dash");
        Play.Wait(0.5f);
        Play.SetStat(p, Actor.StatType.SPEED, 999f);
        Play.Wait(Engine.FIXED_STEP);
        Assert.Equal(300f, Play.Stat(p, Actor.StatType.SPEED));
        Play.Wait(1.1f);
        Play.SetStat(p, Actor.StatType.SPEED, 999f);
        Play.Wait(Engine.FIXED_STEP);
        Assert.Equal(999f, Play.Stat(p, Actor.StatType.SPEED));

        Ability zenith = Play.Get<Ability>(p, "zenith_ability_clone");
        // The zenith makes the player invulnerable. Reset ends it early, so within 0.5 s the icon
        // is full, the ability is ready and invulnerability is cleared.
        Play.Press("SpectralZenith");
        Play.Wait(1f);
        Assert.True(Play.Get<bool>(p, "invulnerable"));
        CooldownManager.Instance.Reset();
        Play.Wait(0.5f);
        Assert.Equal(1f, zenith.abilityIcon.fillAmount);
        Assert.True(zenith.IsReady());
        Assert.False(Play.Get<bool>(p, "invulnerable"));
        Play.NoErrors();
    }

    [Fact]
    public void RoomsOpenDoorsByChancePairThemWithNeighboursAndCountNeighbourCells()
    {
        Play.StartRun(1);
        LevelGenerator generator = LevelGenerator.Instance;
        Room Place(string path, Vector2 cell, int spawns)
        {
            // Places the prefab at its cell times the cell size, keeps only the first spawns door
            // spawns, and records each covered cell both in the generator's dictionary and in the
            // room.
            Room room = Object.Instantiate((GameObject)Resources.Load(path), new Vector3(cell.x * GameAssets.CELL_WIDTH, cell.y * GameAssets.CELL_HEIGHT, 0), Quaternion.identity).GetComponent<Room>();
            room.mUpperLeftCoord = cell;
            room.mDoorSpawns = room.mDoorSpawns.Take(spawns).ToArray();
            foreach (Vector2 c in room.mLocalCoords)
            {
                generator.mRoomDictionary[cell + c] = room.gameObject;
                room.AddCoord(cell + c);
            }
            return room;
        }
        Room west = Place("Prefabs/Rooms/Small Room", new Vector2(20, 0), 4);
        Room east = Place("Prefabs/Rooms/Small Room", new Vector2(21, 0), 4);
        Room north = Place("Prefabs/Rooms/Small Room", new Vector2(20, 1), 1);
        // West at (20, 0) and east at (21, 0) get facing doors partnered both ways: west's east
        // door and east's west door point at each other.
        west.ConnectNeighbors();
        GameObject door = west.mDoorSpawns.Single(s => s.GetComponent<Door>().dir == Door.door_dir.EAST).GetComponent<Door>().mPartner;
        GameObject partner = door.GetComponent<Door>().mPartner;
        Assert.Same(east.transform, partner.transform.parent);
        Assert.Equal(Door.door_dir.WEST, partner.GetComponent<Door>().dir);
        Assert.Same(door, partner.GetComponent<Door>().mPartner);
        // The partner of west's north door is destroyed within one fixed step, and west still
        // counts two neighbours.
        GameObject lost = west.mDoorSpawns.Single(s => s.GetComponent<Door>().dir == Door.door_dir.NORTH).GetComponent<Door>().mPartner;
        Play.Wait(Engine.FIXED_STEP);
        Assert.True(lost == null);
        west.UpdateNeighborCount();
        Assert.Equal(2, west.neighbor_count);

        // A room with two door spawns gets a door_chance of 1, and each of its doors has a partner
        // after one step.
        Room pair = Place("Prefabs/Rooms/Small Room", new Vector2(30, 0), 2);
        Play.Wait(Engine.FIXED_STEP);
        Assert.Equal(1f, pair.door_chance);
        Assert.All(pair.mDoorSpawns, s => Assert.NotNull(s.GetComponent<Door>().mPartner));
        Play.NoErrors();
    }

    [Fact]
    public void GenerationNeverOverlapsRoomsAndRetriesAFailedLevel()
    {
        Play.StartRun(1);
        Room starter = ((GameObject)Resources.Load("Prefabs/StarterRoom")).GetComponent<Room>();
        GameObject[] spawns = starter.mDoorSpawns;
        // With no door spawns on the starter room prefab, a reroll fails, logs the message and
        // leaves CanBeRerolled false. After the spawns are restored, the level is built within 2
        // s.
        starter.mDoorSpawns = new GameObject[0];
        Play.Press("Reroll");
        Play.Wait(0.1f);
        Assert.Contains("Failed to Generate Requested Number of Rooms.", Engine.log);
        Assert.False(LevelGenerator.Instance.CanBeRerolled());
        starter.mDoorSpawns = spawns;
        Play.Wait(2f);
        LevelGenerator generator = LevelGenerator.Instance;
        Assert.True(generator.CanBeRerolled());
        // Exactly one of each of these objects exists after the retry.
        Assert.Equal(1, Count("A_(Clone)"));
        Assert.Equal(1, Count("CM vcam1(Clone)"));
        Room[] rooms = generator.mRoomList.Where(r => r != null).Distinct().Select(r => r.GetComponent<Room>()).ToArray();
        // With nulls and repeats removed, mRoomList holds roomsToBe rooms plus one.
        Assert.Equal(Play.Get<int>(generator, "roomsToBe") + 1, rooms.Length);
        Vector2[] cells = rooms.Where(r => r.mType != Room.RoomType.BOSS).SelectMany(r => r.mCoords).ToArray();
        // No two non-boss rooms claim the same cell, and each cell's dictionary entry points to a
        // room that lists that cell.
        Assert.Equal(cells.Length, cells.Distinct().Count());
        Assert.All(cells, c => Assert.Contains(c, generator.mRoomDictionary[c].GetComponent<Room>().mCoords));

        // The starter room's only door faces a taken cell: the level fails instead of hanging.
        generator.Reroll();
        Room blocked = generator.mRoomList[0].GetComponent<Room>();
        // Keeps only the north door and puts another object at cell (0, 1), so that door leads
        // nowhere.
        blocked.mDoorSpawns = blocked.mDoorSpawns.Where(s => s.GetComponent<Door>().dir == Door.door_dir.NORTH).ToArray();
        generator.mRoomDictionary[new Vector2(0, 1)] = new GameObject("Taken");
        Engine.log.Clear();
        // Runs the frame on a worker task and fails if it takes longer than 10 000 ms.
        Assert.True(System.Threading.Tasks.Task.Run(() => Play.Wait(0.1f)).Wait(10000));
        Assert.Contains("Failed to Generate Requested Number of Rooms.", Engine.log);
        Play.NoErrors();
    }

    [Fact]
    public void ProjectilesExpireSeekTheirTargetAndMeetTilesOnlyWhenSetTo()
    {
        Player p = Play.StartRun(1);
        Projectile Shot(string name, Vector3 at)
        {
            GameObject prefab = Play.Get<GameObject>(((GameObject)Resources.Load(Enemy(name))).GetComponent<Enemy>(), name + "Projectile");
            return Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<Projectile>();
        }
        Projectile timed = Shot("Beaver", new Vector3(50, 50, 0));
        // A Beaver shot with a 0.5 s lifetime is still present at 0.48 s and destroyed by 0.68 s.
        timed.SetHeading(new Vector2(0, 1));
        timed.SetLifetime(0.5f);
        Play.Wait(0.48f);
        Assert.True(timed != null);
        Play.Wait(0.2f);
        Assert.True(timed == null);

        Projectile seeker = Shot("Mage", new Vector3(-60, 40, 0));
        Projectile straight = Shot("Beaver", new Vector3(60, 40, 0));
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(-60, 30, 0);
        seeker.SetHeading(new Vector2(1, 0));
        seeker.SetTarget(target);
        // The Mage shot heads right but turns toward a target 10 units below at angular velocity
        // 5, moving speed × deltaTime per frame. After 1.5 s it is within 8 units of the target,
        // while the Beaver shot stays at y = 40.
        seeker.SetAngularVelocity(5f);
        straight.SetHeading(new Vector2(1, 0));
        Play.Wait(0.1f);
        Assert.Equal(Play.Stat(seeker, Actor.StatType.SPEED) * Time.deltaTime, seeker.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
        Play.Wait(1.4f);
        Assert.True(Vector2.Distance(seeker.transform.position, target.position) < 10f - 2f);
        Assert.Equal(40f, straight.transform.position.y, 3);

        GameObject wall = new GameObject("Wall");
        wall.tag = "CollideableTile";
        wall.transform.position = new Vector3(80, -40, 0);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        Projectile over = Shot("Beaver", new Vector3(80, -40, 0));
        Projectile stopped = Shot("Beaver", new Vector3(80, -40, 0));
        // Only the shot with collides_with_tiles set is destroyed on a CollideableTile within 0.2
        // s. The default shot passes over the tile, and the shot spawned on a slime also survives.
        GameAssets.Set(stopped, "collides_with_tiles", true);
        Projectile on_enemy = Shot("Beaver", new Vector3(-80, -40, 0));
        Spawn<Slime>(Enemy("Slime"), new Vector3(-80, -40, 0));
        Play.Wait(0.2f);
        Assert.True(over != null && on_enemy != null);
        Assert.True(stopped == null);
        Play.NoErrors();
    }

    [Fact]
    public void KnockbackNeedsMorePowerThanResistanceAndWearsOffAfterHalfASecond()
    {
        Play.StartRun(1);
        Slime slime = Spawn<Slime>(Enemy("Slime"), new Vector3(10, 10, 0));
        Play.Wait(Engine.FIXED_STEP);
        // Power 5 is not more than the slime's resistance, so no crowd control follows. Power 15
        // from (10, 9), directly below the slime at (10, 10), pushes it straight up by (15 − 5) ×
        // deltaTime.
        slime.ApplyKnockback(5f, Vector2.zero);
        Assert.NotEqual("CROWD_CONTROLLED", Play.Get<object>(slime, "mState").ToString());
        slime.ApplyKnockback(15f, new Vector2(10, 9));
        Assert.Equal("CROWD_CONTROLLED", Play.Get<object>(slime, "mState").ToString());
        Assert.Equal(new Vector2(0, (15f - 5f) * Time.deltaTime), Play.Get<Vector2>(slime, "mCCVector"));
        Play.Wait(0.2f);
        // After 0.2 s the slime has risen by 0.04, and by 0.6 s the crowd control has worn off.
        Assert.Equal(10f + 0.2f * 0.2f, slime.transform.position.y, 2);
        Play.Wait(0.4f);
        Assert.NotEqual("CROWD_CONTROLLED", Play.Get<object>(slime, "mState").ToString());
        Play.NoErrors();
    }
}
