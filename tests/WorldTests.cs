using System;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    /// <summary>A door's wiring: the button canvas among its children, the locked and confirm panels.</summary>
    class Door
    {
        public GameObject obj, canvas, lockedPanel, confirmPanel;
        public Button activate, confirm, cancel;
        public TextMeshProUGUI lockedText, confirmText;
        public Animator anim;
        public string Last => anim.Triggers.LastOrDefault();
    }

    static GameObject Thing(string name, float x, float y, float w, float h, bool trigger, params Type[] components)
    {
        var g = Scenes.Make(name, null, components);
        g.transform.position = new Vector3(x, y);
        Scenes.Box(g, w, h, trigger);
        return g;
    }

    /// <summary>A key pickup (tag Keys) with its slot icon prefab, where the script has one.</summary>
    static GameObject Key<T>(float x, string iconField = null) where T : Component
    {
        var key = Thing(typeof(T).Name, x, 1, 0.5f, 0.5f, true);
        key.tag = "Keys";
        var script = key.AddComponent<T>();
        if (iconField != null) Engine.Set(script, iconField, Icon(typeof(T).Name + "Icon"));
        return key;
    }

    static GameObject Icon(string name)
    {
        var icon = Engine.Prefab(name);
        icon.AddComponent<Image>();
        return icon;
    }

    /// <summary>A door at x; `before` adds the children that come before the button canvas.</summary>
    static Door MakeDoor<T>(float x, Action<GameObject> before) where T : Component
    {
        var d = new Door { obj = Thing(typeof(T).Name, x, 1, 1, 3, true, typeof(Animator)) };
        d.anim = d.obj.GetComponent<Animator>();
        before(d.obj);
        d.canvas = Scenes.UI("ButtonCanvas", d.obj.transform, typeof(Canvas));
        d.activate = Scenes.Button("Activate", d.canvas.transform);
        var ui = Scenes.UI(typeof(T).Name + "UI", null, typeof(Canvas));
        d.lockedPanel = Scenes.UI("LockedPanel", ui.transform, typeof(Image));
        d.lockedText = Scenes.Text("LockedText", d.lockedPanel.transform);
        d.confirmPanel = Scenes.UI("ConfirmPanel", ui.transform, typeof(Image));
        d.confirmText = Scenes.Text("ConfirmText", d.confirmPanel.transform);
        d.confirm = Scenes.Button("Confirm", d.confirmPanel.transform);
        d.cancel = Scenes.Button("Cancel", d.confirmPanel.transform);
        var script = d.obj.AddComponent<T>();
        Engine.Set(script, "_doorLockedPanel", d.lockedPanel);
        Engine.Set(script, "_doorLockedText", d.lockedText);
        Engine.Set(script, "_confirmUnlockedPanel", d.confirmPanel);
        Engine.Set(script, "_confirmUnlockedText", d.confirmText);
        return d;
    }

    static Door SimpleDoor<T>(float x) where T : Component
        => MakeDoor<T>(x, door => Scenes.Make("Sprite", door.transform, typeof(SpriteRenderer)));

    /// <summary>EnterDoor with its outside (x-3), inside (x+3) and lock (x+6) triggers as children 0..2.</summary>
    static Door CastleDoor(float x, out EnterDoor script)
    {
        var d = MakeDoor<EnterDoor>(x, door =>
        {
            Trigger<HandlePlayerInside>("Inside", door, 3);
            Trigger<HandlePlayerOutSide>("Outside", door, -3);
            Trigger<HandleLock>("Lock", door, 6);
            Scenes.Make("Sprite", door.transform, typeof(SpriteRenderer));
        });
        script = d.obj.GetComponent<EnterDoor>();
        var handleLock = d.obj.transform.GetChild(2).GetComponent<HandleLock>();
        Engine.Set(handleLock, "_doorLockedPanel", d.lockedPanel);
        Engine.Set(handleLock, "_doorLockedText", d.lockedText);
        return d;
    }

    static void Trigger<T>(string name, GameObject parent, float dx) where T : Component
    {
        var g = Scenes.Make(name, parent.transform, typeof(T));
        g.transform.localPosition = new Vector3(dx, 0);
        Scenes.Box(g, 1, 3, true);
    }

    static void Walk(Core core, float x)
    {
        core.player.transform.position = new Vector3(x, 1);
        Engine.Frame(2);
    }

    static void Press(KeyCode key)
    {
        Engine.Press(key);
        Engine.Frame();
    }

    static int Played(Core core, string clip) => core.Effects.Played.Count(c => c.name == clip);

    static TextMeshProUGUI KeyText(Core core) => core.keyPanel.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();

    static void NoExceptions() => Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));

    [Fact]
    public void J17_Keys()
    {
        var core = Host.Core(c =>
        {
            Key<LockDoorKey>(3, "keySprite");
            Key<EnterDoorKey>(6, "firstDoorKeySprite");
            Key<ExitDoorKey>(9, "exitDoorKeySprite");
            Key<TreasureChamberKey>(12, "treasureChamberKeySprite");
            Key<ActivationPlatformKey>(15);
            Key<ActivationPlatformKeyB>(18);
        });
        Engine.Frame();
        var notice = core.keyPanel.transform.GetChild(0).gameObject;
        var text = KeyText(core);
        Assert.False(notice.activeSelf);
        var gm = GameManager.Instance;
        var doorKeys = new (float x, Func<bool> flag, string text)[]
        {
            (3, () => gm.hasKeyToOpenLockDoor, "You got the key to activate the door!"),
            (6, () => gm.hasKeyToOpenEnterDoor, "You got the key to open the door!"),
            (9, () => gm.hasKeyToOpenExitDoor, "You got the key to activate the door!"),
            (12, () => gm.hasKeyToOpenTreasureChamber, "You got the key to open the treasure chamber!"),
        };
        for (int i = 0; i < doorKeys.Length; i++)
        {
            Assert.False(doorKeys[i].flag());
            Walk(core, doorKeys[i].x);
            Assert.True(doorKeys[i].flag());
            Assert.Equal(1, core.Keys.keySlots[i].transform.childCount);
            Assert.True(core.Keys.isFull[i]);
            Assert.Equal(i + 1, Played(core, "keyPickupSound"));
            Assert.True(notice.activeSelf && text.enabled);
            Assert.Equal(doorKeys[i].text, text.text);
            Engine.Run(2.4f);
            Assert.True(notice.activeSelf);
            Engine.Run(0.2f);
            Assert.False(notice.activeSelf);
        }
        Assert.Equal("LockDoorKeyIcon(Clone)", core.Keys.keySlots[0].transform.GetChild(0).name);

        var images = GameObject.FindWithTag("KeyActivation").transform;
        var platformKeys = new (float x, Func<bool> flag, Image icon)[]
        {
            (15, () => gm.hasKeyActivatePlatformA, images.GetChild(0).GetComponent<Image>()),
            (18, () => gm.hasKeyActivatePlatformB, images.GetChild(1).GetComponent<Image>()),
        };
        foreach (var (x, flag, icon) in platformKeys)
        {
            Assert.False(icon.enabled);
            Walk(core, x);
            Assert.True(flag() && icon.enabled);
            Assert.Equal("You got the key to activate the platform!", text.text);
            Assert.True(notice.activeSelf);
            Engine.Run(2.6f);
            Assert.False(notice.activeSelf);
        }
        Assert.False(platformKeys[0].icon == platformKeys[1].icon);
        Assert.Equal(6, Played(core, "keyPickupSound"));
        Assert.Empty(Engine.SceneObjects().Where(g => g.tag == "Keys"));
        NoExceptions();
    }
    static readonly (Func<float, Door> make, Action<bool> key)[] LockedDoors =
    {
        (x => SimpleDoor<LockedDoor>(x), v => GameManager.Instance.hasKeyToOpenLockDoor = v),
        (x => SimpleDoor<ExitDoor>(x), v => GameManager.Instance.hasKeyToOpenExitDoor = v),
        (x => SimpleDoor<TreasureChamberDoor>(x), v => GameManager.Instance.hasKeyToOpenTreasureChamber = v),
    };

    [Fact]
    public void J18_LockedDoors()
    {
        var doors = new Door[3];
        GameObject[] blockers = null;
        var core = Host.Core(c =>
        {
            for (int i = 0; i < 3; i++) doors[i] = LockedDoors[i].make(5 + 5 * i);
            blockers = new[] { Scenes.Make("Blocker1"), Scenes.Make("Blocker2") };
            foreach (var b in blockers) b.SetActive(false);
            var gate = Thing("ExitGate", 20, 1, 1, 3, true, typeof(ExitDoorKeyActivated));
            Engine.Set(gate.GetComponent<ExitDoorKeyActivated>(), "deactive", blockers);
        });
        Engine.Frame();
        Assert.True(blockers.All(b => b.activeSelf));
        Walk(core, 20);
        Assert.True(blockers.All(b => b != null) && GameObject.Find("ExitGate") != null);

        for (int i = 0; i < 3; i++)
        {
            var d = doors[i];
            float x = 5 + 5 * i, gap = x - 2.5f;
            Walk(core, gap);
            Assert.False(d.lockedPanel.activeSelf || d.confirmPanel.activeSelf || d.canvas.activeSelf);
            Walk(core, x);
            Assert.True(d.lockedPanel.activeSelf);
            Assert.Equal("The door is inactive. You need a key to activate it!", d.lockedText.text);
            Engine.Run(2.4f);
            Assert.True(d.lockedPanel.activeSelf);
            Engine.Run(0.2f);
            Assert.False(d.lockedPanel.activeSelf);

            Walk(core, gap);
            LockedDoors[i].key(true);
            Walk(core, x);
            Assert.True(d.canvas.activeSelf && d.activate.gameObject.activeSelf);
            Press(KeyCode.F);
            Assert.True(d.confirmPanel.activeSelf);
            Assert.False(d.canvas.activeSelf);
            Assert.Equal("Would you like to activate the door?", d.confirmText.text);
            Press(KeyCode.Y);
            Assert.False(d.confirmPanel.activeSelf);
            Assert.Equal("KeyOpenDoor", d.Last);
            Assert.Equal(i + 1, Played(core, "doorActivatingSound"));
            Engine.AnimationEvent(d.obj, "EventPlayOpenLockedDoor");

            Walk(core, gap);
            Assert.Equal("CloseDoor", d.Last);
            Walk(core, x);
            Assert.Equal("OpenDoor", d.Last);
            Assert.False(d.canvas.activeSelf || d.confirmPanel.activeSelf);
            Walk(core, gap);
            Assert.Equal(4 * (i + 1), Played(core, "doorOpenCloseSound"));
        }

        Walk(core, 20);
        Engine.Frame();
        Assert.True(blockers.All(b => b == null) && GameObject.Find("ExitGate") == null);
        NoExceptions();
    }

    [Fact]
    public void J19_CastleEntrance()
    {
        Door d = null;
        EnterDoor door = null;
        var core = Host.Core(c =>
        {
            d = CastleDoor(10, out door);
            Key<EnterDoorKey>(19, "firstDoorKeySprite");
        });
        Engine.Frame();
        Assert.Equal("FirstDoor_IDLE", d.anim.State);
        Walk(core, 7);
        Assert.False(door.isPlayerInsideCastle);
        Walk(core, 10);
        Assert.Equal("OpenDoor", d.Last);
        Assert.True(door.isDoorOpen);
        Assert.Equal(1, Played(core, "doorOpenCloseSound"));
        Walk(core, 11.5f);
        Assert.Equal("CloseDoor", d.Last);
        Walk(core, 13);
        Assert.True(door.isPlayerInsideCastle);

        // deeper in without the key: the lock trigger traps the player
        Walk(core, 16);
        Assert.Equal("CloseDoorLocked", d.Last);
        Assert.True(door.isLocked && door.isTrapMessageShown);
        Assert.True(d.lockedPanel.activeSelf);
        Assert.Equal("You have been trapped! Find the key to unlock the door!", d.lockedText.text);
        Engine.Run(2.9f);
        Assert.True(d.lockedPanel.activeSelf);
        Engine.Run(0.2f);
        Assert.False(d.lockedPanel.activeSelf);
        Walk(core, 10);
        Assert.True(d.lockedPanel.activeSelf);
        Assert.Equal("The door is locked. Find the key to unlock it!", d.lockedText.text);
        Assert.False(d.canvas.activeSelf);

        // the key, then the door from inside: activate, confirm, open
        Walk(core, 19);
        Assert.True(GameManager.Instance.hasKeyToOpenEnterDoor);
        Walk(core, 13);
        Walk(core, 11.5f);
        Walk(core, 10);
        Assert.True(d.canvas.activeSelf);
        Assert.True(Engine.Click(d.activate));
        Assert.True(d.confirmPanel.activeSelf);
        Assert.Equal("Do you want to open the door?", d.confirmText.text);
        Assert.True(Engine.Click(d.confirm));
        Assert.False(d.confirmPanel.activeSelf);
        Assert.True(door.isUnlocked && door.isDoorOpen);
        Assert.Equal("OpenDoor", d.Last);
        Walk(core, 7);
        Assert.Equal("CloseDoor", d.Last);
        Assert.False(door.isPlayerInsideCastle);
        Walk(core, 10);
        Assert.Equal("OpenDoor", d.Last);
        Assert.Equal(1, d.anim.Triggers.Count(t => t == "CloseDoorLocked"));
        NoExceptions();
    }

    [Fact]
    public void J20_CommonDoor()
    {
        var core = Host.Core(c => Thing("CommonDoor", 5, 1, 1, 3, true, typeof(Animator), typeof(CommonDoor)));
        var anim = GameObject.Find("CommonDoor").GetComponent<Animator>();
        Walk(core, 5);
        Assert.Equal(new[] { "OpenDoor" }, anim.Triggers);
        Assert.Equal(1, Played(core, "doorOpenCloseSound"));
        Walk(core, 0);
        Assert.Equal(new[] { "OpenDoor", "CloseDoor" }, anim.Triggers);
        Assert.Equal(2, Played(core, "doorOpenCloseSound"));
        NoExceptions();
    }
    class Gadget
    {
        public GameObject obj, warning, confirmPanel, hudImage;
        public GameObject[] platforms;
        public TextMeshProUGUI warningText;
        public Button yes, no;
        public SpriteRenderer sprite;
        public Sprite on = new Sprite { name = "GadgetOn" };
    }

    /// <summary>An activation gadget at x (solid), its panels, two platforms and its HUD image.</summary>
    static Gadget MakeGadget(Core core, float x, Type type, string hudField, Func<Component, (UnityEngine.Events.UnityAction yes, UnityEngine.Events.UnityAction no)> buttons)
    {
        var g = new Gadget { obj = Thing(type.Name, x, 1, 1, 2, false) };
        g.sprite = Scenes.Make("Sprite", g.obj.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        var script = g.obj.AddComponent(type);
        var ui = Scenes.UI(type.Name + "UI", null, typeof(Canvas)).transform;
        g.warning = Scenes.UI("Warning", ui, typeof(Image));
        g.warningText = Scenes.Text("WarningText", g.warning.transform);
        g.confirmPanel = Scenes.UI("ConfirmActivation", ui, typeof(Image));
        var (yes, no) = buttons(script);
        g.yes = Scenes.Button("Yes", g.confirmPanel.transform, yes);
        g.no = Scenes.Button("No", g.confirmPanel.transform, no);
        g.platforms = new[] { Scenes.Make("Platform1"), Scenes.Make("Platform2") };
        g.hudImage = Scenes.UI(hudField, core.hud.transform, typeof(Image));
        var keyIcons = GameObject.FindWithTag("KeyActivation");
        Engine.Set(script, "activationSprite", g.on);
        Engine.Set(script, "deactivationSprite", new Sprite { name = "GadgetOff" });
        Engine.Set(script, "keyImage", keyIcons.transform.GetChild(type == typeof(ActivationPlatformA) ? 0 : 1).GetComponent<Image>());
        Engine.Set(script, "warningPanelDeactivated", g.warning);
        Engine.Set(script, "_warningDeactivationText", g.warningText);
        Engine.Set(script, "confirmationActivatingPanel", g.confirmPanel);
        Engine.Set(script, "_platforms", g.platforms);
        Engine.Set(script, hudField, g.hudImage);
        Engine.Set(script, "_soundManager", core.Sound);
        return g;
    }

    [Fact]
    public void J21_ActivationPlatforms()
    {
        var gadgets = new Gadget[2];
        GameObject imageB = null;
        var core = Host.Core(c =>
        {
            gadgets[0] = MakeGadget(c, 5, typeof(ActivationPlatformA), "_imageAActivationPlatformA",
                s => (((ActivationPlatformA)s).ActivatedPlatform, ((ActivationPlatformA)s).CancelActivating));
            var a = gadgets[0].obj.GetComponent<ActivationPlatformA>();
            Engine.Set(a, "keyActivationImage", GameObject.FindWithTag("KeyActivation"));
            Engine.Set(a, "_imageBActivationPlatformA", imageB = Scenes.UI("PlatformAImageB", c.hud.transform, typeof(Image)));
            gadgets[1] = MakeGadget(c, 15, typeof(ActivationPlatformB), "_imageAActivationPlatformB",
                s => (((ActivationPlatformB)s).ActivatedPlatform, ((ActivationPlatformB)s).CancelActivating));
            Key<ActivationPlatformKey>(8);
            Key<ActivationPlatformKeyB>(18);
        });
        Engine.Frame();
        var keyIcons = GameObject.FindWithTag("KeyActivation");
        for (int i = 0; i < 2; i++)
        {
            var g = gadgets[i];
            float x = 5 + 10 * i;
            Assert.True(g.platforms.All(p => !p.activeSelf));
            Assert.Equal("GadgetOff", g.sprite.sprite.name);
            Assert.False(g.hudImage.activeSelf);

            Walk(core, x);
            Assert.True(g.warning.activeSelf && g.warningText.gameObject.activeSelf);
            Assert.Equal("You need a key to activate the platform!", g.warningText.text);
            Assert.False(g.confirmPanel.activeSelf);
            Engine.Run(1.4f);
            Assert.True(g.warning.activeSelf);
            Engine.Run(0.2f);
            Assert.False(g.warning.activeSelf);

            Walk(core, x + 3);
            var keyImage = keyIcons.transform.GetChild(i).GetComponent<Image>();
            Assert.True(keyImage.enabled);
            Walk(core, x);
            Assert.True(g.confirmPanel.activeSelf);
            Assert.True(Engine.Click(g.no));
            Assert.False(g.confirmPanel.activeSelf);
            Assert.True(g.platforms.All(p => !p.activeSelf));

            Walk(core, x - 3);
            Walk(core, x);
            Assert.True(Engine.Click(g.yes));
            Assert.False(g.confirmPanel.activeSelf);
            Assert.True(g.platforms.All(p => p.activeSelf));
            Assert.Same(g.on, g.sprite.sprite);
            Assert.True(g.hudImage.activeSelf);
            Assert.False(keyImage.enabled);
            Assert.Equal(i + 1, Played(core, "GadgetActivatingSound"));

            Walk(core, x - 3);
            Walk(core, x);
            Assert.False(g.confirmPanel.activeSelf || g.warning.activeSelf);
        }
        Assert.False(keyIcons.activeSelf);
        Assert.False(imageB.activeSelf);
        NoExceptions();
    }

    /// <summary>A platform on points (a, y) and (b, y): a solid top and a rider trigger above it, two lights.</summary>
    static GameObject Platform<T>(float a, float b, float y, out GameObject[] lights) where T : Component
    {
        var p = Thing(typeof(T).Name, a, y, 3, 0.5f, false);
        Scenes.Box(p, 3, 0.5f, true).offset = new Vector2(0, 0.5f);
        lights = new[] { Scenes.Make("Light1", p.transform), Scenes.Make("Light2", p.transform) };
        var script = p.AddComponent<T>();
        Engine.Set(script, "_pointA", Thing("PointA", a, y, 0.1f, 0.1f, true).transform);
        Engine.Set(script, "_pointB", Thing("PointB", b, y, 0.1f, 0.1f, true).transform);
        return p;
    }

    static void Board(Core core, GameObject platform)
    {
        core.player.transform.position = platform.transform.position + new Vector3(0, 1.25f);
        Engine.Frame(2);
    }

    [Fact]
    public void J22_MovingPlatforms()
    {
        GameObject one = null, two = null;
        GameObject[] lights1 = null, lights2 = null;
        var core = Host.Core(c =>
        {
            one = Platform<MovingPlatformType01>(5, 9, 3, out lights1);
            Engine.Set(one.GetComponent<MovingPlatformType01>(), "_platformLight", lights1.ToList());
            foreach (var l in lights1) l.SetActive(false);
            two = Platform<MovingPlatformType02>(20, 24, 3, out lights2);
            Engine.Set(two.GetComponent<MovingPlatformType02>(), "_platformLight", lights2);
        });
        Engine.Frame();
        Assert.True(lights1.All(l => l.activeSelf));
        Assert.False(lights2.Any(l => l.activeSelf));
        Engine.Run(2f);
        Assert.Equal(7f, one.transform.position.x, 1);
        Assert.Equal(20f, two.transform.position.x, 3);
        Engine.Run(2.5f);
        Assert.InRange(one.transform.position.x, 8.3f, 8.8f);
        Assert.Equal(3f, one.transform.position.y, 3);

        Board(core, one);
        Assert.Same(one.transform, core.player.transform.parent);
        Assert.Equal(1, Played(core, "platformActivatedSound"));
        Walk(core, 0);
        Assert.Null(core.player.transform.parent);
        Assert.Equal(1, Played(core, "platformDeactivatedSound"));
        Assert.False(lights1.Any(l => l.activeSelf));
        Board(core, one);
        Assert.True(lights1.All(l => l.activeSelf));
        Walk(core, 0);

        Board(core, two);
        Assert.Same(two.transform, core.player.transform.parent);
        Engine.Run(1f);
        Assert.Equal(21f, two.transform.position.x, 1);
        Assert.False(lights2.Any(l => l.activeSelf));
        Walk(core, 0);
        var stop = two.transform.position.x;
        Assert.True(lights2.All(l => l.activeSelf));
        Engine.Run(1f);
        Assert.Equal(stop, two.transform.position.x, 3);
        NoExceptions();
    }
    [Fact]
    public void J23_FallingAndResetPlatforms()
    {
        GameObject falling = null, snap = null, glide = null, resetButton = null, confirmPanel = null, on = null, off = null, on2 = null;
        Button confirm = null, cancel = null;
        var core = Host.Core(c =>
        {
            falling = Thing("FallingPlatform", 5, 3, 2, 0.5f, false, typeof(Rigidbody2D));
            falling.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Scenes.Box(falling, 2, 0.5f, true).offset = new Vector2(0, 0.5f);
            falling.AddComponent<FalldownPlatformType01>();
            Thing("Spikes", 5, 0.25f, 2, 0.5f, false, typeof(Spikes)).tag = "Spikes";

            var ui = Scenes.UI("ResetUI", null, typeof(Canvas)).transform;
            var reset = Thing("ResetGadget", 10, 1, 1, 2, true, typeof(ResetPlatform)).GetComponent<ResetPlatform>();
            resetButton = Scenes.Button("Reset", ui, reset.Reset).gameObject;
            confirmPanel = Scenes.UI("ResetConfirm", ui);
            confirm = Scenes.Button("ConfirmReset", confirmPanel.transform, reset.ResetConfirm);
            cancel = Scenes.Button("CancelReset", confirmPanel.transform, reset.ResetCancel);
            resetButton.SetActive(false);
            confirmPanel.SetActive(false);
            snap = Scenes.Make("SnapPlatform");
            snap.transform.position = new Vector3(14, 3);
            ResetGadget(reset, snap, 12, out on, out off);
            Engine.Set(reset, "buttonReset", resetButton);
            Engine.Set(reset, "buttonResetConfirm", confirmPanel);
            Engine.Set(reset, "_soundManager", c.Sound);

            var back = Thing("GlideGadget", 20, 1, 1, 2, true, typeof(ResetPlatformT02B)).GetComponent<ResetPlatformT02B>();
            glide = Scenes.Make("GlidePlatform");
            glide.transform.position = new Vector3(24, 3);
            ResetGadget(back, glide, 22, out on2, out _);
        });
        Engine.Frame();

        Board(core, falling);
        Engine.Run(0.3f);
        Assert.Equal(RigidbodyType2D.Kinematic, falling.GetComponent<Rigidbody2D>().bodyType);
        Assert.Equal(3f, falling.transform.position.y, 3);
        Walk(core, 0);
        Engine.Run(0.3f);
        Assert.Equal(RigidbodyType2D.Dynamic, falling.GetComponent<Rigidbody2D>().bodyType);
        Assert.True(falling.transform.position.y < 3f);
        Engine.Run(1f);
        Assert.True(falling == null);

        Walk(core, 10);
        Assert.True(on.activeSelf && resetButton.activeSelf);
        Assert.False(off.activeSelf);
        Assert.True(Engine.Click("Reset"));
        Assert.False(resetButton.activeSelf);
        Assert.True(Engine.Click(cancel));
        Assert.False(confirmPanel.activeSelf);
        Assert.Equal(14f, snap.transform.position.x, 3);
        Walk(core, 7);
        Assert.True(off.activeSelf && !on.activeSelf && !resetButton.activeSelf);
        Walk(core, 10);
        Assert.True(Engine.Click("Reset"));
        Assert.True(Engine.Click(confirm));
        Assert.Equal(new Vector3(12, 3), snap.transform.position);
        Assert.False(confirmPanel.activeSelf);
        Assert.Equal(1, Played(core, "callResetPlatformSound"));

        Walk(core, 20);
        Assert.True(on2.activeSelf);
        Engine.Run(1f);
        Assert.Equal(23f, glide.transform.position.x, 1);
        Engine.Run(1.2f);
        Assert.InRange(glide.transform.position.x, 22f, 22.05f);
        Walk(core, 17);
        Assert.False(on2.activeSelf);
        NoExceptions();
    }

    static void ResetGadget(Component reset, GameObject platform, float home, out GameObject on, out GameObject off)
    {
        on = Scenes.Make("LightOn", reset.transform);
        on.SetActive(false);
        off = Scenes.Make("LightOff", reset.transform);
        Engine.Set(reset, "gadgetPlatformlightOn", on);
        Engine.Set(reset, "gadgetPlatformlightOff", off);
        Engine.Set(reset, "platform", platform);
        var point = Scenes.Make("ResetPoint");
        point.transform.position = new Vector3(home, 3);
        Engine.Set(reset, "resetPosition", point.transform);
    }

    static GameObject MakePortal(Core core, float x, float destination)
    {
        var portal = Thing("Portal", x, 1, 1, 2, true);
        Scenes.Make("PortalSprite", portal.transform, typeof(SpriteRenderer), typeof(Animator));
        Scenes.Make("PortalLight", portal.transform);
        var canvas = Scenes.UI("TeleportCanvas", portal.transform, typeof(Canvas));
        Scenes.Button("Teleport", canvas.transform);
        portal.AddComponent<PortalAnim>();
        var script = portal.AddComponent<Portal>();
        var target = Scenes.Make("Destination");
        target.transform.position = new Vector3(destination, 1);
        Engine.Set(script, "destinationPortal", target.transform);
        Engine.Set(script, "_soundManager", core.Sound);
        return portal;
    }

    [Fact]
    public void J24_Portal()
    {
        GameObject portal = null;
        var core = Host.Core(c => portal = MakePortal(c, 5, 30));
        var canvas = portal.transform.GetChild(2).gameObject;
        var anim = portal.transform.GetChild(0).GetComponent<Animator>();
        Engine.Frame();
        Assert.False(canvas.activeSelf);

        Walk(core, 5);
        Assert.True(canvas.activeSelf);
        Assert.Equal(new[] { "Scaling_Big" }, anim.Triggers);
        Assert.Equal(1, Played(core, "portalOpenSound"));
        Press(KeyCode.F);
        Assert.Equal("Scaling_Small", anim.Triggers.Last());
        Assert.Equal(1, Played(core, "portalButtonSound"));
        Assert.Equal(1, Played(core, "portalTeleportSound"));
        Engine.Run(1.7f);
        Assert.Equal(5f, core.player.transform.position.x, 3);
        Engine.Run(0.1f);
        Assert.Equal(new Vector3(30, 1), core.player.transform.position);
        Engine.Frame();
        Assert.False(canvas.activeSelf);
        Assert.Equal(new[] { "Scaling_Big", "Scaling_Small", "Scaling_Small" }, anim.Triggers);

        Walk(core, 5);
        Assert.True(Engine.Click("Teleport"));
        Engine.Run(1.8f);
        Assert.Equal(30f, core.player.transform.position.x, 3);
        Assert.Equal(2, Played(core, "portalOpenSound"));
        Assert.Equal(2, Played(core, "portalTeleportSound"));
        NoExceptions();
    }

    [Fact]
    public void J25_WalkingObstacle()
    {
        GameObject obstacle = null;
        var core = Host.Core(c =>
        {
            Engine.AddNavMeshArea(new Vector3(5, 0), new Vector3(15, 2));
            obstacle = Scenes.Make("Obstacle", null, typeof(UnityEngine.AI.NavMeshAgent), typeof(ObstacleWalking));
            obstacle.transform.position = new Vector3(12, 1);
            var home = Scenes.Make("ObstacleStart");
            home.transform.position = new Vector3(12, 1);
            Engine.Set(obstacle.GetComponent<ObstacleWalking>(), "target", c.player.transform);
            Engine.Set(obstacle.GetComponent<ObstacleWalking>(), "initialPosition", home.transform);
        });
        Engine.Run(1f);
        Assert.Equal(new Vector3(12, 1), obstacle.transform.position);
        Assert.False(obstacle.GetComponent<UnityEngine.AI.NavMeshAgent>().updateRotation);

        Walk(core, 6);
        Engine.Run(0.5f);
        Assert.InRange(obstacle.transform.position.x, 10f, 10.4f);
        Engine.Run(2f);
        Assert.Equal(6f, obstacle.transform.position.x, 2);

        Walk(core, 0);
        Engine.Run(1f);
        Assert.InRange(obstacle.transform.position.x, 9.3f, 9.7f);
        Engine.Run(1f);
        Assert.Equal(new Vector3(12, 1), obstacle.transform.position);
        NoExceptions();
    }

    [Fact]
    public void J26_Win()
    {
        var core = Host.Core(c => Thing("Goal", 40, 1, 1, 2, true, typeof(Win)));
        Walk(core, 20);
        Assert.Equal("Test", Engine.ActiveSceneName);
        Walk(core, 40);
        Engine.Frame();
        Assert.Equal("WinScene", Engine.ActiveSceneName);
        Assert.True(Engine.Click("MainMenu"));
        Engine.Frame();
        Assert.Equal("MainMenu", Engine.ActiveSceneName);
        NoExceptions();
    }
    [Fact]
    public void KeySlots_FirstFreeSlotTaken_FullSlotsLeaveTheKey()
    {
        var core = Host.Core(c =>
        {
            c.Keys.isFull[0] = c.Keys.isFull[2] = true;
            Key<LockDoorKey>(3, "keySprite");
            Key<TreasureChamberKey>(6, "treasureChamberKeySprite");
            Key<ExitDoorKey>(9, "exitDoorKeySprite");
            Key<ActivationPlatformKey>(12);
        });
        Engine.Frame();
        var slots = core.Keys.keySlots;
        Walk(core, 3);
        Assert.Equal(new[] { 0, 1, 0, 0 }, slots.Select(k => k.transform.childCount));
        Walk(core, 6);
        Assert.Equal(new[] { 0, 1, 0, 1 }, slots.Select(k => k.transform.childCount));
        Assert.True(core.Keys.isFull.All(f => f));
        Engine.Run(2.6f);

        var notice = core.keyPanel.transform.GetChild(0).gameObject;
        Walk(core, 9);
        Walk(core, 7.5f);
        Walk(core, 9);
        Assert.False(GameManager.Instance.hasKeyToOpenExitDoor);
        Assert.NotNull(GameObject.Find("ExitDoorKey"));
        Assert.False(notice.activeSelf);
        Assert.Equal(2, Played(core, "keyPickupSound"));
        Assert.Equal(new[] { 0, 1, 0, 1 }, slots.Select(k => k.transform.childCount));

        Walk(core, 12);
        Assert.True(GameManager.Instance.hasKeyActivatePlatformA);
        Assert.True(notice.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void Doors_ThreeEntryOutcomes_KeyboardConfirmNeedsF()
    {
        var doors = new Door[3];
        var core = Host.Core(c =>
        {
            for (int i = 0; i < 3; i++) doors[i] = LockedDoors[i].make(5 + 5 * i);
        });
        Engine.Frame();
        for (int i = 0; i < 3; i++)
        {
            var d = doors[i];
            float x = 5 + 5 * i, gap = x - 2.5f;
            // no key: the message, no button, F does nothing
            Walk(core, x);
            Press(KeyCode.F);
            Assert.True(d.lockedPanel.activeSelf);
            Assert.False(d.canvas.activeSelf || d.confirmPanel.activeSelf);
            Walk(core, gap);
            Engine.Run(2.5f);

            // key, not activated: the button; the clicked panel ignores Y and T
            LockedDoors[i].key(true);
            Press(KeyCode.F);
            Assert.False(d.confirmPanel.activeSelf);
            Walk(core, x);
            Assert.False(d.lockedPanel.activeSelf);
            Assert.True(Engine.Click(d.activate));
            Press(KeyCode.Y);
            Press(KeyCode.T);
            Assert.True(d.confirmPanel.activeSelf);
            Assert.Empty(d.anim.Triggers);
            Assert.True(Engine.Click(d.cancel));
            Press(KeyCode.F);
            Assert.False(d.confirmPanel.activeSelf);

            // F, then T cancels; F, then the confirm button activates
            Walk(core, gap);
            Walk(core, x);
            Press(KeyCode.F);
            Press(KeyCode.T);
            Assert.False(d.confirmPanel.activeSelf);
            Assert.Empty(d.anim.Triggers);
            Walk(core, gap);
            Walk(core, x);
            Press(KeyCode.F);
            Assert.True(Engine.Click(d.confirm));
            Assert.Equal(new[] { "KeyOpenDoor" }, d.anim.Triggers);

            // key, activated: opens on entry, no button, F does nothing
            Walk(core, gap);
            Walk(core, x);
            Press(KeyCode.F);
            Assert.Equal(new[] { "KeyOpenDoor", "CloseDoor", "OpenDoor" }, d.anim.Triggers);
            Assert.False(d.canvas.activeSelf || d.confirmPanel.activeSelf || d.lockedPanel.activeSelf);
            Walk(core, gap);
        }
        NoExceptions();
    }

    [Fact]
    public void CastleTrap_FiresOnce_AndNeverWithTheKey()
    {
        var cases = new (bool key, float[] path, int fires)[]
        {
            (false, new[] { 7, 10, 11.5f, 13, 16, 13, 11.5f, 10, 11.5f, 16 }, 4),  // the lock trigger
            (false, new[] { 7, 10, 11.5f, 13, 10, 11.5f, 16, 10, 11.5f, 16 }, 5),  // leaving the door inward
            (true, new[] { 7, 10, 11.5f, 13, 16, 10, 11.5f }, -1),
        };
        foreach (var (key, path, fires) in cases)
        {
            Door d = null;
            var core = Host.Core(c => d = CastleDoor(10, out _));
            GameManager.Instance.hasKeyToOpenEnterDoor = key;
            Engine.Frame();
            for (int step = 0; step < path.Length; step++)
            {
                Walk(core, path[step]);
                bool fired = fires >= 0 && step >= fires;
                Assert.Equal(fired ? 1 : 0, d.anim.Triggers.Count(t => t == "CloseDoorLocked"));
                if (step == fires) Assert.Equal("You have been trapped! Find the key to unlock the door!", d.lockedText.text);
            }
            NoExceptions();
        }
    }

    [Fact]
    public void Platforms_CarryTheRider_AndReleaseWhenSteppedOff()
    {
        GameObject one = null, two = null;
        var core = Host.Core(c =>
        {
            one = Platform<MovingPlatformType01>(5, 9, 3, out _);
            two = Platform<MovingPlatformType02>(20, 24, 3, out _);
        });
        Engine.Frame();
        foreach (var p in new[] { one, two })
        {
            Board(core, p);
            var offset = core.player.transform.position - p.transform.position;
            for (int i = 0; i < 6; i++)
            {
                Engine.Run(1f);
                Assert.Equal(offset, core.player.transform.position - p.transform.position);
            }
            Engine.Hold(KeyCode.LeftArrow);
            for (int i = 0; i < 50 && core.player.transform.parent != null; i++) Engine.Frame();
            Engine.Release(KeyCode.LeftArrow);
            Assert.Null(core.player.transform.parent);
            Engine.Run(1f);
            var x = core.player.transform.position.x;
            var px = p.transform.position.x;
            Assert.Equal(1f, core.player.transform.position.y, 2);
            Engine.Run(0.5f);
            Assert.Equal(x, core.player.transform.position.x, 3);
            if (p == one) Assert.NotEqual(px, p.transform.position.x, 1);
            else Assert.Equal(px, p.transform.position.x, 3);
        }

        // Type02 carries on along the leg it was on (it had passed B and was heading back to A)
        var before = two.transform.position.x;
        Board(core, two);
        Engine.Run(0.5f);
        Assert.Equal(before - 0.5f, two.transform.position.x, 1);
        NoExceptions();
    }

    [Fact]
    public void Portal_ButtonAndFOnlyWithinHalfAUnitAcrossAndTwoUp()
    {
        GameObject portal = null;
        var core = Host.Core(c => portal = MakePortal(c, 5, 30));
        var canvas = portal.transform.GetChild(2).gameObject;
        Walk(core, 5);
        var player = core.player.transform.position;
        var cases = new (float dx, float dy, bool shown)[] { (0.4f, 0, true), (-0.4f, 1.9f, true), (0.6f, 0, false), (-0.6f, 0, false), (0, 2.1f, false), (0, -2.1f, false) };
        foreach (var (dx, dy, shown) in cases)
        {
            portal.transform.position = player + new Vector3(dx, dy);
            Engine.Frame();
            Assert.Equal(shown, canvas.activeSelf);
            Press(KeyCode.F);
            Engine.Run(2f);
            Assert.Equal(shown ? 30f : player.x, core.player.transform.position.x, 3);
            core.player.transform.position = player;
        }
        NoExceptions();
    }
}
