/*
 * Checks the generated dungeon end to end. This covers room layout for several seeds, rerolling,
 * entering a room, and the boss fight through to the next scene. Each test boots or starts a run,
 * then waits fixed amounts of simulated time or polls. Rooms are read from
 * LevelGenerator.Instance's room list and the dictionary keyed by room coordinate, and private
 * fields are read by name through Play.Get.
 */
using System.Linq;
using Cinemachine;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static PlayExtensions;

/// <summary>
/// The generated level, rerolling it, walking through it and its bosses.
/// </summary>
public class DungeonTests
{
    /// <summary>
    /// Skips destroyed entries (via Unity's == null) and any repeats, so each live room is counted
    /// once.
    /// </summary>
    private static Room[] Rooms() => LevelGenerator.Instance.mRoomList.Where(r => r != null).Distinct().Select(r => r.GetComponent<Room>()).ToArray();

    /// <summary>
    /// Seed 1 takes a dead end for the boss room; the boss room's fallback would take the starter
    /// room under seed 252 and the sacrifice room under seed 48.
    /// </summary>
    [Theory]
    [InlineData(1)]
    [InlineData(252)]
    [InlineData(48)]
    public void LevelGrowsFromTheStarterRoomWithOneSacrificeAndOneBossRoom(int seed)
    {
        Play.Boot(seed);
        SceneManager.LoadScene(Scenes.DUNGEON);
        // Three seconds lets the scene load and the level finish generating before anything is
        // inspected.
        Play.Wait(3f);
        Assert.IsType<Miyamoto>(Player.instance);
        LevelGenerator generator = LevelGenerator.Instance;
        Room[] rooms = Rooms();
        Room starter = generator.mRoomDictionary[Vector2.zero].GetComponent<Room>();
        Assert.Equal(Room.RoomType.STARTER, starter.mType);
        Assert.Equal("StarterRoom(Clone)", starter.name);
        Assert.Equal(starter.transform.position, Player.instance.transform.position);
        // The live room count must be one more than the generator's private roomsToBe.
        Assert.Equal(Play.Get<int>(generator, "roomsToBe") + 1, rooms.Length);
        Assert.All(generator.mRoomList, r => Assert.True(r != null));
        foreach (Room.RoomType type in new[] { Room.RoomType.BOSS, Room.RoomType.SACRIFICE })
        {
            Room placed = Assert.Single(rooms, r => r.mType == type);
            // A special room is stored in the dictionary under its upper-left coordinate.
            Assert.Same(placed.gameObject, generator.mRoomDictionary[placed.mUpperLeftCoord]);
            // Every door in the boss and sacrifice rooms must be paired with a partner door.
            Assert.All(Tree(placed.transform).Where(t => t.name == "Door(Clone)"), t => Assert.True(t.GetComponent<Door>().mPartner != null));
        }
        Assert.Empty(generator.doorQueue);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Dud"));
        // This comparison uses the enum's declared order, so it picks the room types declared at
        // or before REGULAR.
        foreach (Room room in rooms.Where(r => r.mType <= Room.RoomType.REGULAR))
        {
            Assert.True(room.neighbor_count >= 1);
            // Spawner doors are left out; every other door needs a DoorLight somewhere below it.
            Door[] doors = Tree(room.transform).Select(t => t.GetComponent<Door>()).Where(d => d != null && !d.is_spawner).ToArray();
            Assert.NotEmpty(doors);
            Assert.All(doors, d => Assert.Contains(Tree(d.transform), t => t.GetComponent<DoorLight>() != null));
        }
        Play.NoErrors();
    }

    [Fact]
    public void RerollShowsTheNoticeAndBuildsANewPlayerAndLevelOnceFinished()
    {
        Player first = Play.StartRun();
        GameObject[] old_rooms = LevelGenerator.Instance.mRoomList.ToArray();
        Play.Press("Reroll");
        // The notice shows right away, and after one fixed step the old player is destroyed and a
        // new one exists.
        Assert.True(HUDHandler.Instance.notice.activeSelf);
        Play.Wait(Engine.FIXED_STEP);
        Player second = Player.instance;
        Assert.True(first == null && second != null);
        Play.Press("Reroll");
        // A second reroll while the first is unfinished only logs this message, which is why the
        // player is the same two seconds later.
        Assert.Contains("Cannot yet reroll.", Engine.log);
        Play.Wait(2f);
        Assert.Same(second, Player.instance);
        Assert.All(old_rooms, r => Assert.True(r == null));
        Assert.True(LevelGenerator.Instance.CanBeRerolled());
        Assert.Equal(Play.Get<int>(LevelGenerator.Instance, "roomsToBe") + 1, Rooms().Length);
        Play.NoErrors();
    }

