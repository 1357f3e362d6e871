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

public class ItemTests
{
    // ---- scene parts a level holds ----

    static Shop MakeShop(Core core, float x, out Button[] items)
    {
        var canvas = core.hud.transform.parent;
        var go = Scenes.Make("Shop");
        go.transform.position = new Vector3(x, 1);
        Scenes.Box(go, 2, 2, true);
        var shop = go.AddComponent<Shop>();
        shop.shopUI = Scenes.UI("ShopUI", canvas, typeof(Image));
        var buttons = items = new Button[8];
        var panels = new List<GameObject>();
        for (int i = 0; i < 8; i++)
        {
            int n = i;
            buttons[i] = Scenes.Button("Item" + i, shop.shopUI.transform, () => shop.SelectItem(n));
            panels.Add(Scenes.UI("Description" + i, shop.shopUI.transform, typeof(Image)));
        }
        Scenes.Button("Buy", shop.shopUI.transform, shop.BuyItem);
        Scenes.Button("CloseShop", shop.shopUI.transform, shop.CloseShop);
        shop.goldMessage = Scenes.UI("GoldMessage", canvas, typeof(Image)).GetComponent<Image>();
        shop.successBuyMessage = Message("SuccessMessage", canvas, out shop.successMessageText);
        shop.healthFullMessage = Message("HealthFullMessage", canvas, out shop.healthFullMessageText);
        shop.haveSuccessBuyMessage = Message("HaveBoughtMessage", canvas, out shop.haveSuccessMessageText);
        Engine.Set(shop, "_shopButtons", buttons);
        Engine.Set(shop, "_descriptionPanels", panels);
        Engine.Set(shop, "_soundManager", core.Sound);
        return shop;
    }

    static Image Message(string name, Transform canvas, out TextMeshProUGUI text)
    {
        var image = Scenes.UI(name, canvas, typeof(Image));
        text = Scenes.Text("Text", image.transform);
        image.SetActive(false);
        return image.GetComponent<Image>();
    }

    static GameObject Coin()
    {
        var coin = Engine.Prefab("Coin");
        coin.tag = "Gold";
        Scenes.Box(coin, 0.5f, 0.5f, true);
        coin.AddComponent<Gold>();
        return coin;
    }

    /// <summary>The level's fruit: tagged Food with a body, so that animals can eat it.</summary>
    static void Edible(Core core)
    {
        foreach (var fruit in core.Fruit.Values)
        {
            fruit.tag = "Food";
            fruit.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        }
    }

    static T Animal<T>(Core core, string name, float a, float b, float speed, float golds) where T : MonoBehaviour
    {
        var go = Scenes.Make(name);
        go.tag = "HewanRubah";
        go.transform.position = new Vector3(a, 0.5f);
        Scenes.Box(go, 1, 1, true);
        Scenes.Make("Sprite", go.transform, typeof(SpriteRenderer), typeof(Animator));
        var animal = go.AddComponent<T>();
        Engine.Set(animal, "speed", speed);
        Engine.Set(animal, "pointA", Scenes.Make(name + "A").transform);
        Engine.Set(animal, "pointB", Scenes.Make(name + "B").transform);
        Engine.Get<Transform>(animal, "pointA").position = new Vector3(a, 0.5f);
        Engine.Get<Transform>(animal, "pointB").position = new Vector3(b, 0.5f);
        Engine.Set(animal, "musicManager", core.Music);
        Engine.Set(animal, "soundManager", core.Sound);
        Engine.Set(animal, "goldPrefab", Coin());
        Engine.Set(animal, "golds", golds);
        return animal;
    }

