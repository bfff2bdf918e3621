/*
 * Runs the home screen. Init hides the logo and play controls and caches the two animation
 * materials' textures, and PreLoadComplete fills the buttons, background and those materials from
 * loaded assets. Once the loading screen is removed, ShowAnim reveals the logo and then the play
 * button. The buttons start the story page, reset progress after confirmation, show the rate popup
 * or open privacyUrl. Update offers a quit prompt on Escape, and OnDisable restores the cached
 * textures on the shared materials.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using ADFix;

public class HomePageManager : GamePageManager
{
    public static HomePageManager Instance;
    [Space]
    public Material m_LogoAnimationMat;
    public Material m_StartAnimationMat;
    public Animator logoAnimator;
    public RawImage btnPrivacy;
    public RawImage btnReset;
    public RawImage btnRateUs;
    public RawImage btnPlay;
    public RawImage btnArrow;
    public RawImage btnStore;
    public SpriteRenderer bg;

    public string privacyUrl;

    Texture m_CachedLogoTex;
    Texture m_CachedStartAnimationTex;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        // The logo, play button and arrow start at zero scale, with the arrow turned 90 degrees;
        // ShowAnim grows them in, and touch scaling on the play button stays off until it has
        // finished.
        logoAnimator.transform.localScale = Vector3.zero;
        m_CachedLogoTex = m_LogoAnimationMat.mainTexture;
        m_CachedStartAnimationTex = m_StartAnimationMat.mainTexture;
        btnPlay.transform.localScale = Vector3.zero;
        btnArrow.transform.localScale = Vector3.zero;
        btnArrow.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
        btnPlay.GetComponent<UITouchScale>().enabled = false;
        GlobalManager.Instance.SendEnterGame();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        btnPrivacy.texture = loadedTexture2D["HomePage/PRIVACY_POLICY.png"];
        btnReset.texture = loadedTexture2D["HomePage/RESET.png"];
        btnRateUs.texture = loadedTexture2D["HomePage/RATEUS2.png"];
        btnPlay.texture = loadedTexture2D["HomePage/play2.png"];
        btnArrow.texture = loadedTexture2D["HomePage/play3.png"];
        btnStore.texture = loadedTexture2D["HomePage/store.png"];
        bg.sprite = loadedSprite["HomePage/startpage.jpg"];
        m_StartAnimationMat.mainTexture = loadedTexture2D["HomePage/StartAnimation.png"];
        m_LogoAnimationMat.mainTexture = loadedTexture2D["HomePage/LogoAnimation.png"];
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_home");
        StartCoroutine(ShowAnim());
    }

    IEnumerator ShowAnim()
    {
        yield return new WaitForSeconds(3f);
        AudioManager.Instance.PlayMusic("Home/femalelogo0012");
        logoAnimator.Play("appear");
        // The logo is scaled up only after a frame has passed, so the animator has begun "appear"
        // before the logo becomes visible.
        yield return new WaitForEndOfFrame();
        logoAnimator.transform.localScale = Vector3.one * 100;
        yield return new WaitForSeconds(0.75f);
        AudioManager.Instance.PlaySoundEffect("Home/logohit");
        yield return new WaitForSeconds(1f);
        // Timeline after loading is removed: 3 s, one frame, 0.75 s to the hit sound, then 1 s.
        // The 0.5 s play-button pop is awaited, and only then do the arrow's 0.4 s grow and
        // unrotate run and touch scaling turn on.
        yield return btnPlay.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
        btnArrow.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        btnArrow.transform.DOLocalRotate(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        btnPlay.GetComponent<UITouchScale>().enabled = true;
    }

    public void OnClickPlay()
    {
        AudioManager.Instance.PlaySoundEffect("Home/femaleplaybutton");
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        Loading.Create("StoryPage", 1.2f);
    }

    public void OnClickReset()
    {
        ConfirmPopUpController popUp = ConfirmPopUpController.CreateAlert();
        // Enlarges the alert text by 5 before showing the reset question.
        popUp.txtInfo.fontSize += 5;
        popUp.Show("Reset all progress?", delegate(bool confirmed) {
            if(confirmed){ 
                // Progress is reset only on confirmation; cancelling leaves it untouched.
                UnlockManager.instance.ResetMapLevel();
            }           
        });

    }

    public void OnClickRateus()
    {
        BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
    }

    public void OnClickPrivacy()
    {
        Application.OpenURL(privacyUrl);
    }

    void OnDisable()
    {
        if (m_CachedStartAnimationTex && m_StartAnimationMat)
        {
            m_StartAnimationMat.mainTexture = m_CachedStartAnimationTex;
        }
        if (m_CachedLogoTex && m_LogoAnimationMat)
        {
            m_LogoAnimationMat.mainTexture = m_CachedLogoTex;
        }
    }


    void Update()
    {
        // The quit prompt opens only while no loading screen is active and no confirm popup
        // exists, so repeated Escape presses do not stack alerts.
        if (Loading.current == null && Input.GetKeyDown(KeyCode.Escape) && ConfirmPopUpController.instance == null)
        {
            ConfirmPopUpController popUp = ConfirmPopUpController.CreateAlert();
            popUp.Show("Are you sure you want to quit this game?", result =>
                {
                    if (result)
                    {
                        PluginManager.Instance.QuitGame();
                    }
                });
        }
	}
}
