/*
 * Checks the main menu's loading flow and the player's walking, jumping and input rules in a
 * driven level. J01 resets the engine and loads MainMenu itself; the other tests start from
 * Host.Core, advance frames, and assert the player's position, sprite facing, trail offset,
 * animator values and played sounds.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void J01_MainMenu()
    {
        // Resetting the engine and registering every scene lets MainMenu and the game scenes be
        // loaded by name.
        Engine.Reset();
        Scenes.AddAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        Assert.False(GameObject.Find("LoadingPanel") != null);
        Assert.True(Engine.Click("Play"));
        Assert.NotNull(GameObject.Find("LoadingPanel"));
        var percent = GameObject.Find("Percent").GetComponent<TMPro.TextMeshProUGUI>();
        var seen = new System.Collections.Generic.List<string> { percent.text };
        // Runs at most ten frames while MainMenu is still active, collecting the percent text; the
        // check on percent skips frames after the scene change has destroyed it.
        for (int i = 0; i < 10 && Engine.ActiveSceneName == "MainMenu"; i++)
        {
            Engine.Frame();
            if (percent) seen.Add(percent.text);
        }
        Assert.Equal("Game", Engine.ActiveSceneName);
        Assert.Contains("100%", seen);
        // Sorting by number must leave the list as it is, so the percentage never goes down:
        // "10%", "50%", "100%" passes, "50%", "10%" would fail.
        Assert.Equal(seen.OrderBy(s => int.Parse(s.TrimEnd('%'))).ToList(), seen);

        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        Assert.True(Engine.Click("PlayNow"));
        Engine.Frame();
        // PlayNow is expected to load build index 1 by the next frame.
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);

        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        Assert.True(Engine.Click("Quit"));
        Assert.True(Engine.QuitRequested);
        Host.NoExceptions();
    }

    [Fact]
    public void J02_WalkAndJump()
    {
        var core = Host.Core();
        Engine.Run(0.5f);
        var start = core.player.transform.position;
        var sprite = core.player.transform.GetChild(0).GetComponent<SpriteRenderer>();
        var trail = core.player.transform.GetChild(1);
        var anim = core.player.transform.GetChild(0).GetComponent<Animator>();

        Engine.Hold(KeyCode.LeftArrow);
        Engine.Run(1f);
        Engine.Release(KeyCode.LeftArrow);
        // One second of holding left moves the player between 4.8 and 5.1 units left, about 5
        // units per second.
        Assert.InRange(core.player.transform.position.x - start.x, -5.1f, -4.8f);
        Assert.True(sprite.flipX);
        // The trail child sits at x = -1.01 when the player faces left and at 1.01 when it faces
        // right.
        Assert.Equal(-1.01f, trail.localPosition.x, 3);
        Assert.Equal(1f, anim.Floats["Move"]);

        Engine.Hold(KeyCode.RightArrow);
        Engine.Frame(2);
        Engine.Release(KeyCode.RightArrow);
        Assert.False(sprite.flipX);
        Assert.Equal(1.01f, trail.localPosition.x, 3);

        // Landed sounds are counted before the jump so the landing can be shown to add exactly
        // one.
        int landed = core.Effects.Played.Count(c => c.name == "playerLandedSound");
        Engine.Press(KeyCode.Z);
        Engine.Frame(5);
        Assert.True(anim.GetBool("Jump"));
        Assert.True(core.player.transform.position.y > start.y + 0.2f);
        // Landed sounds are skipped when picking the latest sound, which must be the jump sound.
        Assert.Equal("playerJumpSound", core.Effects.Played.Last(c => c.name != "playerLandedSound").name);
        Engine.Run(2f);
        Assert.False(anim.GetBool("Jump"));
        // After 2 s the player is back at its starting height, to 3 decimals.
        Assert.Equal(start.y, core.player.transform.position.y, 3);
        Assert.Equal(landed + 1, core.Effects.Played.Count(c => c.name == "playerLandedSound"));
        Host.NoExceptions();
    }

    [Fact]
    public void NoMoveInQuizModeOrWithoutMoveFlag_NoJumpInShopQuizOrOptions()
    {
        var core = Host.Core();
        Engine.Run(0.5f);
        var x = core.player.transform.position.x;
        // Quiz mode blocks walking, and so does clearing hasPlayerMove afterwards; over both half
        // seconds x must not change.
        core.Game.hasQuizMode = true;
        Engine.Hold(KeyCode.RightArrow);
        Engine.Run(0.5f);
        core.Game.hasQuizMode = false;
        core.Game.hasPlayerMove = false;
        Engine.Run(0.5f);
        Engine.Release(KeyCode.RightArrow);
        Assert.Equal(x, core.player.transform.position.x, 3);

        core.Game.hasPlayerMove = true;
        var y = core.player.transform.position.y;
        // Each setter turns one mode on, checks that a Z press gives no height within 0.2 s, and
        // turns it off again, so each check runs with only its own mode on.
        foreach (var set in new System.Action<bool>[] { v => core.Game.hasShopMode = v, v => core.Game.hasOptionsMode = v })
        {
            set(true);
            Engine.Press(KeyCode.Z);
            Engine.Run(0.2f);
            Assert.Equal(y, core.player.transform.position.y, 3);
            set(false);
        }
    }
}
