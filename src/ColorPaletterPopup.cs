/*
 * Runs a color-mixing mini game in which InitGame shuffles the source bottles into slots and
 * clones a few distinct ones as target bottles. IsInTargetList, SetTargetDisable and IsComplete
 * query and consume that target set, while the tank-water coroutine and color tween show the last
 * poured color. When the spoon reaches its trigger, SpoonAnim plays a timed mixing sequence for
 * m_LastSelectColor, registers a close callback that recolors the cake and closes the popup.
 * m_TargetBottles, m_LevelTargetCount and m_LastSelectColor are the state these calls share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ColorPaletterPopup : BasePopUp
{
    [Space]
    public Transform[] m_BottleList;
    public Transform[] m_SlotList;
    public Color[] m_ColorList;
    public Sprite[] m_WateImageList;
    public Transform m_TankColliderOwner;
    public Transform m_TankWater;
    public Transform m_BottlePrefab;

    [Space]
    public Transform[] m_TargetSlotList;
    [Space]
    public RectTransform m_Spoon;
    public Animator m_SponAnimator;
    public Transform m_ResultBottle;
    public RectTransform m_DragBottlesTips;
    public bool m_is_complete;

    [HideInInspector]
    public Transform m_Root;
    [HideInInspector]
    public Bottle m_CurrentDragBottle;
    /// <summary>
    /// Stays 0 until InitGame runs, so before then IsInTargetList returns false and IsComplete
    /// returns true.
    /// </summary>
    private int m_LevelTargetCount;
    [HideInInspector]
    public Bottle[] m_TargetBottles;

    [HideInInspector]
    public int m_LastSelectColor = -1;

    public Image m_Bg;

    void Awake()
    {
        m_Root = transform;
    }

    IEnumerator Init()
    {
        // After a short delay, loops a hint sliding toward (28, -213) every 2s until
        // OnBottleStartDrag hides it.
        yield return new WaitForSeconds(0.3f);
        if (m_DragBottlesTips)
        {
            m_DragBottlesTips.gameObject.SetActive(true);
            m_DragBottlesTips.DOAnchorPos(new Vector2(28, -213), 2f).SetLoops(-1, LoopType.Restart);
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        GamePageManager.gamePageInstance.SetSounds(new string[]{ "Level_MakeCake/perfect", "Level_MakeCake/great", "Level_MakeCake/lovely" }, 2, "bottle_start_drag");

        // The sprite must already be in the base class's loadedSprite under this key, or the
        // lookup throws.
        m_Bg.sprite = loadedSprite["Level_MakeCake/ColorPalletBg.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(Init());
        m_SponAnimator.gameObject.SetActive(true);
    }

    public IEnumerator ChangeTankWaterImage(int slotIndex)
    {
        yield return new WaitForSeconds(0.3f);
        // A full tank dims the water, swaps the sprite and brightens it back over 1s in total; an
        // empty tank gets the sprite first and then grows to full size.
        if(m_TankWater.localScale.x >= 1f)
        {
            yield return m_TankWater.Find("Sprite").GetComponent<SpriteRenderer>().DOColor(new Color(0, 0, 0, 0.25f), 0.5f).WaitForCompletion();
            m_TankWater.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_WateImageList[slotIndex];
            yield return m_TankWater.Find("Sprite").GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 1), 0.5f).WaitForCompletion();
        }
        else
        {
            m_TankWater.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_WateImageList[slotIndex];
            m_TankWater.DOScaleX(1f, 0.2f);
            yield return m_TankWater.DOScaleY(1f, 0.5f).WaitForCompletion();
        }
    }

    public void SetTankWaterColor(int slotIndex)
    {
        // slotIndex selects both this color and the sprite in ChangeTankWaterImage, so both arrays
        // need an entry for it.
        m_TankWater.Find("Sprite").GetComponent<SpriteRenderer>().DOColor(m_ColorList[slotIndex], 0.5f);
    }

    /// <summary>
    /// 随机生成瓶子
    /// </summary>
    public void InitGame()
    {
        int slotCnt = m_SlotList.Length;
        int[] randSrc = new int[slotCnt];

        //产生槽位随机数组
        for (int i = 0; i < slotCnt; i++)
        {
            randSrc[i] = i;
        }
        // Swaps slotCnt/2 + 1 positions with random ones, e.g. 4 swaps for 6 slots; because it
        // only swaps, randSrc stays a permutation of the slot indices.
        for (int n = 0; n < slotCnt / 2 + 1; n++)
        {
            int r = Random.Range(0, slotCnt);
            int t = randSrc[r];
            randSrc[r] = randSrc[n];
            randSrc[n] = t;
        }

        for (int i = 0; i < slotCnt; i++)
        {
            Transform slot = m_SlotList[i];
            // m_BottleList needs at least as many entries as m_SlotList; each bottle goes under
            // the slot's parent at the slot's position, so it is placed beside the slot rather
            // than inside it.
            Transform bottle = m_BottleList[randSrc[i]];

            if (bottle != null)
            {
                bottle.SetParent(slot.transform.parent);
                bottle.localPosition = slot.transform.localPosition;
                bottle.localScale = Vector3.one;
                Bottle tempBottle = bottle.GetComponent<Bottle>();

                if (tempBottle != null)
                {
                    tempBottle.SetColorPaletter(m_Root);
                }
                else
                {
                    Debug.LogError("MakeCakeColorPaletterPopupController InitGame Error! tempBottle == null");
                }
            }
            else
            {
                Debug.LogError("MakeCakeColorPaletterPopupController InitGame Error! bottle == null");
            }
        }

        m_LevelTargetCount = m_TargetSlotList.Length; //目标瓶子个数
        m_TargetBottles = new Bottle[m_LevelTargetCount];

        //生成目标瓶子组
        List<int> targetColorIndex = new List<int>();
        // Targets are drawn without replacement from every bottle index, so they are distinct;
        // more target slots than bottles empties the list and the indexer throws.
        for(int i = 0; i < slotCnt; i++)
        {
            targetColorIndex.Add(randSrc[i]);
        }
        for (int i = 0; i < m_LevelTargetCount; i++)
        {
            int randIndex = Random.Range(0, targetColorIndex.Count);
            m_TargetBottles[i] = CloneBottle(targetColorIndex[randIndex]);
            targetColorIndex.RemoveAt(randIndex);
            m_TargetBottles[i].m_Root.SetParent(m_TargetSlotList[i]);
            m_TargetBottles[i].m_Root.localPosition = Vector3.zero;
            // Target copies are parented to their target slot and shown at 80% size.
            m_TargetBottles[i].m_Root.localScale = Vector3.one * 0.8f;
        }
    }

    /// <summary>
    /// 克隆一个瓶子
    /// </summary>
    /// <returns></returns>
    public Bottle CloneBottle(int bottleIndex)
    {
        if (m_BottlePrefab == null)
        {
            Debug.LogError("MakeCakeColorPaletterPopupController m_BottlePrefab is not set!");
            return null;
        }

        Transform temp = GameObject.Instantiate(m_BottlePrefab);
        Bottle tempBottle = temp.GetComponent<Bottle>();
        if (tempBottle != null)
        {
            // Copies the source bottle and passes a one-based number derived from its index.
            tempBottle.InitBottle(m_BottleList[bottleIndex].GetComponent<Bottle>(), bottleIndex+1);
        }
        else
        {
            Debug.LogError("MakeCakeColorPaletterPopupController CloneBottle Error! tempBottle == null");
        }

        return tempBottle;
    }

    /// <summary>
    /// 颜色是否位于目标瓶子中
    /// </summary>
    /// <param name="colorIndex"></param>
    /// <returns></returns>
    public bool IsInTargetList(int colorIndex)
    {
        // Only targets that are still enabled count as matches.
        for (int i = 0; i < m_LevelTargetCount; i++)
        {
            if (m_TargetBottles[i].m_IsEnable && m_TargetBottles[i].m_CurrentColorIndex == colorIndex)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 目标瓶子变为不可点击
    /// </summary>
    /// <param name="colorIndex"></param>
    public void SetTargetDisable(int colorIndex)
    {
        for (int i = 0; i < m_LevelTargetCount; i++)
        {
            // Disables the first target whose color matches, whether or not it is already
            // disabled.
            if (m_TargetBottles[i].m_CurrentColorIndex == colorIndex)
            {
                m_TargetBottles[i].SetDisable();
                break;
            }
        }
    }

    public void OnBottleStartDrag()
    {
        m_DragBottlesTips.gameObject.SetActive(false);
    }

    public void OnPoonStartDrag()
    {
        AudioManager.Instance.PlaySoundEffect("Level_MakeCake/drink_pick");
    }

    /// <summary>
    /// 目标瓶子是否完成
    /// </summary>
    /// <returns></returns>
    public bool IsComplete()
    {
        for (int i = 0; i < m_LevelTargetCount; i++)
        {
            if (m_TargetBottles[i].m_IsEnable)
            {
                return false;
            }
        }

        return true;
    }

   public void OnSpoonHover(CollisionTriggerTool tool)
   {
        // Switches the trigger off so the spoon sequence starts only once.
        tool.SetDragEnable(false);
        tool.enabled = false;
        StartCoroutine(SpoonAnim());
   }

    /// <summary>
    /// Runs for about 5 seconds before Close: 0.2s move, then waits of 0.1, 0.5, 2, 1, 0.4 and 0.8
    /// seconds, with the animation, sounds, juice fill and cap jump in between.
    /// </summary>
    public IEnumerator SpoonAnim()
    {
        SetSpoonWaterColor(m_LastSelectColor);
        yield return m_Spoon.DOAnchorPos(new Vector2(15f, 213f), 0.2f).WaitForCompletion();
        m_SponAnimator.Play("animation");
        yield return new WaitForSeconds(0.1f);
        m_SponAnimator.transform.GetComponent<RectTransform>().localPosition = new Vector3(-15, 110, 0f);
        m_Spoon.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("Level_MakeCake/blend");
        yield return new WaitForSeconds(2f);
        AudioManager.Instance.PlaySoundEffect("Level_MakeCake/drink_use");

        yield return new WaitForSeconds(1f);
        // The juice child is picked by color index, e.g. color 3 fills "Juices/Juice3".
        m_ResultBottle.Find("Juices/Juice" + m_LastSelectColor).GetComponent<Image>().DOFillAmount(1, 0.4f);
        yield return new WaitForSeconds(0.4f);
        m_ResultBottle.Find("Cap").GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-1, 58), 100f, 1, 0.4f);
        yield return new WaitForSeconds(0.8f);
        // Registered before Close so the cake takes the mixed color when the close event fires.
        onCloseEvent.AddListener(() =>
        {
            MakeCakeGameController.Instance.CakeChangeColor(0, m_LastSelectColor);
        });
        Close();
        if(MakeCakePageManager.Instance.STEP_1 == false)
        {
            MakeCakePageManager.Instance.STEP_1 = true;
        }

        MakeCakePageManager.Instance.quanpingParticle.Play();
        MakeCakePageManager.Instance.CheckLevelComplete(true);
        AudioManager.Instance.PlaySoundEffect("UI/magic");
    }

    public void HideSpoonAnim()
    {
        m_SponAnimator.gameObject.SetActive(false);
    }

    public void SetSpoonWaterColor(int colorIndex)
    {
        m_SponAnimator.GetComponent<MeshRenderer>().materials[1].color = Cake.s_CakeColorList[colorIndex];
    }

    /// <summary>
    /// 弹窗动画播完关闭弹窗
    /// </summary>
    public void ClosePopup()
    {
        // Kills every DOTween tween in the game, not just this popup's, and stops SpoonAnim so it
        // can't call Close again.
        DOTween.KillAll();
        StopAllCoroutines();
        Close();
    }
}
