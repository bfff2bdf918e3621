/*
 * Checks the map page by building its scene in memory, loading it through the engine host and
 * advancing simulated seconds. Each test first sets unlock or progress state through
 * UnlockManager, PlayerPrefs or the shared data, then loads "MapPage". It then checks which state
 * child of each level button is active, what was logged as sound, animation or SDK calls, and what
 * was saved. BuildMap runs whenever the scene loads and reassigns m_View and m_UI, so after a
 * reload the fields point at the newest copy of the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    /// <summary>
    /// Set only inside BuildMap, so it is null until "MapPage" has been loaded once.
    /// </summary>
    MapPageViewController m_View;
    MapUIController m_UI;

    public MapTests()
    {
        // Registering BuildMap under "MapPage" makes every EngineHost.LoadScene("MapPage") call
        // it.
        EngineHost.RegisterScene("MapPage", BuildMap);
    }

    void BuildMap()
    {
        MapPageManager map = Add<MapPageManager>("MapPageManager");
        // The background entry is the key the first test uses in BasePageManager.loadedSprite to
        // confirm the background sprite was taken from the preload.
        map.preloadList = new List<string> { "MapPage/Bella.png", "MapPage/Light.png", "MapPage/Pillow.png", "MapPage/Bg.jpg" };
        map.m_BellaAnimationMat = new Material();
        map.m_LightAnimationMat = new Material();
        map.m_PillowAnimationMat = new Material();
        map.togetherParticle = Particle("Together");

        // The chained assignment hands the same controller to the manager and to the test field.
        MapPageViewController view = m_View = map.viewController = Add<MapPageViewController>("View");
        view.container = Node("Container", view.transform);
        view.bg = Add<SpriteRenderer>("Bg", view.container);
        view.m_LevelButtonRoot = Node("Levels", view.container);
        // Five level nodes "L1".."L5" sit at x = i - 3, so from -2 to 2. Each has three state
        // children named state plus number, so L3 holds "Active_3", "Lock_3" and "Select_3", and
        // each of those has a "Point" child. Shows and Button find these by path.
        for (int i = 1; i <= 5; i++)
        {
            Transform level = Node("L" + i, view.m_LevelButtonRoot, i - 3f, 0f);
            foreach (string state in new[] { "Active_", "Lock_", "Select_" })
            {
                Node("Point", Box(state + i, level, i - 3f, 0f, 0.6f).transform);
            }
        }
        view.m_Bella = Add<Animator>("Bella");
        view.m_Light = Add<Animator>("Light");
        view.m_Pillow = Add<Animator>("Pillow");
        view.m_LightMask = Node("LightMask");
        view.m_SceneMask = Add<Animator>("SceneMask").transform;

        MapUIController ui = m_UI = map.uiController = Add<MapUIController>("UI");
        // The sound button carries a real Toggle, so tapping it in the sound test flips its state.
        ui.btnSound = Add<RectTransform>("BtnSound").gameObject.AddComponent<Toggle>();
        ui.btnHome = Add<RectTransform>("BtnHome");
        ui.btnMoregame = Add<RectTransform>("BtnMoregame");
        ui.btnStore = Add<RectTransform>("BtnStore");
        ui.btnSkip = Add<RectTransform>("BtnSkip");
        ui.btnSkip.gameObject.AddComponent<UITouchScale>();
        TalkUIController talk = ui.m_TalkUI = Add<TalkUIController>("Talk");
        talk.leftBubbles = new[] { Add<SpriteRenderer>("Left", talk.transform) };
        talk.rightBubbles = new[] { Add<SpriteRenderer>("Right", talk.transform) };
        talk.btnNext = Node("Next", talk.transform).gameObject;
        Add<SpriteLayerInputManager>("Input");
    }

    /// <summary>
    /// Sets the first-enter flag to 1 so the map opens without the intro story. The first-visit and
    /// skip tests leave it out to get the story.
    /// </summary>
    static void VisitedBefore()
    {
        UnlockManager.instance.SetFirstEnterLevel1(1);
    }

    /// <summary>
    /// For (2, "Select") the path is "L2/Select_2". A state name with no matching child makes Find
    /// return null, so the test fails with an exception instead of returning false.
    /// </summary>
    bool Shows(int level, string state)
    {
        return m_View.m_LevelButtonRoot.Find("L" + level + "/" + state + "_" + level).gameObject.activeSelf;
    }

    /// <summary>
    /// Uses the same path as Shows but returns the object so it can be tapped.
    /// </summary>
    GameObject Button(int level, string state)
    {
        return m_View.m_LevelButtonRoot.Find("L" + level + "/" + state + "_" + level).gameObject;
    }

    [Fact]
    public void LevelButtonsFollowTheUnlockedLevelAndTheCurrentOne()
    {
        // Map level 3 with current level 2 gives this result: levels 1 and 3 are Active, level 2
        // is Select and not Active, and levels 4 and 5 are Lock. Level 5 (child index 4) stays at
        // full scale because no story is hiding the buttons.
        VisitedBefore();
        UnlockManager.instance.SetMapLevel(3);
        UnlockManager.currentLv = 2;
        EngineHost.LoadScene("MapPage");
        EngineHost.Run(2f);

        Assert.True(Shows(1, "Active") && Shows(2, "Select") && Shows(3, "Active") && Shows(4, "Lock") && Shows(5, "Lock"));
        Assert.False(Shows(2, "Active") || Shows(4, "Active"));
        Assert.Equal(Vector3.one, m_View.m_LevelButtonRoot.GetChild(4).localScale);
        Assert.Same(BasePageManager.loadedSprite["MapPage/Bg.jpg"], m_View.bg.sprite);
        Assert.True(Logged("log: [SDK] ModuleManager.EnterModule(\"comb1.0_map\", False)"));
    }

    [Fact]
    public void FirstVisitTellsTheStoryOnceThenShowsTheMap()
    {
        // With no earlier visit, the story starts. After 9 s Bella has played "map1" first, the
        // left bubble is up, the skip button sits at y -60 and the level buttons are scaled to
        // zero. The first-enter flag is already cleared at that point.
        EngineHost.LoadScene("MapPage");
        EngineHost.Run(9f);
        Assert.Equal("map1", m_View.m_Bella.played[0]);
        Assert.True(Logged("sound: Map/phonemsg") && Logged("animation: Light TurnLightOn"));
        Assert.True(m_UI.m_TalkUI.leftBubbles[0].gameObject.activeSelf);
        // The last argument compares the values to 2 decimal places.
        Assert.Equal(-60f, m_UI.btnSkip.anchoredPosition.y, 2);
        Assert.Equal(Vector3.zero, m_View.m_LevelButtonRoot.GetChild(0).localScale);
        Assert.False(UnlockManager.instance.IsFirstEnterLevel1());

        // After 25 more seconds the story has finished. The bubble is hidden and the buttons are
        // back at full scale, and a reload plays only "standby1".
        EngineHost.Run(25f);
        Assert.True(Logged("sound: Map/dialogue4") && Logged("animation: Pillow Blasting"));
        Assert.False(m_UI.m_TalkUI.leftBubbles[0].gameObject.activeSelf);
        Assert.Equal(Vector3.one, m_View.m_LevelButtonRoot.GetChild(0).localScale);

        EngineHost.LoadScene("MapPage");
        EngineHost.Run(2f);
        Assert.Equal(new[] { "standby1" }, m_View.m_Bella.played);
    }

    [Fact]
    public void SkipEndsTheStoryAtOnce()
    {
        EngineHost.LoadScene("MapPage");
        EngineHost.Run(9f);
        // Skipping 9 s into the story jumps straight to "standby1". The later dialogue and
        // animation are never logged, and the skip button moves back to y 55.
        MapPageManager.Instance.Skip();
        EngineHost.Run(30f);

        Assert.Equal(new[] { "map1", "standby1" }, m_View.m_Bella.played);
        Assert.False(Logged("sound: Map/dialogue4") || Logged("animation: Pillow Blasting"));
        Assert.False(m_UI.m_TalkUI.rightBubbles[0].gameObject.activeSelf);
        Assert.Equal(55f, m_UI.btnSkip.anchoredPosition.y, 2);
        Assert.Equal(Vector3.one, m_View.m_LevelButtonRoot.GetChild(0).localScale);
    }

    [Fact]
    public void LaterVisitsShowLevelFourSceneOnceAndLevelFiveForGood()
    {
        VisitedBefore();
        // With level 4 finished, the first load plays "map2" with its dialogue. The next load
        // plays only "standby1", and once level 5 is finished every load plays "standby3".
        UnlockManager.instance.SetLevelFinished(4);
        EngineHost.LoadScene("MapPage");
        EngineHost.Run(8f);
        Assert.Equal(new[] { "map2" }, m_View.m_Bella.played);
        Assert.True(Logged("sound: Map/dialogue6"));

        EngineHost.LoadScene("MapPage");
        EngineHost.Run(1f);
        Assert.Equal(new[] { "standby1" }, m_View.m_Bella.played);

        UnlockManager.instance.SetLevelFinished(5);
        EngineHost.LoadScene("MapPage");
        EngineHost.Run(1f);
        Assert.Equal(new[] { "standby3" }, m_View.m_Bella.played);
    }

    [Fact]
    public void ANewlyUnlockedLevelGoesFromLockedToSelected()
    {
        VisitedBefore();
        UnlockManager.instance.SetMapLevel(2);
        // Putting "UnlockedMap" in the shared data asks the page to animate level 2 being
        // unlocked.
        BasePageManager.sharedData["UnlockedMap"] = 2;
        EngineHost.LoadScene("MapPage");
        // Waits only until the background sprite is set. At that point level 2 still shows Lock
        // and the key has already been removed, so the animation runs only once.
        EngineHost.RunUntil(() => m_View.bg.sprite != null);
        Assert.True(Shows(2, "Lock"));
        Assert.False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));

        // One second later level 2 is selected, the current level 2 is saved in memory and under
        // "CurrentLv", and the particle has played exactly once.
        EngineHost.Run(1f);
        Assert.True(Shows(2, "Select") && Shows(1, "Active"));
        Assert.Equal(2, UnlockManager.currentLv);
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLv"));
        Assert.Equal(1, MapPageManager.Instance.togetherParticle.playCount);
        Assert.True(Logged("sound: UI/shiny"));
    }

    [Fact]
    public void TappingAnOpenLevelLoadsItAndALockedOneDoesNothing()
    {
        VisitedBefore();
        UnlockManager.instance.SetMapLevel(2);
        // A bare "MakeCake" scene gives the level tap something to load.
        EngineHost.RegisterScene("MakeCake", () => new GameObject("MakeCake"));
        EngineHost.LoadScene("MapPage");
        EngineHost.Run(2f);

        // Tapping a locked level starts no loading at all, even 2 s later.
        EngineHost.Tap(Button(4, "Lock"));
        EngineHost.Run(2f);
        Assert.True(Loading.current == null);

        // An open level is selected at once. After 0.5 s the container has zoomed in, and the
        // loading screen appears only once "MakeCake" is active, 1 s later.
        EngineHost.Tap(Button(2, "Active"));
        Assert.True(Shows(2, "Select") && Shows(1, "Active"));
        EngineHost.Run(0.5f);
        Assert.Equal(2, UnlockManager.currentLv);
        Assert.True(m_View.container.localScale.x > 1f);
        Assert.False(Loading.current.transform.Find("Screen").gameObject.activeSelf);
        EngineHost.Run(1f);
        Assert.Equal("MakeCake", SceneManager.GetActiveScene().name);
        Assert.True(Loading.current.transform.Find("Screen").gameObject.activeSelf);
    }

    [Fact]
    public void SoundToggleMutesAndIsRemembered()
    {
        VisitedBefore();
        EngineHost.LoadScene("MapPage");
        EngineHost.Run(1f);
        EngineHost.Tap(m_UI.btnSound.gameObject);
        // The default in GetInt is the opposite of the expected value, so a missing key fails the
        // check.
        Assert.Equal(0, PlayerPrefs.GetInt("audio", 1));
        Assert.Equal(0f, AudioListener.volume);

        EngineHost.Tap(m_UI.btnSound.gameObject);
        Assert.Equal(1, PlayerPrefs.GetInt("audio", 0));
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void RatePromptAfterEveryThirdLevelUntilRated()
    {
        VisitedBefore();
        // Reloads the map and counts the rate popups that exist after one second.
        int Prompts()
        {
            EngineHost.LoadScene("MapPage");
            EngineHost.Run(1f);
            return Object.FindObjectsOfType<RateUsPopUp>().Length;
        }

        // Two completed levels give no prompt and the third gives one. After SetRateUsed no prompt
        // appears, even though the count stays at three.
        UnlockManager.instance.SaveLvCompleteCount();
        UnlockManager.instance.SaveLvCompleteCount();
        Assert.Equal(0, Prompts());
        UnlockManager.instance.SaveLvCompleteCount();
        Assert.Equal(1, Prompts());
        UnlockManager.instance.SetRateUsed();
        Assert.Equal(0, Prompts());
    }

    [Fact]
    public void ShopPurchaseUnlocksNothingUnpaidAndIsRememberedWhenPaid()
    {
        VisitedBefore();
        EngineHost.LoadScene("MapPage");
        EngineHost.Run(1f);
        m_View.OpenShop();
        EngineHost.Run(0.4f);
        // While the plugin answers unpaid, buying item 0 or restoring unlocks nothing.
        IapPopUp.Instance.OnClickBuy(0);
        IapPopUp.Instance.OnClickRestore();
        Assert.False(UnlockManager.instance.IsLevelsUnlocked() || UnlockManager.instance.IsContentsUnlocked());

        // Once paid, item 2 unlocks the levels only. Closing the popup clears IapPopUp.Instance
        // after 0.4 s.
        PluginManager.Instance.answerPaid = true;
        IapPopUp.Instance.OnClickBuy(2);
        Assert.True(UnlockManager.instance.IsLevelsUnlocked());
        Assert.False(UnlockManager.instance.IsContentsUnlocked());
        IapPopUp.Instance.Close();
        EngineHost.Run(0.4f);
        Assert.Null(IapPopUp.Instance);

        // The unlock still reads the same after a host reset on the persistent data path, so it
        // was stored and not just held in memory.
        EngineHost.Reset(Application.persistentDataPath);
        Assert.True(UnlockManager.instance.IsLevelsUnlocked());
        Assert.False(UnlockManager.instance.IsContentsUnlocked());
    }
}
