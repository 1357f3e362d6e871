/*
 * Exercises the game's world objects in built scenes: key pickups, key-activated and castle doors,
 * a plain door, platform-activation gadgets, moving, falling and reset platforms, a portal, a
 * walking obstacle and the win trigger. Each test builds its objects inside the callback passed to
 * Host.Core, then drives the player with Walk, Board, Press or Click and checks panel visibility,
 * texts, Animator triggers, GameManager flags and counts of played clips. Builders create each
 * hierarchy and fill the scripts' serialized fields through Wire, so child order and field-name
 * strings must match what the scripts read. Every test ends with Host.NoExceptions.
 */
using System;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Call = UnityEngine.Events.UnityAction;

public class WorldTests
{
    /// <summary>A door: the button canvas among its children, the locked and confirm panels.</summary>
    class Door
    {
        public GameObject obj, canvas, lockedPanel, confirmPanel;
        public TextMeshProUGUI lockedText, confirmText;
        public Animator anim;
        /// <summary>
        /// Yields the most recent Animator trigger, or null when none has fired, because
        /// LastOrDefault on an empty sequence returns the default.
        /// </summary>
        public string Last => anim.Triggers.LastOrDefault();
    }

    /// <summary>
    /// Creates a root object at (x, y) and gives it a w by h box through Scenes.Box; the trigger
    /// flag is passed on, so the same helper builds both trigger zones and solid bodies.
    /// </summary>
    static GameObject Thing(string name, float x, float y, float w, float h, bool trigger, params Type[] components)
    {
        var g = Child(name, null, x, y, components);
        Scenes.Box(g, w, h, trigger);
        return g;
    }