    [Fact]
    public void WalkingIntoARoomConfinesTheCameraAndWakesItsEnemies()
    {
        Player player = Play.StartRun();
        LevelGenerator generator = LevelGenerator.Instance;
        // Takes the first of the four neighbouring cells that holds a room with an Enemy Spawns
        // child. First throws if there is none.
        Vector2 dir = new[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) }
            .First(d => generator.mRoomDictionary.ContainsKey(d) && generator.mRoomDictionary[d].transform.Find("Enemy Spawns") != null);
        Room room = generator.mRoomDictionary[dir].GetComponent<Room>();
        Transform spawns = room.transform.Find("Enemy Spawns");
        Assert.False(spawns.gameObject.activeSelf);

        // Walking for distance/6 seconds (for example 3 s for 18 units) must land the player
        // exactly that far away, rounded to whole units. That is 18 along x or 12 along y.
        float distance = dir.x != 0 ? 18f : 12f;
        Play.Press("Movement", dir.x, dir.y);
        Play.Wait(distance / 6f);
        Play.Release("Movement");
        Assert.Equal(distance, Vector2.Distance(Vector2.zero, player.transform.position), 0);
        Assert.Same(room.GetComponent<Collider2D>(), player.mVirtualCam.GetComponent<CinemachineConfiner>().m_BoundingShape2D);
        Assert.True(spawns.gameObject.activeInHierarchy);
        // Every spawn point must hold two active enemies once the room is entered.
        Assert.All(spawns.Cast<Transform>(), s => Assert.Equal(2, s.Cast<Transform>().Count(e => e.GetComponent<Enemy>() != null && e.gameObject.activeInHierarchy)));
        Assert.All(spawns.GetComponentsInChildren<Enemy>(), e => Assert.NotNull(e.GetComponentInChildren<Animator>().runtimeAnimatorController));
        Assert.DoesNotContain("Animator Override could not be found.", Engine.log);

        // Walking back for the same time leaves the room, and its spawns are deactivated again.
        Play.Press("Movement", -dir.x, -dir.y);
        Play.Wait(distance / 6f);
        Assert.False(spawns.gameObject.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void BossRoomHoldsTheSlimeAndSpawnsTheNecromancerWhoseDeathOpensTheLooper()
    {
        Player player = Play.StartRun(0, 3);
        // Lifeforce is reset here and on every poll, so the player outlives the boss attacks.
        Play.SetStat(player, Actor.StatType.LIFEFORCE, 100000f);
        Room boss_room = Assert.Single(Rooms(), r => r.mType == Room.RoomType.BOSS);
        BossSlime slime = Tree(boss_room.transform).Select(t => t.GetComponent<BossSlime>()).Single(s => s != null);
        Slider bar = HUDHandler.Instance.transform.Find("BossHealthBar(Clone)").GetComponent<Slider>();
        Assert.Equal(60f, bar.maxValue);

        player.transform.position = boss_room.transform.position + new Vector3(0, -6, 0);
        Play.Wait(0.1f);
        Necromancer necro = boss_room.GetComponentInChildren<Necromancer>();
        Assert.NotNull(necro);
        Assert.True(slime.gameObject.activeInHierarchy);
        Assert.False(boss_room.transform.Find("Looper").gameObject.activeSelf);
        float start = Vector2.Distance(necro.transform.position, player.transform.position);
        bool homing = false, scattered = false, spawned = false;
        // Polls every 0.1 s for up to 600 rounds (60 s) until homing shots, bolts and slime spawns
        // have all been seen.
        for (int i = 0; i < 600 && !(homing && scattered && spawned); i++)
        {
            Play.Wait(0.1f);
            homing |= Count("Necro Homing(Clone)") > 0;
            scattered |= Count("Necro Bolt(Clone)") > 0;
            spawned |= Count("Slime(Clone)") > 0;
            Play.SetStat(player, Actor.StatType.LIFEFORCE, 100000f);
        }
        Assert.True(homing && scattered && spawned, $"homing {homing}, scattered {scattered}, spawned {spawned}");
        Assert.True(Vector2.Distance(necro.transform.position, player.transform.position) < start);

        Play.SetStat(necro, Actor.StatType.LIFEFORCE, 0f);
        Play.Wait(Engine.FIXED_STEP);
        // The Necromancer's death drops two to four soul orbs and activates the Looper.
        Assert.InRange(Count("Soul Orb(Clone)"), 2, 4);
        Transform looper = boss_room.transform.Find("Looper");
        Assert.True(looper.gameObject.activeSelf);
        player.transform.position = looper.position;
        Play.Wait(1.1f);
        // Standing on the Looper for 1.1 s loads build index 3.
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Play.NoErrors();
    }
}
