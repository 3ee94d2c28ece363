/*
 * Plays through the screens by clicking named handlers on named objects and advancing simulated
 * time, then reads the active build index: 0 is the main menu, 1 character selection, 2 the
 * dungeon and 3 the evolution select. A scene change lags its click by about a second, so most
 * clicks are followed by a 1.1 s wait. A run ends by death, by quitting from the pause or death
 * screen, or by the next loop. Some tests then start a new run from the menu to show that nothing
 * left over blocks it.
 */
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static PlayExtensions;

/// <summary>
/// The screens around a run, its audio and its gates.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Build index of the active scene, used to tell which screen is showing.
    /// </summary>
    private static int Scene() => SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// Back at the menu after quitting a run, a new run generates a new level with a live player.
    /// </summary>
    private static void NewRunFromTheMenu()
    {
        Assert.Equal(0, Scene());
        Program.Click("Main Menu", "next_scene");
        // The 1.1 s wait covers the scene-change delay, and the further 3 s gives the dungeon time
        // to build its first level.
        Play.Wait(1.1f);
        Program.Click("Character Selection", "next_scene");
        Play.Wait(3f);
        // A true CanBeRerolled is used in these tests as the sign that a level has finished
        // generating.
        Assert.True(LevelGenerator.Instance != null && LevelGenerator.Instance.CanBeRerolled());
        Assert.True(Player.instance.gameObject.activeInHierarchy);
        // A new run must not inherit the frozen time scale or the pause flag from the run that was
        // quit.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PauseMenu.is_paused);
        Play.NoErrors();
    }

    [Fact]
    public void MainMenuPlaysMusicStartsTheSelectionAndQuits()
    {
        Play.Boot();
        // The menu music is the first entry in the log after boot.
        Assert.Equal("[audio] play Main", Engine.log.First());
        Assert.True(Cursor.visible);
        Program.Click("Main Menu", "next_scene");
        Assert.False(Cursor.visible);
        // The scene is unchanged 0.9 s after the click but has switched by 1.1 s, which bounds the
        // transition delay.
        Play.Wait(0.9f);
        Assert.Equal(0, Scene());
        Play.Wait(0.2f);
        Assert.Equal(1, Scene());
        Program.Click("Character Selection", "prev_scene");
        Play.Wait(1.1f);
        Program.Click("Main Menu", "QuitGame");
        Assert.True(Engine.quit_requested);
        Play.NoErrors();
    }

    [Fact]
    public void CharacterSelectionWrapsAroundAndSpawnsTheChoice()
    {
        Play.Boot();
        Program.Click("Main Menu", "next_scene");
        Play.Wait(1.1f);
        TextMeshProUGUI name = Play.Find("Character Name").GetComponent<TextMeshProUGUI>();
        Image sprite = Play.Find("Character Sprite").GetComponent<Image>();
        // Selection starts on Miyamoto. Stepping back from the first character wraps to Flamma,
        // the last, and two steps forward from there land on Galvarino.
        Assert.Equal("Miyamoto", name.text);
        Program.Click("Character Selection", "decrement_index");
        Assert.Equal("Flamma", name.text);
        Assert.Equal("Flamma", sprite.sprite.name);
        Program.Click("Character Selection", "increment_index");
        Program.Click("Character Selection", "increment_index");
        Assert.Equal("Galvarino", name.text);
        Program.Click("Character Selection", "prev_scene");
        Play.Wait(1.1f);
        Assert.Equal(0, Scene());

        Program.Click("Main Menu", "next_scene");
        Play.Wait(1.1f);
        Program.Click("Character Selection", "decrement_index");
        // One step back from the start selects Flamma, and Flamma is the Player subclass spawned
        // in the dungeon.
        Program.Click("Character Selection", "next_scene");
        Play.Wait(1.1f);
        Assert.Equal(2, Scene());
        Assert.IsType<Flamma>(Player.instance);
        Play.NoErrors();
    }

    [Fact]
    public void LifeDrainsAndAtZeroTheDeathScreenShows()
    {
        Player player = Play.StartRun();
        float before = Play.Stat(player, Actor.StatType.LIFEFORCE);
        Play.Wait(1f);
        // Life drains at 5 per second, checked to one decimal place. Setting it to 2 lets it reach
        // zero within the next second.
        Assert.Equal(before - 5f, Play.Stat(player, Actor.StatType.LIFEFORCE), 1);
        Play.SetStat(player, Actor.StatType.LIFEFORCE, 2f);
        Play.Wait(1f);
        // Death freezes time, replaces the HUD with the death HUD and plays the death music.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Play.Get<GameObject>(DeathScreen.Instance, "dead_hud").activeSelf);
        Assert.False(DeathScreen.Instance.hud.activeSelf);
        Assert.Contains("[audio] play DeathMusic", Engine.log);
        Play.NoErrors();
    }

    [Fact]
    public void DeathScreenPlaysAgainOrQuitsToAFreshRun()
    {
        Player player = Play.StartRun();
        Play.SetStat(player, Actor.StatType.LIFEFORCE, 0f);
        Play.Wait(0.1f);
        // The room is kept so the test can show that playing again destroys the old level's rooms
        // as well as the old player.
        GameObject first_room = LevelGenerator.Instance.mRoomList[1];
        Program.Click("Menus", "DeathScreen.PlayAgain");
        Play.Wait(2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(player == null);
        Assert.True(Player.instance != null);
        Assert.True(first_room == null);
        // After two seconds the replacement run has time running, a new player and a regenerated
        // level.
        Assert.True(LevelGenerator.Instance.CanBeRerolled());

        LevelGenerator generator = LevelGenerator.Instance;
        Play.SetStat(Player.instance, Actor.StatType.LIFEFORCE, 0f);
        Play.Wait(0.1f);
        Program.Click("Menus", "DeathScreen.QuitGame");
        Play.Wait(1.1f);
        // Quitting from the death screen destroys the generator, player and HUD singletons before
        // the menu is shown.
        Assert.True(generator == null && Player.instance == null && HUDHandler.Instance == null);
        NewRunFromTheMenu();
    }

    [Fact]
    public void PauseFreezesTimeShowsControlsAndQuitsToAFreshRun()
    {
        Play.StartRun();
        GameObject pause = Play.Get<GameObject>(PauseMenu.Instance, "pause_hud");
        // Pause stops time and shows the cursor. The controls screen replaces the pause HUD, and
        // closing it brings the pause HUD back.
        Play.Press("Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pause.activeSelf && Cursor.visible);
        Program.Click("Menus", "OpenControls");
        Assert.True(PauseMenu.controlsHUD.activeSelf && !pause.activeSelf);
        Program.Click("Menus", "CloseControls");
        Assert.True(!PauseMenu.controlsHUD.activeSelf && pause.activeSelf);
        Play.Press("Pause");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(pause.activeSelf);

        Play.Press("Pause");
        PauseMenu.pauseHUD = PauseMenu.Instance.transform.root.gameObject;
        Program.Click("Menus", "PauseMenu.QuitGame");
        Play.Wait(1.1f);
        NewRunFromTheMenu();
    }

    [Fact]
    public void NextLoopOffersThreeEvolutionsAndReturnsToADeeperLevel()
    {
        // Character index 3 is Flamma, whose zenith raises damage from 10 to 15 one fixed step
        // after the press.
        Player player = Play.StartRun(3);
        Play.Press("SpectralZenith");
        Play.Wait(Engine.FIXED_STEP);
        Assert.Equal(15f, Play.Stat(player, Actor.StatType.DAMAGE));
        GameObject left = Play.Find("Left Gate");
        Play.Press("NextLoop");
        // Half a second after NextLoop the left gate has moved in from its open position of -1455,
        // and by 1.1 s the evolution select is active.
        Play.Wait(0.5f);
        Assert.True(left.transform.localPosition.x > -1455f);
        Play.Wait(0.6f);
        Assert.Equal(3, Scene());
        // Each of the three option cards shows a name drawn from the evolution pool.
        string[] names = Enumerable.Range(1, 3).Select(i => Play.Find("Option " + i).transform.Find("Evolution Name").GetComponent<TextMeshProUGUI>().text).ToArray();
        Assert.All(names, n => Assert.Contains(n, new[] { "Iron Skin", "Ember Blade", "Swift Feet" }));
        // A second NextLoop press while the evolution select is showing is expected to log exactly
        // one error and leave the scene as it is. The final check that the count is still 1 shows
        // nothing else logged an error.
        Play.Press("NextLoop");
        Play.Wait(1.1f);
        Assert.Equal(1, Engine.error_count);
        Assert.Equal(3, Scene());

        Program.Click("Evolution Select", "apply_evolution", "0");
        // Only Iron Skin raises the earth experience modifier to 1.5; any other first option
        // leaves it at 1.
        Assert.Equal(names[0] == "Iron Skin" ? 1.5f : 1f, player.mExpMod[Actor.Element.EARTH]);
        Play.Wait(1.1f);
        Assert.Equal(2, Scene());
        Play.Wait(2f);
        // Returning to the dungeon keeps the same Player object, sets level_count to 2 and builds
        // a level with a boss room. It also turns the life drain back on, clears Rage and resets
        // damage to 10.
        Assert.Same(player, Player.instance);
        Assert.Equal(2, Play.Get<int>(LevelGenerator.Instance, "level_count"));
        Assert.True(LevelGenerator.Instance.CanBeRerolled());
        Assert.Contains(LevelGenerator.Instance.mRoomList, r => r != null && r.GetComponent<Room>().mType == Room.RoomType.BOSS);
        Assert.True(player.mLifeDrainActive);
        Assert.DoesNotContain(player.effect_data, e => e.effect_name == "Rage");
        Assert.Equal(10f, Play.Stat(player, Actor.StatType.DAMAGE));
        Play.Press("SpectralZenith");
        Play.Wait(Engine.FIXED_STEP);
        // The zenith works again on the new level, so its activation message appears twice over
        // the whole test.
        Assert.Equal(2, Engine.log.Count(l => l == "Spectral Zenith Activated!"));
        Assert.Equal(15f, Play.Stat(player, Actor.StatType.DAMAGE));
        Assert.Equal(1, Engine.error_count);
    }

    [Fact]
    public void AudioManagerPlaysByNameAndButtonsSound()
    {
        Play.Boot();
        AudioManager.instance.Play("Dash", 0.35f);
        AudioSource dash = AudioManager.instance.sounds.First(s => s.name == "Dash").source;
        Assert.True(dash.isPlaying);
        // A pitch variance of 0.35 keeps the random pitch within 1 ± 0.35.
        Assert.InRange(dash.pitch, 0.65f, 1.35f);
        AudioManager.instance.PlayDelay("GateOpen", 1.2f);
        Assert.Contains("[audio] play GateOpen after 1.2 s", Engine.log);
        AudioManager.instance.Stop("Dash");
        Assert.False(dash.isPlaying);
        // An unknown name logs a warning rather than an error, so NoErrors still passes.
        AudioManager.instance.Play("Nothing");
        Assert.Contains("[warning] Sound: Nothing not found.", Engine.log);

        AudioSource buttons = Play.Find("Main Menu").GetComponent<AudioSource>();
        float start = buttons.pitch;
        // Twenty hover clicks check that the random pitch on the button audio source never moves
        // more than 0.15 from its starting pitch.
        for (int i = 0; i < 20; i++)
        {
            Program.Click("Main Menu", "HoverSound");
            Assert.InRange(buttons.pitch, start - 0.15f, start + 0.15f);
        }
        Assert.Contains("[audio] play ButtonHover", Engine.log);
        Program.Click("Main Menu", "ClickSound");
        Assert.Contains("[audio] play ButtonPress", Engine.log);
        Play.NoErrors();
    }

    [Fact]
    public void GatesOpenAfterASecondAndClose()
    {
        Play.StartRun();
        GateAnimations gates = Play.Find("Gate").GetComponent<GateAnimations>();
        GameObject left = Play.Find("Left Gate"), right = Play.Find("Right Gate");
        // Open gates sit at x = -1455 on the left and 1455 on the right. Closing brings the left
        // gate to -490 in about a second.
        Assert.Equal(-1455f, left.transform.localPosition.x, 1);
        Assert.Equal(1455f, right.transform.localPosition.x, 1);
        gates.close_gates();
        Play.Wait(1.02f);
        Assert.Equal(-490f, left.transform.localPosition.x, 1);
        // After open_gates the gates are still closed at 0.9 s and fully open by 2.1 s.
        gates.open_gates();
        Play.Wait(0.9f);
        Assert.Equal(-490f, left.transform.localPosition.x, 1);
        Play.Wait(1.2f);
        Assert.Equal(-1455f, left.transform.localPosition.x, 1);
        Assert.Equal(1455f, right.transform.localPosition.x, 1);
        Play.NoErrors();
    }
}