    static GameObject Child(string name, GameObject parent, float x = 0, float y = 0, params Type[] components)
    {
        // With a parent, x and y become offsets from it because localPosition is set. CastleDoor
        // relies on this to place its triggers relative to the door.
        var g = Scenes.Make(name, parent?.transform, components);
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static void Wire(object script, params (string field, object value)[] fields)
    {
        // Each name must match the script's field name exactly. Fields are set in the order given.
        foreach (var (field, value) in fields) Engine.Set(script, field, value);
    }

    static void Key<T>(float x, string iconField = null) where T : Component
    {
        // Every key is a 0.5 by 0.5 trigger at (x, 1), so Walk reaches it by x alone. The "Keys"
        // tag is what J17 checks has disappeared once everything is picked up.
        var key = Thing(typeof(T).Name, x, 1, 0.5f, 0.5f, true);
        key.tag = "Keys";
        var script = key.AddComponent<T>();
        // With no icon field, the key gets no prefab. The platform keys use this path because
        // their icons are the children of the KeyActivation object.
        if (iconField == null) return;
        var icon = Engine.Prefab(typeof(T).Name + "Icon");
        icon.AddComponent<Image>();
        Engine.Set(script, iconField, icon);
    }

    /// <summary>A door at x; `before` adds the children that come before the button canvas.</summary>
    static Door MakeDoor<T>(float x, Action<GameObject> before) where T : Component
    {
        // The door body is a 1 by 3 trigger at (x, 1) carrying the Animator whose trigger list the
        // tests read through Last.
        var d = new Door { obj = Thing(typeof(T).Name, x, 1, 1, 3, true, typeof(Animator)) };
        d.anim = d.obj.GetComponent<Animator>();
        // The callback runs before the button canvas is created, so any children it adds take the
        // lowest child indices. CastleDoor depends on this to find HandleLock at index 2.
        before(d.obj);
        d.canvas = Scenes.UI("ButtonCanvas", d.obj.transform, typeof(Canvas));
        Scenes.Button("Activate", d.canvas.transform);
        // The locked and confirm panels live under their own root canvas named after the door
        // type, not under the door, so they are not children of the door object.
        var ui = Scenes.UI(typeof(T).Name + "UI", null, typeof(Canvas)).transform;
        d.lockedPanel = Scenes.UI("LockedPanel", ui, typeof(Image));
        d.lockedText = Scenes.Text("LockedText", d.lockedPanel.transform);
        d.confirmPanel = Scenes.UI("ConfirmPanel", ui, typeof(Image));
        d.confirmText = Scenes.Text("ConfirmText", d.confirmPanel.transform);
        Scenes.Button("Confirm", d.confirmPanel.transform);
        Scenes.Button("Cancel", d.confirmPanel.transform);
        // All three door types built here receive the same four field names. Only the wiring of
        // the lock child differs, and CastleDoor adds that separately.
        Wire(d.obj.AddComponent<T>(), ("_doorLockedPanel", d.lockedPanel), ("_doorLockedText", d.lockedText),
            ("_confirmUnlockedPanel", d.confirmPanel), ("_confirmUnlockedText", d.confirmText));
        return d;
    }

    /// <summary>
    /// Each row pairs a builder for one key-activated door type with a setter for the GameManager
    /// flag that unlocks it. Tests use both halves of row i for door i. GameManager.Instance is
    /// read when a setter runs, not when this array is initialized.
    /// </summary>
    static readonly (Func<float, Door> make, Action<bool> key)[] LockedDoors =
    {
        (x => MakeDoor<LockedDoor>(x, Sprite), v => GameManager.Instance.hasKeyToOpenLockDoor = v),
        (x => MakeDoor<ExitDoor>(x, Sprite), v => GameManager.Instance.hasKeyToOpenExitDoor = v),
        (x => MakeDoor<TreasureChamberDoor>(x, Sprite), v => GameManager.Instance.hasKeyToOpenTreasureChamber = v),
    };

    static void Sprite(GameObject door) => Child("Sprite", door, 0, 0, typeof(SpriteRenderer));

    /// <summary>EnterDoor with its inside (x+3), outside (x-3) and lock (x+6) triggers as children 0..2.</summary>
    static Door CastleDoor(float x, out EnterDoor script)
    {
        var d = MakeDoor<EnterDoor>(x, door =>
        {
            // For a door at x = 10 the Inside trigger sits at 13, Outside at 7 and Lock at 16.
            // These are the positions the castle tests walk to.
            foreach (var (name, dx, type) in new[] { ("Inside", 3, typeof(HandlePlayerInside)), ("Outside", -3, typeof(HandlePlayerOutSide)), ("Lock", 6, typeof(HandleLock)) })
                Scenes.Box(Child(name, door, dx, 0, type), 1, 3, true);
            Sprite(door);
        });
        script = d.obj.GetComponent<EnterDoor>();
        // The lock trigger gets the door's own locked panel and text, so its trap message and the
        // door's locked message appear in the same panel.
        Wire(d.obj.transform.GetChild(2).GetComponent<HandleLock>(), ("_doorLockedPanel", d.lockedPanel), ("_doorLockedText", d.lockedText));
        return d;
    }

    /// <summary>
    /// Sets the player's position directly at each x, with y always 1, and runs two frames per
    /// stop. The tests assert only after the last stop, so the order of xs decides which triggers
    /// the player leaves and enters.
    /// </summary>
    static void Walk(Core core, params float[] xs)
    {
        foreach (var x in xs)
        {
            core.player.transform.position = new Vector3(x, 1);
            Engine.Frame(2);
        }
    }

    /// <summary>
    /// Each key gets its own frame, so sequences such as F then Y reach the scripts as separate
    /// presses in that order.
    /// </summary>
    static void Press(params KeyCode[] keys)
    {
        foreach (var key in keys)
        {
            Engine.Press(key);
            Engine.Frame();
        }
    }

    /// <summary>
    /// Clicks happen in order, and each must succeed; the button name is the failure message.
    /// </summary>
    static void Click(params string[] buttons) => Assert.All(buttons, b => Assert.True(Engine.Click(b), b));

    static void Shown(params GameObject[] gs) => Assert.All(gs, g => Assert.True(g.activeSelf, g.name));

    static void Hidden(params GameObject[] gs) => Assert.All(gs, g => Assert.False(g.activeSelf, g.name));

    /// <summary>
    /// Checks the panel is still visible 0.1 s before the deadline and hidden 0.1 s after it. With
    /// 2.5 it must be shown at 2.4 s and gone by 2.6 s. Time is measured from this call, so it must
    /// come right after the panel appears.
    /// </summary>
    static void Lasts(GameObject panel, float seconds)
    {
        Shown(panel);
        Engine.Run(seconds - 0.1f);
        Shown(panel);
        Engine.Run(0.2f);
        Hidden(panel);
    }

    /// <summary>
    /// The count covers every play since the scene started, so loops expect running totals such as
    /// i + 1.
    /// </summary>
    static int Played(Core core, string clip) => core.Effects.Played.Count(c => c.name == clip);


    [Fact]
    public void J17_Keys()
    {
        var core = Host.Core(c =>
        {
            // Keys lie at x = 3, 6, 9, 12, 15, 18, which matches Walk(core, 3 + 3 * i) in the
            // loop.
            Key<LockDoorKey>(3, "keySprite");
            Key<EnterDoorKey>(6, "firstDoorKeySprite");
            Key<ExitDoorKey>(9, "exitDoorKeySprite");
            Key<TreasureChamberKey>(12, "treasureChamberKeySprite");
            Key<ActivationPlatformKey>(15);
            Key<ActivationPlatformKeyB>(18);
        });
        // The notice is child 0 of keyPanel, and its text is child 0 of the notice.
        var notice = core.keyPanel.transform.GetChild(0).gameObject;
        var text = notice.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        var icons = GameObject.FindWithTag("KeyActivation").transform;
        var gm = GameManager.Instance;
        // Rows follow the order in which the keys were placed. The four door keys have no icon and
        // are checked through the key slots. The two platform keys are checked through children 0
        // and 1 of the KeyActivation object.
        var keys = new (Func<bool> flag, string text, Image icon)[]
        {
            (() => gm.hasKeyToOpenLockDoor, "You got the key to activate the door!", null),
            (() => gm.hasKeyToOpenEnterDoor, "You got the key to open the door!", null),
            (() => gm.hasKeyToOpenExitDoor, "You got the key to activate the door!", null),
            (() => gm.hasKeyToOpenTreasureChamber, "You got the key to open the treasure chamber!", null),
            (() => gm.hasKeyActivatePlatformA, "You got the key to activate the platform!", icons.GetChild(0).GetComponent<Image>()),
            (() => gm.hasKeyActivatePlatformB, "You got the key to activate the platform!", icons.GetChild(1).GetComponent<Image>()),
        };
        Hidden(notice);
        for (int i = 0; i < keys.Length; i++)
        {
            // The ?.enabled == true test treats a null icon as not enabled, so one check covers
            // both kinds of key.
            Assert.False(keys[i].flag() || keys[i].icon?.enabled == true);
            Walk(core, 3 + 3 * i);
            Assert.True(keys[i].flag());
            // Door key i must mark slot i full and leave exactly one child in it, which means the
            // first four pickups fill the slots in pickup order. Platform keys must enable their
            // icon instead.
            Assert.True(i < 4 ? core.Keys.isFull[i] && core.Keys.keySlots[i].transform.childCount == 1 : keys[i].icon.enabled);
            Assert.Equal(i + 1, Played(core, "keyPickupSound"));
            Assert.True(text.enabled);
            Assert.Equal(keys[i].text, text.text);
            // Timing the notice right after each pickup also uses up the time, so the next key
            // starts with the notice hidden again.
            Lasts(notice, 2.5f);
        }
        Assert.DoesNotContain(Engine.SceneObjects(), g => g.tag == "Keys");
        Host.NoExceptions();
    }

    [Fact]
    public void J18_LockedDoors()
    {
        var doors = new Door[3];
        GameObject[] blockers = null;
        var core = Host.Core(c =>
        {
            // The doors stand at x = 5, 10 and 15.
            for (int i = 0; i < 3; i++) doors[i] = LockedDoors[i].make(5 + 5 * i);
            blockers = new[] { Child("Blocker1", null), Child("Blocker2", null) };
            // The blockers start inactive and are handed to ExitDoorKeyActivated as "deactive".
            // The next assertion expects them active once the scene is running.
            foreach (var b in blockers) b.SetActive(false);
            Wire(Thing("ExitGate", 20, 1, 1, 3, true, typeof(ExitDoorKeyActivated)).GetComponent<ExitDoorKeyActivated>(), ("deactive", blockers));
        });
        Shown(blockers);
        Walk(core, 20);
        // Entering the gate before any door is activated must leave both the blockers and the gate
        // in place.
        Assert.True(blockers.All(b => b != null) && GameObject.Find("ExitGate") != null);

        for (int i = 0; i < 3; i++)
        {
            var d = doors[i];
            // gap lies 2.5 units left of the door, away from its trigger. For the door at 10, gap
            // is 7.5.
            float x = 5 + 5 * i, gap = x - 2.5f;
            Walk(core, gap);
            Hidden(d.lockedPanel, d.confirmPanel, d.canvas);
            // Without the key, entering shows the locked panel, and the panel closes itself after
            // 2.5 s.
            Walk(core, x);
            Assert.Equal("The door is inactive. You need a key to activate it!", d.lockedText.text);
            Lasts(d.lockedPanel, 2.5f);

            // The key flag is set directly, not picked up. Leaving and re-entering is then needed
            // before the button canvas shows.
            LockedDoors[i].key(true);
            Walk(core, gap, x);
            Shown(d.canvas);
            Press(KeyCode.F);
            Shown(d.confirmPanel);
            Hidden(d.canvas);
            Assert.Equal("Would you like to activate the door?", d.confirmText.text);
            // Y confirms: the panel closes, KeyOpenDoor fires and the activation sound count rises
            // by one per door.
            Press(KeyCode.Y);
            Hidden(d.confirmPanel);
            Assert.Equal("KeyOpenDoor", d.Last);
            Assert.Equal(i + 1, Played(core, "doorActivatingSound"));
            // Fires the door's animation event by name. After this the door opens and closes with
            // the player's position, as the walks below check.
            Engine.AnimationEvent(d.obj, "EventPlayOpenLockedDoor");

            Walk(core, gap);
            Assert.Equal("CloseDoor", d.Last);
            Walk(core, x);
            Assert.Equal("OpenDoor", d.Last);
            Walk(core, gap);
            // Each door adds four plays of the open/close clip between its activation and the last
            // walk out, so door i expects 4 * (i + 1) in total.
            Assert.Equal(4 * (i + 1), Played(core, "doorOpenCloseSound"));
        }

        Walk(core, 20);
        // The extra frame gives the destroys time to apply, because Unity removes destroyed
        // objects at the end of a frame and only then do they compare equal to null.
        Engine.Frame();
        Assert.True(blockers.All(b => b == null) && GameObject.Find("ExitGate") == null);
        Host.NoExceptions();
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
        // The castle door starts in the FirstDoor_IDLE state.
        Assert.Equal("FirstDoor_IDLE", d.anim.State);
        // Coming from the Outside trigger at 7, the door opens without any key. Reaching 11.5
        // leaves the door and closes it, and reaching the Inside trigger at 13 marks the player
        // inside.
        Walk(core, 7, 10);
        Assert.False(door.isPlayerInsideCastle);
        Assert.Equal("OpenDoor", d.Last);
        Assert.Equal(1, Played(core, "doorOpenCloseSound"));
        Walk(core, 11.5f);
        Assert.Equal("CloseDoor", d.Last);
        Walk(core, 13);
        Assert.True(door.isPlayerInsideCastle);

        // deeper in without the key: the lock trigger traps the player
        Walk(core, 16);
        Assert.Equal("CloseDoorLocked", d.Last);
        Assert.Equal("You have been trapped! Find the key to unlock the door!", d.lockedText.text);
        // The trap message lasts 3 s. Back at the door, the locked panel shows a different message
        // and the activation canvas stays hidden.
        Lasts(d.lockedPanel, 3f);
        Walk(core, 10);
        Shown(d.lockedPanel);
        Hidden(d.canvas);
        Assert.Equal("The door is locked. Find the key to unlock it!", d.lockedText.text);

        // the key, then the door from inside: activate, cancel; again by the keys: F, then Y opens
        Walk(core, 19, 13, 11.5f, 10);
        Click("Activate");
        Assert.Equal("Do you want to open the door?", d.confirmText.text);
        Click("Cancel");
        Hidden(d.confirmPanel);
        // The player leaves and re-enters after Cancel, so F opens the confirm panel on a fresh
        // entry.
        Walk(core, 11.5f, 10);
        Press(KeyCode.F);
        Shown(d.confirmPanel);
        Press(KeyCode.Y);
        Hidden(d.confirmPanel);
        Assert.True(door.isUnlocked && door.isDoorOpen);
        Assert.Equal("OpenDoor", d.Last);
        // Leaving by the Outside trigger closes the door and clears the inside flag. Re-entering
        // from outside opens it again.
        Walk(core, 7);
        Assert.Equal("CloseDoor", d.Last);
        Assert.False(door.isPlayerInsideCastle);
        Walk(core, 10);
        Assert.Equal("OpenDoor", d.Last);
        // Across the whole run, CloseDoorLocked must be in the trigger list exactly once, only
        // from the first trap.
        Assert.Single(d.anim.Triggers, "CloseDoorLocked");
        Host.NoExceptions();
    }

    [Fact]
    public void J20_CommonDoor()
    {
        // A plain door: entering its trigger fires OpenDoor and leaving fires CloseDoor, each with
        // one play of the open/close clip.
        var core = Host.Core(c => Thing("CommonDoor", 5, 1, 1, 3, true, typeof(Animator), typeof(CommonDoor)));
        var anim = GameObject.Find("CommonDoor").GetComponent<Animator>();
        Walk(core, 5);
        Assert.Equal(new[] { "OpenDoor" }, anim.Triggers);
        Assert.Equal(1, Played(core, "doorOpenCloseSound"));
        Walk(core, 0);
        Assert.Equal(new[] { "OpenDoor", "CloseDoor" }, anim.Triggers);
        Assert.Equal(2, Played(core, "doorOpenCloseSound"));
        Host.NoExceptions();
    }

    class Gadget
    {
        /// <summary>
        /// Handles the test needs from one activation gadget: its warning and confirm panels, the
        /// platforms it reveals, its HUD image and its sprite.
        /// </summary>
        public GameObject warning, confirmPanel, hudImage;
        public GameObject[] platforms;
        public TextMeshProUGUI warningText;
        public SpriteRenderer sprite;
    }

    /// <summary>
    /// key selects which child of the KeyActivation object is the gadget's key icon. hudField is
    /// both the HUD object's name and the field it is wired to. buttons takes the Yes and No
    /// callbacks from the new script, so the panel buttons call the script's methods directly.
    /// </summary>
    static Gadget MakeGadget<T>(Core core, float x, int key, string hudField, Func<T, (Call yes, Call no)> buttons) where T : Component
    {
        // The gadget body is solid, not a trigger; the last argument to Thing is false.
        var obj = Thing(typeof(T).Name, x, 1, 1, 2, false);
        var g = new Gadget { sprite = Child("Sprite", obj, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>() };
        var script = obj.AddComponent<T>();
        var ui = Scenes.UI(typeof(T).Name + "UI", null, typeof(Canvas)).transform;
        g.warning = Scenes.UI("Warning", ui, typeof(Image));
        g.warningText = Scenes.Text("WarningText", g.warning.transform);
        g.confirmPanel = Scenes.UI("ConfirmActivation", ui, typeof(Image));
        var (yes, no) = buttons(script);
        Scenes.Button("Yes", g.confirmPanel.transform, yes);
        Scenes.Button("No", g.confirmPanel.transform, no);
        g.platforms = new[] { Child("Platform1", null), Child("Platform2", null) };
        g.hudImage = Scenes.UI(hudField, core.hud.transform, typeof(Image));
        // The two sprites are named GadgetOff and GadgetOn, so the test can check the sprite swap
        // by name.
        Wire(script, ("activationSprite", new Sprite { name = "GadgetOn" }), ("deactivationSprite", new Sprite { name = "GadgetOff" }),
            ("keyImage", GameObject.FindWithTag("KeyActivation").transform.GetChild(key).GetComponent<Image>()),
            ("warningPanelDeactivated", g.warning), ("_warningDeactivationText", g.warningText),
            ("confirmationActivatingPanel", g.confirmPanel), ("_platforms", g.platforms), (hudField, g.hudImage), ("_soundManager", core.Sound));
        return g;
    }

    [Fact]
    public void J21_ActivationPlatforms()
    {
        var gadgets = new Gadget[2];
        GameObject imageB = null;
        var core = Host.Core(c =>
        {
            // Gadget A stands at 5 with key icon 0 and gadget B at 15 with key icon 1. Only A also
            // gets the whole icon parent and the extra HUD image imageB.
            gadgets[0] = MakeGadget<ActivationPlatformA>(c, 5, 0, "_imageAActivationPlatformA", s => (s.ActivatedPlatform, s.CancelActivating));
            imageB = Scenes.UI("PlatformAImageB", c.hud.transform, typeof(Image));
            Wire(GameObject.Find("ActivationPlatformA").GetComponent<ActivationPlatformA>(),
                ("keyActivationImage", GameObject.FindWithTag("KeyActivation")), ("_imageBActivationPlatformA", imageB));
            gadgets[1] = MakeGadget<ActivationPlatformB>(c, 15, 1, "_imageAActivationPlatformB", s => (s.ActivatedPlatform, s.CancelActivating));
            // The keys lie at x + 3 for each gadget, so Walk(x + 3, x) picks up the key and then
            // returns to the gadget.
            Key<ActivationPlatformKey>(8);
            Key<ActivationPlatformKeyB>(18);
        });
        var keyIcons = GameObject.FindWithTag("KeyActivation");
        for (int i = 0; i < 2; i++)
        {
            var g = gadgets[i];
            float x = 5 + 10 * i;
            Hidden(g.platforms.Append(g.hudImage).ToArray());
            Assert.Equal("GadgetOff", g.sprite.sprite.name);

            Walk(core, x);
            Hidden(g.confirmPanel);
            Assert.Equal("You need a key to activate the platform!", g.warningText.text);
            // The warning text lasts 1.5 s, and the warning panel must be hidden with it.
            Lasts(g.warningText.gameObject, 1.5f);
            Hidden(g.warning);

            // After the pickup the key icon is enabled, and arriving at the gadget shows the
            // confirm panel. No closes it without any other change.
            Walk(core, x + 3, x);
            var keyImage = keyIcons.transform.GetChild(i).GetComponent<Image>();
            Assert.True(keyImage.enabled);
            Shown(g.confirmPanel);
            Click("No");
            Hidden(g.confirmPanel);

            Walk(core, x - 3, x);
            // Yes shows the platforms and the HUD image, swaps in GadgetOn and disables the key
            // icon. The sound count is a running total, so gadget i expects i + 1.
            Click("Yes");
            Hidden(g.confirmPanel);
            Shown(g.platforms.Append(g.hudImage).ToArray());
            Assert.Equal("GadgetOn", g.sprite.sprite.name);
            Assert.False(keyImage.enabled);
            Assert.Equal(i + 1, Played(core, "GadgetActivatingSound"));

            // Once activated, arriving again shows neither the confirm panel nor the warning.
            Walk(core, x - 3, x);
            Hidden(g.confirmPanel, g.warning);
        }
        // After both gadgets are activated, the KeyActivation parent and imageB must be hidden.
        Hidden(keyIcons, imageB);
        Host.NoExceptions();
    }

    /// <summary>A platform on points (a, y) and (b, y): a solid top and a rider trigger above it, two lights.</summary>
    static GameObject Platform<T>(float a, float b, float y, out GameObject[] lights) where T : Component
    {
        // A solid 3 by 0.5 top at (a, y). The path points are created as root objects, so they do
        // not move with the platform.
        var p = Thing(typeof(T).Name, a, y, 3, 0.5f, false);
        // The collider from this second Box call is a trigger raised 0.5 units, sitting on top of
        // the solid body where a rider stands.
        Scenes.Box(p, 3, 0.5f, true).offset = new Vector2(0, 0.5f);
        lights = new[] { Child("Light1", p), Child("Light2", p) };
        Wire(p.AddComponent<T>(), ("_pointA", Child("PointA", null, a, y).transform), ("_pointB", Child("PointB", null, b, y).transform));
        return p;
    }

    static void Board(Core core, GameObject platform)
    {
        // Puts the player 1.25 units above the platform's position, inside the raised rider
        // trigger, and runs two frames.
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
            // The first platform gets its lights as a List and starts with them hidden. The second
            // gets an array and keeps them active. The two assertions after setup expect the
            // opposite states.
            one = Platform<MovingPlatformType01>(5, 9, 3, out lights1);
            Wire(one.GetComponent<MovingPlatformType01>(), ("_platformLight", lights1.ToList()));
            foreach (var l in lights1) l.SetActive(false);
            two = Platform<MovingPlatformType02>(20, 24, 3, out lights2);
            Wire(two.GetComponent<MovingPlatformType02>(), ("_platformLight", lights2));
        });
        Shown(lights1);
        Hidden(lights2);
        Engine.Run(2f);
        // The first platform travels from 5 to about 7 in two seconds (precision 1 means one
        // decimal place). The second has not moved, because it only moves while carrying a rider.
        Assert.Equal(7f, one.transform.position.x, 1);
        Assert.Equal(20f, two.transform.position.x, 3);
        Engine.Run(2.5f);
        Assert.InRange(one.transform.position.x, 8.3f, 8.8f);

        // Stepping off the first platform plays its deactivated sound and hides its lights.
        // Boarding again shows them, with the activated sound's running total at two.
        Board(core, one);
        Walk(core, 0);
        Assert.Equal(1, Played(core, "platformDeactivatedSound"));
        Hidden(lights1);
        Board(core, one);
        Shown(lights1);
        Assert.Equal(2, Played(core, "platformActivatedSound"));
        Walk(core, 0);

        // Ridden for one second, the second platform moves from 20 to about 21 with its lights
        // hidden. Once the player leaves, its lights come back and it stays at the x it stopped
        // at.
        Board(core, two);
        Engine.Run(1f);
        Assert.Equal(21f, two.transform.position.x, 1);
        Hidden(lights2);
        Walk(core, 0);
        var stop = two.transform.position.x;
        Shown(lights2);
        Engine.Run(1f);
        Assert.Equal(stop, two.transform.position.x, 3);
        Host.NoExceptions();
    }

