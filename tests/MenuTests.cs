/*
 * Drives the level's pause menu, audio settings, prolog, chapter intro and mobile control rig
 * through a scripted engine, checking time scale, HUD visibility, game flags and played sounds
 * after each input. Each test builds a level with Host.Core or Host.Load, then feeds key presses,
 * button clicks and animation events while advancing frames with Engine.Frame or Engine.Run. The
 * helpers at the end build the objects a level holds (a fox, prolog panels, chapter panels, a
 * control rig) and set their fields by name with Engine.Set. Menu reduces the options menu to a
 * string naming its visible containers, and Until with Near measures how long a timed change
 * takes.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class MenuTests
{
    [Fact]
    public void J27_PauseMenu()
    {
        // The fox stands at (5, 1) and is met later only when the player is moved onto that spot.
        var core = Host.Core(c => Fox(c, new Vector3(5, 1)));
        // After 0.2 s of settling, the first snapshot is "-", which Menu returns when the options
        // menu is not active in the hierarchy.
        Engine.Run(0.2f);
        var seen = new System.Collections.Generic.List<string> { Menu(core) };
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(0f, Time.timeScale);
        Assert.False(core.hud.activeSelf);
        Assert.True(core.Game.hasOptionsMode);
        Assert.Equal("optionsOpenSound", core.Effects.Played.Last().name);
        // Before the fox has been met, a click on the quiz data button is expected not to go
        // through.
        Assert.False(Engine.Click("QuizData"));
        seen.Add(Menu(core));
        // Each click should go through and leave the menu on the container recorded next: Audio
        // opens AudioContainer, AudioBack returns to OptionsContainer, Quit opens QuitContainer,
        // QuitNo returns, and Resume closes the menu.
        foreach (var name in new[] { "Audio", "AudioBack", "Quit", "QuitNo", "Resume" })
        {
            Assert.True(Engine.Click(name));
            seen.Add(Menu(core));
        }
        Assert.Equal(new[] { "-", "OptionsContainer", "AudioContainer", "OptionsContainer", "QuitContainer", "OptionsContainer", "-" }, seen);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(core.hud.activeSelf);
        Assert.False(core.Game.hasOptionsMode);
        // Only the last five sounds are compared, one per click: Audio plays the open sound,
        // AudioBack the back sound, Quit and QuitNo the same pair again, and Resume the close
        // sound.
        Assert.Equal(new[] { "optionsOpenSound", "optionsBackSound", "optionsOpenSound", "optionsBackSound", "optionsCloseSound" },
            core.Effects.Played.Skip(core.Effects.Played.Count - 5).Select(c => c.name));

        // Meeting the fox and declining its lesson is what makes the quiz data button
        // interactable.
        MeetFoxAndDecline(core);
        Assert.True(core.UI.optionQuizDataButton.interactable);
        // The Pause button opens the same menu as Escape, and QuizData now responds.
        Assert.True(Engine.Click("Pause"));
        Assert.True(Engine.Click("QuizData"));
        Assert.Equal("QuizDataContainer", Menu(core));
        // The fox's learning page is expected to run time again and set quiz mode; ExitLearning
        // hides both of its panels and brings the time scale back to 0.
        Assert.True(Engine.Click("QuizDataRubah"));
        Assert.True(core.UI.rubahLearning.activeSelf && core.UI.rubahPanelLearning.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(core.Game.hasQuizMode);
        Assert.True(Engine.Click("ExitLearning"));
        Assert.False(core.UI.rubahLearning.activeSelf || core.UI.rubahPanelLearning.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(core.Game.hasQuizMode);

        // From there, Escape leaves the menu at its root container.
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal("OptionsContainer", Menu(core));
        Assert.True(Engine.Click("Quit"));
        // Confirming the quit only asks the engine to quit; no scene is loaded.
        Assert.True(Engine.Click("QuitYes"));
        Assert.True(Engine.QuitRequested);
        Host.NoExceptions();
    }

    [Fact]
    public void J28_Volume()
    {
        // Both variables are assigned inside the Load callback, so they are declared here and read
        // once it has run.
        Core core = null;
        AudioSource second = null;
        Host.Load(() =>
        {
            core = Scenes.Core();
            // A second source tagged "BGM" checks that the music slider reaches it as well as the
            // core's music source.
            var g = Scenes.Make("BGM2", null, typeof(AudioSource));
            g.tag = "BGM";
            second = g.GetComponent<AudioSource>();
            // 44100 samples on 2 channels at 44100 Hz give it a one-second clip to play.
            second.clip = AudioClip.Create("bgm2", 44100, 2, 44100, false);
        });
        Engine.Frame();
        Assert.True(core.MusicSource.isPlaying && second.isPlaying);

        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        Assert.True(Engine.Click("Audio"));
        // Setting the slider values directly should reach the sources at once and be saved under
        // SoundEffectVolume and MusicVolume.
        core.Sound.soundEffectVolumeSlider.value = 0.25f;
        core.Music.musicVolumeSlider.value = 0.5f;
        Assert.Equal(0.25f, core.Effects.volume);
        Assert.Equal(new[] { 0.5f, 0.5f }, new[] { core.MusicSource.volume, second.volume });
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("SoundEffectVolume"));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));
        Assert.True(Engine.Click("AudioBack"));
        Assert.True(Engine.Click("Resume"));

        // Reloading the scene checks that the saved values come back into both the sources and the
        // sliders, and that both music sources keep playing; two frames let the new scene start.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Test");
        Engine.Frame(2);
        Assert.Equal(0.25f, core.Effects.volume);
        Assert.Equal(0.25f, core.Sound.soundEffectVolumeSlider.value);
        Assert.Equal(0.5f, core.Music.musicVolumeSlider.value);
        Assert.Equal(new[] { 0.5f, 0.5f }, new[] { core.MusicSource.volume, second.volume });
        Assert.True(core.MusicSource.isPlaying && second.isPlaying);
        Host.NoExceptions();
    }

    [Fact]
    public void J29_Prolog()
    {
        // p is filled inside the callback so the prolog's parts can be watched afterwards.
        PrologParts p = null;
        var core = Host.Core(c => p = Prolog(c));
        // While the prolog plays, time is frozen and the music source is silent.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, core.MusicSource.volume);
        // These waits are counted in frame time while the time scale is 0: the text appears after
        // about 2 s, stays about 6 s, and the start slide follows about 1 s later with its
        // StartAnim bool set.
        Near(2f, Until(() => p.text.activeSelf));
        Near(6f, Until(() => !p.text.activeSelf));
        Near(1f, Until(() => p.slideStart.activeSelf));
        Assert.True(p.slideStart.GetComponent<Animator>().GetBool("StartAnim"));
        // Two more seconds without the animation event change nothing: the prolog waits for
        // EndPrologSlide.
        Engine.Run(2f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, core.MusicSource.volume);

        // the start slide's clip ends with the EndPrologSlide event
        Engine.AnimationEvent(p.prolog, "EndPrologSlide");
        Assert.True(core.Game.hasFinishProlog);
        Assert.Contains("EndAnim", p.slideEnd.GetComponent<Animator>().Triggers);
        // About 3 s after the event the time scale returns to 1, then the panel gets its FadeOut
        // trigger and is destroyed about 1.5 s later, with the music back at full volume.
        Near(3f, Until(() => Time.timeScale == 1f));
        Assert.Contains("FadeOut", p.panel.GetComponent<Animator>().Triggers);
        Near(1.5f, Until(() => p.panel == null));
        Assert.Equal(1f, core.MusicSource.volume);
        Host.NoExceptions();

        // a level whose prolog is already finished skips it
        core = Host.Core(c => { c.Game.hasFinishProlog = true; p = Prolog(c); });
        Assert.True(p.panel == null);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, core.MusicSource.volume);
        // The prolog object itself is removed about 0.25 s in.
        Near(0.25f, Until(() => p.prolog == null));
    }

    [Fact]
    public void J30_ChapterI()
    {
        GameObject chapter = null, title = null, objective = null;
        // The tuple returned by Chapter fills the three outer variables from inside the callback.
        var core = Host.Core(c => (chapter, title, objective) = Chapter(c));
        core.Game.hasPlayerMove = core.Game.hasPlayerJump = false; // off during the level's intro
        Assert.False(title.activeSelf || objective.activeSelf);

        // the level's timeline signal
        Engine.AnimationEvent(chapter, "StartChapterI");
        // The title appears about 3.5 s after the signal and is destroyed about 5.125 s later, and
        // the objective panel shows about 0.125 s after that.
        Near(3.5f, Until(() => title.activeSelf));
        Near(5.125f, Until(() => title == null));
        Near(0.125f, Until(() => objective.activeSelf));
        // With moving and jumping off, holding right for 0.5 s leaves x exactly where it was.
        var x = core.player.transform.position.x;
        Engine.Hold(KeyCode.RightArrow);
        Engine.Run(0.5f);
        Assert.Equal(x, core.player.transform.position.x);
        // CloseObjective calls DestroyObjectivePanel, which gives movement and jumping back and
        // marks the intro finished; a frame later the chapter object and the objective panel are
        // gone.
        Assert.True(Engine.Click("CloseObjective"));
        Assert.True(core.Game.hasPlayerMove && core.Game.hasPlayerJump && core.Game.hasFinishIntroChapter1);
        Engine.Frame();
        Assert.True(chapter == null && objective == null);

        // The right arrow is still held, so the next 0.5 s should carry the player more than 2
        // units on.
        Engine.Run(0.5f);
        Engine.Release(KeyCode.RightArrow);
        Assert.True(core.player.transform.position.x > x + 2f);

        // a later load, the intro finished: the panels go, and the signal starts nothing
        Host.Core(c => { (chapter, title, objective) = Chapter(c); c.Game.hasFinishIntroChapter1 = true; });
        Assert.True(title == null && objective == null);
        Engine.AnimationEvent(chapter, "StartChapterI");
        // Nine seconds cover the whole 3.5 + 5.125 + 0.125 = 8.75 s sequence, so any timer the
        // signal started would have run out; only the absence of exceptions is checked.
        Engine.Run(9f);
        Host.NoExceptions();
    }

    [Fact]
    public void J40_MobileControlRig()
    {
        GameObject rig = null;
        // The rig sits on the canvas that holds the HUD.
        Host.Core(c => rig = Rig(c.hud.transform.parent));
        Engine.Frame();
        // After one frame each child of the rig is expected inactive.
        Assert.All(rig.transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
        // The level already has an event system and the rig adds no second one.
        Assert.Single(Engine.SceneObjects(), g => g.GetComponent<EventSystem>() != null);

        // a scene without an event system gets one from the rig
        Host.Load(() => rig = Rig(Scenes.UI("Canvas", null, typeof(Canvas)).transform));
        Engine.Frame();
        // After one frame exactly one event system exists; it carries a StandaloneInputModule and
        // is the current one.
        var added = Assert.Single(Engine.SceneObjects(), g => g.GetComponent<EventSystem>() != null);
        Assert.NotNull(added.GetComponent<StandaloneInputModule>());
        Assert.Same(added.GetComponent<EventSystem>(), EventSystem.current);
        Assert.All(rig.transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
        Host.NoExceptions();
    }

    [Fact]
    public void Escape_ClosesAnOpenSubMenuBeforeTheMenu()
    {
        var core = Host.Core(c => Fox(c, new Vector3(5, 1)));
        Engine.Run(0.2f);
        // Moving the player onto the fox opens its dialog.
        core.player.transform.position = new Vector3(5, 1);   // the fox's dialog freezes time
        Engine.Frame(2);
        // Opening and closing the pause menu with two Escapes keeps the dialog's zero time scale
        // instead of restoring 1.
        for (int i = 0; i < 2; i++) { Engine.Press(KeyCode.Escape); Engine.Frame(); }
        Assert.Equal(0f, Time.timeScale);                       // pausing and resuming keep it frozen
        // Declining the lesson, as in MeetFoxAndDecline, makes QuizData clickable for the loop
        // below.
        Assert.True(Engine.Click("CancelLearning"));
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        // Each sub-menu opened from the root is closed by a single Escape, which returns to
        // OptionsContainer with time still stopped and the three sub-menu flags all cleared.
        foreach (var (button, container) in new[] { ("Audio", "AudioContainer"), ("Quit", "QuitContainer"), ("QuizData", "QuizDataContainer") })
        {
            Assert.True(Engine.Click(button));
            Assert.Equal(container, Menu(core));
            Engine.Press(KeyCode.Escape);
            Engine.Frame();
            Assert.Equal("OptionsContainer", Menu(core));
            Assert.Equal(0f, Time.timeScale);
            Assert.False(core.Options.isAudioMenu || core.Options.isQuitMenu || core.Options.isQuizDataMenu);
        }
        // One more Escape at the root closes the menu and restores the time scale.
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal("-", Menu(core));
        Assert.Equal(1f, Time.timeScale);

        // and a sub-menu left by its back button leaves the next Escape to the menu
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        Assert.True(Engine.Click("Audio"));
        Assert.True(Engine.Click("AudioBack"));
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal("-", Menu(core));
        Assert.True(core.hud.activeSelf);
    }

    [Fact]
    public void Paused_RealTimeWaitsRun_ScaledWaitsAndBodiesHold()
    {
        GameObject chapter = null, title = null, objective = null;
        var core = Host.Core(c => (chapter, title, objective) = Chapter(c));
        // The level runs 0.5 s before Escape pauses it.
        Engine.Run(0.5f);
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        var x = core.player.transform.position.x;
        // Right is held through the pause; the player should not move.
        Engine.Hold(KeyCode.RightArrow);
        // The title still appears about 3.5 s after the signal although time is stopped, so that
        // wait runs on real time; during the next 8 s the title stays and the objective stays
        // hidden, so the later waits use scaled time.
        Engine.AnimationEvent(chapter, "StartChapterI");
        Near(3.5f, Until(() => title.activeSelf));
        Engine.Run(8f);
        Engine.Release(KeyCode.RightArrow);
        Assert.True(title.activeSelf);
        Assert.False(objective.activeSelf);
        // The position is compared to 3 decimal places.
        Assert.Equal(x, core.player.transform.position.x, 3);

        // Once Escape resumes, the title's removal still takes the full 5.125 s and the objective
        // follows 0.125 s later, so those waits did not advance while paused.
        Engine.Press(KeyCode.Escape);
        Near(5.125f, Until(() => title == null));
        Near(0.125f, Until(() => objective.activeSelf));
    }

    // ---- the job's objects, as the level holds them ----

    static string Menu(Core core) => !core.Options.optionsMenu.activeInHierarchy ? "-"
        : string.Join(",", core.Options.optionsMenu.transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf && t.gameObject != core.Options.optionsBackground).Select(t => t.name));

    /// <summary>Runs frames until the condition holds and returns the real seconds that took.</summary>
    static float Until(System.Func<bool> done, float max = 20f)
    {
        // t grows by one frame's time for each frame run: a condition already true returns 0, and
        // one that never holds stops at max (20 s by default) so that Near fails instead of the
        // test hanging.
        float t = 0;
        for (; !done() && t < max; t += Engine.FrameTime) Engine.Frame();
        return t;
    }

    /// <summary>
    /// The tolerance is 0.05 s each way: an expected 3.5 accepts any measured time from 3.45 to
    /// 3.55.
    /// </summary>
    static void Near(float expected, float actual) => Assert.InRange(actual, expected - 0.05f, expected + 0.05f);

    /// <summary>
    /// Builds a 1 by 1 box tagged HewanRubah with a sprite child and a Rubah whose two points are
    /// both its own transform, wired to the core's music and sound managers.
    /// </summary>
    static void Fox(Core core, Vector3 at)
    {
        var fox = Scenes.Make("Rubah");
        fox.tag = "HewanRubah";
        fox.transform.position = at;
        Scenes.Box(fox, 1, 1, true);
        Scenes.Make("Sprite", fox.transform, typeof(SpriteRenderer), typeof(Animator));
        var rubah = fox.AddComponent<Rubah>();
        Engine.Set(rubah, "pointA", fox.transform);
        Engine.Set(rubah, "pointB", fox.transform);
        Engine.Set(rubah, "musicManager", core.Music);
        Engine.Set(rubah, "soundManager", core.Sound);
    }

    /// <summary>The player walks into the fox and declines the lesson, which unlocks the quiz data buttons.</summary>
    static void MeetFoxAndDecline(Core core)
    {
        // Two frames let the contact register and the dialog open, which the zero time scale
        // confirms.
        core.player.transform.position = new Vector3(5, 1);
        Engine.Frame(2);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Engine.Click("CancelLearning"));
    }

    /// <summary>
    /// Holds the prolog's objects so the test can watch them after the callback; a destroyed one
    /// compares equal to null.
    /// </summary>
    class PrologParts { public GameObject prolog, panel, text, slideStart, slideEnd; }

    /// <summary>
    /// Builds the panel with the text and start slide under it and the end slide under the start
    /// slide, under the HUD's canvas, then wires them and the music manager into a new Prolog by
    /// field name.
    /// </summary>
    static PrologParts Prolog(Core core)
    {
        var canvas = core.hud.transform.parent;
        var p = new PrologParts { panel = Scenes.UI("PrologPanel", canvas, typeof(Image), typeof(Animator)) };
        p.text = Scenes.Text("PrologOpeningText", p.panel.transform, "...").gameObject;
        p.slideStart = Scenes.UI("PrologSlideStart", p.panel.transform, typeof(Image), typeof(Animator));
        p.slideEnd = Scenes.UI("PrologSlideEnd", p.slideStart.transform, typeof(Image), typeof(Animator));
        // The text and start slide begin inactive so the test can time when the prolog shows them.
        p.text.SetActive(false);
        p.slideStart.SetActive(false);
        p.prolog = Scenes.Make("Prolog");
        var prolog = p.prolog.AddComponent<Prolog>();
        Engine.Set(prolog, "prologPanel", p.panel);
        Engine.Set(prolog, "prologOpeningText", p.text);
        Engine.Set(prolog, "prologSlideStart", p.slideStart);
        Engine.Set(prolog, "prologSlideEnd", p.slideEnd);
        Engine.Set(prolog, "_musicManager", core.Music);
        return p;
    }

    /// <summary>
    /// Puts the title and objective panels on the HUD's canvas and hands them to a new ChapterI,
    /// returning the chapter object, title and objective in that order.
    /// </summary>
    static (GameObject, GameObject, GameObject) Chapter(Core core)
    {
        var canvas = core.hud.transform.parent;
        var title = Scenes.UI("ChapterIPanel", canvas, typeof(Image));
        var objective = Scenes.UI("ObjectivePanel", canvas, typeof(Image));
        var chapter = Scenes.Make("ChapterI", null, typeof(ChapterI));
        var script = chapter.GetComponent<ChapterI>();
        Engine.Set(script, "chapterIPanel", title);
        Engine.Set(script, "objectivePanel", objective);
        // The CloseObjective button calls the script's DestroyObjectivePanel when clicked.
        Scenes.Button("CloseObjective", objective.transform, script.DestroyObjectivePanel);
        return (chapter, title, objective);
    }

    /// <summary>
    /// Builds a rig on the given canvas with a joystick, a jump button and an attack button as its
    /// children.
    /// </summary>
    static GameObject Rig(Transform canvas)
    {
        var rig = Scenes.UI("MobileControlRig", canvas, typeof(MobileControlRig));
        Scenes.UI("MobileJoystick", rig.transform, typeof(Image), typeof(Joystick));
        Scenes.Button("JumpButton", rig.transform);
        Scenes.Button("AttackButton", rig.transform);
        return rig;
    }
}
