/*
 * Sets up and runs the map page, exposing the instance through a static Instance assigned in
 * Awake. Init points three animation materials at textures preloaded in BasePageManager's cache,
 * keeping each material's previous texture so OnDisable can put it back. Once the loading screen
 * is gone, it enters a module (unless arriving from StoryPage) and picks one opening animation
 * from the unlock progress. Skip cuts a running intro short and jumps to the same resting state
 * the non-intro cases use.
 */
using UnityEngine;
using System;

public class MapPageManager : GamePageManager
{
    public static MapPageManager Instance;

    public Material m_BellaAnimationMat;
    Texture m_CachedBellaAnimationTex;

    public Material m_LightAnimationMat;
    Texture m_CachedLightAnimationTex;

    public Material m_PillowAnimationMat;
    Texture m_CachedPillowAnimationTex;

    [Space]
    public MapPageViewController viewController;
    public MapUIController uiController;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Each cached texture is read before it is overwritten; doing it in the other order would
    /// cache the loaded texture and OnDisable could not restore the material.
    /// </summary>
    protected override void Init()
    {
        m_CachedBellaAnimationTex = m_BellaAnimationMat.mainTexture;
        m_BellaAnimationMat.mainTexture = BasePageManager.loadedTexture2D["MapPage/Bella.png"];

        m_CachedLightAnimationTex = m_LightAnimationMat.mainTexture;
        m_LightAnimationMat.mainTexture = BasePageManager.loadedTexture2D["MapPage/Light.png"];

        m_CachedPillowAnimationTex = m_PillowAnimationMat.mainTexture;
        m_PillowAnimationMat.mainTexture = BasePageManager.loadedTexture2D["MapPage/Pillow.png"];

        viewController.Init();
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        // Arriving from StoryPage skips entering the module.
        if (!Loading.prevSceneName.Equals("StoryPage"))
        {
            ModuleManager.Instance.EnterModule("comb1.0_map", false);
        }


        // Checks run in priority order, so only the first true condition plays; marking level 1 as
        // entered makes this branch run once.
        if (UnlockManager.instance.IsFirstEnterLevel1())
        {
            StartCoroutine(viewController.PlayFirstEnterAnim());
            UnlockManager.instance.SetFirstEnterLevel1(1);
        }
        else if (UnlockManager.instance.IsFirstFinishLevel4())
        {
            StartCoroutine(viewController.PlayFirstFinishLevel4Anim());
        }
        else if (UnlockManager.instance.IsFinishLevel5())
        {
            viewController.ShowAllUIObject();
            viewController.PlayFinishLevel5Anim();
        }
        else
        {
            viewController.ShowAllUIObject();
            viewController.PlayIdle1();
        }
    }

    public void Skip()
    {
        // Stops the intro coroutines started in OnLoadingRemoved, since they run on this
        // behaviour.
        StopAllCoroutines();
        uiController.m_TalkUI.Hide();
        uiController.HideSkip();
        // Anything that is not the finished-level-5 state, including the level-4 intro case, ends
        // on the idle animation.
        if (UnlockManager.instance.IsFinishLevel5())
        {
            viewController.ShowAllUIObject();
            viewController.PlayFinishLevel5Anim();
        }
        else
        {
            viewController.ShowAllUIObject();
            viewController.PlayIdle1();
        }
    }

    void OnDisable()
    {
        // Unity's object truth test fails for null or destroyed objects, so a page disabled before
        // Init ran leaves the materials alone.
        if (m_CachedBellaAnimationTex && m_BellaAnimationMat)
        {
            m_BellaAnimationMat.mainTexture = m_CachedBellaAnimationTex;
        }
        if (m_CachedLightAnimationTex && m_LightAnimationMat)
        {
            m_LightAnimationMat.mainTexture = m_CachedLightAnimationTex;
        }
        if (m_CachedPillowAnimationTex && m_PillowAnimationMat)
        {
            m_PillowAnimationMat.mainTexture = m_CachedPillowAnimationTex;
        }
    }
}