    [Fact]
    public void J23_FallingAndResetPlatforms()
    {
        GameObject falling = null, snap = null, glide = null;
        GameObject[] lights = null, lights2 = null;
        var core = Host.Core(c =>
        {
            // The falling platform is kinematic at (5, 3) with a raised rider trigger, and tagged
            // spikes lie below it.
            falling = Thing("FallingPlatform", 5, 3, 2, 0.5f, false, typeof(Rigidbody2D), typeof(FalldownPlatformType01));
            falling.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Scenes.Box(falling, 2, 0.5f, true).offset = new Vector2(0, 0.5f);
            Thing("Spikes", 5, 0.25f, 2, 0.5f, false, typeof(Spikes)).tag = "Spikes";

            var ui = Scenes.UI("ResetUI", null, typeof(Canvas)).transform;
            var reset = Thing("ResetGadget", 10, 1, 1, 2, true, typeof(ResetPlatform)).GetComponent<ResetPlatform>();
            var confirmPanel = Scenes.UI("ResetConfirm", ui);
            Scenes.Button("ConfirmReset", confirmPanel.transform, reset.ResetConfirm);
            Scenes.Button("CancelReset", confirmPanel.transform, reset.ResetCancel);
            lights = ResetGadget(reset, snap = Child("SnapPlatform", null, 14, 3), 12);
            var button = Scenes.Button("Reset", ui, reset.Reset).gameObject;
            Wire(reset, ("buttonReset", button), ("buttonResetConfirm", confirmPanel), ("_soundManager", c.Sound));
            // The reset button and its confirm panel are hidden after wiring, so the gadget itself
            // must show them when the player arrives.
            Hide(button, confirmPanel);

            var back = Thing("GlideGadget", 20, 1, 1, 2, true, typeof(ResetPlatformT02B)).GetComponent<ResetPlatformT02B>();
            lights2 = ResetGadget(back, glide = Child("GlidePlatform", null, 24, 3), 22);
        });
        var body = falling.GetComponent<Rigidbody2D>();

        Board(core, falling);
        Engine.Run(0.3f);
        // Standing on the platform for 0.3 s leaves it kinematic at y = 3. Only after the rider
        // leaves does it turn Dynamic and drop.
        Assert.Equal((RigidbodyType2D.Kinematic, 3f), (body.bodyType, falling.transform.position.y));
        Walk(core, 0);
        Engine.Run(0.3f);
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        Assert.True(falling.transform.position.y < 3f);
        Engine.Run(1f);
        // The == null check uses Unity's overloaded equality, which is true for a destroyed
        // object, so the platform must be gone within this second.
        Assert.True(falling == null);

        Walk(core, 10);
        // Arriving at the reset gadget at 10 turns LightOn on, LightOff off and shows the Reset
        // button.
        Shown(lights[0], GameObject.Find("Reset"));
        Hidden(lights[1]);
        Click("Reset", "CancelReset");
        // GameObject.Find returns only active objects, so a null here means Cancel left both the
        // button and the confirm panel inactive.
        Assert.Null(GameObject.Find("Reset") ?? GameObject.Find("ResetConfirm"));
        // After re-entering, confirming moves the snap platform from 14 to its home at (12, 3) and
        // plays the reset sound once.
        Walk(core, 7, 10);
        Click("Reset", "ConfirmReset");
        Assert.Equal(new Vector3(12, 3), snap.transform.position);
        Assert.Null(GameObject.Find("ResetConfirm"));
        Assert.Equal(1, Played(core, "callResetPlatformSound"));

        // The glide gadget's platform moves from 24 toward its home at 22: about 23 after one
        // second, and between 22 and 22.05 after 2.2 s.
        Walk(core, 20);
        Shown(lights2[0]);
        Engine.Run(1f);
        Assert.Equal(23f, glide.transform.position.x, 1);
        Engine.Run(1.2f);
        Assert.InRange(glide.transform.position.x, 22f, 22.05f);
        // Moving away to 17 must turn off both LightOn objects and leave the reset gadget's
        // LightOff visible.
        Walk(core, 17);
        Hidden(lights2[0], lights[0]);
        Shown(lights[1]);
        Host.NoExceptions();
    }

