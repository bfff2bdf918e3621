/*
 * Drives the ClassRoom level through its five steps and its completion. The constructor registers
 * BuildScene as the builder for "ClassRoom", along with the checklist and timetable popups.
 * BuildScene fills the fields the tests read, so those fields stay null until a test loads the
 * scene. Each test loads the level, acts through host drags, taps and timed runs, then checks
 * logged sounds, object state and the page's STEP flags. StartLevel runs past the intro, HoldHands
 * performs step 5, and CompleteLevel marks steps 1 to 4 done first so that holding hands finishes
 * the level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class ClassRoomTests : GameTest
{
    /// <summary>
    /// Set only by BuildScene when the ClassRoom scene loads; the four tools are the drag tools
    /// that Tool numbers 1, 2, 4 and 5 on the first bar.
    /// </summary>
    ClassRoomPageManager page;
    ClassRoomGameController game;
    ClassRoomUIController ui;
    CollisionTriggerTool bag, broom, plane, heart;
    /// <summary>
    /// Both lists are filled in the same loop, so desk slot i, bag item i and rubbish piece i share
    /// an index.
    /// </summary>
    List<Transform> slots = new List<Transform>();
    List<BoxCollider2D> rubbish = new List<BoxCollider2D>();
    BoxCollider2D bella, hands;
    LoveLetterPageManager letter;

    public ClassRoomTests()
    {
        // Cleared for each test so the preload checks only see sprites this level loaded.
        BaseLoader.loadedSprite.Clear();
        EngineHost.RegisterScene("ClassRoom", BuildScene);
        // MapPage loads an empty scene; completing the level ends there, as the "scene: MapPage"
        // log check shows.
        EngineHost.RegisterScene("MapPage", () => { });
        // Five ticks, one per step, read back in ChecklistTicksTheStepsDone.
        Popup<CheckListPopup>("ClassRoomChecklistPopup", p => p.ticks = Enumerable.Range(0, 5).Select(i => Node("Tick", p.transform).gameObject).ToArray());
        Popup<TimetablePopup>("TimetablePopup", p =>
        {
            p.m_Bg = Add<Image>("Bg", p.transform);
            p.m_Progress = Add<Text>("Progress", p.transform).transform;
            p.m_FlashTips = new Transform[0];
            // Three parallel lists indexed by chip: start slot, end slot and chip. For chip i both
            // slots sit at x = 1.5 * i - 3, so chip 0 is at -3 and chip 2 at 0. Start slots sit at
            // y -3 and end slots at y 1, while every chip begins at (0, 4).
            List<RectTransform> starts = p.m_DragStartSlot = new List<RectTransform>(), ends = p.m_DragEndSlot = new List<RectTransform>(), chips = p.m_DragItemList = new List<RectTransform>();
            for (int i = 0; i < TimetablePopup.CHIP_COUNT; i++)
            {
                starts.Add(Rect("Start", p.transform, 1.5f * i - 3f, -3f));
                ends.Add(Rect("End", p.transform, 1.5f * i - 3f, 1f));
                chips.Add(Rect("Chip", p.transform, 0f, 4f));
                // Chips start with dragging and collision off; the tests only drag them after
                // OpenTimetable has called MoveItemToStartSlot and waited.
                chips[i].gameObject.AddComponent<UGUIDrag>().enabled = false;
                CollisionTriggerTool tool = chips[i].gameObject.AddComponent<CollisionTriggerTool>();
                tool.enabled = false;
                // Each chip's tool targets only its own end slot's collider, so a chip dropped on
                // another chip's slot hits nothing and goes back to its start.
                tool.targetColliders.Add(ends[i].gameObject.AddComponent<BoxCollider2D>());
                tool.onHover.AddListener(p.OnItemHover);
            }
        });
    }

    static RectTransform Rect(string name, Transform parent, float x = 0f, float y = 0f)
    {
        RectTransform t = Add<RectTransform>(name, parent);
        t.anchoredPosition = new Vector2(x, y);
        return t;
    }

    /// <summary>
    /// Puts drag tool n on the first bar at anchored y = 400 - 150 * n, so tool 1 (the bag) sits at
    /// 250 and tool 5 (the heart) at -350. The first Icon child is where BuildScene parents the bag
    /// items; a second, inactive Icon goes under the drag target.
    /// </summary>
    CollisionTriggerTool Tool(int n, UnityAction<CollisionTriggerTool> hover, params Collider2D[] targets)
    {
        RectTransform t = Rect("Tool" + n, ui.m_FirstBar, 0f, 400f - 150f * n);
        Add<RectTransform>("Icon", t);
        CollisionTriggerTool tool = Tool(t, hover, targets);
        Add<RectTransform>("Icon", tool.drager.dragTarget).gameObject.SetActive(false);
        return tool;
    }

    /// <summary>
    /// Builds the level when the host loads "ClassRoom": the page holds the game and UI
    /// controllers, the room objects hang under the game's container, and the tools hang under the
    /// canvas's first bar.
    /// </summary>
    void BuildScene()
    {
        page = Add<ClassRoomPageManager>("ClassRoomPageManager");
        page.preloadList = new[] { "Bg.jpg", "bella.png", "Spencer.png" }.Select(f => "Level_ClassRoom/" + f).ToList();
        page.togetherParticle = Particle("Together");
        page.quanpingParticle = Particle("Quanping");
        page.levelfinishParticle = Particle("LevelFinish");
        page.m_StoryController = Add<ClassRoomStoryController>("Story");
        page.m_BeginText = Node("BeginText");
        Add<Text>("Text", page.m_BeginText);
        Add<Image>("Bg", page.m_BeginText);

        game = page.m_GameController = Add<ClassRoomGameController>("Game");
        game.preloadList = new List<string> { "Level_ClassRoom/TimetablePopupBg.png" };
        game.m_BackgroundMusic = new AudioClip { name = "ClassRoomMusic" };
        game.m_BellaAnimMat = new Material();
        game.m_SpencerAnimMat = new Material();
        Transform room = game.m_Container = Node("Container");
        game.m_Bg = Add<SpriteRenderer>("Bg", room);
        game.m_Desk = Node("Desk", room);
        // Bella and the hands are collider boxes at world points so the plane and heart drops can
        // hit them; the hands also get a HandPoint child.
        bella = Box("Bella", room, -1.5f, 2f);
        game.m_AnimatorBella = bella.gameObject.AddComponent<Animator>();
        game.m_AnimatorSpencer = Add<Animator>("Spencer", room);
        hands = Box("Hands", room, 1.5f, 2f);
        Node("HandPoint", hands.transform);
        game.m_AnimatorPlane = Add<Animator>("Plane", room);
        game.m_AnimatorLoveLetter = Add<Animator>("LoveLetter", room);
        letter = game.m_LetterPageManager = game.m_AnimatorLoveLetter.gameObject.AddComponent<LoveLetterPageManager>();
        letter.m_Animator = game.m_AnimatorLoveLetter;
        letter.m_PageAnimList = new[] { "Page1", "Page2", "Page3", "Close" };
        game.m_Timetable = Add<SpriteRenderer>("Timetable", room).transform;
        // Plane, love letter and timetable start hidden; step 3 is checked by the timetable
        // becoming active.
        foreach (Component c in new Component[] { game.m_AnimatorPlane, game.m_AnimatorLoveLetter, game.m_Timetable })
        {
            c.gameObject.SetActive(false);
        }

        Transform canvas = Add<RectTransform>("Canvas");
        // Scaled by 0.01, so a canvas unit is a hundredth of a world unit.
        canvas.localScale = Vector3.one * 0.01f;
        ui = page.m_UiController = Add<ClassRoomUIController>("UI", canvas);
        ui.m_BtnHome = Rect("BtnHome", canvas);
        ui.m_BtnStore = Rect("BtnStore", canvas);
        ui.m_BtnMoregame = Rect("BtnMoregame", canvas);
        ui.m_BtnProgress = Rect("BtnProgress", canvas);
        ui.m_FirstBar = Rect("FirstBar", canvas, -90f);
        ui.m_SecondBar = Rect("SecondBar", canvas, -120f);
        Rect("Content", Rect("Viewport", Rect("ScrollBar", ui.m_SecondBar)));
        game.m_DrawDeskItemTips = Rect("DeskItemTips", canvas);
        game.m_DrawDeskItemTips.gameObject.SetActive(false);

        Rect("Bg", ui.m_FirstBar);
        bag = Tool(1, game.OnDeskHover);
        bag.onStartDrag.AddListener(game.StartDragDeskObject);
        game.m_ObjectOnDesk = new List<ObjectOnDesk>();
        // Desk slots sit at x -1.5, 0 and 1.5 (y -1), each with a hidden Arrow. Item i waits under
        // the bag's Icon with slot i as its place, and rubbish piece i lies at x = 2 * i - 2, y
        // -3.5.
        for (int i = 0; i < 3; i++)
        {
            slots.Add(Box("Slot", game.m_Desk, 1.5f * i - 1.5f, -1f).transform);
            Node("Arrow", slots[i]).gameObject.SetActive(false);
            ObjectOnDesk item = Add<ObjectOnDesk>("Item", bag.transform.Find("Icon"));
            item.m_PlaceSlot = slots[i];
            Node("Image_Drag", item.transform);
            Node("Image", item.transform).gameObject.SetActive(false);
            game.m_ObjectOnDesk.Add(item);
            rubbish.Add(Box("Rubbish", room, 2f * i - 2f, -3.5f));
        }
        // The broom targets the three rubbish pieces, the plane targets Bella and the heart
        // targets the hands. The bag has no targets; its drag start goes to StartDragDeskObject
        // instead.
        broom = Tool(2, game.OnTool2Hover, rubbish.ToArray());
        broom.onStartDrag.AddListener(game.OnTool2StartDrag);
        Particle("Dust", broom.drager.dragTarget);
        // Tool 3 is a plain rect rather than a drag tool; OpenTimetable reaches it through
        // OnTool3Click.
        Rect("Tool3", ui.m_FirstBar);
        plane = Tool(4, game.OnTool4Hover, bella);
        heart = Tool(5, game.OnTool5Hover, hands);
    }

    void StartLevel()
    {
        EngineHost.LoadScene("ClassRoom");
        // Fourteen seconds is past the intro: the start test sees the story board gone and the
        // bars in place by 13.3 s.
        EngineHost.Run(14f);
    }

    static void DragTo(CollisionTriggerTool tool, Transform target)
    {
        // The tool is dragged over 0.1 s to the target's world position.
        EngineHost.Drag(tool.gameObject, 0.1f, target.position);
    }

    void HoldHands()
    {
        DragTo(heart, hands.transform);
        // The 3.6 s wait lets holding hands play out before step 5 and level completion are
        // checked.
        EngineHost.Run(3.6f);
    }

    void CompleteLevel()
    {
        StartLevel();
        // With steps 1 to 4 already true, holding hands is the last step and completes the level.
        page.STEP_1 = page.STEP_2 = page.STEP_3 = page.STEP_4 = true;
        HoldHands();
    }

    TimetablePopup OpenTimetable()
    {
        game.OnTool3Click(ui.m_FirstBar.Find("Tool3"));
        EngineHost.Run(0.4f);
        TimetablePopup popup = Object.FindObjectOfType<TimetablePopup>();
        // Chips are moved to their start slots and given 1.4 s before any drag.
        popup.MoveItemToStartSlot();
        EngineHost.Run(1.4f);
        return popup;
    }

    [Fact]
    public void StartTypesTextThenStoryBoardThenMusicPreloadAndBars()
    {
        EngineHost.LoadScene("ClassRoom");
        // By 0.6 s the typing sound has played. By 3.3 s the full text, story board 1 and the
        // story sound are shown, with the music not yet started. By 13.3 s the board is destroyed,
        // the music has played, the game's preload is in loadedSprite, and the first bar and
        // progress button stand at x 85 and -88.
        EngineHost.Run(0.6f);
        Assert.True(Logged("sound: UI/Type"));
        EngineHost.Run(2.7f);
        Assert.Equal("A year ago......", page.m_BeginText.Find("Text").GetComponent<Text>().text);
        StoryBoardPopup story = Object.FindObjectOfType<StoryBoardPopup>();
        Assert.Equal("storyboard/storyBoard_1.png", story.board.sprite.texture.name);
        Assert.True(Logged("sound: Level_ClassRoom/lv1story"));
        Assert.False(Logged("sound: ClassRoomMusic"));

        EngineHost.Run(10f);
        Assert.True(story == null);
        Assert.True(Logged("sound: ClassRoomMusic"));
        Assert.True(BaseLoader.loadedSprite.ContainsKey("Level_ClassRoom/TimetablePopupBg.png"));
        Assert.Equal(85f, ui.m_FirstBar.anchoredPosition.x);
        Assert.Equal(-88f, ui.m_BtnProgress.anchoredPosition.x);
    }

    [Fact]
    public void BagItemsOntoTheDeskOneByOneForStep1()
    {
        StartLevel();
        // Step 1 stays false until the third item lands. Each dropped item moves under the desk
        // onto its slot with its Image shown. The desk tips stay visible after items 0 and 1 but
        // not after item 2, and by then the bag tool is disabled.
        for (int i = 0; i < 3; i++)
        {
            Assert.False(page.STEP_1);
            DragTo(bag, slots[i]);
            EngineHost.Run(0.7f);
            Transform item = game.m_ObjectOnDesk[i].transform;
            Assert.Same(game.m_Desk, item.parent);
            Assert.Equal(slots[i].position, item.position);
            Assert.True(item.Find("Image").gameObject.activeSelf);
            Assert.Equal(i < 2, game.m_DrawDeskItemTips.gameObject.activeSelf);
        }
        Assert.True(page.STEP_1);
        Assert.False(bag.enabled);
    }

    [Fact]
    public void BroomSweepsThreePiecesOfRubbishForStep2()
    {
        StartLevel();
        foreach (BoxCollider2D piece in rubbish)
        {
            Assert.False(page.STEP_2);
            DragTo(broom, piece.transform);
            EngineHost.Run(1.8f);
            // A swept piece is destroyed within 1.8 s; STEP_2 needs all three.
            Assert.True(piece == null);
        }
        Assert.True(page.STEP_2);
    }

    [Fact]
    public void TimetableChipsOnTheirSlotsShowTimetableForStep3()
    {
        StartLevel();
        TimetablePopup popup = OpenTimetable();
        Assert.Same(BaseLoader.loadedSprite["Level_ClassRoom/TimetablePopupBg.png"], popup.m_Bg.sprite);
        Text progress = popup.m_Progress.GetComponent<Text>();
        for (int i = 0; i < TimetablePopup.CHIP_COUNT; i++)
        {
            EngineHost.Drag(popup.m_DragItemList[i].gameObject, 0.1f, popup.m_DragEndSlot[i].position);
            EngineHost.Run(0.4f);
            // The progress text reads "k / 5" after the k-th correct drop. STEP_3 waits until 1.6
            // s later, when the popup is gone and the timetable is shown.
            Assert.Equal((i + 1) + " / 5", progress.text);
        }
        Assert.False(page.STEP_3);
        EngineHost.Run(1.6f);
        Assert.True(popup == null);
        Assert.True(game.m_Timetable.gameObject.activeSelf);
        Assert.True(page.STEP_3);
    }

    [Fact]
    public void PlaneBringsLetterWhosePagesTurnOnTapOrTimeForStep4()
    {
        StartLevel();
        // The plane plays "animation" at once. After a tap at 2.8 s and 9.6 s more, the letter has
        // shown three pages; the next tap 1.6 s later plays Close. Only a tap after a further 1.6
        // s hides the letter within 0.2 s and sets STEP_4.
        DragTo(plane, bella.transform);
        Assert.Contains("animation", game.m_AnimatorPlane.played);
        EngineHost.Run(2.8f);
        letter.OnPointerClick();
        EngineHost.Run(9.6f);
        Assert.Equal(new[] { "Page1", "Page2", "Page3" }, game.m_AnimatorLoveLetter.played);
        EngineHost.Run(1.6f);
        letter.OnPointerClick();
        Assert.Equal(new[] { "Page1", "Page2", "Page3", "Close" }, game.m_AnimatorLoveLetter.played);
        Assert.False(page.STEP_4);
        EngineHost.Run(1.6f);
        letter.OnPointerClick();
        EngineHost.Run(0.2f);
        Assert.False(letter.gameObject.activeSelf);
        Assert.True(page.STEP_4);
    }

    [Fact]
    public void HeartOntoTheHandsHoldsHandsForStep5()
    {
        StartLevel();
        HoldHands();
        // Step 5 on its own plays "qianshou" on Bella and the holding-hands sound.
        Assert.Contains("qianshou", game.m_AnimatorBella.played);
        Assert.True(Logged("sound: Level_ClassRoom/holdinghands"));
        Assert.True(page.STEP_5);
    }

    [Fact]
    public void ChecklistTicksTheStepsDone()
    {
        StartLevel();
        HoldHands();
        ui.ShowProgressPopup(ui.m_BtnProgress);
        EngineHost.Run(0.4f);
        CheckListPopup popup = Object.FindObjectOfType<CheckListPopup>();
        // Only step 5 is done, so only the fifth tick is active.
        Assert.Equal(new[] { false, false, false, false, true }, popup.ticks.Select(t => t.activeSelf));
    }

    [Fact]
    public void LevelCompleteUnlocksMap2ShowsPresentThenMap()
    {
        CompleteLevel();
        // From map level 1, completion unlocks map 2, records it under "UnlockedMap" in sharedData
        // and counts one completed level. 2.4 s later the present popup is open, and closing it
        // loads MapPage.
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(2, BasePageManager.sharedData["UnlockedMap"]);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        EngineHost.Run(2.4f);
        Object.FindObjectOfType<PresentPopupController>().Close();
        EngineHost.Run(0.1f);
        Assert.True(Logged("scene: MapPage"));
    }

    [Fact]
    public void ReplayKeepsAFurtherMapLevelAndStillCounts()
    {
        UnlockManager.instance.SetMapLevel(3);
        CompleteLevel();
        // Completing with map level 3 already reached keeps 3 and writes no UnlockedMap, yet the
        // completion still counts.
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
        Assert.False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }

    [Fact]
    public void ChipOnAnotherSlotGoesBackToItsStartAndCountsNothing()
    {
        StartLevel();
        TimetablePopup popup = OpenTimetable();
        // Chip 0 dropped on chip 1's end slot goes back to start slot 0, and the progress text
        // stays empty.
        EngineHost.Drag(popup.m_DragItemList[0].gameObject, 0.1f, popup.m_DragEndSlot[1].position);
        EngineHost.Run(0.4f);
        Assert.Equal(popup.m_DragStartSlot[0].position, popup.m_DragItemList[0].position);
        Assert.Equal("", popup.m_Progress.GetComponent<Text>().text);
    }

    [Fact]
    public void LockedToolAndIconOpenTheShopAndPurchasesUnlockThem()
    {
        StartLevel();
        // A locked BaseTool with a Full_Level shop on the heart blocks step 5, and a locked icon
        // is placed in the UI's bar content.
        BaseTool lockedTool = heart.gameObject.AddComponent<BaseTool>();
        lockedTool.iapShopType = IapPopUp.IapShopType.Full_Level;
        lockedTool.isLocked = true;
        RectTransform content = Rect("Content", ui.transform);
        ui.m_BarContentList = new List<RectTransform> { content };
        ToolIconButton icon = Rect("Icon", content).gameObject.AddComponent<ToolIconButton>();
        icon.isLocked = true;
        bool clicked = false;
        icon.onClick.AddListener(() => clicked = true);
        HoldHands();
        Assert.False(page.STEP_5);

        // Tapping the locked icon and the locked tool each opens a shop popup. Buying option 2
        // without payment leaves the tool locked. Once paid, it unlocks the tool but not the icon,
        // whose click stays blocked until option 1 is bought.
        EngineHost.Tap(icon.gameObject);
        EngineHost.Tap(heart.gameObject);
        Assert.Equal(2, Object.FindObjectsOfType<IapPopUp>().Length);
        IapPopUp.Instance.OnClickBuy(2);
        Assert.True(lockedTool.isLocked);

        PluginManager.Instance.answerPaid = true;
        IapPopUp.Instance.OnClickBuy(2);
        Assert.False(lockedTool.isLocked);
        Assert.True(icon.isLocked && !clicked);
        IapPopUp.Instance.OnClickBuy(1);
        EngineHost.Tap(icon.gameObject);
        Assert.True(clicked);
        HoldHands();
        Assert.True(page.STEP_5);
    }
}
