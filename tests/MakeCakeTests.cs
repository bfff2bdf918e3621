/*
 * Checks the MakeCake level: the colour palette that dyes a cake, fruit and cream decorations,
 * toppings, the painted card, saving the result, completion, and the shop for a locked level or
 * style. The constructor marks map level 2 reached, registers the scene and four popup builders,
 * then loads the scene and runs 11 s. Each test therefore starts with the intro over and the
 * BuildScene fields set. Tools 1 to 5 act when dragged onto a cake; Open, Palette, Pour and
 * Decorate chain those drags with the waits each popup needs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;
using static UnityEngine.Object;
using Hover = UnityEngine.Events.UnityAction<CollisionTriggerTool>;
using Trigger = CollisionTriggerTool;

public class MakeCakeTests : GameTest
{
    MakeCakePageManager page;
    MakeCakeGameController game;
    MakeCakeUIController ui;
    /// <summary>
    /// Indexed by tool number 1 to 5; slot 0 stays empty.
    /// </summary>
    Trigger[] tools = new Trigger[6];
    List<Collider2D> cakes = new List<Collider2D>();

    public MakeCakeTests()
    {
        BaseLoader.loadedSprite.Clear();
        // Map level 2 makes the level reachable; the locked-level test lowers it to 1 and loads
        // the scene again.
        UnlockManager.instance.SetMapLevel(2);
        RegisterScene("MakeCake", BuildScene);
        Popup<ColorPaletterPopup>("ColorPalletPopup", BuildPalette);
        Popup<SelectFruitPopup>("SelectFruitPopup", p => BuildFruit(p, p.OnFruitHover));
        Popup<SelectBufferPopup>("SelectBufferPopup", p => BuildFruit(p, p.OnBufferHover));
        Popup<CardPaintPopup>("CardPaintPopup", BuildCard);
        LoadScene("MakeCake");
        Run(11f);
    }

    // A width makes it a card-shaped (2:1) rectangle.
    static RectTransform Rect(string name, Transform parent, float x = 0f, float y = 0f, float width = 0f)
    {
        // sizeDelta is width by width / 2, so width 200 gives 200 by 100, and the default width 0
        // gives a zero size.
        RectTransform t = Add<RectTransform>(name, parent);
        t.anchoredPosition = new Vector2(x, y);
        t.sizeDelta = new Vector2(width, width / 2f);
        return t;
    }

    /// <summary>
    /// Each path is walked segment by segment, finding a child or making a Rect for it, so
    /// "Fruit/Style0" and "Fruit/Style1" share one Fruit node. The root is returned for chaining.
    /// </summary>
    static Transform Nodes(Transform root, params string[] paths)
    {
        foreach (string path in paths)
        {
            Transform t = root;
            foreach (string name in path.Split('/'))
            {
                t = t.Find(name) ?? Rect(name, t);
            }
        }
        return root;
    }

    static Transform Canvas(Transform t)
    {
        t.localScale = Vector3.one * 0.01f;
        return t;
    }

    void BuildScene()
    {
        page = Add<MakeCakePageManager>("Page");
        page.preloadList = new List<string> { "Level_MakeCake/Bg.jpg" };
        // One particle system serves all three page particles.
        page.togetherParticle = page.quanpingParticle = page.levelfinishParticle = Particle("Particle");
        page.m_StoryController = Add<MakeCakeStoryController>("Story");
        MakeCakeGameController g = game = page.m_GameController = Add<MakeCakeGameController>("Game");
        g.preloadList = new List<string> { "Level_MakeCake/ColorPalletBg.png", "Level_MakeCake/SelectFruitBg.png" };
        g.m_BackgroundMusic = new AudioClip { name = "MakeCakeMusic" };
        Transform box = g.m_Container = Node("Room");
        g.m_Bg = Add<SpriteRenderer>("Bg", box);
        // The game's colours come from Cake's own list, which lets a test compare a cake's
        // material colour against an entry.
        g.m_CakeColorList = Cake.s_CakeColorList.Select(c => (Color)c).ToArray();
        g.m_MagicWater = Particle("Water");
        g.m_BottleDumpWaterStartPos = g.m_BottleDumpWaterEndPos = box;
        g.m_Cake = Add<Cake>("Cake", box);
        g.m_Cake.m_CakeList = new Cake.CakeInfo[4];
        g.m_Card = Node("Card", g.m_Cake.transform);
        Add<SpriteRenderer>("PlayerPaint", Add<SpriteRenderer>("Bg", g.m_Card).transform);
        g.m_CakeList = new List<Transform>();
        // Cakes 1 to 4 sit at x = 1.6 * i - 4 (-2.4, -0.8, 0.8, 2.4) and y -3.5, each with its own
        // material; the cakes list holds them at indexes 0 to 3.
        for (int i = 1; i <= 4; i++)
        {
            BoxCollider2D cake = Box("Cake" + i, box, 1.6f * i - 4f, -3.5f);
            cake.GetComponent<SpriteRenderer>().sharedMaterial = new Material();
            g.m_CakeList.Add(Nodes(cake.transform, "Fruit/Style0", "Fruit/Style1", "Buffer/Style0", "Buffer/Style1", "P3", "P4"));
            Particle("Particle", Node("L" + i, g.m_Cake.transform));
            cakes.Add(cake);
        }
        g.m_TopBufferRoot = Nodes(Node("TopBuffer", box), "One/Slot", "Three/A", "Three/B", "Three/C", "Idle");

        Transform canvas = Canvas(Add<RectTransform>("Canvas"));
        ui = page.m_UiController = Add<MakeCakeUIController>("UI", canvas);
        ui.m_BtnHome = ui.m_BtnStore = ui.m_BtnMoregame = Rect("Buttons", canvas);
        ui.m_BtnProgress = Rect("Progress", canvas);
        ui.m_BtnProgress.gameObject.AddComponent<UITouchScale>();
        ui.m_BtnLevelComplete = Rect("Complete", canvas);
        ui.m_BtnLevelComplete.gameObject.AddComponent<Animator>();
        ui.m_FirstBar = Rect("FirstBar", canvas, -90f);
        Nodes(ui.m_SecondBar = Rect("SecondBar", canvas), "ScrollBar/Viewport/Content");
        RectTransform tops = Rect("TopBar", canvas);
        ui.m_BarContentList = new List<RectTransform> { tops };
        // The top bar holds the icons Item_1 and Item_4; child 0, Item_1, is the default top
        // buffer.
        foreach (string icon in new[] { "Item_1", "Item_4" })
        {
            Add<Image>("Icon", Rect(icon, tops)).sprite = new Sprite();
        }
        g.m_DefaultSelectTopBuffer = tops.GetChild(0);
        Hover[] hovers = { g.OnTool1Hover, g.OnTool2Hover, g.OnTool3Hover, g.OnTool4Hover, g.OnTool5Hover };
        for (int n = 1; n <= 5; n++)
        {
            // Tool n sits at y = 400 - 120 * n and hovers with hovers[n - 1]. Tool 2 skips
            // cakes[0] and targets the other three; the rest target all four.
            tools[n] = Tool(Rect("Tool" + n, ui.m_FirstBar, 0f, 400f - 120f * n), hovers[n - 1], n == 2 ? cakes.Skip(1) : cakes);
        }
        Rect("Cap", tools[1].transform);
        tools[1].onStartDrag.AddListener(g.OnTool1StartDrag);
        Add<SpriteLayerInputManager>("Input");
    }

    /// <summary>
    /// The water, cap and body fields share one Image, and the bottle gets colour index color.
    /// </summary>
    static void Fill(Bottle b, Transform images, int color)
    {
        b.m_BottleWaterImage = b.m_CapImage = b.m_BodyImage = Add<Image>("Image", images);
        b.m_CurrentColorIndex = color;
    }

    static void BuildPalette(ColorPaletterPopup p)
    {
        Transform t = Canvas(p.transform);
        p.m_Bg = Add<Image>("Bg", t);
        p.m_DragBottlesTips = Rect("Tips", t);
        // One large tank box is the drop target for every bottle and for the spoon.
        BoxCollider2D[] tank = { Box("Tank", t, 0f, 1.5f, 100f) };
        Add<SpriteRenderer>("Sprite", p.m_TankWater = Node("Water", t));
        p.m_WateImageList = new Sprite[4];
        p.m_BottleList = new Transform[4];
        p.m_SlotList = new Transform[4];
        Transform juices = Node("Juices", p.m_ResultBottle = Nodes(Node("Result", t), "Cap"));
        // Slot i sits at local x = 150 * i - 225 (-225, -75, 75, 225), y -200. Bottle i holds
        // colour i + 1, so the colours run 1 to 4.
        for (int i = 0; i < 4; i++)
        {
            p.m_SlotList[i] = Node("Slot" + i, t, 150f * i - 225f, -200f);
            Bottle b = (p.m_BottleList[i] = Rect("Bottle" + i, t)).gameObject.AddComponent<Bottle>();
            Fill(b, Tool(b.transform, b.OnTankHover, tank).drager.dragTarget, i + 1);
            Add<Image>("Juice" + (i + 1), juices);
        }
        // A bottle prefab with colour 0, made outside the popup.
        p.m_BottlePrefab = Rect("Prefab", null);
        Fill(p.m_BottlePrefab.gameObject.AddComponent<Bottle>(), p.m_BottlePrefab, 0);
        p.m_TargetSlotList = new[] { Node("Target0", t), Node("Target1", t) };
        // The spoon is a drag tool on the tank but starts inactive.
        Tool(p.m_Spoon = Rect("Spoon", t), p.OnSpoonHover, tank).gameObject.SetActive(false);
        p.m_SponAnimator = Rect("SpoonAnim", t).gameObject.AddComponent<Animator>();
        p.m_SponAnimator.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(), new Material() };
    }

    static void BuildFruit(SelectFruitPopup p, Hover hover)
    {
        Transform t = Canvas(p.transform);
        p.m_Bg = Add<Image>("Bg", t);
        p.m_CakePlate = Add<Image>("Plate", t).rectTransform;
        p.m_DragBar = Rect("Bar", t);
        p.m_CakeImage = new List<Image>();
        p.m_CakeList = new List<RectTransform>();
        p.m_DragItemList = new List<RectTransform>();
        // Two style roots, each with a Cake rect holding a FlashTip and five items. Item i's only
        // target is its own End box at x = 0.3 * i - 0.9, 20 units wide, and the item starts with
        // its tool and drag off.
        p.m_SelectStyleRoot = new List<RectTransform> { Rect("Style0", t), Rect("Style1", t) };
        foreach (RectTransform root in p.m_SelectStyleRoot)
        {
            RectTransform style = Rect("Cake", root);
            Add<Image>("FlashTip", style);
            for (int i = 1; i <= 5; i++)
            {
                Trigger item = Tool(Rect("Item" + i, style), hover, new[] { Box("End" + i, style, 0.3f * i - 0.9f, 0f, 20f) });
                item.enabled = item.drager.enabled = false;
            }
        }
    }

    static void BuildCard(CardPaintPopup p)
    {
        Transform t = Canvas(p.transform);
        p.secondContent = Rect("Content", t);
        Nodes(p.penIcons = Rect("Pens", t), "Item_0");
        Add<Image>("Color", Rect("Item_1", p.penIcons));
        Add<Image>("Icon", Rect("Sticker", p.stickerIcons = Rect("Stickers", t)));
        Nodes(p.bgColorIcons = Rect("BgColors", t), "Item_5");
        p.bg = Add<Image>("Bg", t);
        // The paint rect and the sticker board are both 200 by 100 card shapes; the Rect node's
        // Start and End children mark corners at (-100, 150) and (100, 50).
        p.paintCanvas = Rect("Paint", t, 0f, 100f, 200f).gameObject.AddComponent<RenderTexturePainter>();
        p.paintCanvas.canvasMat = new Material();
        p.m_CardTex = Add<SpriteRenderer>("CardTex", t).transform;
        p.stickerContainer = Rect("Board", t, -100f, 50f, 200f);
        p.screenShotCamera = Add<Camera>("Shot", t);
        p.rect = Node("Rect", t);
        Node("Start", p.rect, -100f, 150f);
        Node("End", p.rect, 100f, 50f);
    }

    static void DragTo(Component tool, Component target)
    {
        Drag(tool.gameObject, 0.1f, target.transform.position);
    }

    T Open<T>(int tool, int cake) where T : BasePopUp
    {
        // Drags the tool onto cakes[cake], waits 1.5 s and returns the open popup of type T, if
        // any.
        DragTo(tools[tool], cakes[cake]);
        Run(1.5f);
        return FindObjectOfType<T>();
    }

    // The palette as its prefab wires it: a bottle picked up lifts its cap; its animation's event runs InitGame.
    ColorPaletterPopup Palette()
    {
        ColorPaletterPopup p = Open<ColorPaletterPopup>(1, 1);
        foreach (Bottle b in p.m_BottleList.Select(t => t.GetComponent<Bottle>()))
        {
            b.GetComponent<Trigger>().onStartDrag.AddListener(_ => b.PlayCapAnim(0));
        }
        p.InitGame();
        return p;
    }

    // Colour 0: the spoon, which blends.
    static void Pour(ColorPaletterPopup p, int color)
    {
        // A bottle of the given colour is dropped on the tank with 1.5 s to pour; colour 0 uses
        // the spoon and waits 5.5 s for the blend.
        DragTo(color > 0 ? p.m_BottleList[color - 1] : p.m_Spoon, p.transform.Find("Tank"));
        Run(color > 0 ? 1.5f : 5.5f);
    }

    /// <summary>
    /// Opens the fruit or cream popup on cakes[cake] and picks the style. After 2.5 s it drags
    /// every item onto its own End box, then waits for the popup to finish.
    /// </summary>
    void Decorate(int tool, int cake, int style)
    {
        SelectFruitPopup p = Open<SelectFruitPopup>(tool, cake);
        p.SelectStyle(style);
        Run(2.5f);
        foreach (Trigger item in p.GetComponentsInChildren<Trigger>())
        {
            DragTo(item, item.targetColliders[0]);
        }
        Run(2.5f);
    }

    static Vector2 At(float x, float y)
    {
        // Screen point for a world point, for the raw touch calls.
        return Camera.main.WorldToScreenPoint(new Vector3(x, y));
    }

    [Fact]
    public void ReachedLevelOpensWithStoryMusicAndBars()
    {
        Assert.Null(FindObjectOfType<IapPopUp>());
        // The story sound comes before the music in the log (its index lies between 0 and the
        // music's), and no shop opens for a reached level.
        Assert.InRange(log.IndexOf("sound: Level_MakeCake/lv2story"), 0, log.IndexOf("sound: MakeCakeMusic"));
        Assert.Equal(85f, ui.m_FirstBar.anchoredPosition.x);
    }

    [Fact]
    public void BlendedTargetsColourCakeForStep1()
    {
        ColorPaletterPopup p = Palette();
        // Sorted by x, the bottles stand on the four slots in order.
        Assert.Equal(p.m_SlotList.Select(s => s.position), p.m_BottleList.Select(b => b.position).OrderBy(v => v.x));
        int[] targets = p.m_TargetBottles.Select(b => b.m_CurrentColorIndex).ToArray();
        // A colour neither target needs leaves m_LastSelectColor at -1. The first target colour
        // gives the first target a body red of 0.5, and the second brings exactly one praise
        // sound. The spoon blend then plays once, sets STEP_1 and dyes cakes[1] with the
        // colour-list entry of the second target.
        Pour(p, Enumerable.Range(1, 4).First(c => !targets.Contains(c)));
        Assert.Equal(-1, p.m_LastSelectColor);
        Pour(p, targets[0]);
        Assert.Equal(0.5f, p.m_TargetBottles[0].m_BodyImage.color.r);
        Pour(p, targets[1]);
        Assert.Single(log, l => new[] { "perfect", "great", "lovely" }.Any(s => l == "sound: Level_MakeCake/" + s));
        Pour(p, 0);
        Assert.Single(log, l => l == "sound: Level_MakeCake/blend");
        Assert.True(page.STEP_1);
        Assert.Equal(game.m_CakeColorList[targets[1]], cakes[1].GetComponent<SpriteRenderer>().material.GetColor("_Color"));
    }

    [Fact]
    public void FruitsOnCakeForStep2()
    {
        // Style 1 on cakes[2] shows Fruit/Style1 and keeps Style0 hidden.
        Decorate(2, 2, 1);
        Assert.True(page.STEP_2);
        Assert.True(cakes[2].transform.Find("Fruit/Style1").gameObject.activeSelf);
        Assert.False(cakes[2].transform.Find("Fruit/Style0").gameObject.activeSelf);
    }

    [Fact]
    public void CreamOnCakeForStep3()
    {
        Decorate(3, 0, 0);
        Assert.True(page.STEP_3);
        Assert.False(cakes[0].transform.Find("Buffer/Style1").gameObject.activeSelf);
    }

    [Fact]
    public void ToppingsOnCakeForStep4()
    {
        // Tool 4 needs no popup: after 2.5 s Idle holds three toppings, picking Item_4 leaves one,
        // and closing the selection sets STEP_4.
        DragTo(tools[4], cakes[0]);
        Run(2.5f);
        Transform idle = game.m_TopBufferRoot.Find("Idle");
        Assert.Equal(3, idle.childCount);
        game.OnSelectTopBuffer(ui.m_BarContentList[0].Find("Item_4").gameObject);
        Run(0.6f);
        Assert.Equal(1, idle.childCount);
        game.CloseSelectTopBuffer();
        Assert.True(page.STEP_4);
    }

    [Fact]
    public void PaintedCardOnCakeForStep5()
    {
        CardPaintPopup p = Open<CardPaintPopup>(5, 3);
        Texture2D canvas = p.paintCanvas.canvasTexture;
        // A stroke along world y 1 leaves the canvas pixels at x 50 and x 150 different from each
        // other.
        Drag(null, 0f, new Vector3(-0.5f, 1f), new Vector3(0.5f, 1f));
        Assert.NotEqual(canvas.GetPixel(50, 50), canvas.GetPixel(150, 50));
        p.ChangePenColor(p.penIcons.Find("Item_1").gameObject);
        // The 200 by 100 paint rect, scaled by 0.01, is 2 by 1 world units around y 1, so the
        // white dot at world (0, 0.7) is read at pixel (100, 20): centred across and 0.2 of 1.0 up
        // from the lower edge at 0.5.
        Drag(null, 0f, new Vector3(0f, 0.7f));
        Assert.Equal(Color.white, canvas.GetPixel(100, 20));
        p.ShowSecondBar(p.stickerIcons);
        p.AddSticker(p.stickerIcons.GetChild(0).gameObject);
        Transform sticker = p.stickerContainer.GetChild(0);
        // In the pinch the moving finger goes from (1, 1) to (0, 2.5) around the still one at (0,
        // 1), so its offset turns from (1, 0) to (0, 1.5). That is a 90 degree turn at 1.5 times
        // the spread, matching the asserted z angle 90 and x scale 150 after the move.
        Press(At(0f, 1f));
        Step();
        Touches(At(1f, 1f), At(0f, 1f));
        Touches(At(0f, 2.5f), At(0f, 1f));
        Release();
        Step();
        Drag(null, 0f, new Vector3(0f, 1f), new Vector3(0.5f, 1f));
        Assert.Equal(new Vector2(150f, 50f), (Vector2)sticker.localPosition);
        Assert.Equal(150f, sticker.localScale.x, 3);
        Assert.Equal(90f, sticker.localEulerAngles.z, 3);
        // Dragged far past the board, the sticker is destroyed.
        Drag(null, 0f, new Vector3(0.5f, 1f), new Vector3(2.5f, 1f));
        Assert.True(sticker == null);
        p.Clear();
        Assert.Equal(0f, canvas.GetPixel(100, 20).a);
        // Background item 0 maps to card colour 5, and card texture 2 to wangge_2.png.
        p.ChangeBgColor(p.bgColorIcons.GetChild(0).gameObject);
        p.ChangeCardTex(2);
        Run(0.6f);
        Assert.Equal((Color)Cake.s_CakeCardColorList[5], p.bg.color);
        Assert.Equal("Level_MakeCake/CardTex/wangge_2.png", p.m_CardTex.GetComponent<SpriteRenderer>().sprite.name);
        p.Close();
        Run(0.4f);
        Assert.True(page.STEP_5);
        // After closing, STEP_5 is set and the cake carries the 200-pixel-wide painting.
        Assert.Equal(200, game.m_Cake.m_PlayerPaintSprite.sprite.texture.width);
    }

    [Fact]
    public void MadeCakeIsSavedForTheParty()
    {
        ColorPaletterPopup p = Palette();
        int color = p.m_TargetBottles[1].m_CurrentColorIndex;
        Pour(p, p.m_TargetBottles[0].m_CurrentColorIndex);
        Pour(p, color);
        Pour(p, 0);
        Decorate(2, 1, 1);
        Decorate(3, 1, 0);
        CardPaintPopup c = Open<CardPaintPopup>(5, 1);
        c.ChangeBgColor(c.bgColorIcons.GetChild(0).gameObject);
        c.Close();
        DragTo(tools[4], cakes[1]);
        // CakeInfo holds one "colour|fruit|cream|" entry per cake, joined by commas. Cake 1 has
        // the blended colour, fruit style 1 and cream style 0, and the others read 0|-1|-1|. The
        // card colour 5, topping 2 and the card file are saved as well.
        Assert.Equal("0|-1|-1|," + color + "|1|0|,0|-1|-1|,0|-1|-1|", PlayerPrefs.GetString("CakeInfo"));
        Assert.Equal(5, PlayerPrefs.GetInt("CakeCardColor"));
        Assert.Equal(2, PlayerPrefs.GetInt("CakeTopBuffer"));
        Assert.NotNull(FileUtil.LoadFile("CakeCard"));
    }

    [Fact]
    public void CompleteButtonOpensMapLevel3AndPresent()
    {
        // With steps 1, 2, 3 and 5 preset, closing the topping selection completes step 4. Within
        // 1 s the complete button reaches x -88; ShowLevelComplete then unlocks map 3 and opens
        // the present 2.5 s later.
        page.STEP_1 = page.STEP_2 = page.STEP_3 = page.STEP_5 = true;
        game.CloseSelectTopBuffer();
        Run(1f);
        Assert.Equal(-88f, ui.m_BtnLevelComplete.anchoredPosition.x);
        page.ShowLevelComplete();
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(3, BasePageManager.sharedData["UnlockedMap"]);
        Run(2.5f);
        Assert.NotNull(FindObjectOfType<PresentPopupController>());
    }

    [Fact]
    public void LockedLevelOpensTheShopAndGoesBackToTheMapUnlessBought()
    {
        // At map level 1 the level opens the shop instead of the story. Closing without buying
        // loads MapPage, while a paid buy of option 2 lets the story board open.
        RegisterScene("MapPage", () => { });
        UnlockManager.instance.SetMapLevel(1);
        LoadScene("MakeCake");
        Run(1f);
        Assert.Null(FindObjectOfType<StoryBoardPopup>());
        IapPopUp.Instance.Close();
        Run(0.5f);
        Assert.True(Logged("scene: MapPage"));

        LoadScene("MakeCake");
        Run(1f);
        PluginManager.Instance.answerPaid = true;
        IapPopUp.Instance.OnClickBuy(2);
        IapPopUp.Instance.Close();
        Run(0.5f);
        Assert.NotNull(FindObjectOfType<StoryBoardPopup>());
    }

    [Fact]
    public void ContentPurchaseUnlocksTheOpenPopupsStyles()
    {
        SelectFruitPopup p = Open<SelectFruitPopup>(2, 1);
        // A locked style icon opens the shop on tap, and a paid buy of option 1 unlocks it while
        // the popup is still open.
        ToolIconButton style = p.m_SelectStyleRoot[1].gameObject.AddComponent<ToolIconButton>();
        style.isLocked = true;
        Tap(style.gameObject);
        Assert.NotNull(IapPopUp.Instance);
        PluginManager.Instance.answerPaid = true;
        IapPopUp.Instance.OnClickBuy(1);
        Assert.False(style.isLocked);
    }
}