    static void Hide(params GameObject[] gs)
    {
        foreach (var g in gs) g.SetActive(false);
    }

    /// <summary>
    /// Takes a plain Component so both reset script types can be wired, since they share these
    /// field names. The ResetPoint is a root object at (home, 3), and LightOn starts hidden.
    /// </summary>
    static GameObject[] ResetGadget(Component reset, GameObject platform, float home)
    {
        var lights = new[] { Child("LightOn", reset.gameObject), Child("LightOff", reset.gameObject) };
        Hide(lights[0]);
        Wire(reset, ("gadgetPlatformlightOn", lights[0]), ("gadgetPlatformlightOff", lights[1]), ("platform", platform),
            ("resetPosition", Child("ResetPoint", null, home, 3).transform));
        return lights;
    }

    /// <summary>A portal at x with the teleport canvas at child 2, sending the player to (destination, 1).</summary>
    static GameObject MakePortal(Core core, float x, float destination)
    {
        // Children are created in a fixed order: PortalSprite at index 0, PortalLight at 1 and
        // TeleportCanvas at 2. The tests fetch the canvas and the Animator by these indices.
        var portal = Thing("Portal", x, 1, 1, 2, true);
        Child("PortalSprite", portal, 0, 0, typeof(SpriteRenderer), typeof(Animator));
        Child("PortalLight", portal);
        Scenes.Button("Teleport", Scenes.UI("TeleportCanvas", portal.transform, typeof(Canvas)).transform);
        portal.AddComponent<PortalAnim>();
        Wire(portal.AddComponent<Portal>(), ("destinationPortal", Child("Destination", null, destination, 1).transform), ("_soundManager", core.Sound));
        return portal;
    }

