/*
 * Walks through the first level's tutorials one at a time. Level(done) builds the core and every
 * tutorial with its panels and triggers, and sets the flags of the first `done` steps before the
 * level starts, so each test begins where the step before it would leave the game. G creates a
 * panel or button named after a tutorial's field and assigns it by reflection, while Zone creates
 * trigger boxes along the floor; both record each object in O so tests can refer to it by name. Go
 * places the player on a trigger and Walk holds right, after which Shown, Hidden and Gone assert
 * on O's entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>J31-J39: the first level's nine tutorials, each from the state the one before leaves.</summary>
public class TutorialTests
{
    // The level's steps in order (0 the chapter intro, 1 move .. 9 tutorial finish) and the flags each sets.
    static readonly string[][] Steps =
    {
        new[] { "hasFinishIntroChapter1" },
        new[] { "hasStartMoveTutorial", "hasFinishMoveTutorial" },
        new[] { "hasStartOptionsTutorial", "hasFinishOptionsTutorial" },
        new[] { "hasStartInventoryTutorial", "hasFinishInventoryTutorial" },
        new[] { "hasStartFoodTutorial", "hasPickUpFoodTutorial", "hasFinishFoodTutorial" },
        new[] { "hasStartGoldTutorial", "hasFinishGoldTutorial" },
        new[] { "hasStartAttackTutorial", "hasFinishAttackTutorial" },
        new[] { "hasStartJumpTutorial", "hasFinishJumpTutorial" },
        new[] { "hasStartHurtTutorial", "hasGetHurtTutorial", "hasHealPickUpTutorial", "hasFinishHurtTutorial" },
        new[] { "hasCheckFinishTutorial", "hasAllFinishTutorial" },
    };

    /// <summary>
    /// Maps names to the objects built for the current level; a later object with the same name
    /// replaces the earlier entry.
    /// </summary>
    static Dictionary<string, GameObject> O;
    /// <summary>
    /// The core of the level built most recently.
    /// </summary>
    static Core C;

    /// <summary>The level: Core and the nine tutorials along the floor (step n's trigger at x = 10n), each
    /// with its own canvas; the first `done` steps are finished when it loads.</summary>
    static void Level(int done, bool holdAttack = false)
    {
        // O is emptied first so no names from an earlier level remain.
        O = new Dictionary<string, GameObject>();
        C = Host.Core(core =>
        {
            // The flags of the first `done` groups are set true through GameManager's public
            // properties: done = 2 sets hasFinishIntroChapter1, hasStartMoveTutorial and
            // hasFinishMoveTutorial. An unknown name would make GetProperty return null and the
            // call throw.
            foreach (var flag in Steps.Take(done).SelectMany(s => s)) typeof(GameManager).GetProperty(flag).SetValue(core.Game, true);
            var hud = core.hud;
            // This coin, worth 10 gold, is both the one placed at x = 50 and the gold the fox and
            // the enemy are given to drop.
            var coin = Engine.Prefab("Coin");
            coin.tag = "Gold";
            Scenes.Box(coin, 0.5f, 0.5f, true);
            coin.AddComponent<Gold>().golds = 10;
            // Each fruit prefab is tagged Food and given a kinematic Rigidbody2D if it has none.
            foreach (var fruit in core.Fruit.Values)
            {
                fruit.tag = "Food";
                if (!fruit.GetComponent<Rigidbody2D>()) fruit.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            }
            // Existing scene objects the tutorials refer to, looked up by name.
            foreach (var name in new[] { "Pause", "AudioBack", "FoodInventory", "SetMiddle" }) O[name] = GameObject.Find(name);

            // The move tutorial's trigger is at x = 10; its panels 01 to 11 sit under one panel on
            // its own canvas, and only 01 to 10 get close buttons, since panel 11 appears by
            // itself after 10 is closed.
            var move = Zone("MoveTutorial", 10).AddComponent<MoveTutorial>();
            var mp = G(move, "_moveTutorialPanel", Canvas(move));
            for (int i = 1; i <= 11; i++)
            {
                var panel = G(move, $"_moveTutorialPanel{i:00}", mp);
                if (i < 11) G(move, $"_btCloseMoveTutorialPanel{i:00}", panel);
            }
            // This prompt gets an Animator so the tests can read its update mode.
            G(move, "_closeTextMoveTutorialPanel", mp).AddComponent<Animator>();
            G(move, "_joyStick", hud).AddComponent<Joystick>();
            G(move, "_joyStickTutorial", hud).AddComponent<Joystick>();

            // The options tutorial drives the real options menu's parts and the Pause button
            // rather than copies.
            var opt = Zone("OptionTutorial", 20).AddComponent<OptionTutorial>();
            var menu = core.Options;
            Engine.Set(opt, "_optionsPanel", menu.optionsMenu);
            Engine.Set(opt, "_optionsPanelBackground", menu.optionsBackground);
            Engine.Set(opt, "_optionsOptionsContainer", menu.optionsContainer);
            Engine.Set(opt, "_optionsAudioContainer", menu.audioContainer);
            Engine.Set(opt, "_btCloseOptionsAudioContainer", O["AudioBack"]);
            Engine.Set(opt, "_optionButton", O["Pause"].GetComponent<Button>());
            G(opt, "_closeTextOptionsAudioContainer", menu.audioContainer);
            var to = G(opt, "_panelTutorialOptions", Canvas(opt));
            G(opt, "_optionsTutorialPanel", to);
            G(opt, "_optionTutorialButton", G(opt, "_panelTutorial01", to));
            G(opt, "_closeTextOptionsTutorialPanel01", to);
            G(opt, "_closeTextOptionsTutorialPanel02", to);
            var p2 = G(opt, "_panelTutorial02", to);
            // The six sub-panels of panel 02 start inactive. Each gets a close button named from
            // the sub-panel with its first letter upper-cased, so "audioSubPanel01" gives
            // "_btCloseAudioSubPanel01Tutorial02", except the sixth, whose button is
            // "_btFinishOptionsTutorial"; the third button, for audioSubPanel02, starts inactive.
            string[] subs = { "resumeSubPanel", "audioSubPanel01", "audioSubPanel02", "dataSubPanel", "quizSubPanel", "quitSubPanel" };
            for (int i = 0; i < 6; i++)
                G(opt, i < 5 ? "_btClose" + char.ToUpper(subs[i][0]) + subs[i].Substring(1) + "Tutorial02" : "_btFinishOptionsTutorial",
                    G(opt, $"_{subs[i]}Tutorial02", p2, false), i != 2);

            // The inventory tutorial at x = 30 uses the scene's FoodInventory and SetMiddle
            // objects.
            var inv = Zone("InventoryTutorial", 30).AddComponent<InventoryTutorial>();
            Engine.Set(inv, "_inventoryUI", O["FoodInventory"]);
            Engine.Set(inv, "_inventoryButton", O["SetMiddle"]);
            var ip = G(inv, "_inventoryTutorialPanel", Canvas(inv));
            G(inv, "_closeTextInventoryTutorialPanel", ip);
            G(inv, "_closeTextInventoryTutorialPanel02", ip);
            G(inv, "_closeInventoryTutorialPanel01", G(inv, "_inventoryTutorialPanel01", ip));
            G(inv, "_closeInventoryTutorialPanel02", G(inv, "_inventoryTutorialPanel02", ip));
            G(inv, "_inventoryTutorialPanel03", ip);
            G(inv, "_btFinishInventoryTutorial", ip);
            G(inv, "_inventoryButtonTutorial", ip).AddComponent<Button>();

            // the gold tutorial: tagged "Tutorial" (HandleGiveFood), found by name (HandleGoldTutorial)
            var goldObject = O["GoldTutorial"] = Scenes.Make("GoldTutorial", null, typeof(Animator));
            goldObject.tag = "Tutorial";
            var gold = goldObject.AddComponent<GoldTutorial>();
            var gc = Scenes.UI("GoldCanvas", goldObject.transform, typeof(Canvas), typeof(Animator));
            // The name overrides keep the gold and food tutorials' "_finishTutorialButton" fields
            // apart in O, as "goldFinishButton" and "foodFinishButton".
            G(gold, "_finishTutorialButton", G(gold, "tutorialPanelGold01", G(gold, "goldTutorialPanel", gc)), name: "goldFinishButton");
            G(gold, "ambilGoldPanel", gc);
            // The gold trigger at x = 50 and the coin at (50, 0.5) mean Go(50) puts the player
            // over both.
            Zone("HandleGoldTutorial", 50, gold).AddComponent<HandleGoldTutorial>();
            Object.Instantiate(coin, new Vector3(50, 0.5f), Quaternion.identity);

            // the food tutorial: its canvas (with the animator) under the tutorial object, the pickup
            // handle with a fruit, and the fox that eats what the player drops
            var food = Zone("FoodTutorial", 40).AddComponent<FoodTutorial>();
            var fc = O["FoodCanvas"] = Scenes.UI("FoodCanvas", G(food, "_foodTutorialObject", food.gameObject).transform, typeof(Canvas), typeof(Animator));
            var fp = G(food, "foodTutorialPanel", fc);
            G(food, "_closeFoodTutorialPanel01", G(food, "tutorialPanelFood01", fp));
            G(food, "_closeFoodTutorialPanel02", G(food, "tutorialPanelFood02", fp));
            G(food, "_finishTutorialButton", G(food, "finishTutorialPanel", fp, name: "foodFinishPanel"), name: "foodFinishButton");
            G(food, "ambilMakananPanel", fc);
            G(food, "beriMakananPanel", fc);
            G(food, "bd", fc, name: "foodBd");
            // The food tutorial holds the gold tutorial's panel, which J34 expects shown once the
            // food tutorial ends.
            food.ambilGoldPanel = O["ambilGoldPanel"];
            // The pickup handle at x = 44 holds a watermelon and starts inactive.
            var handle = food.handleFoodTutorial = Zone("HandleFoodTutorial", 44, food);
            handle.AddComponent<FoodTutorialHandle>();
            Object.Instantiate(core.Fruit[InventoryFood.FoodName.Watermelon], new Vector3(44, 0.25f), Quaternion.identity, handle.transform);
            handle.SetActive(false);
            // The fox stands at x = 46 in a 1.5 by 1 box at height 0.5.
            var fox = food.animalRubah = Zone("Rubah", 46, food, 0.5f, 1.5f, 1);
            fox.tag = "HewanRubah";
            Scenes.Make("Sprite", fox.transform, typeof(SpriteRenderer), typeof(Animator));
            var rubah = fox.AddComponent<RubahTutorial>();
            Engine.Set(rubah, "pointA", fox.transform);                 // both points where it stands: it keeps still
            Engine.Set(rubah, "pointB", fox.transform);
            Engine.Set(rubah, "musicManager", core.Music);
            Engine.Set(rubah, "soundManager", core.Sound);
            rubah.goldPrefab = coin;
            // The GiveFood zone shares the fox's spot and links the food tutorial to the gold one.
            var give = Zone("GiveFood", 46, null, 0.5f, 1.5f, 1).AddComponent<HandleGiveFood>();
            Engine.Set(give, "_foodTutorial", food);
            give._goldTutorial = gold;

            // the attack tutorial and its enemy (a Chomper that one hit kills)
            var area = O["AttackArea"] = Scenes.Make("AttackArea");
            var atk = Zone("AttackTutorial", 60, area.transform).AddComponent<AttackTutorial>();
            var ap = G(atk, "_attackTutorialPanel", Canvas(atk));
            G(atk, "_closeAttackTutorialPanel01", G(atk, "_attackTutorialPanel01", ap));
            G(atk, "_attackTutorialPanel02", ap);
            G(atk, "_attackTutorialButton", ap);
            G(atk, "_attackButton", hud);
            var enemy = Zone("EnemyTutorial", 63, area.transform, 0.5f, 1, 1);
            // The enemy's box is solid rather than a trigger, and its 25 health is set by name.
            enemy.GetComponent<BoxCollider2D>().isTrigger = false;
            Engine.Set(atk, "_enemyTutorial", enemy);
            Scenes.Make("Sprite", enemy.transform, typeof(SpriteRenderer), typeof(Animator));
            var bar = Scenes.Make("HealthBar", enemy.transform, typeof(EnemyHealthBar));
            Engine.Set(bar.GetComponent<EnemyHealthBar>(), "healthSlider", Scenes.Slider("Slider", bar.transform));
            var chomper = enemy.AddComponent<ChomperEnemy>();
            Engine.Set(chomper, "health", 25f);
            Engine.Set(chomper, "pointA", enemy.transform);        // both points where it stands: it keeps still
            Engine.Set(chomper, "pointB", enemy.transform);
            Engine.Set(chomper, "attackCollider", Scenes.Make("HitBox", enemy.transform));
            chomper.goldPrefab = coin;
            area.SetActive(!holdAttack);

            var jump = Zone("JumpTutorial", 70).AddComponent<JumpTutorial>();
            var jp = G(jump, "jumpTutorialPanel", Canvas(jump));
            G(jump, "jumpTutorialPanel01", jp).AddComponent<Button>();
            G(jump, "jumpTutorialPanel02", jp);
            G(jump, "jumpButtonTutorial", jp);
            G(jump, "jumpButton", hud);
            // The jump tutorial's backdrop goes on the jump canvas, the panel's parent, under the
            // name jumpBd.
            G(jump, "bd", jp.transform.parent.gameObject, name: "jumpBd");
            // The finish-jump trigger at x = 74 is a 1 by 0.8 box at height 3, so only a jump
            // reaches it.
            Zone("HandleFinishedJumpTutorial", 74, jump, 3, 1, 0.8f).AddComponent<HandleFinishedJumpTutorial>();

            // the hurt tutorial: the obstacle that hurts, and two heal pickups (the second finds health full)
            var hurt = Zone("HurtTutorial", 80).AddComponent<HurtTutorial>();
            var hc = Canvas(hurt);
            // These five hurt-tutorial objects sit on the canvas itself rather than under the hurt
            // panel.
            foreach (var field in new[] { "bd02", "obstacleHurtBG", "healthFullWarning", "ambilHealthPanel", "hurtTutorialPanel01bag02" }) G(hurt, field, hc);
            O["obstacleHurtBG"].AddComponent<Animator>();
            G(hurt, "bd", hc, name: "hurtBd");
            var hp = G(hurt, "hurtTutorialPanel", hc);
            G(hurt, "_btCloseHurtTutorialPanel01", G(hurt, "hurtTutorialPanel01bag01", hp));
            G(hurt, "_btCloseHurtTutorialPanel02", G(hurt, "hurtTutorialPanel02", hp));
            // The hurt finish panel starts inactive and is renamed, like the food one, to keep
            // "finishTutorialPanel" apart in O.
            G(hurt, "_finishTutorialButton", G(hurt, "finishTutorialPanel", hp, false, "hurtFinishPanel"), name: "hurtFinishButton");
            var obstacle = Zone("ObstacleHurt", 83, hurt, 0.5f, 1, 1);
            obstacle.GetComponent<BoxCollider2D>().isTrigger = false;
            obstacle.AddComponent<HandleHurt>();
            Engine.Set(hurt, "obstacleHurt", obstacle);
            var heal = O["HealLiveTutorial"] = Scenes.Make("HealLiveTutorial", hurt.transform);
            Engine.Set(hurt, "healLiveTutorial", heal);
            var warning = O["HealthFull"] = Scenes.UI("HealthFull", hc.transform);
            var text = Scenes.Text("HealthText", warning.transform);
            // Two heal pickups, at x = 85 and 87, share one text, one warning and the hurt
            // tutorial; J38 expects the first to heal and the second to find health full.
            foreach (var x in new[] { 85, 87 })
            {
                var pickup = Zone("Heal" + x, x, heal.transform, 0.5f, 0.5f, 0.5f).AddComponent<HandleHeal>();
                Engine.Set(pickup, "_healthText", text);
                Engine.Set(pickup, "_warningHealthFull", warning);
                Engine.Set(pickup, "_hurtTutorial", hurt);
            }

            // The finish trigger at x = 90 lives inside TutorialFinishArea so both can be checked
            // as removed.
            var tf = Zone("TutorialFinish", 90, (O["TutorialFinishArea"] = Scenes.Make("TutorialFinishArea")).transform).AddComponent<TutorialFinish>();
            G(tf, "btnTutorialFinish", G(tf, "tutorialFinishPanel", Canvas(tf)));
            // A null parent puts healLive and the three enemies at the scene root.
            G(tf, "healLive", null);
            for (int i = 1; i <= 3; i++) G(tf, $"_enemy0{i}", null);
        });
    }

    /// <summary>A UI object named after the owner's field (a Button for a Button field), set into it.</summary>
    static GameObject G(Component owner, string field, GameObject parent, bool active = true, string name = null)
    {
        // The field is looked up on the component's runtime type, public or not; an unknown name
        // leaves f null and the next use of it throws.
        var f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // By default the object is named after the field without its leading underscores:
        // "_moveTutorialPanel01" gives "moveTutorialPanel01", which is also its key in O.
        name ??= field.TrimStart('_');
        bool button = f.FieldType == typeof(Button);
        var g = button ? Scenes.Button(name, parent?.transform).gameObject : Scenes.UI(name, parent?.transform, typeof(Image));
        // A Button field receives the button component; any other field receives the GameObject.
        f.SetValue(owner, button ? g.GetComponent<Button>() : g);
        g.SetActive(active);
        return O[name] = g;
    }

    /// <summary>
    /// The canvas is named after the tutorial object, so a MoveTutorial gets "MoveTutorialCanvas".
    /// </summary>
    static GameObject Canvas(Component tutorial) => Scenes.UI(tutorial.name + "Canvas", tutorial.transform, typeof(Canvas));

    /// <summary>A trigger box in the world.</summary>
    static GameObject Zone(string name, float x, Component parent = null, float y = 1, float w = 2, float h = 4)
    {
        // By default the trigger box is 2 wide and 4 high at height 1, under the given component's
        // object or at the root.
        var g = Scenes.Make(name, parent ? parent.transform : null);
        g.transform.position = new Vector3(x, y);
        Scenes.Box(g, w, h, true);
        return O[name] = g;
    }

    static void Go(float x)
    {
        // The player is placed at height 1 on the given x, and two frames let the trigger enter
        // register.
        C.player.transform.position = new Vector3(x, 1);
        Engine.Frame(2);
    }

    static void Walk(float seconds)
    {
        Engine.Hold(KeyCode.RightArrow);
        Engine.Run(seconds);
        Engine.Release(KeyCode.RightArrow);
    }

    static void Next(string button, params string[] shown)
    {
        // The click must go through, and then each listed object must be shown; the message names
        // the failing button.
        Assert.True(Engine.Click(button), "click " + button);
        Shown(shown);
    }

    static void Shown(params string[] names)
    {
        // An object counts as shown only if it still exists and is active in the hierarchy.
        foreach (var n in names) Assert.True(O[n] && O[n].activeInHierarchy, n + " shown");
    }

    static void Hidden(params string[] names)
    {
        // A destroyed object also counts as hidden, since it tests false.
        foreach (var n in names) Assert.False(O[n] && O[n].activeInHierarchy, n + " hidden");
    }

    static void Gone(params string[] names)
    {
        // Unity's overloaded == makes a destroyed object equal to null.
        foreach (var n in names) Assert.True(O[n] == null, n + " removed");
    }

    static bool Interactable(string name) => O[name].GetComponent<Button>().interactable;

    /// <summary>A tutorial's pause: time stopped and the player held, or both given back.</summary>
    static void Paused(bool paused)
    {
        // Paused(true) expects a time scale of 0 with movement off, Paused(false) a time scale of
        // 1 with movement on.
        Assert.Equal(paused ? 0f : 1f, Time.timeScale);
        Assert.Equal(!paused, C.Game.hasPlayerMove);
    }


    [Fact]
    public void J31_MoveTutorial()
    {
        // Only the chapter intro is finished, so the move tutorial is the next to run.
        Level(1);
        Hidden("moveTutorialPanel", "joyStick", "joyStickTutorial");
        Go(10);
        // The panel is still hidden at 0.4 s and shown by 0.6 s, a lead-in of about half a second.
        Engine.Run(0.4f);
        Hidden("moveTutorialPanel");
        Engine.Run(0.2f);
        Assert.Equal(0f, Time.timeScale);
        Shown("moveTutorialPanel01", "closeTextMoveTutorialPanel");
        var prompt = O["closeTextMoveTutorialPanel"].GetComponent<Animator>();
        // The prompt's animator runs on unscaled time while the tutorial pauses, and returns to
        // Normal when it ends.
        Assert.Equal(AnimatorUpdateMode.UnscaledTime, prompt.updateMode);
        // Closing panels 01 to 09 each shows the next panel and hides its own, with time stopped
        // throughout.
        for (int i = 1; i < 10; i++)
        {
            Next($"btCloseMoveTutorialPanel{i:00}", $"moveTutorialPanel{i + 1:00}");
            Hidden($"moveTutorialPanel{i:00}");
        }
        Assert.Equal(0f, Time.timeScale);
        Next("btCloseMoveTutorialPanel10");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(AnimatorUpdateMode.Normal, prompt.updateMode);
        Hidden("moveTutorialPanel10", "closeTextMoveTutorialPanel");
        // Panel 11 and the tutorial joystick appear between 0.9 and 1.1 s after panel 10 is
        // closed.
        Engine.Run(0.9f);
        Hidden("moveTutorialPanel11");
        Engine.Run(0.2f);
        Shown("moveTutorialPanel11", "joyStickTutorial");
        Hidden("moveTutorialPanel01");
        Paused(false);
        // Walking half a second finishes the tutorial and shows the real joystick.
        Walk(0.5f);
        Assert.True(C.Game.hasFinishMoveTutorial);
        Shown("joyStick");
        Hidden("moveTutorialPanel");
        // Within 0.6 s the tutorial, its panel and the tutorial joystick are destroyed.
        Engine.Run(0.6f);
        Gone("joyStickTutorial", "MoveTutorial", "moveTutorialPanel");
        Host.NoExceptions();
    }

    [Fact]
    public void J32_OptionsTutorial()
    {
        Level(2);
        var options = C.Options;
        // The Pause button stays locked until the options tutorial is finished.
        Assert.False(Interactable("Pause"));
        Go(20);
        Paused(true);
        Shown("panelTutorialOptions", "panelTutorial01");
        Next("optionTutorialButton", "panelTutorial02", "resumeSubPanelTutorial02");
        Hidden("panelTutorial01");
        Next("btCloseResumeSubPanelTutorial02", "audioSubPanel01Tutorial02");
        // The second audio step shows the real menu's audio container alone: its background, root
        // container and AudioBack button are hidden.
        Next("btCloseAudioSubPanel01Tutorial02", "audioSubPanel02Tutorial02", "btCloseAudioSubPanel02Tutorial02", "closeTextOptionsTutorialPanel02");
        Assert.True(options.audioContainer.activeInHierarchy);  // the real options menu, its audio view alone
        Assert.False(options.optionsBackground.activeSelf || options.optionsContainer.activeSelf || O["AudioBack"].activeSelf);
        Hidden("optionsTutorialPanel", "closeTextOptionsTutorialPanel01", "closeTextOptionsAudioContainer");
        // The next step closes the menu and puts those parts back for its normal use.
        Next("btCloseAudioSubPanel02Tutorial02", "dataSubPanelTutorial02", "optionsTutorialPanel", "closeTextOptionsTutorialPanel01");
        Assert.False(options.optionsMenu.activeSelf);
        Assert.True(options.optionsBackground.activeSelf && options.optionsContainer.activeSelf && O["AudioBack"].activeSelf);
        Next("btCloseDataSubPanelTutorial02", "quizSubPanelTutorial02");
        Next("btCloseQuizSubPanelTutorial02", "quitSubPanelTutorial02");
        Next("btFinishOptionsTutorial");
        Paused(false);
        Assert.True(C.Game.hasFinishOptionsTutorial);
        Assert.True(Interactable("Pause"));
        Hidden("panelTutorialOptions");
        Engine.Run(0.6f);
        Gone("OptionTutorial", "panelTutorialOptions", "audioSubPanel02Tutorial02", "closeTextOptionsTutorialPanel02");
        // Once finished, the Pause button opens the options menu.
        Assert.True(Engine.Click("Pause"));
        Assert.True(options.optionsMenu.activeSelf);
        Host.NoExceptions();
    }

    [Fact]
    public void J33_InventoryTutorial()
    {
        Level(3);
        Hidden("FoodInventory", "SetMiddle");
        // Reaching x = 30 holds the player and shows the food inventory; the tutorial's pause and
        // first panel follow within a second.
        Go(30);
        Assert.False(C.Game.hasPlayerMove);
        Shown("FoodInventory");
        Engine.Run(1f);
        Paused(true);
        Shown("inventoryTutorialPanel01", "inventoryButtonTutorial");
        // The tutorial's inventory button is locked until the first panel is closed.
        Assert.False(Interactable("inventoryButtonTutorial"));
        Next("closeInventoryTutorialPanel01", "inventoryTutorialPanel02");
        Assert.True(Interactable("inventoryButtonTutorial"));
        Hidden("inventoryTutorialPanel01", "closeTextInventoryTutorialPanel");
        Next("closeInventoryTutorialPanel02", "inventoryTutorialPanel03", "btFinishInventoryTutorial", "closeTextInventoryTutorialPanel02");
        Hidden("inventoryButtonTutorial");
        Next("btFinishInventoryTutorial", "SetMiddle");
        Paused(false);
        Assert.True(C.Game.hasFinishInventoryTutorial);
        Assert.True(Interactable("SetMiddle"));
        Engine.Run(0.6f);
        Gone("InventoryTutorial", "inventoryTutorialPanel", "btFinishInventoryTutorial");
        // After the tutorial the SetMiddle button works and sets the food inventory's middle
        // state.
        Assert.True(Engine.Click("SetMiddle"));
        Assert.True(C.Food.isSetMiddle);
        Host.NoExceptions();
    }

    [Fact]
    public void J34_FoodTutorial()
    {
        Level(4);
        Engine.Run(0.6f);
        // Before the trigger the fox and the food panel are hidden.
        Hidden("Rubah", "foodTutorialPanel");
        Go(40);
        Assert.False(C.Game.hasPlayerMove);
        Engine.Run(1f);
        Paused(true);
        Shown("foodTutorialPanel", "tutorialPanelFood01", "HandleFoodTutorial");
        // The food canvas animates on unscaled time while the tutorial pauses.
        Assert.Equal(AnimatorUpdateMode.UnscaledTime, O["FoodCanvas"].GetComponent<Animator>().updateMode);
        Next("closeFoodTutorialPanel01", "ambilMakananPanel");
        Paused(false);
        Hidden("foodTutorialPanel");
        Walk(0.8f);                                             // into the handle, over the fruit
        Assert.Equal("1", C.Food.foodSlot[0].countText.text);
        Hidden("ambilMakananPanel");
        // About 2 s after the pickup the second panel and the fox appear, and the handle and
        // backdrop are destroyed.
        Engine.Run(2f);
        Paused(true);
        Shown("foodTutorialPanel", "tutorialPanelFood02", "Rubah");
        Gone("HandleFoodTutorial", "foodBd");
        Next("closeFoodTutorialPanel02", "beriMakananPanel");
        Paused(false);
        Engine.Press(KeyCode.B);                                // the enlarged inventory, then the fruit's icon drops it
        Engine.Frame();
        // Clicking the fruit's icon in the first slot drops it next to the fox.
        Assert.True(Engine.Click(C.Food.foodSlotsBG[0].transform.GetChild(0).GetComponent<Button>()));
        Engine.Frame(2);
        // Giving the fruit sets the flag, makes the fox eat, and shows the finish panel with time
        // still stopped.
        Assert.True(C.Game.hasGiveFoodTutorial);
        Assert.Contains("HewanEat", O["Rubah"].GetComponentInChildren<Animator>().Triggers);
        Assert.Equal(0f, Time.timeScale);
        Shown("foodTutorialPanel", "foodFinishPanel");
        Hidden("beriMakananPanel");
        Next("foodFinishButton");
        Engine.Frame(2);
        Paused(false);
        Assert.True(C.Game.hasFinishFoodTutorial);
        Shown("ambilGoldPanel");
        Gone("Rubah", "foodTutorialPanel");
        Engine.Run(0.6f);
        Gone("FoodTutorial");
        Go(50);                                                 // the gold tutorial's pause holds
        Paused(true);
        Hidden("ambilGoldPanel");
        Host.NoExceptions();
    }

    [Fact]
    public void J35_GoldTutorial()
    {
        Level(5);
        Hidden("goldTutorialPanel", "ambilGoldPanel");
        var golds = C.Player.golds;
        Go(50);                                                 // over the coin into HandleGoldTutorial
        Paused(true);
        Assert.True(C.Game.hasStartGoldTutorial);
        Shown("goldTutorialPanel", "tutorialPanelGold01");
        // Picking up the coin adds its 10 gold and plays the pickup sound.
        Assert.Equal(golds + 10, C.Player.golds);
        Assert.Contains(C.Effects.Played, c => c.name == "goldPickupSound");
        Next("goldFinishButton");
        Paused(false);
        Assert.True(C.Game.hasFinishGoldTutorial);
        Hidden("goldTutorialPanel");
        Engine.Run(0.6f);
        // Within 0.6 s the gold tutorial, its trigger and both its panels are destroyed.
        Gone("GoldTutorial", "HandleGoldTutorial", "goldTutorialPanel", "ambilGoldPanel");
        Host.NoExceptions();
    }

    [Fact]
    public void J36_AttackTutorial()
    {
        Level(6, holdAttack: true);
        C.Game.hasFinishAttackTutorial = false;                 // Player.Start forced it on; the tutorials before leave it off
        // The attack area is switched on only after the flag has been cleared.
        O["AttackArea"].SetActive(true);
        Engine.Frame();
        Hidden("attackButton", "attackTutorialButton", "EnemyTutorial", "attackTutorialPanel");
        Go(60);
        Paused(true);
        Shown("EnemyTutorial", "attackTutorialPanel01", "attackTutorialButton");
        // The tutorial's attack button is locked until the first panel is closed.
        Assert.False(Interactable("attackTutorialButton"));
        Next("closeAttackTutorialPanel01", "attackTutorialPanel02");
        Paused(false);
        Assert.True(Interactable("attackTutorialButton"));
        Go(62);
        Engine.Press(KeyCode.X);
        Engine.Frame();
        Assert.Contains("Attack", C.player.transform.GetChild(0).GetComponent<Animator>().Triggers);
        C.sword.SetActive(true);                                // the swing clip shows the sword
        Engine.Frame(2);
        C.sword.SetActive(false);
        // The single hit removes the enemy within half a second, which finishes the tutorial and
        // unlocks the real attack button.
        Engine.Run(0.5f);
        Gone("EnemyTutorial");
        Assert.True(C.Game.hasFinishAttackTutorial);
        Shown("attackButton");
        Assert.True(Interactable("attackButton"));
        Hidden("attackTutorialPanel");
        Engine.Run(0.6f);
        Gone("AttackTutorial", "attackTutorialPanel");
        Host.NoExceptions();
    }

    [Fact]
    public void J37_JumpTutorial()
    {
        Level(7);
        Hidden("jumpButton", "jumpButtonTutorial", "jumpBd", "jumpTutorialPanel");
        // Reaching x = 70 shows the backdrop at once; the panel waits about 2 s.
        Go(70);
        Shown("jumpBd");
        Engine.Run(1.9f);
        Hidden("jumpTutorialPanel");
        Engine.Run(0.1f);
        Paused(true);
        // The tutorial turns jumping on while the game is paused.
        Assert.True(C.Game.hasPlayerJump);
        Shown("jumpTutorialPanel01", "jumpButtonTutorial");
        // The tutorial's jump button is locked until the first panel is clicked.
        Assert.False(Interactable("jumpButtonTutorial"));
        Next("jumpTutorialPanel01", "jumpTutorialPanel02");
        Paused(false);
        Assert.True(Interactable("jumpButtonTutorial"));
        Go(74);                                                 // under HandleFinishedJumpTutorial, up on the ledge
        Engine.Press(KeyCode.Z);
        Engine.Run(0.4f);
        // Landing on the ledge's trigger finishes the tutorial and unlocks the real jump button.
        Assert.True(C.Game.hasFinishJumpTutorial);
        Shown("jumpButton");
        Assert.True(Interactable("jumpButton"));
        Hidden("jumpTutorialPanel");
        Engine.Run(0.6f);
        Gone("JumpTutorial", "HandleFinishedJumpTutorial", "jumpTutorialPanel", "jumpBd");
        Host.NoExceptions();
    }

    [Fact]
    public void J38_HurtTutorial()
    {
        Level(8);
        Hidden("ObstacleHurt", "HealLiveTutorial", "hurtTutorialPanel");
        Go(80);
        // Reaching x = 80 starts the hurt tutorial and shows the obstacle.
        Assert.True(C.Game.hasStartHurtTutorial);
        Shown("ObstacleHurt", "hurtTutorialPanel01bag02", "hurtBd");
        Walk(0.6f);                                             // into the obstacle
        Paused(true);
        // Touching the obstacle takes one point, leaving 4 health and 4 lives shown, and pauses
        // the game.
        Assert.Equal(4f, C.Player.Health);
        Assert.Equal(4, C.UI.lives.Count(l => l.enabled));
        Shown("hurtTutorialPanel01bag01", "obstacleHurtBG");
        Hidden("hurtTutorialPanel01bag02");
        Assert.Equal(AnimatorUpdateMode.UnscaledTime, O["obstacleHurtBG"].GetComponent<Animator>().updateMode);
        Next("btCloseHurtTutorialPanel01", "hurtTutorialPanel02", "HealLiveTutorial");
        Assert.Equal(0f, Time.timeScale);
        Next("btCloseHurtTutorialPanel02", "ambilHealthPanel", "hurtTutorialPanel01bag02");
        Paused(false);
        Hidden("ObstacleHurt", "hurtTutorialPanel", "hurtBd");
        Walk(0.7f);                                             // the first pickup heals
        Assert.Equal(5f, C.Player.Health);
        Assert.Contains(C.Effects.Played, c => c.name == "healthPickupSound");
        Gone("Heal85");
        Walk(0.3f);                                             // the second finds health full
        Shown("HealthFull");
        Assert.Equal("Health is full!", O["HealthFull"].GetComponentInChildren<TextMeshProUGUI>().text);
        // About 1.3 s later the warning goes, the finish panel shows, and the game pauses again.
        Engine.Run(1.3f);
        Paused(true);
        Hidden("HealthFull", "ambilHealthPanel", "HealLiveTutorial");
        Shown("hurtFinishPanel", "healthFullWarning");
        Next("hurtFinishButton");
        Paused(false);
        Assert.True(C.Game.hasFinishHurtTutorial);
        Engine.Run(0.6f);
        // Within 0.6 s the tutorial, its panels, backdrops and the second heal pickup are
        // destroyed.
        Gone("HurtTutorial", "hurtTutorialPanel", "ambilHealthPanel", "hurtBd", "bd02", "Heal87");
        Host.NoExceptions();
    }

    [Fact]
    public void J39_TutorialFinish()
    {
        Level(9);
        C.Game.hasAllFinishTutorial = false;                    // Player.Start forced it on; the hurt tutorial leaves it off
        Hidden("tutorialFinishPanel", "healLive", "enemy01", "enemy02", "enemy03");
        Go(90);
        // Reaching x = 90 holds the player and marks the check; the finish panel and pause follow
        // within 0.3 s.
        Assert.False(C.Game.hasPlayerMove);
        Assert.True(C.Game.hasCheckFinishTutorial);
        Engine.Run(0.3f);
        Paused(true);
        Shown("tutorialFinishPanel");
        // The finish button brings out the heal and the three enemies.
        Next("btnTutorialFinish", "healLive", "enemy01", "enemy02", "enemy03");
        Paused(false);
        Assert.True(C.Game.hasAllFinishTutorial);
        Hidden("tutorialFinishPanel");
        Engine.Run(0.6f);
        Gone("TutorialFinish", "TutorialFinishArea", "tutorialFinishPanel");
        Shown("healLive", "enemy01");
        Host.NoExceptions();
    }

    [Fact]
    public void FinishedFlagAtStart_EachTutorialRemovesItself_LeavingTheFinishedState()
    {
        // Every step is finished when the level loads.
        Level(10);
        Engine.Run(0.7f);
        // Within 0.7 s each tutorial and its panels are gone, with the objects it would have shown
        // left in place.
        Gone("MoveTutorial", "moveTutorialPanel", "joyStickTutorial", "OptionTutorial", "panelTutorialOptions",
            "InventoryTutorial", "inventoryTutorialPanel", "FoodTutorial", "Rubah", "GoldTutorial", "AttackTutorial",
            "attackTutorialPanel", "EnemyTutorial", "JumpTutorial", "jumpTutorialPanel", "HurtTutorial", "ObstacleHurt",
            "TutorialFinish", "TutorialFinishArea", "tutorialFinishPanel");
        Shown("joyStick", "FoodInventory", "SetMiddle", "attackButton", "jumpButton", "healLive", "enemy01", "enemy02", "enemy03");
        // Each of these buttons is interactable without any tutorial having run.
        Assert.All(new[] { "Pause", "SetMiddle", "attackButton", "jumpButton" }, b => Assert.True(Interactable(b), b));
        for (int x = 10; x <= 90; x += 10) Go(x);               // where the triggers were: nothing starts
        // 2.5 s later nothing has paused the game.
        Engine.Run(2.5f);
        Paused(false);
        Host.NoExceptions();
    }

    [Fact]
    public void EachTutorialStartsOnlyAfterThePreviousOne_AndOnlyOnce()
    {
        // No step is finished when the level loads.
        Level(0);
        Engine.Run(0.6f);                                       // the attack tutorial is gone (Player.Start forced its flag)
        C.Game.hasFinishAttackTutorial = false;                 // so the jump tutorial waits as well
        // x = 50 and 60 are left out: the gold trigger checks only its own start flag, and the
        // attack tutorial has already been removed.
        foreach (var x in new[] { 10, 20, 30, 40, 70, 80, 90 })
        {
            Go(x);
            Engine.Run(2.5f);
            Paused(false);
        }
        // After visiting each trigger, no start or check flag has been set.
        foreach (var flag in Steps.SelectMany(s => s).Where(f => f.Contains("Start") || f.Contains("Check")))
            Assert.False((bool)typeof(GameManager).GetProperty(flag).GetValue(C.Game), flag);

        // started once: neither staying in the trigger nor coming back starts it again
        C.Game.hasFinishHurtTutorial = true;
        Go(90);
        Engine.Run(0.3f);
        Next("btnTutorialFinish");
        // After the finish button, staying in the trigger for 0.4 s does not start the tutorial
        // again.
        Engine.Run(0.4f);
        Paused(false);
        Hidden("tutorialFinishPanel");
        Go(50);                                                 // the gold trigger checks its start flag only
        Next("goldFinishButton");
        // Leaving the gold trigger and coming back does not start it a second time.
        Go(45);
        Go(50);
        Paused(false);
        Host.NoExceptions();
    }

    [Fact]
    public void WhilePaused_ScaledWaitsHold_AndOnlyButtonsGoOn()
    {
        Level(1);
        Go(10);                                                 // the move tutorial's 0.5 s lead-in runs
        Engine.Press(KeyCode.Escape);                           // and the pause menu stops time
        Engine.Frame();
        // Two paused seconds do not bring the panel up.
        Engine.Run(2f);
        Hidden("moveTutorialPanel");
        Assert.True(Engine.Click("Resume"));
        // After resuming, the panel still needs about half a second of running time.
        Engine.Run(0.3f);
        Hidden("moveTutorialPanel");
        Engine.Run(0.2f);
        Shown("moveTutorialPanel01");
        var x = C.player.transform.position.x;                  // its own pause: the player does not walk
        Walk(2f);
        Assert.Equal(x, C.player.transform.position.x, 3);
        Shown("moveTutorialPanel01");
        Next("btCloseMoveTutorialPanel01", "moveTutorialPanel02");

        Level(10);                                              // a finished tutorial's removal waits as well
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        Engine.Run(2f);
        // Both finished tutorials still exist after two paused seconds and are removed within 0.7
        // s of resuming.
        Assert.True(O["MoveTutorial"] && O["HurtTutorial"]);
        Assert.True(Engine.Click("Resume"));
        Engine.Run(0.7f);
        Gone("MoveTutorial", "HurtTutorial");
        Host.NoExceptions();
    }
}
