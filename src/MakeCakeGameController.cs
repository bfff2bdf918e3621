/*
 * Drives the cake-decorating scene. Dragged tools trigger hover handlers that record which of four
 * cakes was hit in the static s_CurrentSelectCakeIndex, animate the tool, and open a popup. Popup
 * choices come back through SetCurrentSelectCakeInfo or CakeChangeColor, which write the choice
 * into m_Cake, update the matching cake sprite and save. Awake clears saved cake data, loads
 * m_Cake and tints each cake sprite from it, so m_CakeList and m_Cake.m_CakeList must line up by
 * index. Top-buffer selection spawns sprites that fly into slots and are then reparented under an
 * Idle node.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MakeCakeGameController : BaseView
{
    /// <summary>
    /// Set in Awake, where the latest instance wins. Other classes reach the scene through it.
    /// </summary>
    public static MakeCakeGameController Instance;

    public static int s_CakeCardWidth = 230;
    public static int s_CakeCardHeight = 152;
    /// <summary>
    /// Holds 0 to 3 for the cake last hit by a tool, or -1 when the collider name matched none.
    /// Methods that index m_CakeList with it expect a hover handler to have set it first. Only
    /// SetCurrentSelectCakeInfo checks for -1, and only for types 0 to 2.
    /// </summary>
    public static int s_CurrentSelectCakeIndex = -1;


    public Transform m_Container;

    [Space]
    public SpriteRenderer m_Bg;

    public AudioClip m_BackgroundMusic;
    public Transform m_Card;

    public SpriteRenderer m_PlayerPaintSprite;
    public Transform m_CardTex;

    [Space]
    public List<Transform> m_CakeList;

    /// <summary>
    /// Palette indexed by the integer colour stored for each cake. GetCakeColorByIndex falls back
    /// to entry 0 when the index is out of range.
    /// </summary>
    public Color[] m_CakeColorList;

    public Transform m_TopBufferRoot;
    public ParticleSystem m_MagicWater;
    public Transform m_BottleDumpWaterStartPos;
    public Transform m_BottleDumpWaterEndPos;
    /// <summary>
    /// Passed as the touched object when tool 4 drops, so its name must follow the Name_Number
    /// pattern that OnSelectTopBuffer parses.
    /// </summary>
    public Transform m_DefaultSelectTopBuffer;

    public Transform m_PoonDumpWaterStartPos;
    public Transform m_PoonDumpWaterEndPos;

    public Cake m_Cake;


    [HideInInspector]
    public Color m_CurrentWaterColor;

    void Awake()
    {
        Instance = this;

        // ClearSavedCake runs before LoadCake. The loop then tints every cake sprite from the
        // loaded m_Cake.m_CakeList entry with the same index.
        Cake.ClearSavedCake();
        m_Cake.LoadCake();
        for (int i = 0; i < m_CakeList.Count; i++)
        {
            SetCakeColor(m_CakeList[i], m_Cake.m_CakeList[i].m_Color);
        }
    }

    public void Init()
    {
        m_Bg.sprite = BasePageManager.loadedSprite["Level_MakeCake/Bg.jpg"];
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();

        // Registers praise sound pools under keys. OnSelectTopBuffer(GameObject) plays from the
        // select_top_buffer pool.
        GamePageManager.gamePageInstance.SetSounds(new string[] {
        "Common/amazing", "Common/great", "Common/lovely"
        }, 3, "select_top_buffer");

        GamePageManager.gamePageInstance.SetSounds(new string[] {
        "Common/amazing", "Common/great", "Common/lovely","Common/nice","Common/great","Common/good_job"
        }, 3, "select_card_editor");
    }

    #region  UI Hover Procession

    /// <summary>
    /// Jumps the tool's Cap child to an offset when dragging starts. The handler is removed and
    /// then added, so repeated drags leave exactly one OnTool1EndDrag subscription.
    /// </summary>
    public void OnTool1StartDrag(CollisionTriggerTool tool)
    {
        var cap = tool.transform.Find("Cap") as RectTransform;
        cap.DOJumpAnchorPos(new Vector3(23.8f, -14.9f), 50, 1, .4f);
        tool.drager.OnTweenOverAction -= OnTool1EndDrag;
        tool.drager.OnTweenOverAction += OnTool1EndDrag;
    }

    /// <summary>
    /// Jumps the cap back to its resting anchor once the drag's return tween ends.
    /// </summary>
    public void OnTool1EndDrag(UGUIDrag tool)
    {
        var cap = tool.transform.Find("Cap") as RectTransform;
        cap.DOJumpAnchorPos(new Vector3(0, 26.70001f), 45, 1, .4f);
    }

    /// <summary>
    /// Tool 1 traces the first four child positions of the hit collider in 0.2 s steps while tilted
    /// to -75 degrees. It then opens the colour palette popup and returns the tool. The tool's
    /// input stays off until the sequence completes, and the collider needs at least four children.
    /// </summary>
    public void OnTool1Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;
        Sequence mySequence = DOTween.Sequence();
        var col = tool.currentCollider.transform;
        tool.drager.dragTarget.DORotate(new Vector3(0, 0, -75), 0.2f);
        mySequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(0).position, 0.2f));
        mySequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(1).position, 0.2f));
        mySequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(2).position, 0.2f));
        mySequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(3).position, 0.2f));
        mySequence.Play();
        tool.HideDraggingTip();
        // Collider names Cake1 to Cake4 map to indices 0 to 3. Any other name stores -1 and logs
        // an error.
        if (tool.currentCollider.name.Equals("Cake1"))
        {
            s_CurrentSelectCakeIndex = 0;
        }
        else if (tool.currentCollider.name.Equals("Cake2"))
        {
            s_CurrentSelectCakeIndex = 1;
        }
        else if (tool.currentCollider.name.Equals("Cake3"))
        {
            s_CurrentSelectCakeIndex = 2;
        }
        else if (tool.currentCollider.name.Equals("Cake4"))
        {
            s_CurrentSelectCakeIndex = 3;
        }
        else
        {
            s_CurrentSelectCakeIndex = -1;
            Debug.LogError("OnTool2Hover error in MakeCakeGameController");
        }
        // The callback is attached after Play but still fires, because the sequence only finishes
        // after four 0.2 s tweens, 0.8 s in total.
        mySequence.OnComplete(() =>
        {
            ShowColorPaletterPopup(tool.transform);
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
        });
    }

    /// <summary>
    /// Tool 2 maps only Cake2 to Cake4. Any other name, Cake1 included, stores -1 and logs, and the
    /// fruit jump still runs.
    /// </summary>
    public void OnTool2Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;
        tool.HideDraggingTip();
        if (tool.currentCollider.name.Equals("Cake2"))
        {
            s_CurrentSelectCakeIndex = 1;
        }
        else if (tool.currentCollider.name.Equals("Cake3"))
        {
            s_CurrentSelectCakeIndex = 2;
        }
        else if (tool.currentCollider.name.Equals("Cake4"))
        {
            s_CurrentSelectCakeIndex = 3;
        }
        else
        {
            s_CurrentSelectCakeIndex = -1;
            Debug.LogError("OnTool2Hover error in MakeCakeGameController");
        }
        StartCoroutine(PlayFruitJumpToCakeAnim(tool));
    }

    /// <summary>
    /// Follows the same tracing path as tool 1. Here the index is set before input is disabled, and
    /// the buffer popup opens at the end.
    /// </summary>
    public void OnTool3Hover(CollisionTriggerTool tool)
    {
        if (tool.currentCollider.name.Equals("Cake1"))
        {
            s_CurrentSelectCakeIndex = 0;
        }
        else if (tool.currentCollider.name.Equals("Cake2"))
        {
            s_CurrentSelectCakeIndex = 1;
        }
        else if (tool.currentCollider.name.Equals("Cake3"))
        {
            s_CurrentSelectCakeIndex = 2;
        }
        else if (tool.currentCollider.name.Equals("Cake4"))
        {
            s_CurrentSelectCakeIndex = 3;
        }
        else
        {
            s_CurrentSelectCakeIndex = -1;
            Debug.LogError("OnTool2Hover error in MakeCakeGameController");
        }
        tool.SetDragEnable(false);
        tool.enabled = false;
        Sequence mySequence = DOTween.Sequence();


        var col = tool.currentCollider.transform;
        tool.drager.dragTarget.DORotate(new Vector3(0, 0, -75), 0.2f);
        mySequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(0).position, 0.2f));
        mySequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(1).position, 0.2f));
        mySequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(2).position, 0.2f));
        mySequence.Append(tool.drager.dragTarget.DOMove(col.GetChild(3).position, 0.2f));
        mySequence.Play();
        tool.HideDraggingTip();
        mySequence.OnComplete(() =>
        {
            ShowSelectBufferPopup(tool.transform);
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
        });
    }

    /// <summary>
    /// Tool 4 applies the default top buffer at once, with copies flying from the tool's current
    /// position. It then opens the second bar and snaps the tool home without waiting.
    /// </summary>
    public void OnTool4Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;
        tool.HideDraggingTip();
        OnSelectTopBuffer(m_DefaultSelectTopBuffer.gameObject, tool.drager.dragTarget.position);
        MakeCakeUIController.Instance.ShowSecondBar(0);
        tool.drager.BackPosition(0);
        tool.drager.SetDefaultScale();
        tool.SetDragEnable(true);
        tool.enabled = true;
    }

    /// <summary>
    /// Hands off to the card coroutine, which re-enables the tool when it finishes.
    /// </summary>
    public void OnTool5Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;
        tool.HideDraggingTip();
        StartCoroutine(PlayCardJumpToCakeAnim(tool));
    }

    /// <summary>
    /// The card jumps onto the cake's first child while doubling in size. The paint popup opens 0.2
    /// s in, and the tool returns 1.5 s later, 1.7 s after the start.
    /// </summary>
    public IEnumerator PlayCardJumpToCakeAnim(CollisionTriggerTool tool)
    {
        var col = tool.currentCollider.transform;
        tool.drager.dragTarget.DOJump(col.GetChild(0).position, 1.5f, 1, .5f);
        tool.drager.dragTarget.DOScale(new Vector3(2, 2, 1), 0.5f);
        yield return new WaitForSeconds(0.2f);
        ShowCardPaintPopup(tool.transform);
        yield return new WaitForSeconds(1.5f);
        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;
    }

    /// <summary>
    /// The fruit shrinks to half size while jumping and the popup opens at once. After 1 s the tool
    /// snaps back and its scale is reset.
    /// </summary>
    public IEnumerator PlayFruitJumpToCakeAnim(CollisionTriggerTool tool)
    {
        var col = tool.currentCollider.transform;
        tool.drager.dragTarget.DOJump(col.GetChild(0).position, 1.5f, 1, .5f);
        tool.drager.dragTarget.DOScale(new Vector3(0.5f, 0.5f, 1), 0.5f);
        ShowSelectFruitPopup(tool.transform);
        yield return new WaitForSeconds(1);
        tool.drager.BackPosition(0);
        tool.drager.SetDefaultScale();
        tool.SetDragEnable(true);
        tool.enabled = true;
    }

    #endregion

    /// <summary>
    /// Files are numbered from 1, so bottle index 0 loads juice_0_1.png and index 2 loads
    /// juice_0_3.png.
    /// </summary>
    public Sprite GetBottleWaterImage(int bottleIndex)
    {
        return BasePageManager.loadedSprite["Level_MakeCake/ColorPalletPopup/" + "juice_0_" + (bottleIndex + 1) + ".png"];
    }

    public Sprite GetCapImage(int bottleIndex)
    {
        return BasePageManager.loadedSprite["Level_MakeCake/ColorPalletPopup/" + "joice_0_4.png"];
    }

    public Sprite GetBodyImage(int bottleIndex)
    {
        return BasePageManager.loadedSprite["Level_MakeCake/ColorPalletPopup/" + "joice_0_1.png"];
    }

    /// <summary>
    /// Scales the container to 1.5 and shifts it over 0.4 s with an OutQuart ease.
    /// </summary>
    public void ZoomInCake(int cakeIndex)
    {
        m_Container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
        m_Container.DOLocalMove(new Vector3(-0.31f, -1.64f, 0), 0.4f).SetEase(Ease.OutQuart);
    }

    /// <summary>
    /// Returns the container to scale 1 at the local origin with the same 0.4 s ease, undoing
    /// ZoomInCake.
    /// </summary>
    public void ZoomOut()
    {
        m_Container.DOScale(1f, 0.4f).SetEase(Ease.OutQuart);
        m_Container.DOLocalMove(new Vector3(0, 0f, 0), 0.4f).SetEase(Ease.OutQuart);
    }

    #region Popup Operation

    /// <summary>
    /// Each Show method opens a popup by prefab name, anchored at the given transform.
    /// </summary>
    public void ShowColorPaletterPopup(Transform pos)
    {
        BasePopUp.Show<ColorPaletterPopup>("ColorPalletPopup", pos);
    }

    public void ShowSelectFruitPopup(Transform pos)
    {
        BasePopUp.Show<SelectFruitPopup>("SelectFruitPopup", pos);
    }

    public void ShowSelectBufferPopup(Transform pos)
    {
        BasePopUp.Show<SelectFruitPopup>("SelectBufferPopup", pos);
    }

    public void ShowCardPaintPopup(Transform pos)
    {
        BasePopUp.Show<CardPaintPopup>("CardPaintPopup", pos);
    }
    /// <summary>
    /// Passes the painted texture to m_Cake to show on the card.
    /// </summary>
    public void ShowPlayerPaintCard(Color bgColor, Texture2D tex)
    {
        m_Cake.ShowCakeCard(tex);
    }

    #endregion

    #region Cake Operation
    /// <summary>
    /// Re-tints the selected cake from the colour already stored in m_Cake. SetCakeInfo must
    /// therefore run first, as it does in SetCurrentSelectCakeInfo.
    /// </summary>
    public void SetCurrentSelectCakeColor(int index)
    {
        SetCakeColor(m_CakeList[s_CurrentSelectCakeIndex], m_Cake.m_CakeList[s_CurrentSelectCakeIndex].m_Color);
    }

    /// <summary>
    /// Reading .material gives this renderer its own material instance, so tinting one cake does
    /// not recolour other cakes that share the asset.
    /// </summary>
    public void SetCakeColor(Transform cake, int colorIndex)
    {
        Material mat = cake.GetComponent<SpriteRenderer>().material;
        mat.SetColor("_Color", m_CakeColorList[colorIndex]);
    }

    /// <summary>
    /// Shows only the Fruit child at index and shakes it for 0.4 s. An index outside the child
    /// range hides every fruit. Nothing happens when the cake has no Fruit child.
    /// </summary>
    public void SetCurrentSelectCakeFruit(int index)
    {
        var curTransform = m_CakeList[s_CurrentSelectCakeIndex].Find("Fruit");
        if (curTransform != null)
        {
            int len = curTransform.childCount;
            for (int i = 0; i < len; i++)
            {
                if (i == index)
                {
                    curTransform.GetChild(i).gameObject.SetActive(true);
                    curTransform.GetChild(i).DOShakeScale(0.4f, 1, 10, 90);
                }
                else
                {
                    curTransform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Applies the same show-one, hide-the-rest toggle as for fruit, over the Buffer children.
    /// </summary>
    public void SetCurrentSelectCakeBuffer(int index)
    {
        var curTransform = m_CakeList[s_CurrentSelectCakeIndex].Find("Buffer");
        if (curTransform != null)
        {
            int len = curTransform.childCount;
            for (int i = 0; i < len; i++)
            {
                if (i == index)
                {
                    curTransform.GetChild(i).gameObject.SetActive(true);
                    curTransform.GetChild(i).DOShakeScale(0.4f, 1, 10, 90);
                }
                else
                {
                    curTransform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Card colours come from Cake.s_CakeCardColorList, not from m_CakeColorList.
    /// </summary>
    public void SetCakeCardColor(int index)
    {
        m_Card.Find("Bg").GetComponent<SpriteRenderer>().color = Cake.s_CakeCardColorList[index];
    }

    /// <summary>
    /// For example, with five colours an index of 7 or -1 returns entry 0.
    /// </summary>
    public Color GetCakeColorByIndex(int index)
    {
        if (index < 0 || index >= m_CakeColorList.Length) return m_CakeColorList[0];
        return m_CakeColorList[index];
    }

    /// <summary>
    /// Returns opaque red when there is no instance. Otherwise it reads the stored colour of the
    /// selected cake, which needs a valid index.
    /// </summary>
    public Color GetCurrentSelectCakeColor()
    {
        if (Instance == null) return new Color(1, 0, 0, 1);
        return Instance.GetCakeColorByIndex(m_Cake.m_CakeList[s_CurrentSelectCakeIndex].m_Color);
    }

    public void CakeChangeColor(int type, int index)
    {
        StartCoroutine(PlayCakeInfoEffect(type, index));
    }

    /// <summary>
    /// Waits 0.2 s, then plays the particle under the L node for the selected cake (index 2 uses
    /// L3/Particle). It then plays a sound and applies the choice.
    /// </summary>
    public IEnumerator PlayCakeInfoEffect(int type, int index)
    {
        yield return new WaitForSeconds(0.2f);
        m_Cake.transform.Find("L" + (s_CurrentSelectCakeIndex + 1) + "/Particle").GetComponent<ParticleSystem>().Play();
        AudioManager.Instance.PlaySoundEffect("Common/stars", 1f, 0f);
        SetCurrentSelectCakeInfo(type, index);
    }

    /// <summary>
    /// Types 0, 1 and 2 change the selected cake's colour, fruit or buffer, and return early when
    /// no cake is selected. Type 3 sets the card colour. Type 4 stores the top buffer index plus
    /// one, so a parsed 4 is saved as 5. Every path except the early return ends in SaveCake.
    /// </summary>
    public void SetCurrentSelectCakeInfo(int type, int index)
    {
        if (type == 3)
        {
            m_Cake.m_CardColorIndex = index;
            SetCakeCardColor(index);
        }
        else if (type == 4)
        {
            m_Cake.m_TopBufferIndex = index + 1;
        }
        else
        {
            if (s_CurrentSelectCakeIndex < 0) return;
            m_Cake.SetCakeInfo(s_CurrentSelectCakeIndex, type, index);
            if (type == 0)
            {
                Instance.SetCurrentSelectCakeColor(index);
            }
            else if (type == 1)
            {
                Instance.SetCurrentSelectCakeFruit(index);
            }
            else if (type == 2)
            {
                Instance.SetCurrentSelectCakeBuffer(index);
            }
        }
        m_Cake.SaveCake();
    }

    public void SetCakeCardData(byte[] data)
    {
        m_Cake.SetCakeCardData(data);
    }


    /// <summary>
    /// Touch path that applies the buffer from the touched object's own position and plays a praise
    /// sound. Tool 4 calls the two-argument overload and plays no sound.
    /// </summary>
    public void OnSelectTopBuffer(GameObject touchObj)
    {
        OnSelectTopBuffer(touchObj, touchObj.transform.position);
        GamePageManager.gamePageInstance.PlayRandomSound("select_top_buffer");
    }

    public void OnSelectTopBuffer(GameObject touchObj, Vector3 defaultPos)
    {
        // The number after the first underscore picks the buffer, so a name such as Item_6 gives
        // 6. A name without an underscore makes the index access throw.
        var curIndex = int.Parse(touchObj.name.Split('_')[1]);
        SetCurrentSelectCakeInfo(4, curIndex);
        var icon = touchObj.transform.Find("Icon").GetComponent<Image>();

        Transform slot = null;
        // Indices 4 and 6 use a single slot at scale 2. Any other index puts one copy in each
        // child of Three, and only the first copy clears Idle so the others are kept.
        if (curIndex == 4 || curIndex == 6)
        {
            slot = m_TopBufferRoot.Find("One/Slot");
            var topBuffer = Cake.CreateTopBuffer(slot, icon);
            StartCoroutine(StartTopBufferFlyAnimOne(topBuffer, true));
        }
        else
        {
            var root = m_TopBufferRoot.Find("Three");
            for (int i = 0; i < root.childCount; i++)
            {
                slot = root.GetChild(i);
                var topBuffer = Cake.CreateTopBuffer(slot, icon);
                // Three-slot copies start at defaultPos, so they fly from the tool or touched icon
                // to their slot.
                topBuffer.position = defaultPos;
                StartCoroutine(StartTopBufferFlyAnimThree(topBuffer, i == 0));
            }
        }

    }

    /// <summary>
    /// Moves to the slot's origin while scaling to 2 over 0.5 s. It then clears old buffers under
    /// Idle if asked, and reparents there with sorting order 5.
    /// </summary>
    public IEnumerator StartTopBufferFlyAnimOne(Transform topBuffer, bool needClear)
    {
        topBuffer.DOLocalMove(Vector3.zero, 0.5f);
        yield return topBuffer.DOScale(new Vector3(2, 2, 1), 0.5f).WaitForCompletion();
        var parent = m_TopBufferRoot.Find("Idle");
        if (needClear)
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same and the
            // loop reaches every old child.
            for (int i = 0; i < parent.childCount; i++)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
        topBuffer.SetParent(parent);
        SpriteRenderer sr = topBuffer.GetComponent<SpriteRenderer>();
        sr.sortingOrder = 5;

    }

    /// <summary>
    /// Same flight as the single buffer, but scaled to 0.8.
    /// </summary>
    public IEnumerator StartTopBufferFlyAnimThree(Transform topBuffer, bool needClear)
    {
        topBuffer.DOLocalMove(Vector3.zero, 0.5f);
        yield return topBuffer.DOScale(new Vector3(0.8f, 0.8f, 1), 0.5f).WaitForCompletion();
        var parent = m_TopBufferRoot.Find("Idle");
        if (needClear)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
        topBuffer.SetParent(parent);
        SpriteRenderer sr = topBuffer.GetComponent<SpriteRenderer>();
        sr.sortingOrder = 5;
    }

    /// <summary>
    /// Spawns a copy of the particle template under it at startPos with z forced to 0, and tints
    /// it. It moves the copy to endPos over 0.5 s and stops emission. The copy is destroyed 0.5 s
    /// later, so particles already emitted can finish.
    /// </summary>
    public IEnumerator PlayMagicWaterEffect(Color waterColor, Vector3 startPos, Vector3 endPos)
    {
        ParticleSystem magicWater = Instantiate(m_MagicWater);
        magicWater.transform.SetParent(m_MagicWater.transform);
        magicWater.transform.position = new Vector3(startPos.x, startPos.y, 0);
        magicWater.startColor = waterColor;
        magicWater.Play();
        yield return magicWater.transform.DOMove(new Vector3(endPos.x, endPos.y, 0), 0.5f).SetEase(Ease.InCubic).WaitForCompletion();
        magicWater.Stop();
        yield return new WaitForSeconds(0.5f);
        Destroy(magicWater.gameObject);
    }

    /// <summary>
    /// Marks step 4 done, plays quanpingParticle and a sound, and rechecks level completion, which
    /// also plays the progress animation. It then hides the second bar.
    /// </summary>
    public void CloseSelectTopBuffer()
    {
        if (!MakeCakePageManager.Instance.STEP_4)
        {
            MakeCakePageManager.Instance.STEP_4 = true;
        }
        MakeCakePageManager.Instance.quanpingParticle.Play();
        MakeCakePageManager.Instance.CheckLevelComplete();
        AudioManager.Instance.PlaySoundEffect("UI/magic", 1f, 0f);
        MakeCakeUIController.Instance.HideSecondBar();
    }

    #endregion Cake Operation  
}
