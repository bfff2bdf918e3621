/*
 * Tests the Party and Spa levels on a shared base class. The PartySpaTest constructor registers an
 * empty "MapPage" and a factory for the level scene. On each load that factory calls the
 * subclass's Build, prefixes the preload names with the level folder and adds four particles both
 * levels use. Each subclass keeps handles to its tools and target colliders in fields that Build
 * reassigns. Its tests drag a tool onto targets, advance simulated time and check the matching
 * STEP flag, and the last tests check level completion and the present popup that leads back to
 * the map.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;
using static Xunit.Assert;

public abstract class PartySpaTest : GameTest
{
    protected PartySpaTest(string scene, string folder, params string[] preload)
    {
        // Completing a level moves to "MapPage", so an empty scene is registered for it.
        // PresentLeadsToTheMap checks the log for that load.
        RegisterScene("MapPage", () => { });
        RegisterScene(scene, () =>
        {
            // Build runs inside the factory and not in the constructor, so the subclass's fields
            // are rebuilt at every load.
            GamePageManager page = Build();
            // For example, folder "Level_Party/" and "bg.jpg" become "Level_Party/bg.jpg".
            page.preloadList = preload.Select(p => folder + p).ToList();
            page.togetherParticle = Particle("Together");
            page.quanpingParticle = Particle("Quanping");
            page.quanpingsmallParticle = Particle("QuanpingSmall");
            page.levelfinishParticle = Particle("LevelFinish");
        });
    }

    protected abstract GamePageManager Build();

    protected static SpriteRenderer Sr(string name, Transform parent) => Add<SpriteRenderer>(name, parent);

    /// <summary>
    /// Draggable tools are placed at x -3 at the given height.
    /// </summary>
    protected static UGUIDrag Drager(string name, Transform parent, float y) => Drager(Node(name, parent, -3f, y));

    /// <summary>
    /// Places the tool node at x -3, then passes the hover callback and target colliders to the
    /// base Tool helper.
    /// </summary>
    protected static CollisionTriggerTool Tool(string name, Transform parent, float y, UnityAction<CollisionTriggerTool> hover, params Collider2D[] targets)
        => Tool(Node(name, parent, -3f, y), hover, targets);

    /// <summary>
    /// After 2.2 s the present popup must exist, since FindObjectOfType returns null otherwise and
    /// Close would throw. Closing it then logs the move to "MapPage" within 0.1 s.
    /// </summary>
    protected static void PresentLeadsToTheMap()
    {
        Run(2.2f);
        Object.FindObjectOfType<PresentPopupController>().Close();
        Run(0.1f);
        True(Logged("scene: MapPage"));
    }
}

public class PartyTests : PartySpaTest
{
    PartyDecoaManager page;
    PartyDecoaViewController v;
    CollisionTriggerTool broom, roller;
    BoxCollider2D[] rubbish;

    /// <summary>
    /// The five preload names are fetched from under "Level_Party/".
    /// </summary>
    public PartyTests() : base("PartyDecoa", "Level_Party/", "bg.jpg", "Rubbish_1.png", "Rubbish_2.png", "Rubbish_3.png", "Level_Party_End.png")
    {
        // The floor roller opens this popup. Its paint canvas is what ends up on bgPaintSprite.
        Popup<FloorPaintPopupController>("FloorPaintPopup", p =>
        {
            p.bg = Add<Image>("Bg", p.transform);
            p.paintCanvas = Add<RenderTexturePainter>("Canvas", p.transform);
        });
    }

    /// <summary>
    /// Adds children named "0".."count-1", each 0.3 further along than the one before.
    /// </summary>
    static void Nodes(Transform parent, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Node(i.ToString(), parent, 0.3f * i);
        }
    }

    protected override GamePageManager Build()
    {
        page = Add<PartyDecoaManager>("Page");
        v = page.viewController = Add<PartyDecoaViewController>("View");
        Transform room = v.transform;
        v.bg = Sr("Bg", room);
        // Three rubbish boxes at x -1.5, 0 and 1.5 and y -3. They are also the broom's targets.
        rubbish = Enumerable.Range(0, 3).Select(i => Box("Rubbish" + i, room, 1.5f * i - 1.5f, -3f)).ToArray();
        v.rubbish1 = rubbish[0].GetComponent<SpriteRenderer>();
        v.rubbish2 = rubbish[1].GetComponent<SpriteRenderer>();
        v.rubbish3 = rubbish[2].GetComponent<SpriteRenderer>();
        v.m_Flower1 = Node("Flower1", room);
        v.m_Flower2 = Node("Flower2", room);
        Transform lights = Node("Lights", room);
        // The left light sprite sits under its own "LightL" node, while the right one sits
        // directly under "Lights".
        v.lightL = Sr("L", Node("LightL", lights));
        v.lightR = Sr("R", lights);
        v.lightLAnim = Add<Animator>("AnimL", lights);
        v.lightRAnim = Add<Animator>("AnimR", lights);
        v.decoraLight1 = Sr("Decora1", room);
        v.decoraLight2 = Sr("Decora2", room);
        v.bgColorSprite = Sr("FloorColor", room);
        v.bgPaintSprite = Sr("FloorPaint", room);
        foreach (Transform t in new[] { Sr("F", v.m_Flower1).transform, Sr("F", v.m_Flower2).transform, lights, v.decoraLight1.transform, v.bgColorSprite.transform })
        {
            Particle("Particle", t);
        }
        v.anim = Add<SkeletonAnimation>("Story", room);
        TalkUIController talk = v.talkController = Add<TalkUIController>("Talk", room);
        talk.leftBubbles = new[] { Sr("L0", talk.transform), Sr("L1", talk.transform) };
        talk.rightBubbles = new[] { Sr("R0", talk.transform) };
        talk.btnNext = Node("Next", talk.transform).gameObject;
        // Talk starts hidden with its next button off. The story test expects the button to appear
        // only at the end of the dialogue.
        talk.btnNext.SetActive(false);
        talk.gameObject.SetActive(false);
        v.m_LevelEndAnimationMat = new Material();
        v.storyBgMusic = new AudioClip { name = "PartyStory" };

        Cake cake = v.m_Cake = Add<Cake>("Cake", room);
        // Four cake layers, each with three "Fruit" and three "Buffer" children, so Shown returns
        // 12 digits.
        cake.m_CakeList = new Cake.CakeInfo[4];
        Transform card = Node("Card", cake.transform);
        card.gameObject.SetActive(false);
        Sr("PlayerPaint", Sr("Bg", card).transform);
        Transform images = Node("ImageList", Node("TopBuffer", cake.transform));
        v.m_CakeList = new List<Transform>();
        for (int i = 0; i < 4; i++)
        {
            // The four top images use textures named "Top0".."Top3". The saved-cake test expects
            // copies of "Top1" under "Three".
            Add<Image>("Image" + i, images).sprite = Sprite.Create(new Texture2D(1, 1) { name = "Top" + i }, new Rect(0, 0, 1, 1), Vector2.zero);
            Transform layer = Sr("Layer" + i, cake.transform).transform;
            Nodes(Node("Fruit", layer), 3);
            Nodes(Node("Buffer", layer), 3);
            v.m_CakeList.Add(layer);
        }
        // The top-buffer root holds a "One" node with a "Slot" and a "Three" node with three
        // children.
        v.m_TopBufferRoot = Node("TopBufferRoot", room);
        Node("Slot", Node("One", v.m_TopBufferRoot));
        Nodes(Node("Three", v.m_TopBufferRoot), 3);

        v.btnSkip = Add<Image>("BtnSkip", room).transform;
        broom = Tool("Tool1", null, 3f, v.OnTool1HoverRubbish, rubbish);
        broom.onStartDrag.AddListener(v.OnTool1StartDrag);
        // Finds the drag target under the broom node. Its icon starts hidden and the dust particle
        // is attached to it.
        Transform target = broom.transform.Find("DragTarget");
        Add<RectTransform>("Icon", broom.transform);
        Add<RectTransform>("Icon", target).gameObject.SetActive(false);
        Particle("Dust", target);
        // The roller targets a single 2-unit "Floor" box that has four child nodes.
        roller = Tool("Tool4", null, -3f, v.OnTool4Hover, Box("Floor", room, 0f, -1f, 2f));
        Nodes(roller.targetColliders[0].transform, 4);
        return page;
    }

    void StartLevel(bool stepsDone = false)
    {
        LoadScene("PartyDecoa");
        Run(0.2f);
        // Forces steps 1-4 after loading. STEP_5 is left false, so the final tests finish it with
        // ChangeDecoraLight.
        page.STEP_1 = page.STEP_2 = page.STEP_3 = page.STEP_4 = stepsDone;
    }

    /// <summary>
    /// Reads each layer's group children in layer order as 1 (active) or 0. With 4 layers of 3 that
    /// makes 12 characters.
    /// </summary>
    string Shown(string group) => string.Concat(v.m_CakeList.SelectMany(l => l.Find(group).Cast<Transform>()).Select(t => t.gameObject.activeSelf ? 1 : 0));

    [Fact]
    public void StartShowsTheSavedCakeAsMade()
    {
        // Each comma-separated entry holds a layer's colour index, fruit index and buffer index,
        // with -1 for none. Layer 2's "2|1|0" gives colour list entry 2, fruit "010" and buffer
        // "100", matching digits 4-6 of each expected string. The colour indices 1-4 match
        // Skip(1).Take(4) of the colour list.
        PlayerPrefs.SetString("CakeInfo", "1|0|-1|,2|1|0|,3|-1|2|,4|2|1|");
        PlayerPrefs.SetInt("CakeCardColor", 3);
        PlayerPrefs.SetInt("CakeTopBuffer", 2);
        // Saves a card image, and the test expects the card to be shown with card colour 3.
        FileUtil.SaveFile("CakeCard", new Texture2D(230, 152).EncodeToPNG());
        StartLevel();
        Equal(Cake.s_CakeColorList.Skip(1).Take(4).Select(c => (Color)c), v.m_CakeList.Select(l => l.GetComponent<SpriteRenderer>().color));
        Equal("100010000001", Shown("Fruit"));
        Equal("000100001010", Shown("Buffer"));
        True(v.m_Cake.m_Card.gameObject.activeSelf);
        Equal((Color)Cake.s_CakeCardColorList[3], v.m_Cake.m_Card.Find("Bg").GetComponent<SpriteRenderer>().color);
        All(v.m_TopBufferRoot.Find("Three").Cast<Transform>(), t => Equal("Top1", t.GetChild(0).name));
    }

    [Fact]
    public void BroomSweepsThreeRubbishForStep1AndAReplayShowsThemAgain()
    {
        StartLevel();
        foreach (BoxCollider2D piece in rubbish)
        {
            False(page.STEP_1);
            // Each sweep takes a 0.1 s drag and 1.8 s of play, and the piece must be destroyed
            // afterwards. STEP_1 only turns true after the third piece.
            Drag(broom.gameObject, 0.1f, piece.transform.position);
            Run(1.8f);
            True(piece == null);
        }
        True(page.STEP_1);
        // Reloading rebuilds the scene, and the first rubbish sprite is set again from the
        // preload.
        StartLevel();
        True(v.rubbish1.sprite != null);
    }

    [Fact]
    public void FlowersLightAndDecorationSetSteps2And3And5()
    {
        StartLevel();
        // Each change sets its step at once. The expected sprite names and light colour are
        // checked after 0.1 s.
        v.ChangeFlower(new GameObject("Flower_2"));
        True(page.STEP_2);
        v.ChangeLightColor(new GameObject("Light_3"));
        True(page.STEP_3);
        v.ChangeDecoraLight("2");
        True(page.STEP_5);
        Run(0.1f);
        Equal("Level_Party/flowers/Style_5_2.png", v.m_Flower2.GetComponentInChildren<SpriteRenderer>().sprite.name);
        Equal((Color)new Color32(0x33, 0xFF, 0xEE, 0xFF), v.lightR.color);
        Equal("Level_Party/decoalight/part/Debris_5_2_7.png", v.decoraLight2.sprite.name);
    }

    [Fact]
    public void FloorPaintColourAndPaintingGoOnTheFloorForStep4()
    {
        StartLevel();
        // Rolling onto the floor opens the paint popup within 2.6 s. Choosing a red swatch and
        // painting across the canvas, then closing the popup, copies the colour and the painting
        // to the floor sprites. At least one opaque pixel shows that paint arrived.
        Drag(roller.gameObject, 0.1f, roller.targetColliders[0].transform.position);
        Run(2.6f);
        FloorPaintPopupController popup = Object.FindObjectOfType<FloorPaintPopupController>();
        Transform swatch = Node("Swatch");
        Color red = Add<Image>("Color", swatch).color = new Color(1f, 0f, 0f, 1f);
        popup.ChangeBgColor(swatch.gameObject);
        Drag(null, 0f, new Vector3(-0.5f, 0f), new Vector3(0.5f, 0f));
        popup.Close();
        Run(0.1f);
        Equal(red, v.bgColorSprite.color);
        Texture2D floor = v.bgPaintSprite.sprite.texture;
        True(floor != null);
        Contains(floor.GetPixels32(), c => c.a == 255);
        True(page.STEP_4);
    }

    [Fact]
    public void AllStepsPlayTheStoryWhoseNextCompletesTheLevel()
    {
        StartLevel(true);
        // With steps 1-4 preset, this sets the last step and starts the story. After 3 s the
        // skeleton shows "animation", and 30 s later the last dialogue has played and next is
        // visible.
        v.ChangeDecoraLight("1");
        Run(3f);
        Equal("animation", v.anim.AnimationName);
        Run(30f);
        True(Logged("sound: Level_Party/dialogue15"));
        True(v.talkController.btnNext.activeSelf);
        // Next completes the level. It unlocks map level 5 and puts "UnlockedMap" = 5 in the
        // shared data for the map page to animate.
        v.talkController.OnClickNext();
        Run(0.1f);
        Equal(5, UnlockManager.instance.GetUnlockMapLevel());
        Equal(5, BasePageManager.sharedData["UnlockedMap"]);
        True(UnlockManager.instance.IsFirstFinishLevel4());
        PresentLeadsToTheMap();
    }

    [Fact]
    public void SkipStopsTheStoryAndCompletesTheLevelOnce()
    {
        StartLevel(true);
        v.ChangeDecoraLight("3");
        Run(3f);
        // Skipping 3 s into the story destroys the talk controller. Exactly one present popup
        // exists after 30 s, so the level is completed only once.
        v.OnClickSkip();
        Run(30f);
        True(v.talkController == null);
        Single(Object.FindObjectsOfType<PresentPopupController>());
    }
}

public class SpaTests : PartySpaTest
{
    SpaPageManager page;
    SpaPageViewController v;
    CollisionTriggerTool tissue, drops, comb;
    UGUIDrag cleaner, foamer, rinser;
    BoxCollider2D[] tears, eyes;
    BoxCollider2D hair;

    /// <summary>
    /// The six preload names follow the same order as the textures the start test collects.
    /// </summary>
    public SpaTests() : base("Spa", "Level_Spa/", "bg.jpg", "lv5AnimIdle.png", "Femal/Bhair_03.png", "Femal/backhair.png", "Femal/facedirty.png", "Femal/dirtymakeup.png")
    {
    }

    /// <summary>
    /// Shifts x by -5 before passing it to Box, under the Bella node.
    /// </summary>
    BoxCollider2D Part(string name, float x, float y, float size = 0.6f) => Box(name, v.bella, x - 5f, y, size);

    protected override GamePageManager Build()
    {
        page = Add<SpaPageManager>("Page");
        v = page.viewController = Add<SpaPageViewController>("View");
        v.bg = Sr("Bg", v.transform);
        v.idleMat = new Material();
        // Bella starts at x -5. The start test expects her at 0.95 after StartLevel's 2.5 s.
        v.bella = Node("Bella", v.transform, -5f);
        v.hair = Sr("Hair", v.bella);
        v.backHair = Sr("BackHair", v.bella);
        v.faceDiry = Sr("FaceDirty", v.bella);
        v.waterPrefab = Asset(() => new GameObject("Water", typeof(SpriteRenderer))).transform;
        // The tears sit at y 1.5 and the eyes at y 2.2, and each eye has an "EyeRed" child. The
        // hair box is larger, at 1.5.
        tears = new[] { Part("TearL", -0.5f, 1.5f), Part("TearR", 0.5f, 1.5f) };
        eyes = new[] { Part("EyeL", -0.5f, 2.2f), Part("EyeR", 0.5f, 2.2f) };
        Sr("EyeRed", eyes[0].transform);
        Sr("EyeRed", eyes[1].transform);
        hair = Part("Hair", 0f, 3.2f, 1.5f);
        v.makeupDirty = Add<RenderTexturePainter>("Makeup", v.bella);
        v.makeupDirty.canvasSize = new Vector2(40f, 40f);
        // The brush is as large as the 40×40 canvas, so ScrubMakeup's one short stroke clears it,
        // and the test expects the painter to be destroyed afterwards.
        v.makeupDirty.brushSize = 40;

        ClassRoomUIController ui = page.uiController = Add<ClassRoomUIController>("UI");
        // All four UI buttons share one RectTransform.
        ui.m_BtnHome = ui.m_BtnStore = ui.m_BtnMoregame = ui.m_BtnProgress = Add<RectTransform>("Buttons", ui.transform);
        ui.m_FirstBar = Add<RectTransform>("FirstBar", ui.transform);
        ui.m_SecondBar = Add<RectTransform>("SecondBar", ui.transform);
        Transform bar = Node("Tools");
        tissue = Tool("Tool1", bar, 3.5f, v.OnHoverTear, tears);
        drops = Tool("Tool2", bar, 2f, v.OnHoverEye, eyes);
        comb = Tool("Tool3", bar, 0.5f, v.OnHoverHair, hair);
        // The cleaner scrubs the makeup painter, and finishing that calls OnTool4Complete.
        cleaner = Drager("Tool4", bar, -1f);
        ScribbleCleanTool scribble = cleaner.gameObject.AddComponent<ScribbleCleanTool>();
        scribble.painter = v.makeupDirty;
        scribble.onComplete.AddListener(v.OnTool4Complete);
        foamer = Drager("Tool5", bar, -2.5f);
        FoamTool foam = v.foamTool = foamer.gameObject.AddComponent<FoamTool>();
        foam.area = Part("Face", 0f, 1.5f, 1.6f);
        foam.foamPrefab = Asset(() => new GameObject("Foam", typeof(SpriteRenderer))).transform;
        foam.foamRoot = Node("Foams", v.bella);
        foam.onComplete.AddListener(v.OnTool5Complete);
        // The rinser starts inactive. Once foaming completes, the test expects it active and the
        // foamer hidden, and it shares foamRoot so it clears the same foams.
        rinser = Drager("Tool6", bar, -4f);
        rinser.gameObject.SetActive(false);
        FoamCleanTool clean = rinser.gameObject.AddComponent<FoamCleanTool>();
        clean.foamRoot = foam.foamRoot;
        clean.onComplete.AddListener(v.OnTool6Complete);
        return page;
    }

    void StartLevel()
    {
        LoadScene("Spa");
        // 2.5 s covers preloading and Bella's slide-in.
        Run(2.5f);
    }

    void ScrubMakeup()
    {
        Vector3 at = v.makeupDirty.transform.position;
        // A stroke from 0.2 left to 0.2 right of the makeup centre.
        Drag(cleaner.gameObject, 0.1f, at - new Vector3(0.2f, 0f), at + new Vector3(0.2f, 0f));
        Run(0.4f);
    }

    [Fact]
    public void StartShowsThePreloadedPicturesAndSlidesBellaIn()
    {
        StartLevel();
        Texture[] shown = { v.bg.sprite.texture, v.idleMat.mainTexture, v.hair.sprite.texture, v.backHair.sprite.texture, v.faceDiry.sprite.texture, v.makeupDirty.sourceTexture };
        Equal(page.preloadList.Select(p => BaseLoader.loadedTexture2D[p]), shown);
        Equal(0.95f, v.bella.localPosition.x, 3);
    }

    [Fact]
    public void WipingBothTearsSetsStep1()
    {
        StartLevel();
        foreach (BoxCollider2D tear in tears)
        {
            False(page.STEP_1);
            // A tear is destroyed right after a 1.7 s drag with no extra play time. STEP_1 appears
            // 0.4 s after the second tear.
            Drag(tissue.gameObject, 1.7f, tear.transform.position);
            True(tear == null);
        }
        Run(0.4f);
        True(page.STEP_1);
    }

    [Fact]
    public void EyeDropsInBothEyesSetStep2()
    {
        StartLevel();
        foreach (BoxCollider2D eye in eyes)
        {
            False(page.STEP_2);
            // Each eye needs a 0.1 s drag plus 2.8 s of play before it is destroyed.
            Drag(drops.gameObject, 0.1f, eye.transform.position);
            Run(2.8f);
            True(eye == null);
        }
        True(page.STEP_2);
    }

    [Fact]
    public void HairCombedInTwoStagesSetsStep3()
    {
        StartLevel();
        // The hair starts as "Bhair_03" from the preload. The first combing shows "Bhair_02" and
        // the second "Bhair_01", and only then is STEP_3 set.
        foreach (string stage in new[] { "2", "1" })
        {
            False(page.STEP_3);
            Drag(comb.gameObject, 1.6f, hair.transform.position);
            Run(0.4f);
            Equal("Level_Spa/Femal/Bhair_0" + stage + ".png", v.hair.sprite.name);
        }
        True(page.STEP_3);
    }

    [Fact]
    public void MakeupScrubbedOffSetsStep4()
    {
        StartLevel();
        ScrubMakeup();
        True(v.makeupDirty == null);
        True(page.STEP_4);
    }

    [Fact]
    public void FoamThenRinsedByTool6SetsStep5()
    {
        StartLevel();
        // Four corner points around the face area. Foaming along them leaves 8 active foams, and
        // rinsing along the same path leaves 0.
        Vector3[] scrub = { new Vector3(0.35f, 1f), new Vector3(1.55f, 1f), new Vector3(0.35f, 2f), new Vector3(1.55f, 2f) };
        int Foams() => v.foamTool.foamRoot.Cast<Transform>().Count(t => t.gameObject.activeSelf);
        Drag(foamer.gameObject, 0.1f, scrub);
        Equal(8, Foams());
        Run(0.4f);
        True(rinser.gameObject.activeSelf && !foamer.gameObject.activeSelf);
        False(page.STEP_5);
        Drag(rinser.gameObject, 0.1f, scrub);
        Run(0.4f);
        Equal(0, Foams());
        True(page.STEP_5);
    }

    [Fact]
    public void LastStepMarksLevel5FinishedAndShowsThePresent()
    {
        StartLevel();
        // Steps 1, 2, 3 and 5 are preset, so scrubbing off the makeup finishes the level. Unlike
        // the Party level, it sets no "UnlockedMap" entry and raises the completed-level count to
        // 1.
        page.STEP_1 = page.STEP_2 = page.STEP_3 = page.STEP_5 = true;
        ScrubMakeup();
        True(UnlockManager.instance.IsFinishLevel5());
        Equal(1, UnlockManager.instance.GetLvCompleteCount());
        False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));
        PresentLeadsToTheMap();
    }
}