    [Fact]
    public void J24_Portal()
    {
        GameObject portal = null;
        var core = Host.Core(c => portal = MakePortal(c, 5, 30));
        var canvas = portal.transform.GetChild(2).gameObject;
        var anim = portal.transform.GetChild(0).GetComponent<Animator>();
        // One frame runs before the first check, so the portal's own startup can hide the canvas.
        Engine.Frame();
        Hidden(canvas);

        Walk(core, 5);
        Shown(canvas);
        // Entering fires Scaling_Big and shows the canvas. F fires Scaling_Small, and the jump to
        // (30, 1) happens between 1.7 s and 1.8 s after it.
        Assert.Equal(new[] { "Scaling_Big" }, anim.Triggers);
        Press(KeyCode.F);
        Assert.Equal(new[] { "Scaling_Big", "Scaling_Small" }, anim.Triggers);
        Engine.Run(1.7f);
        Assert.Equal(5f, core.player.transform.position.x, 3);
        Engine.Run(0.1f);
        Assert.Equal(new Vector3(30, 1), core.player.transform.position);
        Engine.Frame();
        Hidden(canvas);

        // The second trip uses the button instead of F, so each of the three portal sounds is
        // expected twice.
        Walk(core, 5);
        Click("Teleport");
        Engine.Run(1.8f);
        Assert.Equal(30f, core.player.transform.position.x, 3);
        foreach (var sound in new[] { "portalOpenSound", "portalButtonSound", "portalTeleportSound" })
            Assert.Equal(2, Played(core, sound));
        Host.NoExceptions();
    }

