/*
 * Builds the LaunchPage and HomePage scenes in code. Register gives EngineHost one builder per
 * scene name, and each builder runs when its scene loads. A builder creates the page's manager
 * object, fills the fields an inspector would set, and lays out the home buttons on a scaled
 * canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// What the LaunchPage and HomePage scenes hold: their objects, inspector fields and preload lists.
public static class HomeScenes
{
    /// <summary>
    /// Paths are relative to StreamingAssets, where BaseLoader.LoadSprite reads pictures. The home
    /// manager gets a new list copied from this array, so editing its preloadList leaves the array
    /// unchanged.
    /// </summary>
    public static readonly string[] HomePreload =
    {
        "HomePage/PRIVACY_POLICY.png", "HomePage/RESET.png", "HomePage/RATEUS2.png", "HomePage/play2.png", "HomePage/play3.png",
        "HomePage/store.png", "HomePage/startpage.jpg", "HomePage/StartAnimation.png", "HomePage/LogoAnimation.png"
    };

    /// <summary>
    /// Program calls this before its first LoadScene, so both names resolve to a builder.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("LaunchPage", BuildLaunchPage);
        EngineHost.RegisterScene("HomePage", BuildHomePage);
    }

    static void BuildLaunchPage()
    {
        LaunchPageManager launch = new GameObject("LaunchPageManager").AddComponent<LaunchPageManager>();
        launch.ios_full_version = " bella.full_version ";
        launch.ios_all_content = "bella.all_content";
        launch.ios_all_level = "bella.all_level";
        launch.ios_no_ads = "bella.no_ads";
        launch.bgVolume = 0.6f;
    }

    /// <summary>
    /// The object is parented with worldPositionStays false, so it takes on the canvas's 0.01
    /// scale: a local position of (300, 500) ends up at world (3, 5).
    /// </summary>
    static RawImage Button(string name, Transform canvas, float x, float y)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(canvas, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go.AddComponent<RawImage>();
    }

    static void BuildHomePage()
    {
        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        // With this scale, button offsets given in hundreds become a few world units.
        canvas.localScale = Vector3.one * 0.01f;

        HomePageManager home = new GameObject("HomePageManager").AddComponent<HomePageManager>();
        home.preloadList = new List<string>(HomePreload);
        home.privacyUrl = "https://example.org/privacy";
        home.m_LogoAnimationMat = new Material { name = "LogoAnimation" };
        home.m_StartAnimationMat = new Material { name = "StartAnimation" };
        home.bg = new GameObject("Bg").AddComponent<SpriteRenderer>();

        GameObject logo = new GameObject("Logo");
        logo.transform.position = new Vector3(0f, 2f, 0f);
        // Program taps this Animator's object to move past the logo.
        home.logoAnimator = logo.AddComponent<Animator>();
        logo.AddComponent<LogoController>();

        home.btnPrivacy = Button("BtnPrivacy", canvas, -300f, 500f);
        home.btnReset = Button("BtnReset", canvas, 300f, 500f);
        home.btnRateUs = Button("BtnRateUs", canvas, 300f, 400f);
        home.btnStore = Button("BtnStore", canvas, -300f, 400f);
        home.btnArrow = Button("BtnArrow", canvas, 120f, -300f);
        home.btnPlay = Button("BtnPlay", canvas, 0f, -300f);
        // Only Play gets the touch scale and a particle child, which is parented to the button so
        // it follows it.
        home.btnPlay.gameObject.AddComponent<UITouchScale>();
        GameObject particle = new GameObject("Particle", typeof(RectTransform));
        particle.transform.SetParent(home.btnPlay.transform, false);
        particle.AddComponent<Particle2DUGUI>();
    }
}