    static T MakeChest<T>(Core core, float x, int min, int max, GameObject drop = null) where T : Chest
    {
        var go = Scenes.Make(typeof(T).Name);
        go.transform.position = new Vector3(x, 0.5f);
        Scenes.Box(go, 1, 1, false);
        go.AddComponent<Animator>();
        var canvas = Scenes.UI("ChestCanvas", go.transform, typeof(Canvas));
        Scenes.Button("OpenChest", canvas.transform);
        var chest = go.AddComponent<T>();
        Engine.Set(chest, "_minGold", min);
        Engine.Set(chest, "_maxGold", max);
        Engine.Set(chest, "goldPrefab", Coin());
        Engine.Set(chest, "soundManager", core.Sound);
        if (drop != null) Engine.Set(chest, "keyPrefab", drop);
        return chest;
    }

    sealed class Quiz
    {
        public QuizManager Manager;
        public QuizUI UI;
        public QuizData Data;
        public List<Button> Answers = new List<Button>();
        public List<Image> Attempts = new List<Image>();
        public GameObject Start;
    }

    static Quiz MakeQuiz(Core core, int count)
    {
        var clip = AudioClip.Create("Suara", 44100, 1, 44100, false);
        var q = new Quiz { Data = new QuizData { questions = new List<Question>() } };
        for (int i = 0; i < count; i++)
            q.Data.questions.Add(new Question
            {
                questionInfo = "Pertanyaan " + i, questionType = (QuestionType)(i % 4),
                answers = new List<string> { i + "a", i + "b", i + "c", i + "d" }, correctAnswer = i + "c",
                questionImage = new Sprite { name = "Gambar" + i }, questionVideoClip = new VideoClip { name = "Video" + i }, questionAudioClip = clip
            });
        var root = Scenes.UI("Quiz", core.UI.rubahPanelLearning.transform);
        var m = q.Manager = Scenes.Make("QuizManager", root.transform, typeof(QuizManager)).GetComponent<QuizManager>();
        var ui = q.UI = Scenes.Make("QuizUI", root.transform, typeof(QuizUI)).GetComponent<QuizUI>();
        q.Start = Scenes.UI("StartMenuQuiz", root.transform, typeof(Image));
        Engine.Set(ui, "startQuizButton", Scenes.Button("PreTest", q.Start.transform, m.StartQuizPreTest));
        Scenes.Button("PostTest", q.Start.transform, m.StartQuizPostTest);
        var panel = Scenes.UI("QuizPanel", root.transform, typeof(Image));
        foreach (var name in new[] { "headerQuestionTypeText", "questionIndexText", "questionText", "gradeText", "timerText" })
            Engine.Set(ui, name, Scenes.Text(name, panel.transform));
        Engine.Set(ui, "questionImage", Scenes.UI("QuestionImage", panel.transform, typeof(Image)).GetComponent<Image>());
        Engine.Set(ui, "questionVideo", Scenes.Make("QuestionVideo", panel.transform, typeof(VideoPlayer)).GetComponent<VideoPlayer>());
        var audio = Scenes.Make("QuestionAudio", panel.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        audio.clip = clip;
        Engine.Set(ui, "questionAudio", audio);
        for (int i = 0; i < 4; i++) q.Answers.Add(Scenes.Button("Answer" + i, panel.transform));
        for (int i = 0; i < 5; i++) q.Attempts.Add(Scenes.UI("Attempt" + i, panel.transform, typeof(Image)).GetComponent<Image>());
        Engine.Set(ui, "answerButtons", q.Answers);
        Engine.Set(ui, "attemptsImages", q.Attempts);
        Engine.Set(ui, "normalColor", Color.white);
        Engine.Set(ui, "trueColor", new Color(0, 1, 0));
        Engine.Set(ui, "falseColor", Color.red);
        var warning = Scenes.UI("QuizEndWarning", root.transform, typeof(Image));
        Engine.Set(ui, "quizEndWarningText", Scenes.Text("quizEndWarningText", warning.transform));
        Scenes.Button("SeeScore", warning.transform, m.QuizEnd);
        var finish = Scenes.UI("FinishQuiz", root.transform, typeof(Image));
        ui.finalGradeText = Scenes.Text("finalGradeText", finish.transform);
        Engine.Set(ui, "correctlyAnswerText", Scenes.Text("correctlyAnswerText", finish.transform));
        var back = Scenes.Button("QuizBack", finish.transform, () => finish.SetActive(false));
        back.onClick.AddListener(() => q.Start.SetActive(true));
        Engine.Set(ui, "startMenuQuizPanel", q.Start);
        Engine.Set(ui, "quizPanel", panel);
        Engine.Set(ui, "quizEndWarningPanel", warning);
        Engine.Set(ui, "finishQuizPanel", finish);
        Engine.Set(ui, "quizManager", m);
        Engine.Set(m, "quizUI", ui);
        Engine.Set(m, "quizData", q.Data);
        return q;
    }

    // ---- what a player does and sees ----

    static void WalkUntil(KeyCode key, Func<bool> done)
    {
        Engine.Hold(key);
        for (int i = 0; i < 200 && !done(); i++) Engine.Frame();
        Engine.Release(key);
        Assert.True(done());
    }

    static void Until(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds / Engine.FrameTime && !done(); i++) Engine.Frame();
        Assert.True(done());
    }

