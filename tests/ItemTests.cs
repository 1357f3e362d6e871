/*
 * Each test builds a level through Host.Core, with helper-built shops, chests, animals or quizzes,
 * then drives it the way a player would. It holds or presses keys, taps buttons by name, and
 * advances time with Engine.Run and Engine.Frame. It then asserts on UI text, the last sound
 * played, positions, animator triggers and the player's gold. The builders fill the components'
 * serialized fields by name through Set, so each name must match a field of the component exactly.
 * The J tests walk one scenario each, and the tests after them probe the rules at their edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Helpers that take a Core are called from Host.Core's add callback, so they add their objects to
/// the Core that Scenes.Core has just built.
/// </summary>
public class ItemTests
{
    // ---- scene parts a level holds ----

    /// <summary>Sets serialized fields by name: Set(obj, "a", 1, "b", 2).</summary>
    static void Set(object obj, params object[] pairs)
    {
        // Reads the arguments two at a time: the even entry is cast to the field name and the odd
        // entry is its value. The arguments must therefore come in name/value pairs.
        for (int i = 0; i < pairs.Length; i += 2) Engine.Set(obj, (string)pairs[i], pairs[i + 1]);
    }

    /// <summary>
    /// Builds a shop at x with a 2 by 2 box and eight item buttons, each with its own description
    /// panel. It also builds Buy and Close buttons and three hidden messages. The out array gives
    /// tests direct access to item buttons that they cannot reach by name once the shop has
    /// disabled them.
    /// </summary>
    static Shop MakeShop(Core core, float x, out Button[] items)
    {
        // The messages and the shop UI go on the HUD's parent canvas, so they sit beside the HUD
        // rather than inside it.
        var canvas = core.hud.transform.parent;
        var go = Scenes.Make("Shop");
        go.transform.position = new Vector3(x, 1);
        Scenes.Box(go, 2, 2, true);
        var shop = go.AddComponent<Shop>();
        // The assignment stores the new object in shop.shopUI and also yields it, so one line both
        // wires the field and gets the parent transform for the buttons.
        var ui = (shop.shopUI = Scenes.UI("ShopUI", canvas, typeof(Image))).transform;
        var buttons = items = new Button[8];
        var panels = new List<GameObject>();
        for (int i = 0; i < 8; i++)
        {
            // A C# for loop shares one variable across all iterations. Without this copy, every
            // button's lambda would see the final value and call SelectItem(8).
            int n = i;
            buttons[i] = Scenes.Button("Item" + i, ui, () => shop.SelectItem(n));
            panels.Add(Scenes.UI("Description" + i, ui, typeof(Image)));
        }
        Scenes.Button("Buy", ui, shop.BuyItem);
        Scenes.Button("CloseShop", ui, shop.CloseShop);
        shop.goldMessage = Scenes.UI("GoldMessage", canvas, typeof(Image)).GetComponent<Image>();
        shop.successBuyMessage = Message("SuccessMessage", canvas, out shop.successMessageText);
        shop.healthFullMessage = Message("HealthFullMessage", canvas, out shop.healthFullMessageText);
        shop.haveSuccessBuyMessage = Message("HaveBoughtMessage", canvas, out shop.haveSuccessMessageText);
        // These fields are private to Shop, so they are set by name. _soundManager is core.Sound,
        // which lets tests read the clips it played from core.Effects.
        Set(shop, "_shopButtons", buttons, "_descriptionPanels", panels, "_soundManager", core.Sound);
        return shop;
    }

    /// <summary>
    /// Builds a named image with a child text, hides it, and hands back both the Image and, through
    /// the out parameter, the text the shop writes into.
    /// </summary>
    static Image Message(string name, Transform canvas, out TextMeshProUGUI text)
    {
        var image = Scenes.UI(name, canvas, typeof(Image));
        text = Scenes.Text("Text", image.transform);
        // GameObject.Find skips inactive objects, so Shown(name) reports false until the shop
        // activates the message.
        image.SetActive(false);
        return image.GetComponent<Image>();
    }

    /// <summary>
    /// Each coin that animals and chests spawn is an instance of this prefab. Instantiate names it
    /// "Coin(Clone)", which is the name Coins() searches for.
    /// </summary>
    static GameObject Coin()
    {
        var coin = Engine.Prefab("Coin");
        coin.tag = "Gold";
        Scenes.Box(coin, 0.5f, 0.5f, true);
        coin.AddComponent<Gold>();
        return coin;
    }

    /// <summary>The level's fruit is tagged Food and has a body, so that animals can eat it.</summary>
    static void Edible(Core core)
    {
        foreach (var fruit in core.Fruit.Values)
        {
            fruit.tag = "Food";
            // A kinematic body lets the fruit take part in collisions while nothing pushes it
            // around.
            fruit.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        }
    }

    /// <summary>
    /// Places an animal at x = a, patrolling between point A at a and point B at b at the given
    /// speed. golds is the value of the coin it drops after eating. The child holding the
    /// SpriteRenderer and Animator is what tests read for flipX, triggers and IsWalking.
    /// </summary>
    static T Animal<T>(Core core, string name, float a, float b, float speed, float golds) where T : MonoBehaviour
    {
        var go = Scenes.Make(name);
        go.tag = "HewanRubah";
        go.transform.position = new Vector3(a, 0.5f);
        Scenes.Box(go, 1, 1, true);
        Scenes.Make("Sprite", go.transform, typeof(SpriteRenderer), typeof(Animator));
        var points = new[] { Scenes.Make(name + "A").transform, Scenes.Make(name + "B").transform };
        points[0].position = new Vector3(a, 0.5f);
        points[1].position = new Vector3(b, 0.5f);
        var animal = go.AddComponent<T>();
        Set(animal, "speed", speed, "pointA", points[0], "pointB", points[1], "musicManager", core.Music,
            "soundManager", core.Sound, "goldPrefab", Coin(), "golds", golds);
        return animal;
    }

    /// <summary>
    /// Builds a chest of type T at x whose gold range is min..max. OpenButton reaches the open
    /// button as child 0 of child 0. That only works because ChestCanvas is the chest's first child
    /// and the button is the canvas's first child.
    /// </summary>
    static T MakeChest<T>(Core core, float x, int min, int max) where T : Chest
    {
        var go = Scenes.Make(typeof(T).Name);
        go.transform.position = new Vector3(x, 0.5f);
        Scenes.Box(go, 1, 1, false);
        go.AddComponent<Animator>();
        Scenes.Button("OpenChest", Scenes.UI("ChestCanvas", go.transform, typeof(Canvas)).transform);
        var chest = go.AddComponent<T>();
        Set(chest, "_minGold", min, "_maxGold", max, "goldPrefab", Coin(), "soundManager", core.Sound);
        return chest;
    }

    /// <summary>
    /// The handles that tests need after building a quiz: its UI, the data they can edit, the
    /// answer and attempt widgets, and the start menu.
    /// </summary>
    sealed class Quiz
    {
        public QuizUI UI;
        /// <summary>
        /// The question list starts empty. MakeQuiz fills it, and J15 later rewrites each
        /// question's type in place.
        /// </summary>
        public QuizData Data = new QuizData { questions = new List<Question>() };
        public List<Button> Answers = new List<Button>();
        public List<Image> Attempts = new List<Image>();
        public GameObject Start;
    }

    /// <summary>The quiz inside the fox's learning panel; questions of the four kinds in turn.</summary>
    static Quiz MakeQuiz(Core core, int count)
    {
        // One second of mono audio: 44100 samples at 44100 Hz. Every question shares this clip.
        var clip = AudioClip.Create("Suara", 44100, 1, 44100, false);
        var q = new Quiz();
        // The type cycles through the four enum values in turn, so with count 4 each kind appears
        // once. The answers carry the question index ("2a".."2d") and the correct one is always
        // the "c" answer. That makes every question's answer set unique, which Asked relies on.
        for (int i = 0; i < count; i++)
            q.Data.questions.Add(new Question
            {
                questionInfo = "Pertanyaan " + i, questionType = (QuestionType)(i % 4), questionAudioClip = clip,
                answers = new List<string> { i + "a", i + "b", i + "c", i + "d" }, correctAnswer = i + "c",
                questionImage = new Sprite { name = "Gambar" + i }, questionVideoClip = new VideoClip { name = "Video" + i }
            });
        // The quiz hangs under the fox's learning panel, so it is only visible while that panel is
        // open.
        var root = Scenes.UI("Quiz", core.UI.rubahPanelLearning.transform).transform;
        var m = Scenes.Make("QuizManager", root, typeof(QuizManager)).GetComponent<QuizManager>();
        var ui = q.UI = Scenes.Make("QuizUI", root, typeof(QuizUI)).GetComponent<QuizUI>();
        q.Start = Scenes.UI("StartMenuQuiz", root, typeof(Image));
        // The PreTest button is also stored as startQuizButton, while PostTest is wired only
        // through its click.
        Set(ui, "startQuizButton", Scenes.Button("PreTest", q.Start.transform, m.StartQuizPreTest));
        Scenes.Button("PostTest", q.Start.transform, m.StartQuizPostTest);
        var panel = Scenes.UI("QuizPanel", root, typeof(Image));
        // Each text object takes the same name as the QuizUI field it fills, so Text(name) reads
        // exactly what the quiz wrote there.
        foreach (var name in new[] { "headerQuestionTypeText", "questionIndexText", "questionText", "gradeText", "timerText" })
            Set(ui, name, Scenes.Text(name, panel.transform));
        var audio = Scenes.Make("QuestionAudio", panel.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        // The buttons start as Answer0..Answer3. Asked matches button names against answer
        // strings, so it only works after the quiz has renamed the buttons; J15 checks that each
        // name equals its label.
        for (int i = 0; i < 4; i++) q.Answers.Add(Scenes.Button("Answer" + i, panel.transform));
        // Five attempt images. Tests count the active ones to see how many wrong answers are still
        // allowed.
        for (int i = 0; i < 5; i++) q.Attempts.Add(Scenes.UI("Attempt" + i, panel.transform, typeof(Image)).GetComponent<Image>());
        var warning = Scenes.UI("QuizEndWarning", root, typeof(Image));
        Scenes.Button("SeeScore", warning.transform, m.QuizEnd);
        var finish = Scenes.UI("FinishQuiz", root, typeof(Image));
        ui.finalGradeText = Scenes.Text("finalGradeText", finish.transform);
        // QuizBack gets two listeners that run in order: the first hides the finish panel and the
        // second reopens the start menu.
        Scenes.Button("QuizBack", finish.transform, () => finish.SetActive(false)).onClick.AddListener(() => q.Start.SetActive(true));
        // trueColor is built as (0, 1, 0) rather than Color.green, and J15 compares the tapped
        // button's colour against that same value.
        Set(ui, "questionAudio", audio, "answerButtons", q.Answers, "attemptsImages", q.Attempts,
            "questionImage", Scenes.UI("QuestionImage", panel.transform, typeof(Image)).GetComponent<Image>(),
            "questionVideo", Scenes.Make("QuestionVideo", panel.transform, typeof(VideoPlayer)).GetComponent<VideoPlayer>(),
            "normalColor", Color.white, "trueColor", new Color(0, 1, 0), "falseColor", Color.red,
            "quizEndWarningText", Scenes.Text("quizEndWarningText", warning.transform),
            "correctlyAnswerText", Scenes.Text("correctlyAnswerText", finish.transform),
            "startMenuQuizPanel", q.Start, "quizPanel", panel, "quizEndWarningPanel", warning, "finishQuizPanel", finish, "quizManager", m);
        // The manager and the UI refer to each other: quizManager is set on the UI above, and
        // quizUI and quizData are set on the manager here.
        Set(m, "quizUI", ui, "quizData", q.Data);
        return q;
    }

    // ---- what a player does and sees ----

    static void Tap(string name) => Assert.True(Engine.Click(name));

    /// <summary>
    /// Fails the test at once if the click did not reach the button, for example when it is hidden
    /// or not interactable.
    /// </summary>
    static void Tap(Button button) => Assert.True(Engine.Click(button));

    /// <summary>
    /// Holds the key for at most 4 seconds of frames, releasing it as soon as done holds, or
    /// failing if done never holds.
    /// </summary>
    static void WalkUntil(KeyCode key, Func<bool> done)
    {
        Engine.Hold(key);
        Until(done, 4);
        Engine.Release(key);
    }

    static void Until(Func<bool> done, float seconds)
    {
        // The frame budget is seconds / Engine.FrameTime. The loop checks done before each frame,
        // so it stops early, and the final assert fails only if the budget ran out first.
        for (int i = 0; i < seconds / Engine.FrameTime && !done(); i++) Engine.Frame();
        Assert.True(done());
    }

    static void MovePlayer(Core core, float x)
    {
        // Moves the player directly instead of walking. Two frames let the scene react to the new
        // position, for example by opening or closing a shop.
        core.player.transform.position = new Vector3(x, 1);
        Engine.Frame(2);
    }

    /// <summary>
    /// True only while an active object has that name, because Find ignores inactive ones.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;

    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Last throws if the source has played nothing yet.
    /// </summary>
    static string Last(AudioSource source) => source.Played.Last().name;

    static List<Gold> Coins() => Engine.SceneObjects().Where(g => g.name == "Coin(Clone)").Select(g => g.GetComponent<Gold>()).ToList();

    /// <summary>
    /// Child 0 is ChestCanvas and its child 0 is the OpenChest button, as MakeChest built them.
    /// </summary>
    static Button OpenButton(Chest chest) => chest.transform.GetChild(0).GetChild(0).GetComponent<Button>();


    /// <summary>
    /// Finds the question on screen by comparing, in sorted order, its answer strings with the
    /// current button names. Single throws if no question or more than one matches.
    /// </summary>
    static Question Asked(Quiz q)
        => q.Data.questions.Single(x => x.answers.OrderBy(a => a).SequenceEqual(q.Answers.Select(b => b.name).OrderBy(a => a)));

    /// <summary>
    /// With right = true this picks the button named after the correct answer. With right = false
    /// it picks the first button with any other name.
    /// </summary>
    static Button Choice(Quiz q, bool right) => q.Answers.First(b => (b.name == Asked(q).correctAnswer) == right);

    static void Reply(Quiz q, bool right)
    {
        Tap(Choice(q, right));
        // Waits 0.52 s after each answer. The tests here count on the next question being on
        // screen by then.
        Engine.Run(0.52f);
    }

    /// <summary>One round from the start menu to the score; returns the gold it paid.</summary>
    static double Round(Core core, Quiz q, string start, int right, int wrong)
    {
        // After the last reply, one second passes so the end warning with SeeScore can appear. The
        // gold is read only after that, so the difference is exactly what SeeScore paid.
        Tap(start);
        for (int i = 0; i < right + wrong; i++) Reply(q, i < right);
        Engine.Run(1f);
        double before = core.Player.golds;
        Tap("SeeScore");
        Tap("QuizBack");
        return core.Player.golds - before;
    }

    /// <summary>Opens the fox's learning panel the way the quiz data menu does.</summary>
    static Quiz OpenQuiz(int count, out Core core)
    {
        Quiz q = null;
        core = Host.Core(c => q = MakeQuiz(c, count));
        // Enters quiz mode through the Game, as the menu does, then runs two frames so the
        // learning panel and its quiz are active before the first tap.
        core.Game.EnterOptionWithQuizMode();
        Engine.Frame(2);
        return q;
    }

    // ---- the jobs ----

    [Fact]
    public void J11_Shop()
    {
        Shop shop = null;
        var core = Host.Core(c => shop = MakeShop(c, 3, out _));
        Engine.Run(0.3f);
        core.Player.golds = 6000;
        // One point of damage leaves room below the health cap, so the potion bought below
        // actually heals.
        core.Player.Damage();
        WalkUntil(KeyCode.RightArrow, () => shop.shopUI.activeSelf);
        Assert.Equal("6,000 G", Text("ShopGold"));
        Assert.Equal("shopOpenSound", Last(core.Effects));
        // While the shop is open, Z and X are pressed. The player's y staying at 1 and the absence
        // of an Attack trigger show that neither key moved or attacked.
        Engine.Press(KeyCode.Z);
        Engine.Frame(5);
        Engine.Press(KeyCode.X);
        Engine.Frame();
        Assert.Equal(1f, core.player.transform.position.y, 3);
        Assert.DoesNotContain("Attack", core.player.GetComponentInChildren<Animator>().Triggers);
        // With no item selected, Buy must neither buy the first item nor close the shop.
        Tap("Buy");                                             // nothing selected: nothing bought
        Assert.False(core.Game.maxHealthSize6);
        Assert.True(shop.shopUI.activeSelf);

        Tap("Item2");
        Assert.Equal(new Vector2(125, -175), core.UI.selectionImage.rectTransform.anchoredPosition);
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, 8).Where(i => Shown("Description" + i)));
        Assert.Equal("shopSelectItemSound", Last(core.Effects));
        Tap("Buy");
        // The potion costs 100, so 6000 becomes 5,900, shown with a separator both in the HUD and
        // in the shop. The life lost earlier is restored.
        Assert.Equal(5, core.UI.lives.Count(l => l.enabled));
        Assert.Equal("5,900", core.UI.goldCountText.text);
        Assert.Equal("5,900 G", Text("ShopGold"));
        Assert.Equal("You have purchased Healing Potion", shop.successMessageText.text);
        Assert.Equal("shopSuccessBuySound", Last(core.Effects));
        // The success message is gone 1.6 s after the purchase.
        Engine.Run(1.6f);
        Assert.False(Shown("SuccessMessage"));

        // Walking left out of the shop closes it, plays the close sound and clears hasShopMode.
        WalkUntil(KeyCode.LeftArrow, () => !shop.shopUI.activeSelf);
        Assert.Equal("shopCloseSound", Last(core.Effects));
        Assert.False(core.Game.hasShopMode);
        // With 20 gold, item 1 (priced at 1000 in the rule test below) fails: no gold is taken,
        // the shop closes, and GoldMessage is still shown at 1.9 s but hidden at 2.1 s.
        core.Player.golds = 20;
        WalkUntil(KeyCode.RightArrow, () => shop.shopUI.activeSelf);
        Tap("Item1");
        Tap("Buy");
        Assert.Equal(20, core.Player.golds);
        Assert.Equal("shopFailedBuySound", Last(core.Effects));
        Assert.False(shop.shopUI.activeSelf);
        Engine.Run(1.9f);
        Assert.True(Shown("GoldMessage"));
        Engine.Run(0.2f);
        Assert.False(Shown("GoldMessage"));
        Host.NoExceptions();
    }

    [Fact]
    public void J12_FoodInventory()
    {
        var core = Host.Core(c =>
        {
            // Two watermelons at x 2 and 3 and a strawberry at x 4, all in the player's path to
            // the right.
            foreach (var (name, x) in new[] { ("Watermelon", 2f), ("Watermelon", 3f), ("Strawberry", 4f) })
                Object.Instantiate(c.Fruit[Enum.Parse<InventoryFood.FoodName>(name)], new Vector3(x, 0.5f), Quaternion.identity);
        });
        var food = core.Food;
        var slots = food.foodSlotsBG;
        Engine.Run(0.3f);
        Engine.Hold(KeyCode.RightArrow);
        Engine.Run(1f);
        Engine.Release(KeyCode.RightArrow);
        // One second of walking collects all three. Same kinds stack, so the watermelons share
        // slot 0 with count 2 and the strawberry takes slot 1.
        Assert.Equal(new[] { "2", "1", "0", "0" }, food.foodSlot.Select(s => s.countText.text));
        Assert.Equal("WatermelonIcon(Clone)", slots[0].transform.GetChild(0).name);
        // Two more seconds later, no collected fruit is left in the scene.
        Engine.Run(2f);
        Assert.False(Shown("Watermelon(Clone)") || Shown("Strawberry(Clone)"));

        // The DropFood buttons are numbered from 1, so DropFood2 empties slot index 1 and removes
        // its icon.
        Tap("DropFood2");
        Engine.Frame();
        Assert.Equal("0", food.foodSlot[1].countText.text);
        Assert.Equal(0, slots[1].transform.childCount);

        // B switches to the middle layout, where tapping an icon drops that food.
        Engine.Press(KeyCode.B);
        Engine.Frame();
        Assert.True(core.Game.hasSetMiddleInventory);
        var x = core.player.transform.position.x;
        Tap(slots[0].transform.GetChild(0).GetComponent<Button>());
        var dropped = GameObject.Find("Watermelon(Clone)");
        // The watermelon drops 2 units right of the player at height 1 and plays FoodSpawn, and
        // its count falls from 2 to 1.
        Assert.Equal(new Vector3(x + 2, 1), dropped.transform.position);
        Assert.Contains("FoodSpawn", dropped.GetComponent<Animator>().Triggers);
        Assert.Equal("1", food.foodSlot[0].countText.text);
        Tap("CancelSetMiddle");
        Assert.False(core.Game.hasSetMiddleInventory);
        Host.NoExceptions();
    }

    [Fact]
    public void J13_Animals()
    {
        Rubah fox = null;
        RubahTutorial tutorial = null;
        var core = Host.Core(c =>
        {
            Edible(c);
            fox = Animal<Rubah>(c, "Rubah", 5, 9, 2, 15);
            tutorial = Animal<RubahTutorial>(c, "RubahTutorial", -9, -5, 2, 12);
        });
        Engine.Run(1f);
        // Each animal walks from point A toward B at speed 2, so after 1 s it has moved about 2: 5
        // to about 7, and -9 to about -7. The ranges allow a small start delay.
        Assert.InRange(fox.transform.position.x, 6.8f, 7.1f);
        Assert.InRange(tutorial.transform.position.x, -7.2f, -6.9f);
        Engine.Run(1.2f);
        // At 2.2 s the fox has reached 9 (at 2.0 s) and walked 0.4 back, to about 8.6. The
        // tutorial animal is likewise at about -5.4. Both sprites now have flipX set.
        Assert.InRange(fox.transform.position.x, 8.5f, 8.9f);
        Assert.InRange(tutorial.transform.position.x, -5.5f, -5.1f);
        Assert.True(fox.GetComponentInChildren<SpriteRenderer>().flipX && tutorial.GetComponentInChildren<SpriteRenderer>().flipX);

        // Each animal in turn gets an orange placed on its way back, at x 7 or -7.
        foreach (var (animal, fruitX, eating) in new (MonoBehaviour, float, Func<bool>)[] { (fox, 7, () => fox.isEating), (tutorial, -7, () => tutorial.isEating) })
        {
            var fruit = Object.Instantiate(core.Fruit[InventoryFood.FoodName.Orange], new Vector3(fruitX, 0.5f), Quaternion.identity);
            Until(eating, 4f);
            var anim = animal.GetComponentInChildren<Animator>();
            Assert.Contains("HewanEat", anim.Triggers);
            Assert.False(anim.GetBool("IsWalking"));
            var at = animal.transform.position;
            // 0.6 s after eating starts, the fruit shows PickUpByHewan while the animal stays
            // still.
            Engine.Run(0.6f);
            Assert.Contains("PickUpByHewan", fruit.GetComponent<Animator>().Triggers);
            Assert.Equal(at, animal.transform.position);
            // About 2 s after eating starts, the fruit is gone and one coin lies 0.5 above the
            // animal, worth 15 or 12 as set in Animal. The animal walks again, and only the fox
            // sets hasPlayerMove.
            Engine.Run(1.42f);
            Assert.True(fruit == null);
            var coin = Assert.Single(Coins());
            Assert.Equal(at + new Vector3(0, 0.5f), coin.transform.position);
            Assert.Equal(animal == fox ? 15 : 12, coin.golds);
            Assert.True(anim.GetBool("IsWalking"));
            Assert.Equal(animal == fox, core.Game.hasPlayerMove);
            // Destroying the coin keeps Assert.Single true for the next animal.
            Object.Destroy(coin.gameObject);
            Engine.Frame();
        }
        Host.NoExceptions();
    }

    [Fact]
    public void J14_FoxEncounter()
    {
        // Each pass builds a fresh scene, because Host.Load resets the engine, so the cancel run
        // does not inherit the confirmed one.
        foreach (var confirm in new[] { true, false })
        {
            Rubah fox = null;
            var core = Host.Core(c => fox = Animal<Rubah>(c, "Rubah", 3, 7, 1, 10));
            Engine.Run(0.3f);
            Assert.True(core.MusicSource.isPlaying);
            // Reaching the fox stops time (timeScale 0) and the music, and shows the confirm
            // dialog.
            WalkUntil(KeyCode.RightArrow, () => Time.timeScale == 0);
            Assert.False(core.MusicSource.isPlaying);
            Assert.True(Shown("RubahConfirmLearning"));
            Tap(confirm ? "ConfirmLearning" : "CancelLearning");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Shown("RubahConfirmLearning"));
            Assert.True(core.UI.optionQuizDataButton.interactable && core.UI.quizDataRubahButton.interactable);
            if (!confirm)
            {
                Assert.False(Shown("RubahLearning"));
                Assert.True(core.MusicSource.isPlaying);
                // Walking away and back after a cancel must not reopen the learning panel or stop
                // time again.
                MovePlayer(core, -5);
                MovePlayer(core, fox.transform.position.x);
                Assert.False(Shown("RubahLearning"));
                Assert.Equal(1f, Time.timeScale);
                continue;
            }
            Assert.True(core.Game.hasQuizMode);
            Assert.True(Shown("RubahPanelLearning"));
            // While learning, the effects volume is 0 and the fox stays where it was for a full
            // second.
            Assert.Equal(0f, core.Effects.volume);
            var x = fox.transform.position.x;
            Engine.Run(1f);
            Assert.Equal(x, fox.transform.position.x);

            // Finishing restores the effects volume and the music, and 0.5 s later the fox has
            // moved again.
            Tap("FinishLearning");
            Assert.False(core.Game.hasQuizMode);
            Assert.False(Shown("RubahLearning"));
            Assert.Equal(1f, core.Effects.volume);
            Assert.True(core.MusicSource.isPlaying);
            Engine.Run(0.5f);
            Assert.NotEqual(x, fox.transform.position.x);
            Host.NoExceptions();
        }
    }

    [Fact]
    public void J15_Quiz()
    {
        var q = OpenQuiz(4, out var core);
        Assert.False(q.UI.QuizPanel.activeSelf);
        Tap("PreTest");
        Assert.False(q.Start.activeSelf);
        Assert.Equal("Benar: \n0", Text("gradeText"));
        Assert.Equal(5, q.Attempts.Count(a => a.gameObject.activeSelf));
        Engine.Run(1.1f);
        // The timer counts down from 5:00. After 1.1 s, 298.9 s remain, shown as "04:58".
        Assert.Equal("04:58", Text("timerText"));

        var headers = new[] { "Kuis Trivia", "Kuis Tebak Gambar", "Kuis Tebak Video", "Kuis Tebak Suara" };
        for (int n = 1; n <= 4; n++)
        {
            var asked = Asked(q);
            Assert.Equal(headers[(int)asked.questionType], Text("headerQuestionTypeText"));
            Assert.Equal($"Soal \n{n} dari 4", Text("questionIndexText"));
            Assert.Equal(q.Answers.Select(b => b.name), q.Answers.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            switch (asked.questionType)
            {
                case QuestionType.Text: Assert.Equal(asked.questionInfo, Text("questionText")); break;
                case QuestionType.Image: Assert.Equal(asked.questionImage, GameObject.Find("QuestionImage").GetComponent<Image>().sprite); break;
                case QuestionType.Video: Assert.True(GameObject.Find("QuestionVideo").GetComponent<VideoPlayer>().isPlaying); break;
                case QuestionType.Audio: Assert.Equal(asked.questionAudioClip, GameObject.Find("QuestionAudio").GetComponent<AudioSource>().Played.Last()); break;
            }
            // Only the first question is answered wrong. The second tap with the right answer then
            // checks that a question already answered scores no more: after question n the grade
            // is n - 1.
            var pick = Choice(q, n > 1);
            Tap(pick);
            Assert.Equal(n > 1 ? new Color(0, 1, 0) : Color.red, pick.GetComponent<Image>().color);
            Tap(Choice(q, true));
            Assert.Equal($"Benar: \n{n - 1}", Text("gradeText"));
            Engine.Run(0.52f);
        }
        // The one wrong answer used one of the five attempts, and the end warning stays hidden
        // until 0.5 s later.
        Assert.Equal(4, q.Attempts.Count(a => a.gameObject.activeSelf));
        Assert.False(q.UI.QuizEndWarningPanel.activeSelf);
        Engine.Run(0.5f);
        Assert.Contains("3 pertanyaan dari 4", Text("quizEndWarningText"));

        Tap("SeeScore");
        Assert.True(q.UI.FinishQuizPanel.activeSelf);
        // The gold must come to 3,004,500 after this 75% pre-test. In the band test, 70% pays 4500
        // and 80% pays 6000.
        Assert.Equal(3004500, core.Player.golds);
        Assert.StartsWith("Nilai: 75.0%", q.UI.finalGradeText.text);
        Assert.EndsWith("3,004,500 emas!", q.UI.finalGradeText.text);
        Assert.Equal("Benar: 3 dari 4", Text("correctlyAnswerText"));

        // audio questions in a row: one loop repeats the clip every 1.5 s (1 s + 0.5), until the round ends
        Tap("QuizBack");
        // Setting every question to Audio makes consecutive questions audio ones without
        // rebuilding the quiz.
        q.Data.questions.ForEach(x => x.questionType = QuestionType.Audio);
        var played = Engine.Get<AudioSource>(q.UI, "questionAudio").Played;
        Tap("PostTest");
        Reply(q, true);
        int count = played.Count;
        Engine.Run(1.5f);
        // Exactly one more play of the clip in 1.5 s.
        Assert.Equal(count + 1, played.Count);
        for (int i = 0; i < 3; i++) Reply(q, true);
        count = played.Count;
        Engine.Run(5f);
        // Once the remaining three answers end the round, five seconds pass with no more plays.
        Assert.Equal(count, played.Count);
        Host.NoExceptions();
    }

    [Fact]
    public void J16_Chests()
    {
        ChestGoldM01 chest = null;
        ChestGoldM02 five = null;
        var core = Host.Core(c =>
        {
            chest = MakeChest<ChestGoldM01>(c, 3, 5, 8);
            five = MakeChest<ChestGoldM02>(c, -20, 5, 8);
            // The key chest has a zero gold range and drops its keyPrefab instead.
            Engine.Set(MakeChest<ChestKey>(c, 20, 0, 0), "keyPrefab", Engine.Prefab("ChestKeyDrop"));
        });
        Engine.Run(0.3f);
        // The open button stays hidden until the player stands by the chest.
        var button = OpenButton(chest).gameObject;
        Assert.False(button.activeSelf);
        WalkUntil(KeyCode.RightArrow, () => button.activeSelf);
        Engine.Press(KeyCode.F);
        Engine.Frame();
        Assert.Equal("chestButtonSound", Last(core.Effects));
        Assert.False(button.activeSelf);
        Assert.Contains("ChestOpen", chest.GetComponent<Animator>().Triggers);
        // The chest sound comes from an animation event, which the test fires by hand right after
        // the ChestOpen trigger.
        Engine.AnimationEvent(chest.gameObject, "EventPlayChestSound");
        Assert.Equal("chestOpenSound", Last(core.Effects));
        // The coin appears between 0.9 and 1.0 s after opening, at the chest's position with y 0.
        // Its value is at least min and below max, so 5 to 7 here.
        Engine.Run(0.9f);
        Assert.Empty(Coins());
        Engine.Run(0.1f);
        var coin = Assert.Single(Coins());
        Assert.Equal("chestSpawnGoldSound", Last(core.Effects));
        Assert.Equal(new Vector3(3, 0), coin.transform.position);
        Assert.InRange(coin.golds, 5, 7);
        // One second after the coin appears, the chest object is destroyed.
        Engine.Run(1f);
        Assert.True(chest == null);
        // Walking onto the coin must add exactly its value to the player's gold.
        var gold = core.Player.golds + coin.golds;
        WalkUntil(KeyCode.RightArrow, () => coin == null);
        Assert.Equal(gold, core.Player.golds);

        // The second chest is opened by clicking its button rather than pressing F. Within 1.5 s
        // it drops five coins near x -20, and it is gone by 2.2 s.
        MovePlayer(core, -20);
        Tap(OpenButton(five));
        MovePlayer(core, 0);
        Engine.Run(1.5f);
        Assert.Equal(5, Coins().Count(g => g.transform.position.x < -19));
        Engine.Run(0.7f);
        Assert.True(five == null);

        // The key chest drops its key at its own position after about 1.5 s, with its own sound.
        MovePlayer(core, 20);
        Engine.Press(KeyCode.F);
        Engine.Run(1.52f);
        Assert.Equal("chestSpawnKeySound", Last(core.Effects));
        Assert.Equal(new Vector3(20, 0), GameObject.Find("ChestKeyDrop(Clone)").transform.position);
        Host.NoExceptions();
    }

    // ---- the rules these jobs rest on ----

    [Fact]
    public void ShopItems_EachBranchChargesOnlyWhatItGives()
    {
        Shop shop = null;
        Button[] items = null;
        var core = Host.Core(c => shop = MakeShop(c, 3, out items));
        Engine.Run(0.3f);
        var game = core.Game;
        var player = core.Player;
        // Sets the gold, leaves and re-enters the shop so it reopens, selects the item (item -1
        // taps none), presses Buy and returns the gold spent.
        double Buy(int item, double golds)
        {
            player.golds = golds;
            MovePlayer(core, -10);
            MovePlayer(core, 3);
            if (item >= 0) Tap(items[item]);
            Tap("Buy");
            return golds - player.golds;
        }

        // one-time items: too little, the exact price, then "already purchased" at no cost
        Assert.Equal(0, Buy(0, 4999));
        Assert.Equal(5000, Buy(0, 5000));
        Assert.True(game.maxHealthSize6);
        Assert.False(items[0].interactable);
        // Without a new tap, item 0 is still the selection, so Buy reports it as already purchased
        // and takes nothing.
        Assert.Equal(0, Buy(-1, 9000));
        Assert.Equal("You have already\npurchased\nElixir of Vitality", shop.haveSuccessMessageText.text);
        Assert.Equal(0, Buy(3, 999999));
        Assert.Equal(1000000, Buy(3, 1000000));
        Assert.True(game.hasHavingUnknownFragment);
        Assert.False(items[3].interactable);
        Assert.Equal(0, Buy(-1, 2000000));

        // healing potion: one life while below the unlocked cap (now 6), else "Health is full!"
        Assert.Equal(0, Buy(2, 99));
        // Health was at the old cap of 5, so one potion lifts it to the new cap of 6. A second
        // potion costs nothing and shows "Health is full!".
        Assert.Equal(100, Buy(2, 100));
        Assert.Equal(6, player.Health);
        Engine.Run(1.6f);
        Assert.Equal(0, Buy(2, 100));
        Assert.Equal("Health is full!", shop.healthFullMessageText.text);

        // revitalizing elixir: refills to the highest unlocked cap, nothing when full
        Assert.Equal(0, Buy(1, 1000));
        // Three hits take health from 6 to 3, and the elixir refills it to 6 for 1000. After four
        // more hits, turning on maxHealthSize8 makes the next refill reach 8.
        for (int i = 0; i < 3; i++) player.Damage();
        Assert.Equal(0, Buy(1, 999));
        Assert.Equal(1000, Buy(1, 1000));
        Assert.Equal(6, player.Health);
        for (int i = 0; i < 4; i++) player.Damage();
        game.maxHealthSize8 = true;
        Assert.Equal(1000, Buy(1, 1000));
        Assert.Equal(8, player.Health);

        // fruit: each kind into the inventory at its price
        var fruit = new[] { (4, 30, InventoryFood.FoodName.Orange), (5, 50, InventoryFood.FoodName.Watermelon), (6, 25, InventoryFood.FoodName.Strawberry), (7, 25, InventoryFood.FoodName.Blueberry) };
        // For each fruit, one gold short costs nothing and the exact price buys it. Each kind
        // takes the next slot in buying order, with a count of 1.
        foreach (var (item, price, _) in fruit)
        {
            Assert.Equal(0, Buy(item, price - 1));
            Assert.Equal(price, Buy(item, price));
        }
        Assert.Equal(fruit.Select(f => f.Item3), core.Food.foodSlot.Select(s => s.foodPrefab.GetComponent<Food>().foodName));
        Assert.All(core.Food.foodSlot, s => Assert.Equal(1, s.itemCount));
        Host.NoExceptions();
    }

    [Fact]
    public void FoodInventory_StacksByKindIntoTheFirstFreeOfFourSlots()
    {
        var core = Host.Core();
        Engine.Run(0.1f);
        var food = core.Food;
        void Add(params string[] names)
        {
            foreach (var name in names) food.AddFood(Enum.Parse<InventoryFood.FoodName>(name));
            Engine.Frame();
        }
        string[] Counts() => food.foodSlot.Select(s => s.countText.text).ToArray();
        // Kinds take slots in the order they first arrive: orange, blueberry, watermelon,
        // strawberry. Repeats stack, giving counts 3, 2, 1, 1.
        Add("Orange", "Orange", "Blueberry", "Watermelon", "Strawberry", "Blueberry", "Orange");
        Assert.Equal(new[] { "3", "2", "1", "1" }, Counts());
        Assert.All(food.foodSlotsBG, slot => Assert.Equal(1, slot.transform.childCount));

        // Slot 1 drops three times, emptying the oranges. Slot 3 drops twice: the first drop
        // empties the watermelon and the second finds the slot empty. Empty slots lose their
        // icons.
        foreach (var slot in new[] { 1, 1, 1, 3, 3 }) Tap("DropFood" + slot);
        Engine.Frame();
        Assert.Equal(new[] { "0", "2", "0", "1" }, Counts());
        Assert.Equal(new[] { 0, 1, 0, 1 }, food.foodSlotsBG.Select(s => s.transform.childCount));

        // A new kind takes the first free slot. Watermelon now goes to slot 0, blueberry stacks to
        // 3 and orange takes slot 2. A kind does not return to its old slot.
        Add("Watermelon", "Blueberry", "Orange");
        Assert.Equal(new[] { "1", "3", "1", "1" }, Counts());
        Assert.Equal("WatermelonIcon(Clone)", food.foodSlotsBG[0].transform.GetChild(0).name);
        Assert.Equal("OrangeIcon(Clone)", food.foodSlotsBG[2].transform.GetChild(0).name);
        Tap("DropFood1");
        Assert.Equal(new[] { "0", "3", "1", "1" }, Counts());
        Host.NoExceptions();
    }

    [Fact]
    public void FoodInventory_LayoutTogglesBothWays()
    {
        var core = Host.Core();
        Engine.Run(0.1f);
        var food = core.Food;
        food.AddFood(InventoryFood.FoodName.Strawberry);
        Engine.Frame();
        var panel = (RectTransform)food.foodSlotsBG[0].transform.parent;
        var containers = new[] { food.containerText01, food.containerText02, food.containerText03, food.containerText04 };
        void Check(bool middle)
        {
            // Every size and position in the middle layout is exactly double the bottom one. For
            // example, slot 3 sits at x -82.5 + 165 = 82.5, or 165 in the middle.
            float k = middle ? 2 : 1;
            Assert.Equal(middle, food.isSetMiddle && core.Game.hasSetMiddleInventory);
            Assert.Equal(middle ? new Vector2(0.5f, 0.5f) : new Vector2(0.5f, 0), panel.anchorMin);
            Assert.Equal(middle ? Vector2.zero : new Vector2(0, 92.5f), panel.anchoredPosition);
            Assert.Equal(new Vector2(225, 85) * k, panel.sizeDelta);
            for (int i = 0; i < 4; i++)
            {
                var slot = (RectTransform)food.foodSlotsBG[i].transform;
                Assert.Equal(new Vector2(-82.5f + 55 * i, 12.5f) * k, slot.anchoredPosition);
                Assert.Equal(new Vector2(50, 50) * k, slot.sizeDelta);
                Assert.Equal(new Vector2(-82.5f + 55 * i, -27.5f) * k, containers[i].anchoredPosition);
                Assert.Equal(new Vector2(50, 20) * k, containers[i].sizeDelta);
                Assert.Equal(new Vector2(0.75f, -0.75f) * k, slot.GetComponent<Outline>().effectDistance);
                Assert.Equal(20 * k, food.foodSlot[i].countText.fontSize);
            }
            Assert.Equal(middle, Shown("CancelSetMiddle"));
            Assert.Equal(!middle, Shown("SetMiddle"));
        }
        // Two rounds check that both B and the buttons switch the layout either way, and that a
        // second round starts from the restored state.
        for (int round = 0; round < 2; round++)
        {
            Engine.Press(KeyCode.B);
            Engine.Frame();
            Check(true);
            Tap("CancelSetMiddle");
            Check(false);
            Tap("SetMiddle");
            Check(true);
            Engine.Press(KeyCode.B);
            Engine.Frame();
            Check(false);
        }
        // In the bottom layout, tapping an icon drops nothing: the count stays 1 and no strawberry
        // is spawned.
        Tap(food.foodSlotsBG[0].transform.GetChild(0).GetComponent<Button>());
        Assert.Equal("1", food.foodSlot[0].countText.text);
        Assert.False(Shown("Strawberry(Clone)"));
        Host.NoExceptions();
    }

    [Fact]
    public void Quiz_NoQuestionRepeatsInARound()
    {
        var q = OpenQuiz(8, out var core);
        foreach (var start in new[] { "PreTest", "PostTest" })
        {
            Tap(start);
            var asked = new List<Question>();
            for (int n = 1; n <= 8; n++)
            {
                Assert.Equal($"Soal \n{n} dari 8", Text("questionIndexText"));
                asked.Add(Asked(q));
                // Questions 3 and 6 are answered wrong, so 6 of 8 are right, and across both start
                // buttons all eight questions are asked once each.
                Reply(q, n % 3 != 0);
            }
            Assert.Equal(8, asked.Distinct().Count());
            Engine.Run(1f);
            Tap("SeeScore");
            Assert.Equal("Benar: 6 dari 8", Text("correctlyAnswerText"));
            Tap("QuizBack");
        }
        Host.NoExceptions();
    }

    [Fact]
    public void Quiz_RoundEndsOnNoAttemptsEmptyPoolOrTimeOut()
    {
        var q = OpenQuiz(8, out var core);
        var warning = q.UI.QuizEndWarningPanel;

        // no attempts left: the fifth wrong answer ends it, later clicks do nothing
        Tap("PreTest");
        // One right answer then four wrong ones leave one attempt, and the extra wrong tap uses
        // the fifth, which ends the round.
        for (int i = 0; i < 5; i++) Reply(q, i == 0);
        Tap(Choice(q, false));
        Assert.DoesNotContain(q.Attempts, a => a.gameObject.activeSelf);
        Engine.Run(0.9f);
        Assert.False(warning.activeSelf);
        // 0.9 s later the sixth question is still on screen, yet a right tap neither scores nor
        // colours the button. The warning appears about 1 s after the last wrong answer, with one
        // right.
        Assert.Equal("Soal \n6 dari 8", Text("questionIndexText"));
        var pick = Choice(q, true);
        Tap(pick);
        Assert.Equal(Color.white, pick.GetComponent<Image>().color);
        Engine.Run(0.12f);
        Assert.True(warning.activeSelf);
        Assert.Contains("berhasil jawab 1 pertanyaan dari 8", Text("quizEndWarningText"));
        Tap("SeeScore");
        Tap("QuizBack");

        // the pool runs empty
        Tap("PreTest");
        // Four right of the first seven plus a right eighth make 5. The warning comes between 0.98
        // and 1.02 s after the pool runs out.
        for (int i = 0; i < 7; i++) Reply(q, i < 4);
        Tap(Choice(q, true));
        Engine.Run(0.98f);
        Assert.False(warning.activeSelf);
        Engine.Run(0.04f);
        Assert.True(warning.activeSelf);
        Assert.Contains("5 pertanyaan dari 8", Text("quizEndWarningText"));
        Tap("SeeScore");
        Tap("QuizBack");

        // time out after 5:00, the warning a second later; answers count until then
        Tap("PreTest");
        // After 299.5 s the timer reads 00:00. An answer given now still counts, and the warning
        // appears between 300.9 and 301.1 s.
        Engine.Run(299.5f);
        Assert.Equal("00:00", Text("timerText"));
        Reply(q, true);
        Engine.Run(0.9f);
        Assert.False(warning.activeSelf);
        Engine.Run(0.2f);
        Assert.True(warning.activeSelf);
        Assert.Contains("1 pertanyaan dari 8", Text("quizEndWarningText"));
        // After the warning, a further right tap leaves the grade at 1.
        Tap(Choice(q, true));
        Assert.Equal("Benar: \n1", Text("gradeText"));
        Host.NoExceptions();
    }

    [Fact]
    public void Quiz_RewardBandsAtTheirEdges_PostTestDouble()
    {
        var q = OpenQuiz(10, out var core);
        // With 10 questions the grade is right × 10 percent. Wrong answers are capped at five, so
        // rounds with few right answers end when the attempts run out. Pre-test pays 1500 up to
        // 50%, then 3000, 4500, 6000, and 7500 from 90%. Post-test pays double, formatted as
        // "#,##0".
        foreach (var (right, pay) in new[] { (0, 1500), (5, 1500), (6, 3000), (7, 4500), (8, 6000), (9, 7500), (10, 7500) })
        {
            Assert.Equal(pay, Round(core, q, "PreTest", right, Math.Min(5, 10 - right)));
            Assert.StartsWith($"Nilai: {right * 10}.0%", q.UI.finalGradeText.text);
            Assert.Equal(2 * pay, Round(core, q, "PostTest", right, Math.Min(5, 10 - right)));
            Assert.Contains($"kamu mendapatkan {2 * pay:#,##0} emas!", q.UI.finalGradeText.text);
            Assert.Equal($"Benar: {right} dari 10", q.UI.CorrectlyAnswerText.text);
        }
        Host.NoExceptions();
    }

    [Fact]
    public void Chests_DropGoldFromMinToMaxMinusOne()
    {
        var chests = new List<Chest>();
        var core = Host.Core(c =>
        {
            for (int i = 0; i < 10; i++)
            {
                // Ten chests of each kind, 3 units apart on either side of the player's start.
                chests.Add(MakeChest<ChestGoldM01>(c, 10 + 3 * i, 5, 8));
                chests.Add(MakeChest<ChestGoldM02>(c, -10 - 3 * i, 5, 8));
            }
        });
        Engine.Run(0.1f);
        foreach (var chest in chests)
        {
            // The player is moved beside each chest before its button is tapped, since the button
            // is shown only near the chest.
            MovePlayer(core, chest.transform.position.x);
            Tap(OpenButton(chest));
        }
        MovePlayer(core, 0);
        Engine.Run(1.6f);
        var golds = Coins().Select(g => g.golds).ToList();
        // Ten single-coin chests and ten five-coin chests give 10 + 50 = 60 coins. With min 5 and
        // max 8, every value from 5 to 7 appears, and 8 never does.
        Assert.Equal(60, golds.Count);
        Assert.Equal(new double[] { 5, 6, 7 }, golds.Distinct().OrderBy(g => g));
        Engine.Run(0.7f);
        Assert.All(chests, c => Assert.True(c == null));
        Host.NoExceptions();
    }
}
