// The four scenes of the build, in build order, built in code with the game's own components and the
// object names the scripts look up. Persistent objects are composed so that what DeathScreen.exit and
// PauseMenu.exit destroy ends the run: LevelGenerator sits on "CooldownManager", DeathScreen and
// PauseMenu share "Menus".
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.GameAssets;

namespace Host
{
    public static class Scenes
    {
        public const int MAIN_MENU = 0, CHARACTER_SELECTION = 1, DUNGEON = 2, EVOLUTION_SELECT = 3;

        public static void Register()
        {
            Engine.scenes.Clear();
            Engine.scenes.Add(("Main Menu", MainMenu));
            Engine.scenes.Add(("Character Selection", CharacterSelection));
            Engine.scenes.Add(("Dungeon", Dungeon));
            Engine.scenes.Add(("Evolution Select", EvolutionSelect));
        }

        public static void MainMenu()
        {
            GameObject audio = Obj("AudioManager");
            Add<AudioManager>(audio, a => a.sounds = new[]
            {
                Sound("Main", true), Sound("DeathMusic", true), Sound("GateOpen"), Sound("GateClose"), Sound("Dash"), Sound("ButtonPress")
            });
            GameObject menu = Obj("Main Menu");
            Add<MainMenu>(menu, m => m.start_music = true);
            AudioSource source = Add<AudioSource>(menu);
            Add<ButtonSounds>(menu, b => { b.sounds = source; b.hover = Clip("ButtonHover"); });
            GameObject title = Obj("Title", menu, 0, 3);
            Add<LerpHelper>(title, l => { l.start_vec = new Vector3(0, 3, 0); l.end_vec = new Vector3(0, 5, 0); l.lerpTime = 1f; });
            Obj("LevelLoader");
        }

        public static void CharacterSelection()
        {
            GameObject selection = Obj("Character Selection");
            GameObject current = Ui("Current Selection", selection);
            Add<TextMeshProUGUI>(Ui("Character Name", current));
            Add<Image>(Ui("Character Sprite", current));
            Set(Add<CharacterSelection>(selection), "characters", new[]
            {
                Character("Miyamoto"), Character("Galvarino"), Character("Melankomas"), Character("Flamma")
            });
            Add<DontDestroy>(Obj("LevelLoader"));
        }

        private static GameObject Character(string name) => (GameObject)Resources.Load("Prefabs/Players/" + name + "/" + name);

        public static void Dungeon()
        {
            GameObject hud = Ui("HUD");
            GameObject elements = Ui("Elements", hud);
            foreach (string element in new[] { "Fire", "Water", "Earth", "Air" })
            {
                Add<Image>(Ui("Slider", Ui(element + "Progress", elements)), i => i.type = Image.Type.Filled);
            }
            foreach (string element in new[] { "Air", "Earth", "Fire", "Water" })
            {
                Add<TextMeshProUGUI>(Ui("Text", Ui(element + "Level", elements)), t => t.text = "1");
            }
            Ui("Map", hud);
            GameObject bar = Ui("AbilityBar", hud);
            Add<Image>(bar);
            Ui("StatusEffects", bar);
            GameObject life = Ui("LifeForceUI", bar);
            Add<Image>(Ui("Slider", life), i => i.type = Image.Type.Filled);
            Add<TextMeshProUGUI>(Ui("LifeText", life));
            GameObject abilities = Ui("Abilities", bar);
            foreach (string slot in new[] { "Dash", "Spectral", "Zenith" })
            {
                GameObject ability = Ui(slot, abilities);
                Add<Image>(Ui("Background", ability));
                Add<Image>(Ui("Cooldown", ability));
            }
            Ui("Notice", hud).SetActive(false);
            GameObject gate = Ui("Gate", hud);
            GameObject left = Ui("Left Gate", gate);
            GameObject right = Ui("Right Gate", gate);
            left.transform.localPosition = new Vector3(-490, -170, 0);
            right.transform.localPosition = new Vector3(490, -170, 0);
            GateAnimations gates = Add<GateAnimations>(gate);
            Set(gates, "left_gate", left);
            Set(gates, "right_gate", right);
            Add<HUDHandler>(hud);

            GameObject menus = Ui("Menus");
            GameObject dead = Ui("deadHUD", menus);
            GameObject pause = Ui("PauseScreen", menus);
            GameObject controls = Ui("Controls", menus);
            GameObject sample = Ui("Dropdown Sample", controls);
            TextMeshProUGUI text = Add<TextMeshProUGUI>(Ui("Selection", sample));
            TMP_Dropdown plain = Add<TMP_Dropdown>(Ui("Dropdown", sample));
            TMP_Dropdown with_placeholder = Add<TMP_Dropdown>(Ui("Dropdown With Placeholder", sample), d => d.value = -1);
            DropdownSample dropdowns = Add<DropdownSample>(sample);
            Set(dropdowns, "text", text);
            Set(dropdowns, "dropdownWithoutPlaceholder", plain);
            Set(dropdowns, "dropdownWithPlaceholder", with_placeholder);
            dead.SetActive(false);
            pause.SetActive(false);
            controls.SetActive(false);
            Add<DeathScreen>(menus, d => { d.hud = hud; d.dead_hud = dead; });
            Add<PauseMenu>(menus, p => { p.hud = hud; p.pause_hud = pause; p.controls_hud = controls; });

            GameObject manager = Obj("CooldownManager");
            Add<CooldownManager>(manager);
            Add<LevelGenerator>(manager, l =>
            {
                l.cam = (GameObject)Resources.Load("Prefabs/CM vcam1");
                l.astar = (GameObject)Resources.Load("Prefabs/A_");
            });
            Add<PlayerSave>(Obj("Player Save"));
        }

        public static void EvolutionSelect()
        {
            GameObject select = Ui("Evolution Select");
            for (int i = 1; i <= 3; i++)
            {
                GameObject option = Ui("Option " + i, select);
                Add<TextMeshProUGUI>(Ui("Evolution Name", option));
                Add<TextMeshProUGUI>(Ui("Description", Ui("Description Container", option)));
            }
            Add<EvolutionSelect>(select);
            GameObject camera = Obj("Main Camera");
            Add<Cinemachine.CinemachineVirtualCamera>(camera);
            Add<TargetPlayer>(camera);
        }
    }
}