    /// <summary>Leaves the shop's trigger and walks back in.</summary>
    static void Revisit(Core core, float x)
    {
        core.player.transform.position = new Vector3(x - 10, 1);
        Engine.Frame(2);
        core.player.transform.position = new Vector3(x, 1);
        Engine.Frame(2);
    }

    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    static string Last(AudioSource source) => source.Played.Last().name;

    static int LivesShown(Core core) => core.UI.lives.Count(l => l.enabled);

    static List<Gold> Coins() => Engine.SceneObjects().Where(g => g.name == "Coin(Clone)").Select(g => g.GetComponent<Gold>()).ToList();

    static Button OpenButton(Chest chest) => chest.transform.GetChild(0).GetChild(0).GetComponent<Button>();

    static void NoExceptions() => Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));

    static Question Shown(Quiz q)
        => q.Data.questions.Single(x => x.answers.OrderBy(a => a).SequenceEqual(q.Answers.Select(b => b.name).OrderBy(a => a)));

    static Button Choice(Quiz q, bool right) => q.Answers.First(b => (b.name == Shown(q).correctAnswer) == right);

    static void Reply(Quiz q, bool right)
    {
        Assert.True(Engine.Click(Choice(q, right)));
        Engine.Run(0.52f);
    }

    /// <summary>One round from the start menu to the score; returns the gold it paid.</summary>
    static double Round(Core core, Quiz q, string start, int right, int wrong)
    {
        Assert.True(Engine.Click(start));
        for (int i = 0; i < right; i++) Reply(q, true);
        for (int i = 0; i < wrong; i++) Reply(q, false);
        Engine.Run(1f);
        double before = core.Player.golds;
        Assert.True(Engine.Click("SeeScore"));
        Assert.True(Engine.Click("QuizBack"));
        return core.Player.golds - before;
    }

    static Quiz OpenQuiz(int count, out Core core)
    {
        Quiz q = null;
        core = Host.Core(c => q = MakeQuiz(c, count));
        core.Game.EnterOptionWithQuizMode();
        Engine.Frame(2);
        return q;
    }

    // ---- the jobs ----

    [Fact]
    public void J11_Shop()
    {
        Shop shop = null;
        Button[] items = null;
        var core = Host.Core(c => shop = MakeShop(c, 3, out items));
        Engine.Run(0.3f);
        var anim = core.player.transform.GetChild(0).GetComponent<Animator>();
        core.Player.golds = 6000;
        core.Player.Damage();
        Assert.False(shop.shopUI.activeSelf);

        WalkUntil(KeyCode.RightArrow, () => shop.shopUI.activeSelf);
        Assert.Equal("6,000 G", Text("ShopGold"));
        Assert.Equal("shopOpenSound", Last(core.Effects));
        var y = core.player.transform.position.y;
        Engine.Press(KeyCode.Z);
        Engine.Frame(5);
        Engine.Press(KeyCode.X);
        Engine.Frame();
        Assert.Equal(y, core.player.transform.position.y, 3);
        Assert.DoesNotContain("Attack", anim.Triggers);

        Assert.True(Engine.Click("Item2"));
        Assert.Equal(new Vector2(125, -175), core.UI.selectionImage.rectTransform.anchoredPosition);
        Assert.Equal(new[] { "Description2" }, Enumerable.Range(0, 8).Select(i => GameObject.Find("Description" + i)).Where(g => g != null).Select(g => g.name));
        Assert.Equal("shopSelectItemSound", Last(core.Effects));
        Assert.True(Engine.Click("Buy"));
        Assert.Equal(5, LivesShown(core));
        Assert.Equal("5,900", core.UI.goldCountText.text);
        Assert.Equal("5,900 G", Text("ShopGold"));
        Assert.Equal("You have purchased Healing Potion", shop.successMessageText.text);
        Assert.Equal("shopSuccessBuySound", Last(core.Effects));
        Engine.Run(1.6f);
        Assert.False(shop.successBuyMessage.gameObject.activeSelf);

        Assert.True(Engine.Click("Item4"));
        Assert.True(Engine.Click("Buy"));
        Assert.Equal("1", core.Food.foodSlot[0].countText.text);
        Assert.Equal("5,870", core.UI.goldCountText.text);

        WalkUntil(KeyCode.LeftArrow, () => !shop.shopUI.activeSelf);
        Assert.Equal("shopCloseSound", Last(core.Effects));
        Assert.False(core.Game.hasShopMode);

        core.Player.golds = 20;
        WalkUntil(KeyCode.RightArrow, () => shop.shopUI.activeSelf);
        Assert.True(Engine.Click("Item1"));
        Assert.True(Engine.Click("Buy"));
        Assert.Equal(20, core.Player.golds);
        Assert.Equal("shopFailedBuySound", Last(core.Effects));
        Assert.False(shop.shopUI.activeSelf);
        Engine.Run(1.9f);
        Assert.True(shop.goldMessage.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.False(shop.goldMessage.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void J12_FoodInventory()
    {
        var core = Host.Core(c =>
        {
            foreach (var (name, x) in new[] { (InventoryFood.FoodName.Watermelon, 2f), (InventoryFood.FoodName.Watermelon, 3f), (InventoryFood.FoodName.Strawberry, 4f) })
                Object.Instantiate(c.Fruit[name], new Vector3(x, 0.5f), Quaternion.identity);
        });
        Engine.Run(0.3f);
        var slots = core.Food.foodSlotsBG;
        Engine.Hold(KeyCode.RightArrow);
        Engine.Run(1f);
        Engine.Release(KeyCode.RightArrow);
        Assert.Equal(new[] { "2", "1", "0", "0" }, core.Food.foodSlot.Select(s => s.countText.text));
        Assert.Equal("WatermelonIcon(Clone)", slots[0].transform.GetChild(0).name);
        Assert.Equal("StrawberryIcon(Clone)", slots[1].transform.GetChild(0).name);
        Engine.Run(2f);
        Assert.Empty(Engine.SceneObjects().Where(g => g.name.EndsWith("(Clone)") && g.GetComponent<Food>() != null && g.GetComponent<Button>() == null));

        Assert.True(Engine.Click("DropFood2"));
        Engine.Frame();
        Assert.Equal("0", core.Food.foodSlot[1].countText.text);
        Assert.Equal(0, slots[1].transform.childCount);

        Engine.Press(KeyCode.B);
        Engine.Frame();
        var panel = (RectTransform)slots[0].transform.parent;
        Assert.True(core.Game.hasSetMiddleInventory);
        Assert.Equal(new Vector2(450, 170), panel.sizeDelta);
        Assert.Equal(40f, core.Food.foodSlot[0].countText.fontSize);
        Assert.NotNull(GameObject.Find("CancelSetMiddle"));
        var px = core.player.transform.position.x;
        Assert.True(Engine.Click(slots[0].transform.GetChild(0).GetComponent<Button>()));
        var dropped = Engine.SceneObjects().Single(g => g.name == "Watermelon(Clone)");
        Assert.Equal(px + 2, dropped.transform.position.x, 3);
        Assert.Contains("FoodSpawn", dropped.GetComponent<Animator>().Triggers);
        Assert.Equal("1", core.Food.foodSlot[0].countText.text);

        Assert.True(Engine.Click("CancelSetMiddle"));
        Assert.False(core.Game.hasSetMiddleInventory);
        Assert.Equal(new Vector2(225, 85), panel.sizeDelta);
        Assert.Equal(20f, core.Food.foodSlot[0].countText.fontSize);
        NoExceptions();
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
        var foxSprite = fox.GetComponentInChildren<SpriteRenderer>();
        var tutorialSprite = tutorial.GetComponentInChildren<SpriteRenderer>();
        Engine.Run(1f);
        Assert.InRange(fox.transform.position.x, 6.8f, 7.1f);
        Assert.InRange(tutorial.transform.position.x, -7.2f, -6.9f);
        Assert.False(foxSprite.flipX);
        Engine.Run(1.2f);
        Assert.InRange(fox.transform.position.x, 8.5f, 8.9f);
        Assert.InRange(tutorial.transform.position.x, -5.5f, -5.1f);
        Assert.True(foxSprite.flipX && tutorialSprite.flipX);
        Assert.Contains("HewanIdle", fox.GetComponentInChildren<Animator>().Triggers);

        // the player drops a fruit in front of each animal from the enlarged inventory
        foreach (var (animal, x, eating) in new (MonoBehaviour, float, Func<bool>)[] { (fox, 3, () => fox.isEating), (tutorial, -3.5f, () => tutorial.isEating) })
        {
            core.Food.AddFood(InventoryFood.FoodName.Orange);
            Engine.Frame();
            core.player.transform.position = new Vector3(x, 1);
            Engine.Hold(x < 0 ? KeyCode.LeftArrow : KeyCode.RightArrow);
            Engine.Frame();
            Engine.Release(x < 0 ? KeyCode.LeftArrow : KeyCode.RightArrow);
            Engine.Press(KeyCode.B);
            Engine.Frame();
            Assert.True(Engine.Click(core.Food.foodSlotsBG[0].transform.GetChild(0).GetComponent<Button>()));
            Engine.Press(KeyCode.B);
            var fruit = Engine.SceneObjects().Single(g => g.name == "Orange(Clone)");
            Until(eating, 5f);
            var anim = animal.GetComponentInChildren<Animator>();
            Assert.Contains("HewanEat", anim.Triggers);
            Assert.False(anim.GetBool("IsWalking"));
            var at = animal.transform.position;
            Engine.Run(0.6f);
            Assert.Contains("PickUpByHewan", fruit.GetComponent<Animator>().Triggers);
            Assert.Equal(at, animal.transform.position);
            Assert.Empty(Coins());
            Engine.Run(1.42f);
            Assert.True(fruit == null);
            var coin = Assert.Single(Coins());
            Assert.Equal(at + new Vector3(0, 0.5f), coin.transform.position);
            Assert.Equal(animal == fox ? 15 : 12, coin.golds);
            Assert.True(anim.GetBool("IsWalking"));
            Assert.Equal(animal == fox, core.Game.hasPlayerMove);
            Object.Destroy(coin.gameObject);
            Engine.Frame();
        }
        NoExceptions();
    }

    [Fact]
    public void J14_FoxEncounter()
    {
        foreach (var confirm in new[] { true, false })
        {
            Rubah fox = null;
            var core = Host.Core(c => fox = Animal<Rubah>(c, "Rubah", 3, 7, 1, 10));
            Engine.Run(0.3f);
            Assert.True(core.MusicSource.isPlaying);
            WalkUntil(KeyCode.RightArrow, () => Time.timeScale == 0);
            Assert.False(core.MusicSource.isPlaying);
            Assert.NotNull(GameObject.Find("RubahConfirmLearning"));
            if (!confirm)
            {
                Assert.True(Engine.Click("CancelLearning"));
                Assert.Null(GameObject.Find("RubahLearning"));
                Assert.Equal(1f, Time.timeScale);
                Assert.True(core.MusicSource.isPlaying);
                Assert.True(core.UI.optionQuizDataButton.interactable && core.UI.quizDataRubahButton.interactable);
                core.player.transform.position = new Vector3(-5, 1);
                Engine.Frame(2);
                core.player.transform.position = fox.transform.position + new Vector3(0, 0.5f);
                Engine.Frame(2);
                Assert.Null(GameObject.Find("RubahLearning"));
                Assert.Equal(1f, Time.timeScale);
                continue;
            }
            Assert.True(Engine.Click("ConfirmLearning"));
            Assert.True(core.Game.hasQuizMode);
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(GameObject.Find("RubahConfirmLearning"));
            Assert.NotNull(GameObject.Find("RubahPanelLearning"));
            Assert.Equal(0f, core.Effects.volume);
            Assert.True(core.UI.optionQuizDataButton.interactable && core.UI.quizDataRubahButton.interactable);
            var x = fox.transform.position.x;
            Engine.Run(1f);
            Assert.Equal(x, fox.transform.position.x);

            Assert.True(Engine.Click("FinishLearning"));
            Assert.False(core.Game.hasQuizMode);
            Assert.Null(GameObject.Find("RubahLearning"));
            Assert.Equal(1f, core.Effects.volume);
            Assert.True(core.MusicSource.isPlaying);
            Engine.Run(0.5f);
            Assert.NotEqual(x, fox.transform.position.x);
            NoExceptions();
        }
    }

    [Fact]
    public void J15_Quiz()
    {
        var q = OpenQuiz(4, out var core);
        Assert.False(q.UI.QuizPanel.activeSelf);
        Assert.True(Engine.Click("PreTest"));
        Assert.False(q.Start.activeSelf);
        Assert.Equal("Soal \n1 dari 4", Text("questionIndexText"));
        Assert.Equal("Benar: \n0", Text("gradeText"));
        Assert.Equal(5, q.Attempts.Count(a => a.gameObject.activeSelf));
        Engine.Run(1f);
        Assert.Equal("04:59", Text("timerText"));

        var headers = new[] { "Kuis Trivia", "Kuis Tebak Gambar", "Kuis Tebak Video", "Kuis Tebak Suara" };
        for (int n = 1; n <= 4; n++)
        {
            var shown = Shown(q);
            Assert.Equal(headers[(int)shown.questionType], Text("headerQuestionTypeText"));
            Assert.Equal($"Soal \n{n} dari 4", Text("questionIndexText"));
            Assert.Equal(q.Answers.Select(b => b.name), q.Answers.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            switch (shown.questionType)
            {
                case QuestionType.Text: Assert.Equal(shown.questionInfo, Text("questionText")); break;
                case QuestionType.Image: Assert.Equal(shown.questionImage, GameObject.Find("QuestionImage").GetComponent<Image>().sprite); break;
                case QuestionType.Video: Assert.True(GameObject.Find("QuestionVideo").GetComponent<VideoPlayer>().isPlaying); break;
                case QuestionType.Audio: Assert.Equal(shown.questionAudioClip, GameObject.Find("QuestionAudio").GetComponent<AudioSource>().Played.Last()); break;
            }
            var pick = Choice(q, n > 1);
            Assert.True(Engine.Click(pick));
            Assert.Equal(n > 1 ? new Color(0, 1, 0) : Color.red, pick.GetComponent<Image>().color);
            Assert.True(Engine.Click(Choice(q, true)));
            Assert.Equal($"Benar: \n{n - 1}", Text("gradeText"));
            Engine.Run(0.52f);
        }
        Assert.Equal(4, q.Attempts.Count(a => a.gameObject.activeSelf));
        Assert.False(q.UI.QuizEndWarningPanel.activeSelf);
        Engine.Run(0.5f);
        Assert.Contains("3 pertanyaan dari 4", Text("quizEndWarningText"));

        Assert.True(Engine.Click("SeeScore"));
        Assert.True(q.UI.FinishQuizPanel.activeSelf);
        Assert.Equal(3004500, core.Player.golds);
        Assert.StartsWith("Nilai: 75.0%", q.UI.finalGradeText.text);
        Assert.Contains("4,500 emas", q.UI.finalGradeText.text);
        Assert.EndsWith("3,004,500 emas!", q.UI.finalGradeText.text);
        Assert.Equal("Benar: 3 dari 4", Text("correctlyAnswerText"));
        NoExceptions();
    }

    [Fact]
    public void J16_Chests()
    {
        ChestGoldM01 chest = null;
        ChestGoldM02 five = null;
        ChestKey keyChest = null;
        var core = Host.Core(c =>
        {
            chest = MakeChest<ChestGoldM01>(c, 3, 5, 8);
            five = MakeChest<ChestGoldM02>(c, -20, 5, 8);
            keyChest = MakeChest<ChestKey>(c, 20, 0, 0, Engine.Prefab("ChestKeyDrop"));
        });
        Engine.Run(0.3f);
        var button = OpenButton(chest);
        Assert.False(button.gameObject.activeSelf);
        WalkUntil(KeyCode.RightArrow, () => button.gameObject.activeSelf);
        Engine.Press(KeyCode.F);
        Engine.Frame();
        Assert.Equal("chestButtonSound", Last(core.Effects));
        Assert.False(button.gameObject.activeSelf);
        Assert.Contains("ChestOpen", chest.GetComponent<Animator>().Triggers);
        Engine.AnimationEvent(chest.gameObject, "EventPlayChestSound");
        Assert.Equal("chestOpenSound", Last(core.Effects));
        Engine.Run(0.9f);
        Assert.Empty(Coins());
        Engine.Run(0.1f);
        var coin = Assert.Single(Coins());
        Assert.Equal("chestSpawnGoldSound", Last(core.Effects));
        Assert.Equal(new Vector3(3, 0), coin.transform.position);
        Assert.InRange(coin.golds, 5, 7);
        Engine.Run(1f);
        Assert.True(chest == null);
        var gold = core.Player.golds + coin.golds;
        WalkUntil(KeyCode.RightArrow, () => coin == null);
        Assert.Equal(gold, core.Player.golds);

        core.player.transform.position = new Vector3(-20, 1);
        Engine.Frame(2);
        Assert.True(Engine.Click(OpenButton(five)));
        core.player.transform.position = new Vector3(0, 1);
        Engine.Run(1.52f);
        Assert.Equal(5, Coins().Count(g => g.transform.position.x < -19));
        Assert.Equal(5, core.Effects.Played.Count(c => c.name == "chestSpawnGoldSound") - 1);
        Engine.Run(0.7f);
        Assert.True(five == null);

        core.player.transform.position = new Vector3(20, 1);
        Engine.Frame(2);
        Engine.Press(KeyCode.F);
        Engine.Run(1.52f);
        Assert.Equal("chestSpawnKeySound", Last(core.Effects));
        Assert.Equal(new Vector3(20, 0), GameObject.Find("ChestKeyDrop(Clone)").transform.position);
        NoExceptions();
    }
}
