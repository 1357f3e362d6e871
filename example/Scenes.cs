// The host's part (Unity scenes are not files here): the game's scenes built in code with the
// project's real classes, wired as the Unity scenes wire them.
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>What Scenes.Core() made, for the scene that adds to it.</summary>
public class Core
{
    public GameObject player, sword, playerLight, floor, deathScreen, hud, keyPanel, fruitIcons;
    public Player Player;
    public GameManager Game;
    public UIManager UI;
    public SoundManager Sound;
    public MusicManager Music;
    public AudioSource Effects, MusicSource;
    public InventoryFood Food;
    public InventoryKey Keys;
    public Options Options;
    public readonly Dictionary<InventoryFood.FoodName, GameObject> Fruit = new Dictionary<InventoryFood.FoodName, GameObject>();
}

public static class Scenes
{
    public const int FloorLayer = 6;

    public static void AddAll()
    {
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("Game", () => Core());
        Engine.AddScene("WinScene", WinScene);
    }

    public static GameObject Make(string name, Transform parent = null, params System.Type[] components)
    {
        var g = new GameObject(name, components);
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    public static GameObject UI(string name, Transform parent, params System.Type[] components)
    {
        var all = new List<System.Type> { typeof(RectTransform) };
        all.AddRange(components);
        return Make(name, parent, all.ToArray());
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = UI(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick = null)
    {
        var b = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        Text("Text", b.transform, name);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    public static BoxCollider2D Box(GameObject g, float width, float height, bool trigger)
    {
        var box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    public static Slider Slider(string name, Transform parent) => UI(name, parent, typeof(Slider)).GetComponent<Slider>();

    static void MainMenu()
    {
        Make("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));
        var canvas = UI("Canvas", null, typeof(Canvas));
        var menu = Make("MainMenu", null, typeof(MainMenu)).GetComponent<MainMenu>();
        menu.loadingPanel = UI("LoadingPanel", canvas.transform, typeof(Image));
        menu.loadingProgressSlider = Slider("LoadingSlider", menu.loadingPanel.transform);
        menu.loadingProgressFill = UI("Fill", menu.loadingPanel.transform, typeof(Image)).GetComponent<Image>();
        menu.loadingProgressFill.fillAmount = 0f;
        menu.loadingProgressText = Text("Percent", menu.loadingPanel.transform, "0%");
        menu.loadingPanel.SetActive(false);
        Button("Play", canvas.transform, menu.PlayGame);
        Button("PlayNow", canvas.transform, menu.PlayButton);
        Button("Quit", canvas.transform, menu.QuitButton);
    }

    static void WinScene()
    {
        Make("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));
        var canvas = UI("Canvas", null, typeof(Canvas));
        var win = Make("Win", null, typeof(Win)).GetComponent<Win>();
        Button("MainMenu", canvas.transform, win.MainMenuButton);
    }

    /// <summary>The objects every level has: managers, the floor, the player and the HUD.</summary>
    public static Core Core()
    {
        var core = new Core();
        core.Game = Make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        Make("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));
        var canvas = UI("Canvas", null, typeof(Canvas)).transform;

        // sound effects: one shared source, every clip named after its field
        var soundObject = Make("SoundManager", null, typeof(AudioSource), typeof(SoundManager));
        soundObject.tag = "SoundManager";
        var sound = core.Sound = soundObject.GetComponent<SoundManager>();
        core.Effects = sound.soundEffectSource = soundObject.GetComponent<AudioSource>();
        sound.audioSFXSources = new[] { core.Effects };
        foreach (var f in typeof(SoundManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.FieldType == typeof(AudioClip)) f.SetValue(sound, AudioClip.Create(f.Name, 44100, 1, 44100, false));
        sound.spitterEnemyAttackSound = new[] { SpitterSource("SpitterAttackSource", soundObject.transform, sound.spitterEnemyAttackSoundClip) };
        sound.spitterEnemySpewsSound = new[] { SpitterSource("SpitterSpewsSource", soundObject.transform, sound.spitterEnemySpewsSoundClip) };

        // music on every BGM-tagged source
        var musicSourceObject = Make("BGM", null, typeof(AudioSource));
        musicSourceObject.tag = "BGM";
        core.MusicSource = musicSourceObject.GetComponent<AudioSource>();
        core.MusicSource.clip = AudioClip.Create("bgm", 44100 * 60, 2, 44100, false);
        var music = core.Music = Make("MusicManager", null, typeof(MusicManager)).GetComponent<MusicManager>();
        Engine.Set(music, "bgmMusicTag", "BGM");

        core.floor = Make("Floor");
        core.floor.layer = FloorLayer;
        core.floor.transform.position = new Vector3(0, -0.5f);
        Box(core.floor, 400, 1, false);

        // the player: sprite, sword trail, sword, light
        var player = core.player = Make("Player", null, typeof(Rigidbody2D));
        player.tag = "Player";
        player.transform.position = new Vector3(0, 1);
        Box(player, 1, 2, false);
        core.Player = player.AddComponent<Player>();
        player.AddComponent<PlayerAnimation>();
        core.Food = player.AddComponent<InventoryFood>();
        core.Keys = player.AddComponent<InventoryKey>();
        Make("Sprite", player.transform, typeof(SpriteRenderer), typeof(Animator));
        var trail = Make("SwordTrail", player.transform, typeof(SpriteRenderer), typeof(Animator));
        trail.transform.localPosition = new Vector3(1.01f, 0);
        core.sword = Make("Sword", player.transform, typeof(Attack));
        core.sword.transform.localPosition = new Vector3(1, 0);
        Box(core.sword, 1.2f, 1.5f, true);
        core.sword.SetActive(false);
        core.playerLight = Make("PlayerLight", player.transform);
        Engine.Set(core.Player, "_floorLayer", (LayerMask)(1 << FloorLayer));
        Engine.Set(core.Player, "playerLight", core.playerLight);
        Engine.Set(core.Player, "_playerLitMaterial", new Material(Shader.Find("Sprites/Lit")));
        Engine.Set(core.Player, "_soundManager", sound);
        Engine.Set(core.Player, "_musicManager", music);

        // HUD: gold, lives, key images, shop texts
        var hud = core.hud = UI("HUD", canvas);
        var ui = core.UI = Make("UIManager", null, typeof(UIManager)).GetComponent<UIManager>();
        ui.goldCountText = Text("GoldCount", hud.transform);
        var livesPanel = UI("Lives", hud.transform);
        core.Player.lifeUI = livesPanel;
        ui.lives = new Image[10];
        for (int i = 0; i < 10; i++) ui.lives[i] = UI("Life" + (i + 1), livesPanel.transform, typeof(Image)).GetComponent<Image>();
        ui.playerGoldCountText = Text("ShopGold", canvas);
        ui.selectionImage = UI("Selection", canvas, typeof(Image)).GetComponent<Image>();
        var keyActivation = UI("KeyActivation", hud.transform);
        keyActivation.tag = "KeyActivation";
        var keyImageA = UI("KeyImageA", keyActivation.transform, typeof(Image)).GetComponent<Image>();
        var keyImageB = UI("KeyImageB", keyActivation.transform, typeof(Image)).GetComponent<Image>();
        Engine.Set(ui, "keyImageA", keyImageA);
        Engine.Set(ui, "keyImageB", keyImageB);

        // key notices and key slots
        core.keyPanel = UI("KeyPanel", canvas);
        core.keyPanel.tag = "KeyPanel";
        var notice = UI("KeyNotice", core.keyPanel.transform, typeof(Image));
        Text("KeyText", notice.transform);
        Engine.Set(core.Player, "_keyPanelNotif", notice);
        var keySlots = UI("KeySlots", hud.transform);
        core.Keys.keySlots = new GameObject[4];
        core.Keys.isFull = new bool[4];
        for (int i = 0; i < 4; i++) core.Keys.keySlots[i] = UI("KeySlot" + (i + 1), keySlots.transform, typeof(Image));

        FoodInventory(core, hud.transform);

        // fox learning panels (quiz): confirm dialog and the learning panel
        ui.rubahLearning = UI("RubahLearning", canvas, typeof(Image));
        var confirm = UI("RubahConfirmLearning", ui.rubahLearning.transform, typeof(Image));
        Button("ConfirmLearning", confirm.transform, core.Player.confirmRubahLearningButton);
        Button("CancelLearning", confirm.transform, core.Player.cancelRubahLearningButton);
        ui.rubahPanelLearning = UI("RubahPanelLearning", ui.rubahLearning.transform, typeof(Image));
        Button("FinishLearning", ui.rubahPanelLearning.transform, core.Player.FinishRubahLearningButton);
        Button("ExitLearning", ui.rubahPanelLearning.transform, core.Game.ExitOptionWithQuizMode);
        Engine.Set(core.Player, "_rubahHewanLearning", ui.rubahLearning);
        Engine.Set(core.Player, "_rubahHewanConfirmLearning", confirm);
        Engine.Set(core.Player, "_rubahHewanPanelLearning", ui.rubahPanelLearning);
        confirm.SetActive(false);
        ui.rubahPanelLearning.SetActive(false);
        ui.rubahLearning.SetActive(false);

        // death screen
        core.deathScreen = UI("DeathScreen", canvas, typeof(Image), typeof(GameOverScreen));
        var gameOver = core.deathScreen.GetComponent<GameOverScreen>();
        Button("Restart", core.deathScreen.transform, gameOver.RestartButton);
        Button("MainMenu", core.deathScreen.transform, gameOver.MainMenuButton);
        core.Player.deathScreen = core.deathScreen;

        PauseMenu(core, canvas, hud);
        return core;
    }

    static AudioSource SpitterSource(string name, Transform parent, AudioClip clip)
    {
        var source = Make(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    static void FoodInventory(Core core, Transform hud)
    {
        var food = core.Food;
        var panel = UI("FoodInventory", hud, typeof(Image));
        food.foodSlotsBG = new GameObject[4];
        var containers = new RectTransform[4];
        var buttons = new RectTransform[4];
        for (int i = 0; i < 4; i++)
        {
            food.foodSlotsBG[i] = UI("FoodSlot" + (i + 1), panel.transform, typeof(Image), typeof(Shadow), typeof(Outline));
            var container = UI("FoodCount" + (i + 1), panel.transform, typeof(Shadow), typeof(Outline));
            containers[i] = (RectTransform)container.transform;
            var drop = Button("DropFood" + (i + 1), container.transform);
            buttons[i] = (RectTransform)drop.transform;
            food.foodSlot.Add(new InventoryFood.FoodSlot { countText = Text("Count", container.transform, "0"), DropFood = drop });
        }
        food.containerText01 = containers[0]; food.containerText02 = containers[1];
        food.containerText03 = containers[2]; food.containerText04 = containers[3];
        food.button01 = buttons[0]; food.button02 = buttons[1]; food.button03 = buttons[2]; food.button04 = buttons[3];
        Engine.Set(food, "setMiddleButton", Button("SetMiddle", hud, food.SetMiddleCenter).gameObject);
        Engine.Set(food, "cancelSetMiddleButton", Button("CancelSetMiddle", hud, food.SetBottomCenter).gameObject);

        // fruit: the world fruit and the inventory icon that drops it again
        food.watermelonPrefab = Fruit<Watermelon>(core, InventoryFood.FoodName.Watermelon);
        food.strawberryPrefab = Fruit<Strawberry>(core, InventoryFood.FoodName.Strawberry);
        food.orangePrefab = Fruit<Orange>(core, InventoryFood.FoodName.Orange);
        food.blueberryPrefab = Fruit<Blueberry>(core, InventoryFood.FoodName.Blueberry);
    }

    static GameObject Fruit<T>(Core core, InventoryFood.FoodName name) where T : Food
    {
        var world = Engine.Prefab(name.ToString());
        world.AddComponent<SpriteRenderer>();
        world.AddComponent<Animator>();
        Box(world, 0.5f, 0.5f, true);
        world.AddComponent<T>().foodName = name;
        core.Fruit[name] = world;

        var icon = Engine.Prefab(name + "Icon");
        icon.AddComponent<Image>();
        icon.AddComponent<T>().foodName = name;
        var spawn = icon.AddComponent<FoodSpawn>();
        spawn.foodName = name;
        Engine.Set(spawn, "foodPrefabSpawn", world);
        icon.AddComponent<Button>().onClick.AddListener(spawn.SpawnFood);
        return icon;
    }

    static void PauseMenu(Core core, Transform canvas, GameObject hud)
    {
        var options = core.Options = Make("Options", null, typeof(Options)).GetComponent<Options>();
        options.optionsMenu = UI("OptionsMenu", canvas);
        options.optionsBackground = UI("OptionsBackground", options.optionsMenu.transform, typeof(Image));
        options.optionsContainer = UI("OptionsContainer", options.optionsMenu.transform);
        Button("Resume", options.optionsContainer.transform, options.ResumeGame);
        Button("Audio", options.optionsContainer.transform, options.OpenAudioMenu);
        core.UI.optionQuizDataButton = Button("QuizData", options.optionsContainer.transform, options.OpenQuizDataMenu);
        Button("Quit", options.optionsContainer.transform, options.OpenQuitMenu);

        options.audioContainer = UI("AudioContainer", options.optionsMenu.transform);
        var effects = core.Sound.soundEffectVolumeSlider = Slider("EffectVolume", options.audioContainer.transform);
        effects.onValueChanged.AddListener(_ => core.Sound.OnSoundEffectVolumeChange());
        var music = core.Music.musicVolumeSlider = Slider("MusicVolume", options.audioContainer.transform);
        music.onValueChanged.AddListener(_ => core.Music.OnMusicVolumeChange());
        Button("AudioBack", options.audioContainer.transform, options.CloseAudioMenu);

        options.quizDataContainer = UI("QuizDataContainer", options.optionsMenu.transform);
        core.UI.quizDataRubahButton = Button("QuizDataRubah", options.quizDataContainer.transform, core.Game.EnterOptionWithQuizMode);
        Button("QuizDataBack", options.quizDataContainer.transform, options.CloseQuizDataMenu);

        options.quitContainer = UI("QuitContainer", options.optionsMenu.transform);
        Button("QuitYes", options.quitContainer.transform, options.QuitGame);
        Button("QuitNo", options.quitContainer.transform, options.CloseQuitMenu);

        var pause = Button("Pause", hud.transform, options.PauseGame);
        Engine.Set(options, "_hud", new[] { hud });
    }
}
