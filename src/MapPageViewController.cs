/*
 * Drives the level-select map. Each child of the button root is a level button, and its Active_,
 * Lock_ and Select_ children are toggled to show one of three states. On a tap, the button's name,
 * such as "Active_3", is parsed to get the state and the level. Awake hides and locks every
 * button, then activates the unlocked ones. Init marks the saved level selected and keeps any
 * newly unlocked level locked so ShowAnim can reveal it with effects. A tap bounces the button,
 * saves the level, zooms the map and loads that level's scene. Cutscene coroutines end in
 * ShowAllUIObject, which runs at most once.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class MapPageViewController : MonoBehaviour
{
	public const int LEVEL_BUTTON_STATE_ACTIVE		= 0;
	public const int LEVEL_BUTTON_STATE_LOCK		= 1;
	public const int LEVEL_BUTTON_STATE_SELECT		= 2;

	/// <summary>
	/// Scaled and moved by ZoomIn to zoom the map onto a tapped button.
	/// </summary>
	public Transform			container;
	public Transform			animsContainer;
	public SpriteRenderer		bg;
	public Material				animMat;
	/// <summary>
	/// Each child must be named "L" plus its 1-based level and hold children Active_n, Lock_n and
	/// Select_n; Awake and ShowAnim also map child index i to level i + 1, so child order must
	/// follow level order.
	/// </summary>
	public Transform			m_LevelButtonRoot;
	/// <summary>
	/// Set by Init when another page stored a newly unlocked level in shared data; ShowAnim then
	/// plays that level's reveal.
	/// </summary>
	bool 						m_HaveUnlockMap;
	int							m_CurrentUnlockMap;
	int							m_CurrentLv;
	/// <summary>
	/// Parsed from the tapped button's name and read later by LoadNextLv, after the bounce tween
	/// completes.
	/// </summary>
	int 						m_NextLv;
    public Animator             m_Bella;
    public Animator             m_Light;
    public Animator             m_Pillow;
    public Transform            m_LightMask;
    public Transform            m_SceneMask;
    /// <summary>
    /// Guards ShowAllUIObject so the button entrance, UI slide-in and rate check happen only once.
    /// </summary>
    bool                        m_IsUIShowed;


	void Awake()
	{
        for (int i = 0; i < m_LevelButtonRoot.childCount; i++ )
        {
            Transform levelButton = m_LevelButtonRoot.GetChild(i);
            // Scale zero hides the button until ShowAnim pops it in.
            levelButton.localScale = Vector3.zero;
            SetLevelButtonState(i + 1, LEVEL_BUTTON_STATE_LOCK);
        }

        // Levels 1 to unlockMapLv become active; for example, an unlock level of 3 leaves L4
        // onward locked.
        int unlockMapLv = UnlockManager.instance.GetUnlockMapLevel();
        for (int i = 0; i < unlockMapLv; i++)
        {
            SetLevelButtonState(i + 1, LEVEL_BUTTON_STATE_ACTIVE);
        }

        m_CurrentLv = UnlockManager.currentLv;
    }

    public void Init()
    {
        bg.sprite = BasePageManager.loadedSprite["MapPage/Bg.jpg"];

        // Runs after Awake's pass, so the saved level shows as selected instead of active.
        SetLevelButtonState(UnlockManager.currentLv, LEVEL_BUTTON_STATE_SELECT);
        if (BasePageManager.sharedData.ContainsKey("UnlockedMap"))
        {
            m_CurrentUnlockMap = (int)BasePageManager.sharedData["UnlockedMap"];
            // Removing the key makes the reveal play only once for each stored unlock.
            BasePageManager.sharedData.Remove("UnlockedMap");
            m_HaveUnlockMap = true;

            // Kept locked here even if Awake marked it active, so the later switch to selected is
            // visible.
            SetLevelButtonState(m_CurrentUnlockMap, LEVEL_BUTTON_STATE_LOCK);
        }
    }

    public IEnumerator ShowAnim()
    {
		// Buttons pop in one after another, 0.1 s apart; with 10 buttons the last one starts 0.9 s
		// in.
		for (int i = 0; i < m_LevelButtonRoot.childCount; i ++)
		{
			Transform levelButton			= m_LevelButtonRoot.GetChild(i);
			levelButton.DOScale(1f, 1f).SetEase(Ease.OutBack);
			yield return new WaitForSeconds(0.1f);
		}

		if (m_HaveUnlockMap)
		{
			// Child index is the level minus one, matching Awake's ordering.
			Transform levelButton			= m_LevelButtonRoot.GetChild(m_CurrentUnlockMap - 1);
			SetLevelButtonState(m_CurrentUnlockMap, LEVEL_BUTTON_STATE_ACTIVE);
            SetLevelButtonState(m_CurrentUnlockMap, LEVEL_BUTTON_STATE_SELECT);
			// The newly unlocked level becomes selected and saved as current, and the old current
			// level returns to active.
			SetLevelButtonState(UnlockManager.currentLv, LEVEL_BUTTON_STATE_ACTIVE);
			UnlockManager.currentLv			= m_CurrentUnlockMap;
			UnlockManager.instance.SaveCurrentLv();

			// The particle effect is placed at the button's first child.
			MapPageManager.Instance.togetherParticle.transform.position 		= levelButton.GetChild(0).position;
			MapPageManager.Instance.togetherParticle.Play();

			AudioManager.Instance.PlaySoundEffect("UI/shiny");
		}

		AudioManager.Instance.PlaySoundEffect("UI/show");
	}

	void OnClick(SpriteLayerInputManager.TouchEvent evt)
	{
		// The name must look like "<State>_<level>"; for example, "Select_4" gives the select
		// state and level 4. A name without an underscore makes buttonInfo[1] throw, and a
		// non-numeric level makes int.Parse throw.
		string[] buttonInfo = evt.pointerOnObject.name.Split('_');
		int state			= GetLevelButtonState(buttonInfo[0]);
		// Set before the lock check, so tapping a locked button still overwrites m_NextLv.
		m_NextLv			= int.Parse(buttonInfo[1]);

		//state 0: active; 1: lock; 2: select
		if (state == LEVEL_BUTTON_STATE_LOCK)
		{
			return;
		}

		AudioManager.Instance.PlaySoundEffect("UI/hd_fx_sys_itemplus");

		// Blocks further input until the bounce sequence's completion callback removes it.
		BlockLayer.Show("BlockLayer2");

		switch (state)
		{
			case LEVEL_BUTTON_STATE_ACTIVE:
				MapPageManager.Instance.togetherParticle.transform.position = evt.pointerOnObject.transform.GetChild(0).position;
				MapPageManager.Instance.togetherParticle.Play();

				// The tapped level becomes selected and every other unlocked level becomes active,
				// so at most one unlocked button shows as selected.
				SetLevelButtonState(m_NextLv, LEVEL_BUTTON_STATE_SELECT);
				int unlockMapLv		= UnlockManager.instance.GetUnlockMapLevel();
				for (int i = 1; i <= unlockMapLv; i ++)
				{
					if (i == m_NextLv)
					{
						SetLevelButtonState(m_NextLv, LEVEL_BUTTON_STATE_SELECT);
					}
					else
					{
						SetLevelButtonState(i, LEVEL_BUTTON_STATE_ACTIVE);
					}
				}

				// Squash and stretch: 1.13 by 0.87, then 0.87 by 1.13, then back to 1. The steps
				// take 0.125, 0.125 and about 0.167 s, roughly 0.42 s in all.
				Sequence seq		= DOTween.Sequence();
				Vector3 defaultScale= new Vector3(1f, 1f, 1f); 
				float scaleChange	= 0.13f;
				float scaleTime		= 0.5f;
				seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(defaultScale.x + scaleChange, defaultScale.y - scaleChange, 1f), scaleTime / 4f));
				seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(defaultScale.x - scaleChange, defaultScale.y + scaleChange, 1f), scaleTime / 4f));
				seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(defaultScale.x, defaultScale.y, 1f), scaleTime / 3f));

				// The level loads and input is unblocked only after the bounce finishes.
				seq.OnComplete(() => {
					LoadNextLv();
					BlockLayer.Remove();
				});
				seq.Play();
				break;
			case LEVEL_BUTTON_STATE_LOCK:
				break;
			// Tapping the already selected level skips the state refresh but plays the same bounce
			// and load.
			case LEVEL_BUTTON_STATE_SELECT:
				MapPageManager.Instance.togetherParticle.transform.position = evt.pointerOnObject.transform.GetChild(0).position;
				MapPageManager.Instance.togetherParticle.Play();


				Sequence seq1		= DOTween.Sequence();
				Vector3 defaultScale1= new Vector3(1f, 1f, 1f); 
				float scaleChange1	= 0.13f;
				float scaleTime1		= 0.5f;
				seq1.Append(evt.pointerOnObject.transform.DOScale(new Vector3(defaultScale1.x + scaleChange1, defaultScale1.y - scaleChange1, 1f), scaleTime1 / 4f));
				seq1.Append(evt.pointerOnObject.transform.DOScale(new Vector3(defaultScale1.x - scaleChange1, defaultScale1.y + scaleChange1, 1f), scaleTime1 / 4f));
				seq1.Append(evt.pointerOnObject.transform.DOScale(new Vector3(defaultScale1.x, defaultScale1.y, 1f), scaleTime1 / 3f));

				seq1.OnComplete(() => {
					LoadNextLv();
					BlockLayer.Remove();
				});
				seq1.Play();
				break;

		}
	}

    void LoadNextLv()
    {
        // Falls back to the first scene when the level is past the end of the list; with 5 names,
        // level 6 loads the first scene.
        string sceneName  = UnlockManager.LEVEL_NAME_LIST[0];
        if(m_NextLv <= UnlockManager.LEVEL_NAME_LIST.Length)
            sceneName      = UnlockManager.LEVEL_NAME_LIST[m_NextLv - 1];
        UnlockManager.currentLv = m_NextLv;
        UnlockManager.instance.SaveCurrentLv();

        Transform levelButton = m_LevelButtonRoot.Find("L" + m_NextLv);
        // Zooms to 1.6x while moving the container by the negated button position, which brings
        // the button toward the origin. The duration is 1.2 × 10 = 12 s.
        ZoomIn(1.6f, levelButton.position * -1f, 1.2f * 10f);
        
        Loading.Create(sceneName, 1, false);
    }

	public void ZoomIn(float scale, Vector3 endPos, float duration)
	{
		// Both tweens share duration and easing, so scale and position arrive together.
		container.DOScale(scale, duration).SetEase(Ease.OutQuart);
		container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
	}

	//stringState: 0: active; 1: lock; 2: select
	public int GetLevelButtonState(string stringState)
	{
		// Matching is case-sensitive; any other prefix, including "Lock", counts as locked.
		if (stringState.Equals("Select"))
		{
			return LEVEL_BUTTON_STATE_SELECT;
		}
		else if (stringState.Equals("Active"))
		{
			return LEVEL_BUTTON_STATE_ACTIVE;
		}
		else
		{
			return LEVEL_BUTTON_STATE_LOCK;
		}
	}

	//levelState:	0: active; 1: lock; 2: select
	public void SetLevelButtonState(int levelIndex, int state)
	{
		// Exactly one of the three children ends up enabled. A state value outside the three
		// constants changes nothing.
		Transform button			= m_LevelButtonRoot.Find("L" + levelIndex);
		switch (state)
		{
			case LEVEL_BUTTON_STATE_ACTIVE:
				button.Find("Active_" + levelIndex).gameObject.SetActive(true);
				button.Find("Lock_" + levelIndex).gameObject.SetActive(false);
				button.Find("Select_" + levelIndex).gameObject.SetActive(false);
				break;
			case LEVEL_BUTTON_STATE_LOCK:
				button.Find("Active_" + levelIndex).gameObject.SetActive(false);
				button.Find("Lock_" + levelIndex).gameObject.SetActive(true);
				button.Find("Select_" + levelIndex).gameObject.SetActive(false);
				break;
			case LEVEL_BUTTON_STATE_SELECT:
				button.Find("Active_" + levelIndex).gameObject.SetActive(false);
				button.Find("Lock_" + levelIndex).gameObject.SetActive(false);
				button.Find("Select_" + levelIndex).gameObject.SetActive(true);
				break;
		}
	}

	public void ShowLevelLockPopoup(int levelIndex)
	{
	}

	public void OpenShop()
	{
		BasePopUp.Show<IapPopUp>("IapPopUp");
	}

    public IEnumerator PlayLightOn() {
        // Flickers the mask off and on with gaps of 0.4, 0.6, 0.5, 0.3, 0.2, 0.2 and 0.2 s, about
        // 2.4 s in total, and ends with the mask hidden.
        m_Light.Play("TurnLightOn");
        yield return new WaitForSeconds(0.4f);
        m_LightMask.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.6f);
        m_LightMask.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        m_LightMask.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        m_LightMask.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        m_LightMask.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        m_LightMask.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        m_LightMask.gameObject.SetActive(false);
    }

    public IEnumerator PlayFirstEnterAnim() {
        // First-visit cutscene. The light flicker starts in parallel after 1.5 s. Four dialogue
        // steps follow with the skip button shown, then the pillow animation, and ShowAllUIObject
        // runs after about 31.7 s.
        m_SceneMask.GetComponent<Animator>().Play("FeadOut");

        m_Bella.Play("map1");
        m_Pillow.Play("Idle");
        AudioManager.Instance.PlaySoundEffect("Map/phonemsg");
        yield return new WaitForSeconds(1.5f);
        // Started as a separate coroutine so the flicker overlaps the next message sounds instead
        // of delaying them.
        StartCoroutine(PlayLightOn());
        AudioManager.Instance.PlaySoundEffect("Map/phonemsg");
        yield return new WaitForSeconds(1.5f);
        AudioManager.Instance.PlaySoundEffect("Map/phonemsg");
        
        yield return new WaitForSeconds(2.5f);
        MapPageManager.Instance.uiController.m_TalkUI.ShowRight("dialog/DialogueMap1.png", "Map/dialogue1", true);
        MapPageManager.Instance.uiController.ShowSkip();
        yield return new WaitForSeconds(2.9f);
        MapPageManager.Instance.uiController.m_TalkUI.ShowLeft("dialog/DialogueMap2.png", "Map/dialogue2", false);
        yield return new WaitForSeconds(3.5f);
        MapPageManager.Instance.uiController.m_TalkUI.ShowRight("dialog/DialogueMap3_1.png", "Map/dialogue3", true);
        yield return new WaitForSeconds(5f);

        MapPageManager.Instance.uiController.m_TalkUI.ShowRight("dialog/DialogueMap3_2.png", string.Empty, true);
        yield return new WaitForSeconds(5f);

        MapPageManager.Instance.uiController.m_TalkUI.ShowLeft("dialog/DialogueMap4.png", "Map/dialogue4", false);
        yield return new WaitForSeconds(5f);
        MapPageManager.Instance.uiController.m_TalkUI.Hide();

        yield return new WaitForSeconds(2.8f);
        AudioManager.Instance.PlaySoundEffect("Map/Click");
        AudioManager.Instance.PlaySoundEffect("Map/pillow");
        m_Pillow.Play("Blasting");
        // The skip button is hidden before the map UI appears.
        MapPageManager.Instance.uiController.HideSkip();
        
        yield return new WaitForSeconds(2f);
        ShowAllUIObject();
    }

    public IEnumerator PlayFirstFinishLevel4Anim() {
        // Starts from the lit, blasted end state and reaches ShowAllUIObject after 2.6 + 3.2 + 4 =
        // 9.8 s.
        m_LightMask.gameObject.SetActive(false);
        m_SceneMask.GetComponent<Animator>().Play("FeadOut");

        m_Bella.Play("map2");
        m_Light.Play("LightOn");
        m_Pillow.Play("Blasted");

       
        yield return new WaitForSeconds(2.6f);
        MapPageManager.Instance.uiController.m_TalkUI.ShowRight("dialog/DialogueMap5.png", "Map/dialogue5", true);
        yield return new WaitForSeconds(3.2f);
        MapPageManager.Instance.uiController.m_TalkUI.ShowLeft("dialog/DialogueMap6.png", "Map/dialogue6", false);
        yield return new WaitForSeconds(4f);
        MapPageManager.Instance.uiController.m_TalkUI.Hide();
        ShowAllUIObject();
    }

    /// <summary>
    /// Jumps straight to the lit end state with no dialogue and without calling ShowAllUIObject. It
    /// differs from PlayIdle1 only in Bella's clip.
    /// </summary>
    public void PlayFinishLevel5Anim() {
        m_LightMask.gameObject.SetActive(false);
        m_SceneMask.GetComponent<Animator>().Play("FeadOut");

        m_Bella.Play("standby3");
        m_Light.Play("LightOn");
        m_Pillow.Play("Blasted");
    }

    public void PlayIdle1() {
        m_LightMask.gameObject.SetActive(false);
        m_SceneMask.GetComponent<Animator>().Play("FeadOut");

        m_Bella.Play("standby1");
        m_Light.Play("LightOn");
        m_Pillow.Play("Blasted");
    }

    public void ShowAllUIObject() {

        if(m_IsUIShowed)
            return;
        StartCoroutine(ShowAnim());
        StartCoroutine(MapPageManager.Instance.uiController.ShowUI());
        
        int completeCount = UnlockManager.instance.GetLvCompleteCount();
        // The rate popup appears when the completed count is a positive multiple of 3 (3, 6, 9 and
        // so on) and GetRateUsed returns false.
        if(completeCount>0 && completeCount % 3 == 0 && !UnlockManager.instance.GetRateUsed())
        {  
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
        }
        
        m_IsUIShowed = true;
    }
}
