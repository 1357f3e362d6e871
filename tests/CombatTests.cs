using System.Collections.Generic;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{
    // ---- the job's objects, as a level holds them ----

    static GameObject GoldPrefab()
    {
        // Enemies get this template through goldPrefab; later tests find its copies by the name
        // "Gold(Clone)" and read their Gold.golds.
        var gold = Engine.Prefab("Gold");
        gold.tag = "Gold";
        gold.AddComponent<Gold>();
        Scenes.Box(gold, 0.5f, 0.5f, true);
        return gold;
    }

    /// <summary>An enemy at its point A: body, sprite child with the animator and animation events,
    /// attack collider (shown by the attack clip), health bar.</summary>
    static T Enemy<T>(GameObject gold, float x, float pointB = float.NaN, float speed = 0f, string spriteTag = "Untagged") where T : EnemyAI
    {
        var e = Scenes.Make(typeof(T).Name, null, typeof(Rigidbody2D));
        e.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        e.transform.position = new Vector3(x, 1);
        Scenes.Box(e, 1, 2, false);
        // The sprite child must be made first: Anim, the flipX checks and every
        // Engine.AnimationEvent call reach it as GetChild(0).
        var sprite = Scenes.Make("Sprite", e.transform, typeof(SpriteRenderer), typeof(Animator), typeof(EnemyAttackEvent), typeof(EnemySoundEvent));
        sprite.tag = spriteTag;
        var hit = Scenes.Make("AttackCollider", e.transform, typeof(Attack));
        Scenes.Box(hit, 1, 1, true);
        // Starts off; EnemySwing turns it on for 0.3 s, and HitBox finds it again through the
        // "attackCollider" field.
        hit.SetActive(false);
        var bar = Scenes.Make("HealthBar", e.transform, typeof(EnemyHealthBar));
        var slider = Scenes.Slider("Slider", bar.transform);
        // A full slider reads 1; with health 100, each sword hit in these tests lowers it by 0.25,
        // so Kill's four hits bring it to 0.
        slider.value = 1f;
        Engine.Set(bar.GetComponent<EnemyHealthBar>(), "healthSlider", slider);
        e.AddComponent<EnemyAnimation>();
        var ai = e.AddComponent<T>();
        Engine.Set(ai, "health", 100f);
        Engine.Set(ai, "speed", speed);
        Engine.Set(ai, "pointA", Trigger("PointA", "Untagged", x, false).transform);
        // With pointB left as NaN both points sit at x, so the enemy has nowhere to patrol; the
        // points get no trigger box.
        Engine.Set(ai, "pointB", Trigger("PointB", "Untagged", float.IsNaN(pointB) ? x : pointB, false).transform);
        Engine.Set(ai, "attackCollider", hit);
        ai.goldPrefab = gold;
        // Only trolls get two extra hit colliders, which the facing test expects at 1.09 and 0.72
        // on the facing side.
        if (ai is TrollEnemy)
            foreach (var name in new[] { "attackCollider2", "attackCollider3" })
            {
                var extra = Scenes.Make(name, e.transform);
                Scenes.Box(extra, 0.5f, 1, true);
                Engine.Set(ai, name, extra);
            }
        return ai;
    }

    /// <summary>One enemy of each kind, 10 units apart, patrolling from x to x + patrol.</summary>
    static List<EnemyAI> AllKinds(float patrol = 0, float speed = 0)
    {
        // The order of this list is the order the per-kind tables in the facing and death tests
        // follow.
        var gold = GoldPrefab();
        return new List<EnemyAI>
        {
            Enemy<ChomperEnemy>(gold, 10, 10 + patrol, speed), Enemy<OgreEnemy>(gold, 20, 20 + patrol, speed),
            Enemy<OrcEnemy>(gold, 30, 30 + patrol, speed), Enemy<TrollEnemy>(gold, 40, 40 + patrol, speed),
            Enemy<ReaperEnemy>(gold, 50, 50 + patrol, speed), Enemy<ReaperEnemy02>(gold, 60, 60 + patrol, speed),
            Enemy<SpitterEnemy>(gold, 70, 70 + patrol, speed), Enemy<SpitterEnemyType02>(gold, 80, 80 + patrol, speed),
        };
    }

    static GameObject Trigger(string name, string tag, float x, bool box = true)
    {
        var g = Scenes.Make(name);
        g.tag = tag;
        g.transform.position = new Vector3(x, 1);
        if (box) Scenes.Box(g, 0.5f, 0.5f, true);
        return g;
    }

    static GameObject Hazard<T>() where T : Component
    {
        // The prefab carries the component's type name, so fired shots are found as
        // "SpitterHazard(Clone)" and "SpitterHazard02(Clone)".
        var hazard = Engine.Prefab(typeof(T).Name);
        hazard.AddComponent<T>();
        Scenes.Box(hazard, 0.5f, 0.5f, true);
        return hazard;
    }

    static HealthItem Health(Core core, float x, GameObject warning)
    {
        // The warning's text, the warning panel and the core's sound manager are written into the
        // pickup's private fields; its pickup sound is then checked on core.Effects.
        var item = Trigger("HealthItem", "Untagged", x).AddComponent<HealthItem>();
        Engine.Set(item, "_healthText", warning.GetComponentInChildren<TextMeshProUGUI>());
        Engine.Set(item, "_warningHealthFull", warning);
        Engine.Set(item, "_soundManager", core.Sound);
        return item;
    }

    static GameObject Warning()
    {
        // HealthItem writes "Health is full!" into the text child and shows or hides this panel.
        var warning = Scenes.UI("HealthWarning", null, typeof(Image));
        Scenes.Text("HealthText", warning.transform);
        return warning;
    }

    // ---- what the player sees and the host does ----

    static int Lives(Core core) => core.UI.lives.Count(i => i.enabled);

    static List<string> Sounds(AudioSource source) => source.Played.Select(c => c.name).ToList();

    static Animator Anim(Component c) => c.transform.GetChild(0).GetComponent<Animator>();

    static float Bar(Component enemy) => enemy.GetComponentInChildren<Slider>().value;

    static GameObject HitBox(EnemyAI enemy) => Engine.Get<GameObject>(enemy, "attackCollider");

    /// <summary>X on the ground, then the attack clip shows the sword for 0.3 s.</summary>
    static void Swing(Core core)
    {
        // The frame after X lets the player script act on the key; the sword is then switched on
        // by hand for 0.3 s, and the last frame lets the scripts see it off.
        Engine.Press(KeyCode.X);
        Engine.Frame();
        core.sword.SetActive(true);
        Engine.Run(0.3f);
        core.sword.SetActive(false);
        Engine.Frame();
    }

    /// <summary>The enemy's attack clip shows its attack collider for 0.3 s.</summary>
    static void EnemySwing(EnemyAI enemy)
    {
        HitBox(enemy).SetActive(true);
        Engine.Run(0.3f);
        HitBox(enemy).SetActive(false);
        Engine.Frame();
    }

    static void Walk(KeyCode key, float seconds)
    {
        Engine.Hold(key);
        Engine.Run(seconds);
        Engine.Release(key);
    }

    static void Touch(Core core, Component thing)
    {
        // Two frames on the thing, then two parked at x = -20, left of every test object, so each
        // touch begins and ends before the next case.
        core.player.transform.position = thing.transform.position;
        Engine.Frame(2);
        core.player.transform.position = new Vector3(-20, 1);
        Engine.Frame(2);
    }

    static void Kill(IDamageable enemy)
    {
        for (int i = 0; i < 4; i++) enemy.Damage();
    }


    // ---- the jobs ----

    [Fact]
    public void J03_SwordAttack()
    {
        ChomperEnemy chomper = null;
        // At x = 1.5 the sword reaches the chomper without the player moving.
        var core = Host.Core(c => chomper = Enemy<ChomperEnemy>(GoldPrefab(), 1.5f));
        Engine.Run(0.1f);

        // One swing: slider 1 to 0.75, TakeHit and the hurt sound, plus the trail animator on the
        // player's child 1; a second swing gives 0.5.
        Swing(core);
        Assert.Contains("Attack", Anim(core.Player).Triggers);
        Assert.Contains("SwordTrailAnimation", core.player.transform.GetChild(1).GetComponent<Animator>().Triggers);
        Assert.Contains("playerSwordSwingSound", Sounds(core.Effects));
        Assert.Equal(0.75f, Bar(chomper), 3);
        Assert.Contains("TakeHit", Anim(chomper).Triggers);
        Assert.Contains("chomperEnemyHurtSound", Sounds(core.Effects));
        Swing(core);
        Assert.Equal(0.5f, Bar(chomper), 3);
        Host.NoExceptions();
    }

    [Fact]
    public void J04_HurtAndDeath()
    {
        ChomperEnemy chomper = null;
        var core = Host.Core(c => chomper = Enemy<ChomperEnemy>(GoldPrefab(), 1.5f));
        Engine.Run(0.1f);
        // This short walk right is enough for the chomper to enter battle.
        Walk(KeyCode.RightArrow, 0.14f);
        Assert.True(Anim(chomper).GetBool("InBattle"));

        // Each enemy swing costs one life, 4, 3, 2, 1, 0; the killing hit still plays a hurt
        // sound, hence five.
        for (int life = 4; life >= 0; life--)
        {
            EnemySwing(chomper);
            Assert.Equal(life, Lives(core));
        }
        Assert.Equal(5, Sounds(core.Effects).Count(s => s == "playerHurtByEnemySound"));
        Assert.Contains("Death", Anim(core.Player).Triggers);
        Assert.Contains("playerDeathSound", Sounds(core.Effects));
        // The death screen is not up 1.1 s after death but is by 1.3 s, and only then does music
        // stop and time scale fall to 0.
        Engine.Run(1.1f);
        Assert.False(core.deathScreen.activeSelf);
        Assert.True(core.MusicSource.isPlaying);
        Engine.Run(0.2f);
        Assert.True(core.deathScreen.activeSelf);
        Assert.False(core.MusicSource.isPlaying);
        Assert.Equal(0f, Time.timeScale);
        Host.NoExceptions();

        // Restart reloads the scene "Test"; the old player is gone and the new UIManager shows
        // five lives again.
        Assert.True(Engine.Click("Restart"));
        Engine.Frame();
        Assert.Equal("Test", Engine.ActiveSceneName);
        Assert.False(core.player);
        Assert.False(GameObject.Find("DeathScreen"));
        Assert.Equal(5, GameObject.Find("UIManager").GetComponent<UIManager>().lives.Count(i => i.enabled));
    }

    [Fact]
    public void J05_Spikes()
    {
        var core = Host.Core(c =>
        {
            var spikes = Scenes.Make("Spikes", null, typeof(Spikes));
            spikes.transform.position = new Vector3(3, 0.25f);
            Scenes.Box(spikes, 1, 0.5f, false);
        });
        Engine.Run(0.1f);
        Assert.Equal(5, Lives(core));
        Walk(KeyCode.RightArrow, 0.6f);
        // The spikes kill at once, with Death and its sound, while the icons still read 2 to 4;
        // they reach 0 within a second.
        Assert.Contains("Death", Anim(core.Player).Triggers);
        Assert.Contains("playerDeathSound", Sounds(core.Effects));
        var x = core.player.transform.position.x;
        Assert.InRange(Lives(core), 2, 4);
        Engine.Run(1f);
        Assert.Equal(0, Lives(core));
        Assert.False(core.deathScreen.activeSelf);
        Engine.Run(0.5f);
        Assert.True(core.deathScreen.activeSelf);
        // The x after the death screen appears equals the x at death, so the body stays where it
        // fell.
        Assert.Equal(x, core.player.transform.position.x, 3);
        Host.NoExceptions();

        Assert.True(Engine.Click("MainMenu"));
        Engine.Frame();
        Assert.Equal("MainMenu", Engine.ActiveSceneName);
    }

    [Fact]
    public void J06_Gold()
    {
        GameObject coin = null;
        var core = Host.Core(c =>
        {
            coin = Trigger("Coin", "Gold", 3);
            coin.AddComponent<Gold>().golds = 1234;
        });
        Engine.Run(0.1f);
        // The counter starts at 3,000,000 and groups thousands; the 1234 coin is destroyed on
        // pickup and adds exactly that, giving 3,001,234, and G then adds 100.
        Assert.Equal("3,000,000", core.UI.goldCountText.text);
        Walk(KeyCode.RightArrow, 1f);
        Assert.False(coin);
        Assert.Equal("3,001,234", core.UI.goldCountText.text);
        Assert.Contains("goldPickupSound", Sounds(core.Effects));
        Engine.Press(KeyCode.G);
        Engine.Frame();
        Assert.Equal("3,001,334", core.UI.goldCountText.text);
        Host.NoExceptions();
    }

    [Fact]
    public void J07_HealthPickups()
    {
        HealthItem item = null;
        GameObject warning = null;
        var core = Host.Core(c => item = Health(c, 2, warning = Warning()));
        Engine.Run(0.1f);

        // At full health the item is not taken; the warning shows its text, outlasts another 0.5 s
        // and is gone 0.3 s after that.
        Walk(KeyCode.RightArrow, 0.6f);
        Assert.True(warning.activeSelf);
        Assert.Equal("Health is full!", warning.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(item);
        Engine.Run(0.5f);
        Assert.True(warning.activeSelf);
        Engine.Run(0.3f);
        Assert.False(warning.activeSelf);

        // One Damage takes five lives to four; walking back over the item heals one, consumes it
        // and plays the pickup sound.
        core.Player.Damage();
        Assert.Equal(4, Lives(core));
        Walk(KeyCode.LeftArrow, 0.6f);
        Assert.Equal(5, Lives(core));
        Assert.False(item);
        Assert.Contains("healthPickupSound", Sounds(core.Effects));
        Host.NoExceptions();
    }

    [Fact]
    public void J08_Enemies()
    {
        ChomperEnemy chomper = null;
        var core = Host.Core(c =>
        {
            // The chomper patrols from 3 to 6 at speed 2; held in Idle, it stays at x = 3.
            chomper = Enemy<ChomperEnemy>(GoldPrefab(), 3, 6, 2);
            Anim(chomper).Play("Idle");
        });
        var sprite = chomper.transform.GetChild(0);
        Engine.Run(0.5f);
        Assert.Equal(3f, chomper.transform.position.x, 3);

        // Only in Walk does it move: 2 units a second take it from 3 to 5 in one second,
        // unflipped.
        Anim(chomper).Play("Walk");
        Engine.Run(1f);
        Assert.Equal(5f, chomper.transform.position.x, 1);
        Assert.False(sprite.GetComponent<SpriteRenderer>().flipX);
        // A second later it is at 5 again but flipped, with EnemyIdle set, which fits reaching 6
        // after half a second and walking back.
        Engine.Run(1f);
        Assert.Equal(5f, chomper.transform.position.x, 1);
        Assert.True(sprite.GetComponent<SpriteRenderer>().flipX);
        Assert.Contains("EnemyIdle", Anim(chomper).Triggers);

        // A player 0.8 units to its left starts battle; the chomper then holds its x and stays
        // flipped toward the player.
        core.player.transform.position = chomper.transform.position - new Vector3(0.8f, 0);
        Engine.Frame(2);
        var stop = chomper.transform.position.x;
        Assert.True(Anim(chomper).GetBool("InBattle"));
        Engine.Run(0.5f);
        Assert.Equal(stop, chomper.transform.position.x, 3);
        Assert.True(sprite.GetComponent<SpriteRenderer>().flipX);

        // Sent both to the sprite, which holds EnemyAttackEvent, and to the enemy root; together
        // they give EnemyAttack and the chomper's attack sound as the latest effect.
        Engine.AnimationEvent(sprite.gameObject, "Attack");
        Engine.AnimationEvent(chomper.gameObject, "Attack");
        Assert.Contains("EnemyAttack", Anim(chomper).Triggers);
        Assert.Equal("chomperEnemyAttackSound", Sounds(core.Effects).Last());

        // The gold this chomper will drop, read from its private field before it dies.
        var roll = Engine.Get<float>(chomper, "golds");
        for (int hit = 3; hit >= 0; hit--)
        {
            Swing(core);
            Assert.Equal(hit * 0.25f, Bar(chomper), 3);
        }
        Assert.Contains("Death", Anim(chomper).Triggers);
        Assert.Contains("chomperEnemyDeathSound", Sounds(core.Effects));
        // The coin appears where the chomper stopped; the chomper outlives the last Swing's 0.3 s
        // and is gone 0.1 s later.
        var coin = GameObject.Find("Gold(Clone)");
        Assert.Equal(stop, coin.transform.position.x, 3);
        Assert.True(chomper);
        Engine.Run(0.1f);
        Assert.False(chomper);

        Walk(KeyCode.RightArrow, 0.3f);
        Assert.False(coin);
        // Uses the same #,##0 format as the counter, so a roll of 7 gives "3,000,007".
        Assert.Equal((3000000 + roll).ToString("#,##0"), core.UI.goldCountText.text);
        Host.NoExceptions();
    }

    [Fact]
    public void J09_Spitters()
    {
        SpitterEnemy spitter = null;
        SpitterEnemyType02 spitter02 = null;
        var core = Host.Core(c =>
        {
            // Flipped, this spitter's shot flies left, from 4 to about 3 in 0.5 s; the type 02
            // spitter at -1.8 stays unflipped, so its shot flies right.
            spitter = Enemy<SpitterEnemy>(GoldPrefab(), 4, spriteTag: "SpriteEnemySpitter");
            spitter.spitterHazardPrefab = Hazard<SpitterHazard>();
            spitter.transform.GetChild(0).GetComponent<SpriteRenderer>().flipX = true;

            spitter02 = Enemy<SpitterEnemyType02>(GoldPrefab(), -1.8f, spriteTag: "SpriteEnemySpitter02");
            spitter02.spitterHazardPrefab = Hazard<SpitterHazard02>();
        });
        Engine.Run(0.1f);
        var sprite = spitter.transform.GetChild(0).gameObject;
        // These sounds go to the first source of the sound manager's spitter arrays, not to
        // core.Effects, and each clip plays once.
        Engine.AnimationEvent(sprite, "PlayAttackSound");
        Engine.AnimationEvent(sprite, "PlaySpewsSound");
        Assert.Equal(new[] { "spitterEnemyAttackSoundClip" }, Sounds(core.Sound.spitterEnemyAttackSound[0]));
        Assert.Equal(new[] { "spitterEnemySpewsSoundClip" }, Sounds(core.Sound.spitterEnemySpewsSound[0]));
        Engine.AnimationEvent(sprite, "Attack");
        var shot = GameObject.Find("SpitterHazard(Clone)");
        Engine.Run(0.5f);
        Assert.Equal(3f, shot.transform.position.x, 1);
        // The shot hits between 0.5 and 1.7 s, costing one life, is not destroyed by the hit and
        // lasts between 2.9 and 3.1 s.
        Engine.Run(1.2f);
        Assert.Equal(4, Lives(core));
        Assert.Contains("playerHurtByEnemySound", Sounds(core.Effects));
        Engine.Run(1.2f);
        Assert.True(shot);
        Engine.Run(0.2f);
        Assert.False(shot);

        // The type 02 shot is near -0.8 after 0.5 s, hits by 0.6 s (lives 4 to 3) and is gone
        // within 3.1 s.
        Engine.AnimationEvent(spitter02.transform.GetChild(0).gameObject, "Attack");
        var shot02 = GameObject.Find("SpitterHazard02(Clone)");
        Engine.Run(0.5f);
        Assert.Equal(-0.8f, shot02.transform.position.x, 1);
        Engine.Run(0.1f);
        Assert.Equal(3, Lives(core));
        Engine.Run(2.5f);
        Assert.False(shot02);
        Host.NoExceptions();
    }

    [Fact]
    public void J10_LightZones()
    {
        var core = Host.Core(c =>
        {
            // Zones at x = 2, 4, 6 and 8, crossed one per 0.4 s walk below.
            Trigger("LightOn", "PlayerLightOnCTG", 2);
            Trigger("LightOff", "PlayerLightOffCTG", 4);
            Trigger("LightOnSZ", "PlayerLightOnSZCTG", 6);
            Trigger("LightOffSZ", "PlayerLightOffSZCTG", 8);
        });
        var sprite = core.player.transform.GetChild(0).GetComponent<SpriteRenderer>();
        Engine.Run(0.1f);
        Assert.False(core.playerLight.activeSelf);
        var seen = new List<(bool light, string material)>();
        for (int i = 0; i < 4; i++)
        {
            Walk(KeyCode.RightArrow, 0.4f);
            seen.Add((core.playerLight.activeSelf, sprite.material?.name));
        }
        // The plain pair switches the light and the sprite's material (Lit on, Default off); the
        // SZ pair switches only the light and leaves Default.
        Assert.Equal(new[] { (true, "Sprites/Lit"), (false, "Sprites/Default"), (true, "Sprites/Default"), (false, "Sprites/Default") }, seen);
        Host.NoExceptions();
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void SwordHitsOneTargetPer02Seconds()
    {
        ChomperEnemy a = null, b = null, late = null;
        var core = Host.Core(c =>
        {
            var gold = GoldPrefab();
            // a and b sit inside the sword's reach; late starts out of it at x = 5.
            a = Enemy<ChomperEnemy>(gold, 1.2f);
            b = Enemy<ChomperEnemy>(gold, 1.4f);
            late = Enemy<ChomperEnemy>(gold, 5f);
        });
        Engine.Run(0.1f);
        core.sword.SetActive(true);
        Engine.Frame();
        // The sword touches a and b on the same frame, yet only one 0.25 hit lands: 1 + 1 - 0.25 =
        // 1.75.
        Assert.Equal(1.75f, Bar(a) + Bar(b), 3);

        // Moved in right after that hit, late takes nothing during the next 0.16 s.
        late.transform.position = new Vector3(1.3f, 1);
        Engine.Run(0.16f);
        Assert.Equal(1f, Bar(late), 3);
        // After three frames outside and a fresh entry, late is hit once, while a and b still
        // total 1.75.
        late.transform.position = new Vector3(5, 1);
        Engine.Frame(3);
        late.transform.position = new Vector3(1.3f, 1);
        Engine.Frame();
        Assert.Equal(0.75f, Bar(late), 3);
        Assert.Equal(1.75f, Bar(a) + Bar(b), 3);
        // All three stay inside for 0.22 s and then through a whole Swing, yet the sum falls by
        // only one more 0.25: 0.75 + 1.75 - 0.25.
        Engine.Run(0.22f);
        core.sword.SetActive(false);
        Engine.Frame();

        Swing(core);
        Assert.Equal(0.75f + 1.75f - 0.25f, Bar(a) + Bar(b) + Bar(late), 3);
    }

    [Fact]
    public void NoSwingInTheAirOrInShopQuizOptionsOrEnlargedInventory()
    {
        var core = Host.Core();
        Engine.Run(0.1f);
        var anim = Anim(core.Player);
        // Each mode flag is set for one X press and then cleared.
        foreach (var set in new System.Action<bool>[] { v => core.Game.hasShopMode = v, v => core.Game.hasQuizMode = v,
                     v => core.Game.hasOptionsMode = v, v => core.Game.hasSetMiddleInventory = v })
        {
            set(true);
            Engine.Press(KeyCode.X);
            Engine.Frame();
            set(false);
        }
        // Z, five frames before the X, is the airborne case of the test name.
        Engine.Press(KeyCode.Z);
        Engine.Frame(5);
        Engine.Press(KeyCode.X);
        Engine.Frame();
        Assert.DoesNotContain("Attack", anim.Triggers);

        // After 1.5 s one X gives exactly one Attack, so none of the blocked presses left a
        // trigger behind.
        Engine.Run(1.5f);
        Engine.Press(KeyCode.X);
        Engine.Frame();
        Assert.Equal(new[] { "Attack" }, anim.Triggers);
    }

    [Fact]
    public void DeathAtZeroLives_NoDamageAfterDeathOrInQuizMode()
    {
        var core = Host.Core();
        Engine.Run(0.1f);
        var anim = Anim(core.Player);
        int Hurts() => Sounds(core.Effects).Count(s => s == "playerHurtByEnemySound");

        // Damage takes one health: 3.5 drops to 2.5, which shows as three icons.
        core.Player.Health = 3.5f;
        core.Player.Damage();
        Assert.Equal(3, Lives(core));
        core.Player.Health = 2;
        // In quiz mode neither Damage nor DeadBySpike hurts: no sound, and health stays 2 for the
        // steps below.
        core.Game.hasQuizMode = true;
        core.Player.Damage();
        core.Player.DeadBySpike();
        core.Game.hasQuizMode = false;
        Assert.Equal(1, Hurts());
        // From 2, one Damage leaves one life and the next kills, setting Death once and still
        // playing the third hurt sound.
        core.Player.Damage();
        Assert.Equal(1, Lives(core));
        Assert.False(core.Player.IsDead);
        core.Player.Damage();
        Assert.True(core.Player.IsDead);
        Assert.Equal(0, Lives(core));
        Assert.Equal(new[] { "Death" }, anim.Triggers);

        // After death neither call plays a hurt sound, sets Death again or changes the icons.
        core.Player.Damage();
        core.Player.DeadBySpike();
        Assert.Equal(3, Hurts());
        Assert.Equal(new[] { "Death" }, anim.Triggers);
        Assert.Equal(0, Lives(core));
    }

    [Fact]
    public void HealCapsFollowTheMaxHealthFlags()
    {
        var items = new List<HealthItem>();
        GameObject warning = null;
        var core = Host.Core(c =>
        {
            warning = Warning();
            // Items at x = 10, 12, ..., 32, so each case touches a fresh one.
            for (int i = 0; i < 12; i++) items.Add(Health(c, 10 + 2 * i, warning));
        });
        Engine.Run(0.1f);
        // At most one flag is set per case; the cap is 5 with none and the flag's size otherwise,
        // and an item heals only below the cap, e.g. flag 7 heals at 6 but not at 7.
        var cases = new (int flag, float health, bool heals)[]
        {
            (0, 4, true), (0, 5, false), (6, 5, true), (6, 6, false), (7, 5, true), (7, 6, true), (7, 7, false),
            (8, 7, true), (9, 8, true), (10, 9, true), (10, 10, false), (9, 9, false),
        };
        for (int i = 0; i < cases.Length; i++)
        {
            var (flag, health, heals) = cases[i];
            core.Game.maxHealthSize6 = flag == 6;
            core.Game.maxHealthSize7 = flag == 7;
            core.Game.maxHealthSize8 = flag == 8;
            core.Game.maxHealthSize9 = flag == 9;
            core.Game.maxHealthSize10 = flag == 10;
            core.Player.Health = health;
            int sounds = core.Effects.Played.Count;
            Touch(core, items[i]);
            // A heal consumes the item; a refusal leaves it, shows the warning and lets it clear
            // within 1.1 s.
            Assert.True(heals != (bool)items[i], $"case {i}");
            Assert.Equal(heals ? health + 1 : health, core.Player.Health);
            Assert.Equal(heals ? 1 : 0, Sounds(core.Effects).Skip(sounds).Count(s => s == "healthPickupSound"));
            Assert.Equal(!heals, warning.activeSelf);
            Engine.Run(1.1f);
            Assert.False(warning.activeSelf);
        }
    }

    [Fact]
    public void HitBoxesMovePerKindWithTheFacing()
    {
        List<EnemyAI> enemies = null;
        Host.Core(c => enemies = AllKinds(4, 4));
        // Local x of each kind's attack collider, in AllKinds order, while heading toward point B;
        // walking back mirrors it.
        var offsets = new[] { 0.6f, 0.1f, 0.1f, 0.6f, 0.6f, 0.6f, 0, 0 };
        var troll = (TrollEnemy)enemies[3];
        var extra = new[] { "attackCollider2", "attackCollider3" }.Select(n => Engine.Get<GameObject>(troll, n).transform).ToArray();
        // Checked 0.5 s in, on the way out, and again 1.5 s later, after the turn at point B (4
        // units at speed 4 take one second).
        foreach (var side in new[] { 1f, -1f })
        {
            Engine.Run(0.5f);
            for (int i = 0; i < enemies.Count; i++)
                Assert.Equal(side * offsets[i], HitBox(enemies[i]).transform.localPosition.x, 3);
            Assert.Equal(side * 1.09f, extra[0].localPosition.x, 3);
            Assert.Equal(side * 0.72f, extra[1].localPosition.x, 3);
            Engine.Run(1f);
        }
        Host.NoExceptions();
    }

    [Fact]
    public void EachKindDiesWithItsSoundsDelayAndCoin()
    {
        List<EnemyAI> enemies = null;
        var core = Host.Core(c => enemies = AllKinds());
        Engine.Run(0.1f);
        // per kind: the sounds of its animation events (attack, hurt, death, spews), those of its four hits, its destroy delay
        var kinds = new (string events, string hits, float delay)[]
        {
            ("chomperEnemyAttackSound", "chomperEnemyHurtSound, chomperEnemyDeathSound", 0.4f),
            ("ogreEnemyAttackSound, ogreEnemyHurtSound", "ogreEnemyDeathSound", 1.2f),
            ("orcEnemyAttackSound, orcEnemyHurtSound", "orcEnemyDeathSound", 1.2f),
            ("trollEnemyAttackSound, trollEnemyHurtSound", "trollEnemyDeathSound", 1.2f),
            ("reaperEnemyAttackSound, reaperEnemyHurtSound, reaperEnemyDeathSound", "", 1.2f),
            ("reaper02EnemyAttackSound, reaper02EnemyHurtSound, reaper02EnemyDeathSound", "", 1.2f),
            ("", "spitterEnemyHurtSound, spitterEnemyDeathSound", 0.4f),
            ("spitterEnemyAttackSoundClip, spitterEnemySpewsSoundClip", "spitterEnemyHurtSound, spitterEnemyDeathSound", 0.4f),
        };
        string Heard(int from) => string.Join(", ", Sounds(core.Effects).Skip(from).Distinct());
        for (int i = 0; i < enemies.Count; i++)
        {
            var sprite = enemies[i].transform.GetChild(0).gameObject;
            int from = core.Effects.Played.Count;
            // Every kind gets all four events; the expected list holds only those that sound, so
            // the first spitter hears nothing.
            foreach (var e in new[] { "PlayAttackSound", "PlayEnemyHurtSound", "PlayEnemyDeathSound", "PlaySpewsSound" })
                Engine.AnimationEvent(sprite, e);
            Assert.Equal(kinds[i].events, Heard(from));
            from = core.Effects.Played.Count;
            Kill((IDamageable)enemies[i]);
            Assert.Equal(kinds[i].hits, Heard(from));
            Assert.Equal(0f, Bar(enemies[i]), 3);
            Assert.Contains("Death", Anim(enemies[i]).Triggers);
        }
        // One coin per enemy, at its x and holding its golds value, each from 6 to 9.
        var coins = Engine.SceneObjects().Where(g => g.name == "Gold(Clone)").ToList();
        Assert.Equal(enemies.Select(e => e.transform.position.x), coins.Select(c => c.transform.position.x));
        Assert.Equal(enemies.Select(e => (double)Engine.Get<float>(e, "golds")), coins.Select(c => c.GetComponent<Gold>().golds));
        Assert.All(coins, c => Assert.InRange(c.GetComponent<Gold>().golds, 6, 9));

        float elapsed = 0;
        // The times straddle the two destroy delays: 0.4 kinds are gone at 0.42 but not at 0.38,
        // 1.2 kinds at 1.22 but not at 1.18.
        foreach (var time in new[] { 0.38f, 0.42f, 1.18f, 1.22f })
        {
            Engine.Run(time - elapsed);
            elapsed = time;
            for (int i = 0; i < enemies.Count; i++) Assert.Equal(kinds[i].delay < time, !enemies[i]);
        }
        Host.NoExceptions();
    }

    [Fact]
    public void BattleRange_EnemiesStopAndFaceThePlayer()
    {
        ChomperEnemy chomper = null;
        SpitterEnemyType02 spitter = null;
        var core = Host.Core(c =>
        {
            var gold = GoldPrefab();
            chomper = Enemy<ChomperEnemy>(gold, 10, 20, 1);
            spitter = Enemy<SpitterEnemyType02>(gold, -20, -10, 1);
        });
        Engine.Run(0.1f);
        // the player at d from the enemy (behind it when out of battle): in battle and still, facing
        void At(EnemyAI enemy, float d, bool battle, bool? flip = null)
        {
            // Two frames to react, then x is sampled; five more frames must leave it unchanged
            // exactly when in battle.
            core.player.transform.position = enemy.transform.position + new Vector3(d, 0);
            Engine.Frame(2);
            var x = enemy.transform.position.x;
            Engine.Frame(5);
            Assert.Equal(battle, Anim(enemy).GetBool("InBattle"));
            Assert.Equal(battle, x == enemy.transform.position.x);
            if (flip.HasValue) Assert.Equal(flip.Value, enemy.GetComponentInChildren<SpriteRenderer>().flipX);
        }

        // Behind the chomper, 1.2 keeps it patrolling and 0.9 starts battle; in battle it turns to
        // the player, still fights at 1.8 on either side and drops out at 2.1.
        At(chomper, -1.2f, false, false);
        At(chomper, -0.9f, true, true);
        At(chomper, 0.9f, true, false);
        At(chomper, 1.8f, true);
        At(chomper, -1.8f, true, true);
        At(chomper, -2.1f, false, false);

        // The type 02 spitter ignores a player 2.1 behind it, fights one 1.9 ahead, turns to one
        // 1.5 behind and lets go at 2.1.
        At(spitter, -2.1f, false, false);
        At(spitter, 1.9f, true, false);
        At(spitter, -1.5f, true, true);
        At(spitter, -2.1f, false);

        At(chomper, 0.9f, true);
        // A dead player ends battle on the next frame, and the chomper walks on toward point B.
        core.Player.DeadBySpike();
        Engine.Frame();
        Assert.False(Anim(chomper).GetBool("InBattle"));
        var stop = chomper.transform.position.x;
        Engine.Frame(5);
        Assert.True(chomper.transform.position.x > stop);
        Host.NoExceptions();
    }

    [Fact]
    public void GoldRollOfSixToNineReachesTheCoin()
    {
        var enemies = new List<ChomperEnemy>();
        // Sixty chompers 3 units apart, each with its own coin template, all killed before one
        // frame runs.
        Host.Core(c => enemies.AddRange(Enumerable.Range(0, 60).Select(i => Enemy<ChomperEnemy>(GoldPrefab(), 10 + 3 * i))));
        Engine.Run(0.1f);
        enemies.ForEach(Kill);
        Engine.Frame();
        var golds = Engine.SceneObjects().Select(g => g.GetComponent<Gold>()).Where(g => g != null).Select(g => g.golds).ToList();
        Assert.Equal(60, golds.Count);
        // Every coin holds 6, 7, 8 or 9, and each value turns up at least once.
        Assert.Equal(new[] { 6.0, 7, 8, 9 }, golds.Distinct().OrderBy(g => g));
    }
}
