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
}