    [Fact]
    public void J25_WalkingObstacle()
    {
        GameObject obstacle = null;
        var core = Host.Core(c =>
        {
            // The walkable area runs from x = 5 to 15. The obstacle starts at 12, and its start
            // point is a separate object at the same place.
            Engine.AddNavMeshArea(new Vector3(5, 0), new Vector3(15, 2));
            obstacle = Child("Obstacle", null, 12, 1, typeof(UnityEngine.AI.NavMeshAgent), typeof(ObstacleWalking));
            Wire(obstacle.GetComponent<ObstacleWalking>(), ("target", c.player.transform), ("initialPosition", Child("ObstacleStart", null, 12, 1).transform));
        });
        // With the player not yet moved into the area, the obstacle holds its start position.
        Engine.Run(1f);
        Assert.Equal(new Vector3(12, 1), obstacle.transform.position);

        // With the player at 6, inside the area, the obstacle heads toward it: between 10 and 10.4
        // after 0.5 s, and at 6 after two more seconds.
        Walk(core, 6);
        Engine.Run(0.5f);
        Assert.InRange(obstacle.transform.position.x, 10f, 10.4f);
        Engine.Run(2f);
        Assert.Equal(6f, obstacle.transform.position.x, 2);

        // Once the player leaves the area, the obstacle returns exactly to (12, 1).
        Walk(core, 0);
        Engine.Run(2f);
        Assert.Equal(new Vector3(12, 1), obstacle.transform.position);
        Host.NoExceptions();
    }

