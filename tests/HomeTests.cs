/*
 * Checks the launch page and the home page: the settings and saved values launch reads, the home
 * intro timing, the logo tap cool-down, the Play, Reset, Rate, Privacy and Escape handlers, and
 * the praise-sound counter. StartHome registers the home scenes, loads HomePage, runs the host for
 * the given seconds and returns the page manager's Instance. A run of 0.5 s leaves the intro
 * unfinished, while 7 s lets it end. The checks read host log lines, saved unlock state, popup
 * instances and the active scene name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HomeTests : GameTest
{
    static HomePageManager StartHome(float seconds)
    {
        HomeScenes.Register();
        EngineHost.LoadScene("HomePage");
        EngineHost.Run(seconds);
        return HomePageManager.Instance;
    }

    [Fact]
    public void LaunchSetsUpTheStoreAndSoundThenLoadsHome()
    {
        HomeScenes.Register();
        // Saved audio 0 shows up as a listener volume of 0, and the saved level 3 as
        // UnlockManager.currentLv.
        PlayerPrefs.SetInt("audio", 0);
        PlayerPrefs.SetInt("CurrentLv", 3);
        EngineHost.LoadScene("LaunchPage");
        EngineHost.Run(0.1f);

        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(Input.multiTouchEnabled);
        Assert.Equal("bella.full_version", UnlockManager.full_version);
        Assert.Equal("bella.no_ads", UnlockManager.no_ads);
        Assert.Equal(3, UnlockManager.currentLv);
        Assert.True(Logged("log: [SDK] ModuleManager.EnterModule(\"comb1.0_studio\", True)"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0.6f, AudioManager.Instance.bgMusicVolume);
        Assert.True(Loading.current.isLaunchLoading);
        // By 0.1 s HomePage is already the active scene while the launch loading cover stays up;
        // the cover is still there at 2.9 s and gone by 3.4 s.
        Assert.Equal("HomePage", SceneManager.GetActiveScene().name);

        EngineHost.Run(2.8f);
        Assert.True(Loading.current != null);
        EngineHost.Run(0.5f);
        Assert.True(Loading.current == null);
    }

    [Fact]
    public void HomeIntroShowsLogoThenMakesPlayTouchable()
    {
        HomePageManager home = StartHome(0.5f);
        Assert.Same(BasePageManager.loadedTexture2D["HomePage/play2.png"], home.btnPlay.texture);
        Assert.Same(BasePageManager.loadedSprite["HomePage/startpage.jpg"], home.bg.sprite);
        Assert.Same(BasePageManager.loadedTexture2D["HomePage/LogoAnimation.png"], home.m_LogoAnimationMat.mainTexture);
        Assert.True(Logged("log: [SDK] ModuleManager.EnterModule(\"comb1.0_home\", True)"));
        // During the intro Play is scaled to zero and ignores touch. By 6.5 s the logo has
        // appeared at scale 100, its sounds have played, and Play and the arrow are at full scale
        // and upright.
        Assert.Equal(Vector3.zero, home.btnPlay.transform.localScale);
        Assert.False(home.btnPlay.GetComponent<UITouchScale>().enabled);

        EngineHost.Run(6f);
        Assert.Equal(new[] { "appear" }, home.logoAnimator.played);
        Assert.Equal(Vector3.one * 100, home.logoAnimator.transform.localScale);
        Assert.True(Logged("sound: Home/femalelogo0012") && Logged("sound: Home/logohit"));
        Assert.Equal(Vector3.one, home.btnPlay.transform.localScale);
        Assert.Equal(Vector3.one, home.btnArrow.transform.localScale);
        Assert.Equal(0f, home.btnArrow.transform.localEulerAngles.z, 2);
        Assert.True(home.btnPlay.GetComponent<UITouchScale>().enabled);
    }

    [Fact]
    public void LogoKicksOnTapAndIgnoresTapsForOneAndAHalfSeconds()
    {
        HomePageManager home = StartHome(7f);
        GameObject logo = home.logoAnimator.gameObject;
        // The second tap falls inside the cool-down and adds no kick; a tap 1.5 s later does.
        EngineHost.Tap(logo);
        EngineHost.Tap(logo);
        Assert.Equal(new[] { "appear", "kick" }, home.logoAnimator.played);

        EngineHost.Run(1.5f);
        EngineHost.Tap(logo);
        Assert.Equal(new[] { "appear", "kick", "kick" }, home.logoAnimator.played);
    }

    [Fact]
    public void PlayLoadsTheStoryPageAfterItsDelay()
    {
        HomePageManager home = StartHome(7f);
        // An empty StoryPage for Play to load.
        EngineHost.RegisterScene("StoryPage", () => new GameObject("Story"));
        home.OnClickPlay();

        Assert.True(Logged("sound: Home/femaleplaybutton") && Logged("sound: UI/button_common"));
        Assert.Equal(1, home.btnPlay.GetComponentInChildren<Particle2DUGUI>().playCount);
        Assert.True(Loading.current.transform.Find("Screen").gameObject.activeSelf);
        // Play shows the loading screen at once, but the scene changes between 1.1 s and 1.3 s,
        // and Loading remembers HomePage as the scene left.
        EngineHost.Run(1.1f);
        Assert.Equal("HomePage", SceneManager.GetActiveScene().name);
        EngineHost.Run(0.2f);
        Assert.Equal("StoryPage", SceneManager.GetActiveScene().name);
        Assert.Equal("HomePage", Loading.prevSceneName);
    }

    [Fact]
    public void ResetAsksFirstAndOnlyYesResetsTheMap()
    {
        HomePageManager home = StartHome(0.5f);
        UnlockManager.instance.SetMapLevel(3);
        UnlockManager.currentLv = 3;

        home.OnClickReset();
        ConfirmPopUpController confirm = ConfirmPopUpController.instance;
        Assert.Equal("Reset all progress?", confirm.txtInfo.text);
        Assert.Equal(19, confirm.txtInfo.fontSize);
        // No closes the confirm within 0.4 s and keeps map level 3; Yes sets both the map level
        // and the current level back to 1.
        confirm.OnClickNo();
        EngineHost.Run(0.4f);
        Assert.Null(ConfirmPopUpController.instance);
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());

        home.OnClickReset();
        ConfirmPopUpController.instance.OnClickYes();
        Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.currentLv);
    }

    [Fact]
    public void RatingTheGameMarksItRated()
    {
        HomePageManager home = StartHome(0.5f);
        home.OnClickRateus();
        RateUsPopUp rate = Object.FindObjectOfType<RateUsPopUp>();
        Assert.False(UnlockManager.instance.GetRateUsed());

        // The rated flag turns true only once the popup's Rate button is used, which also opens
        // the rate url.
        rate.OnClickRate();
        Assert.True(UnlockManager.instance.GetRateUsed());
        Assert.True(Logged("url: https://example.org/rate"));
    }

    [Fact]
    public void PrivacyOpensTheUrl()
    {
        StartHome(0.5f).OnClickPrivacy();
        Assert.True(Logged("url: https://example.org/privacy"));
    }

    [Fact]
    public void EscapeAsksBeforeQuittingButNotWhileLoading()
    {
        HomeScenes.Register();
        EngineHost.LoadScene("LaunchPage");
        EngineHost.Run(1f);
        // At 1 s the launch loading is still up and Escape opens nothing. By 4 s a double press
        // yields a single confirm, and No keeps the game running. After that confirm has closed,
        // Escape then Yes requests quit.
        EngineHost.PressKey(KeyCode.Escape);
        Assert.Null(ConfirmPopUpController.instance);

        EngineHost.Run(3f);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.PressKey(KeyCode.Escape);
        Assert.Single(Object.FindObjectsOfType<ConfirmPopUpController>());
        ConfirmPopUpController.instance.OnClickNo();
        Assert.False(EngineHost.quitRequested);

        EngineHost.Run(0.4f);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.PressKey(KeyCode.Escape);
        ConfirmPopUpController.instance.OnClickYes();
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void PraiseSoundsPlayEveryNthTimeAndCountAgainAfterReset()
    {
        GamePageManager page = StartHome(0.5f);
        // A praise sound plays on every third "select" call: calls 1 and 2 play none and call 3
        // plays one. Call 4 starts a new count that the reset clears, so calls 5 and 6 play none,
        // where without the reset call 6 would have. The third call after the reset brings the
        // total to 2.
        page.SetSounds(new[] { "Common/great", "Common/nice" }, 3, "select");
        int Praises() => EngineHost.log.FindAll(l => l == "sound: Common/great" || l == "sound: Common/nice").Count;

        page.PlayRandomSound("select");
        page.PlayRandomSound("select");
        Assert.Equal(0, Praises());
        page.PlayRandomSound("select");
        Assert.Equal(1, Praises());

        page.PlayRandomSound("select");
        page.ResetSoundRandCount("select");
        page.PlayRandomSound("select");
        page.PlayRandomSound("select");
        Assert.Equal(1, Praises());
        page.PlayRandomSound("select");
        page.PlayRandomSound("unknown");
        Assert.Equal(2, Praises());
    }
}