    [Fact]
    public void J26_Win()
    {
        var core = Host.Core(c => Thing("Goal", 40, 1, 1, 2, true, typeof(Win)));
        // Walking to 20 leaves the scene named Test; only entering the goal at 40 loads WinScene.
        // The frame after each move or click gives the scene load a frame before the name is
        // checked.
        Walk(core, 20);
        Assert.Equal("Test", Engine.ActiveSceneName);
        Walk(core, 40);
        Engine.Frame();
        Assert.Equal("WinScene", Engine.ActiveSceneName);
        Click("MainMenu");
        Engine.Frame();
        Assert.Equal("MainMenu", Engine.ActiveSceneName);
        Host.NoExceptions();
    }

    [Fact]
    public void KeySlots_FirstFreeSlotTaken_FullSlotsLeaveTheKey()
    {
        var core = Host.Core(c =>
        {
            // Slots 0 and 2 are marked full before the keys exist, so the first key must take slot
            // 1 and the second slot 3. That leaves every slot full.
            c.Keys.isFull[0] = c.Keys.isFull[2] = true;
            Key<LockDoorKey>(3, "keySprite");
            Key<TreasureChamberKey>(6, "treasureChamberKeySprite");
            Key<ExitDoorKey>(9, "exitDoorKeySprite");
        });
        var slots = core.Keys.keySlots;
        var notice = core.keyPanel.transform.GetChild(0).gameObject;
        Walk(core, 3);
        Assert.Equal(new[] { 0, 1, 0, 0 }, slots.Select(k => k.transform.childCount));
        Walk(core, 6);
        Assert.Equal(new[] { 0, 1, 0, 1 }, slots.Select(k => k.transform.childCount));
        Assert.True(core.Keys.isFull.All(f => f));
        // Waits past the notice's 2.5 s so a hidden notice later shows no new pickup.
        Engine.Run(2.6f);

        // With no free slot, stepping out and back onto the third key leaves its flag false and
        // the key in the scene. It also shows no notice, plays no sound and leaves the slots
        // unchanged.
        Walk(core, 9, 7.5f, 9);
        Assert.False(GameManager.Instance.hasKeyToOpenExitDoor);
        Assert.NotNull(GameObject.Find("ExitDoorKey"));
        Hidden(notice);
        Assert.Equal(2, Played(core, "keyPickupSound"));
        Assert.Equal(new[] { 0, 1, 0, 1 }, slots.Select(k => k.transform.childCount));
        Host.NoExceptions();
    }

    [Fact]
    public void Doors_KeyboardConfirmNeedsF_InTheTrigger()
    {
        var doors = new Door[3];
        var core = Host.Core(c =>
        {
            for (int i = 0; i < 3; i++) doors[i] = LockedDoors[i].make(5 + 5 * i);
        });
        for (int i = 0; i < 3; i++)
        {
            var d = doors[i];
            float x = 5 + 5 * i, gap = x - 2.5f;
            // The key is set directly. F pressed at gap, outside the trigger, must not open the
            // confirm panel.
            LockedDoors[i].key(true);
            Walk(core, gap);
            Press(KeyCode.F);
            Hidden(d.confirmPanel);
            // the clicked panel ignores Y and T; after Cancel, F waits for a new entry
            Walk(core, x);
            Click("Activate");
            Press(KeyCode.Y, KeyCode.T);
            Shown(d.confirmPanel);
            Click("Cancel");
            Press(KeyCode.F);
            Hidden(d.confirmPanel);
            // F, then T cancels; F, then the confirm button activates
            Walk(core, gap, x);
            Press(KeyCode.F, KeyCode.T);
            Hidden(d.confirmPanel);
            Assert.Empty(d.anim.Triggers);
            Walk(core, gap, x);
            Press(KeyCode.F);
            Click("Confirm");
            Assert.Equal(new[] { "KeyOpenDoor" }, d.anim.Triggers);
            // Each round ends outside the door, so the next door is entered fresh.
            Walk(core, gap);
        }
        Host.NoExceptions();
    }

    [Fact]
    public void CastleTrap_FiresOnce_AndNeverWithTheKey()
    {
        // fires is the path index at which the trap must first fire, or -1 for never. Without the
        // key, steps 0 to 3 (7, 10, 11.5, 13) bring the player inside, step 4 returns to the door
        // and step 5 at 11.5 fires CloseDoorLocked. The later visits to 16 must not fire it again.
        var cases = new (bool key, float[] path, int fires)[]
        {
            (false, new[] { 7, 10, 11.5f, 13, 10, 11.5f, 16, 10, 11.5f, 16 }, 5),  // leaving the door inward
            (true, new[] { 7, 10, 11.5f, 13, 16, 10, 11.5f }, -1),
        };
        foreach (var (key, path, fires) in cases)
        {
            Door d = null;
            // Each case builds a new scene through Host.Core. The key flag is set after the build,
            // followed by a frame.
            var core = Host.Core(c => d = CastleDoor(10, out _));
            GameManager.Instance.hasKeyToOpenEnterDoor = key;
            Engine.Frame();
            for (int step = 0; step < path.Length; step++)
            {
                Walk(core, path[step]);
                // The expected count is 0 before step fires and 1 from it onward. With -1 it is
                // always 0.
                Assert.Equal(fires >= 0 && step >= fires ? 1 : 0, d.anim.Triggers.Count(t => t == "CloseDoorLocked"));
                if (step == fires) Assert.Equal("You have been trapped! Find the key to unlock the door!", d.lockedText.text);
            }
            Host.NoExceptions();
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
        var player = core.player.transform;
        foreach (var p in new[] { one, two })
        {
            Board(core, p);
            // Boarding parents the player to the platform, and the player's offset from it stays
            // the same over six seconds of travel.
            Assert.Same(p.transform, player.parent);
            var offset = player.position - p.transform.position;
            for (int i = 0; i < 6; i++)
            {
                Engine.Run(1f);
                Assert.Equal(offset, player.position - p.transform.position);
            }
            // Holding left for up to 50 frames, stopping as soon as the player has no parent,
            // walks the player off the platform.
            Engine.Hold(KeyCode.LeftArrow);
            for (int i = 0; i < 50 && player.parent != null; i++) Engine.Frame();
            Engine.Release(KeyCode.LeftArrow);
            Assert.Null(player.parent);
            Engine.Run(1f);
            var (x, px) = (player.position.x, p.transform.position.x);
            // After a second the player stands at y = 1 and no longer drifts in x. Only the second
            // platform type must have stopped once its rider left.
            Assert.Equal(1f, player.position.y, 2);
            Engine.Run(0.5f);
            Assert.Equal(x, player.position.x, 3);
            Assert.Equal(p == two, Math.Abs(px - p.transform.position.x) < 1e-3f);
        }
        Host.NoExceptions();
    }

    [Fact]
    public void Portal_ButtonAndFOnlyWithinHalfAUnitAcrossAndTwoUp()
    {
        GameObject portal = null;
        var core = Host.Core(c => portal = MakePortal(c, 5, 30));
        var canvas = portal.transform.GetChild(2).gameObject;
        Walk(core, 5);
        var player = core.player.transform.position;
        // The portal is moved relative to the player, not the other way round. Offsets within 0.5
        // across and up to 2 up show the canvas, while 0.6 across or 2.1 up or down do not.
        var cases = new (float dx, float dy, bool shown)[] { (0.4f, 0, true), (-0.4f, 1.9f, true), (0.6f, 0, false), (-0.6f, 0, false), (0, 2.1f, false), (0, -2.1f, false) };
        foreach (var (dx, dy, shown) in cases)
        {
            portal.transform.position = player + new Vector3(dx, dy);
            Engine.Frame();
            Assert.Equal(shown, canvas.activeSelf);
            Press(KeyCode.F);
            Engine.Run(2f);
            // F must teleport only when the canvas was shown. The player is put back at the start
            // position before the next case.
            Assert.Equal(shown ? 30f : player.x, core.player.transform.position.x, 3);
            core.player.transform.position = player;
        }
        Host.NoExceptions();
    }
}
