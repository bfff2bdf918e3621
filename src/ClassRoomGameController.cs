/*
 * Drives the classroom scene's interactions: the handlers receive the tool being dragged or the
 * button clicked, and respond with DOTween sequences or coroutines. The longer scenes hide the
 * first UI bar and zoom m_Container in. When they finish, the tool goes back to its start, the
 * view zooms out, and one of ClassRoomPageManager's STEP flags is set before CheckLevelComplete is
 * called. Desk items move one at a time: StartDragDeskObject attaches the first waiting item to
 * the drag target, OnDeskHover places it, and PlayBagShake loads the next one. The two counters
 * carry progress between calls, and Init swaps textures into shared character materials that
 * OnDisable later restores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class ClassRoomGameController : BaseView
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened controller.
    /// </summary>
    public static ClassRoomGameController Instance;
    public Transform m_Container;
    [Space]
    public SpriteRenderer m_Bg;
    public AudioClip m_BackgroundMusic;
    public Transform m_Desk;                                                                    // The desk in the class
    public List<ObjectOnDesk> m_ObjectOnDesk;                                  // Other stuff need to be put on desk
    public Animator m_AnimatorBella;                                                       // Bella character anim
    public Animator m_AnimatorSpencer;                                                  // Spencer character anim
    public Animator m_AnimatorPlane;                                                     // Plane with love letter
    public Animator m_AnimatorLoveLetter;                                           // Love letter animation
    public LoveLetterPageManager m_LetterPageManager; // love letter page manager      
    public Transform m_Timetable;                                                          // The time table
    public RectTransform m_DrawDeskItemTips;                                                      // The tips ui when player try to draw a item on desk
    
    public Material m_PlaneAnimMat;
    Texture m_CachedPlaneAnimTex;
    public Material m_BellaAnimMat;
    Texture m_CachedBellaAnimTex;
    public Material m_SpencerAnimMat;
    Texture m_CachedSpencerAnimTex;
    /// <summary>
    /// Counts desk hovers; once it reaches m_ObjectOnDesk.Count the desk step is complete.
    /// </summary>
    [HideInInspector]
    int m_DragObjectOnDeskProgress;
    /// <summary>
    /// Counts rubbish cleanings started; the value is handed to PlayBesomCleanAnim, where 3 or more
    /// completes STEP_2.
    /// </summary>
    int m_ClearRubbishCount;
    Transform m_InBagItem;

    void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        // Must run once the loaded assets exist, since it reads loadedSprite and loadedTexture2D
        // by path.
        m_Bg.sprite = loadedSprite["Level_ClassRoom/Bg.jpg"];
        // Caches each material's own texture before overwriting it, because the materials are
        // shared assets and OnDisable writes the cached texture back.
        m_CachedBellaAnimTex = m_BellaAnimMat.mainTexture;
        m_BellaAnimMat.mainTexture = loadedTexture2D["Level_ClassRoom/bella.png"];
        m_CachedSpencerAnimTex = m_SpencerAnimMat.mainTexture;
        m_SpencerAnimMat.mainTexture = loadedTexture2D["Level_ClassRoom/Spencer.png"];
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    public void OnTool2StartDrag(CollisionTriggerTool tool)
    {
        // Hides the icon on the tool and shows the copy on the drag target, so the icon appears to
        // travel with the pointer; OnTool2EndDrag swaps them back.
        tool.transform.Find("Icon").gameObject.SetActive(false);
        tool.drager.dragTarget.Find("Icon").gameObject.SetActive(true);
        // Removing before adding keeps a single subscription however many drags start, so
        // OnTool2EndDrag runs once per drop.
        tool.drager.OnTweenOverAction -= OnTool2EndDrag;
        tool.drager.OnTweenOverAction += OnTool2EndDrag;
    }

    public void OnTool2EndDrag(UGUIDrag tool)
    {
        tool.transform.Find("Icon")                     .gameObject.SetActive(true);
        tool.transform.Find("DragTarget/Icon") .gameObject.SetActive(false);
    }


    public void OnTool2Hover(CollisionTriggerTool tool)
    {
        // The count is read at this call, so the third rubbish hovered passes 3 and completes
        // STEP_2 once its sweep finishes.
        m_ClearRubbishCount++;
        // Drag stays off until the sweep's OnComplete turns it back on, so a second hover cannot
        // start an overlapping sweep.
        tool.SetDragEnable(false);
        tool.HideDraggingTip();
        PlayBesomCleanAnim(tool, m_ClearRubbishCount);
    }

    public void OnTool3Click(Transform btn)
    {
        ShowTimetablePopup(btn);
        AudioManager.Instance.PlayMusic("Level_ClassRoom/schedule");
    }

    public void OnTool4Hover(CollisionTriggerTool tool)
    {
        tool.HideDraggingTip();
        ClassRoomUIController.Instance.HideFirstBar();
        // Scales m_Container to 1.2 and moves it to (-0.5, 0.3) over 0.5 s; PlayPlaneFlyAnim calls
        // ZoomOut once the letter is finished.
        ZoomIn(1.2f, new Vector3(-0.5f, 0.3f, 0f), 0.5f);
        tool.drager.dragTarget.gameObject.SetActive(false);
        StartCoroutine(PlayPlaneFlyAnim(tool));
    }

    public void OnTool5Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        ClassRoomUIController.Instance.HideFirstBar();
        ZoomIn(1.2f, new Vector3(-0.5f, 0.3f, 0f), 0.5f);
        tool.enabled = false;
        tool.HideDraggingTip();
        StartCoroutine(PlayHeartJumpToHand(tool));
        m_AnimatorBella.Play("qianshou");
        m_AnimatorSpencer.Play("qianshou");
        AudioManager.Instance.PlaySoundEffect("Level_ClassRoom/holdinghands");
    }

    public IEnumerator PlayHeartJumpToHand(CollisionTriggerTool tool)
    {
        Transform col = tool.currentCollider.transform;
        // The heart hops once, with a 1.5-unit arc over 0.5 s, to 0.45 units left of the
        // collider's first child while shrinking to half size, and is hidden as the hop ends.
        tool.drager.dragTarget.DOJump(col.GetChild(0).position - new Vector3(0.45f, 0f, 0f), 1.5f, 1, 0.5f);
        tool.drager.dragTarget.DOScale(new Vector3(0.5f, 0.5f, 1f), 0.5f);
        yield return new WaitForSeconds(0.5f);
        tool.drager.dragTarget.gameObject.SetActive(false);

        // The hand-holding animations get 3 s before the tool returns to its start position,
        // default scale and drag state and the view zooms out.
        yield return new WaitForSeconds(3f);
        ClassRoomUIController.Instance.ShowFirstBar();
        tool.drager.dragTarget.gameObject.SetActive(true);
        tool.drager.BackPosition();
        tool.drager.SetDefaultScale();
        tool.SetDragEnable(true);
        tool.enabled = true;
        ZoomOut();
        // The flag only guards CheckLevelComplete; the particles and magic sound play on every
        // repeat.
        if(!ClassRoomPageManager.Instance.STEP_5)
        {
            ClassRoomPageManager.Instance.STEP_5 = true;
            ClassRoomPageManager.Instance.CheckLevelComplete();
        }
        ClassRoomPageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");
    }

    // play besom anim, called when drag besom on rubbish triggered
    public void PlayBesomCleanAnim(CollisionTriggerTool tool, int clearCount)
    {
        Transform col = tool.currentCollider.transform;
        Transform target = tool.drager.dragTarget;
        // The broom's particles run for the whole sweep and are stopped in OnComplete.
        target.GetComponentInChildren<ParticleSystem>().Play();
        Vector3 offset = tool.drager.originToTriggerOffset;
        Sequence seq = DOTween.Sequence();
        // The broom moves in 0.2 s to the rubbish position plus the drag's origin-to-trigger
        // offset, 0.15 units further left; three 0.2 s tilts to 20 degrees and back follow, so the
        // sweep lasts 0.2 + 6 × 0.2 = 1.4 s.
        seq.Append(target.DOMove(col.position + offset + new Vector3(-0.15f, 0f, 0f), 0.2f));
        seq.AppendCallback(delegate ()
        {
            AudioManager.Instance.PlaySoundEffect("Common/blusher_use");
        });
        seq.Append(target.DOLocalRotate(new Vector3(0f, 0f, 20f), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0f, 0f, 20f), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0f, 0f, 20f), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f));

        seq.Play();

        tool.HideDraggingTip();

        // Attaching OnComplete after Play still takes effect because the sequence is still
        // running. Destroying the rubbish here removes the object that tool.currentCollider
        // pointed to.
        seq.OnComplete(delegate()
        {
            target.GetComponentInChildren<ParticleSystem>().Stop();
            Destroy(col.gameObject);
            tool.SetDragEnable(true);
            tool.enabled = true;
            tool.drager.BackPosition(-1);

            // Example: with three rubbish objects the sweeps receive counts 1, 2 and 3, and only
            // the third completion sets STEP_2; later sweeps find the flag set and add nothing.
            if(clearCount >= 3 && !ClassRoomPageManager.Instance.STEP_2)
            {
                ClassRoomPageManager.Instance.STEP_2 = true;
                ClassRoomPageManager.Instance.quanpingParticle.Play();
                ClassRoomPageManager.Instance.CheckLevelComplete();
                AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
        });
    }


    // Zoom in the container
    public void ZoomIn(float scale, Vector3 endPos, float duration)
    {
        // Scale and position share the same duration and OutQuart ease, so they arrive together;
        // ZoomOut always returns to scale 1 at the origin in 0.4 s.
        m_Container.DOScale(scale, duration).SetEase(Ease.OutQuart);
        m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
    }

    // Zoom out the container
    public void ZoomOut()
    {
        m_Container.DOScale(1f, 0.4f).SetEase(Ease.OutQuart);        
        m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuart);
    }

    // Show the time table popup
    public void ShowTimetablePopup(Transform btn)
    {
        BasePopUp.Show<TimetablePopup>("TimetablePopup", btn);
    }


    // Drag the desk items, do something
    public void StartDragDeskObject(CollisionTriggerTool tool)
    {
        HideDragDeskItemTips();
        // Only the first item still in STATE_WAIT_DRAG is used, and break ends the search. That
        // item sits at scale 100 under the drag target, and the tool's collider and tip switch to
        // its place slot and that slot's "Arrow" child.
        for (int i = 0; i < m_ObjectOnDesk.Count; i++)
        {
            ObjectOnDesk tempObject = m_ObjectOnDesk[i];
            if (tempObject.m_State == ObjectOnDesk.STATE_WAIT_DRAG)
            {
                tempObject.m_Root.SetParent(tool.drager.dragTarget);
                tempObject.m_Root.localPosition = Vector3.zero;
                tempObject.m_Root.localScale = Vector3.one * 100;
                tool.SetCollider(tempObject.m_PlaceSlot);
                tool.draggingTip = tempObject.m_PlaceSlot.Find("Arrow").gameObject;
                break;
            }
        }
    }

    // Dragging over
    public void EndDragDeskObject(UGUIDrag drag)
    {
    }

    // put item on ui bag
    public void PutOtherItemOnUI(Transform parent)
    {
        // Same first-waiting-item search as StartDragDeskObject, but it leaves the tool's collider
        // and tip unchanged; PlayBagShake uses it to load the next item onto the drag target.
        for (int i = 0; i < m_ObjectOnDesk.Count; i++)
        {
            ObjectOnDesk tempObject = m_ObjectOnDesk[i];
            if (tempObject.m_State == ObjectOnDesk.STATE_WAIT_DRAG)
            {
                tempObject.m_Root.SetParent(parent);
                tempObject.m_Root.localPosition = Vector3.zero;
                tempObject.m_Root.localScale = Vector3.one * 100;
                break;
            }
        }
    }

    // Hover desk to put item triggered
    public void OnDeskHover(CollisionTriggerTool tool)
    {
        // Looks under the drag target's "Item" child; if no ObjectOnDesk is found there, the
        // progress counter still advances.
        ObjectOnDesk tempObject = tool.drager.dragTarget.Find("Item").GetComponent<ObjectOnDesk>();
        if(tempObject != null)
        {
            tool.HideDraggingTip();
            tempObject.m_Root.SetParent(m_Desk);
            tempObject.SetState(ObjectOnDesk.STATE_PLACED);
        }
        // Example: with three items, the first two hovers take the else branch and shake the bag
        // to load the next item, while the third reaches 3 >= 3 and switches the tool and its drag
        // off for good.
        m_DragObjectOnDeskProgress++;
        if(m_DragObjectOnDeskProgress >= m_ObjectOnDesk.Count)
        {
            tool.SetDragEnable(false);
            tool.enabled = false;
            tool.drager.enabled = false;
            if(!ClassRoomPageManager.Instance.STEP_1)
            {
                ClassRoomPageManager.Instance.STEP_1 = true;
                ClassRoomPageManager.Instance.quanpingParticle.Play();
                ClassRoomPageManager.Instance.CheckLevelComplete();
                AudioManager.Instance.PlaySoundEffect("UI/magic");
                AudioManager.Instance.PlaySoundEffect("Common/great");
            }
        } else
        {
            m_InBagItem = tool.drager.dragTarget.transform;
            StartCoroutine(PlayBagShake(tool, m_InBagItem));
        }
    }

    // show the drag deskitem ui tips
    public void ShowDragDeskItemTips()
    {
        m_DrawDeskItemTips.gameObject.SetActive(true);
        // DOKill stops any loop left from an earlier call before the position is reset to (-252,
        // 221); SetLoops(-1) then repeats the 1.5 s slide toward (20, -134) until
        // HideDragDeskItemTips deactivates it.
        m_DrawDeskItemTips.DOKill();
        m_DrawDeskItemTips.anchoredPosition = new Vector2(-252f, 221f);
        m_DrawDeskItemTips.DOAnchorPos(new Vector3(20f, -134f, 0f), 1.5f).SetLoops(-1);
    }

    // Hide the drag deskitem ui tips
    public void HideDragDeskItemTips()
    {
        m_DrawDeskItemTips.gameObject.SetActive(false);
        m_DrawDeskItemTips.localPosition = new Vector3(-252f, 221f, 0f);
    }
    
    // Bag shake action
    public IEnumerator PlayBagShake(CollisionTriggerTool tool, Transform tf)
    {
        // Drag stays off while the target returns and takes the next waiting item, then comes back
        // after the 0.1 s pause and the 0.5 s scale shake, together with the looping tip.
        tool.SetDragEnable(false);
        tool.drager.enabled = false;
        tool.drager.BackPosition(0);
        tool.drager.SetDefaultScale();
        PutOtherItemOnUI(tool.drager.dragTarget);
        yield return new WaitForSeconds(0.1f);
        tf.DOShakeScale(0.5f, 0.2f, 6, 90f);
        yield return new WaitForSeconds(0.5f);
        ShowDragDeskItemTips();
        tool.SetDragEnable(true);
        tool.drager.enabled = true;
    }

    // Start the time table animation
    public void PlayTimetableComeout()
    {
        StartCoroutine(PlayTimetableComeoutAnim());
    }

    // show the time table
    public IEnumerator PlayTimetableComeoutAnim()
    {
        // The timetable appears 1.5 s after the call and its sprite colour fades to opaque white
        // over 0.6 s.
        yield return new WaitForSeconds(1.5f);
        m_Timetable.gameObject.SetActive(true);
        SpriteRenderer tempSpriteRenderer = m_Timetable.GetComponent<SpriteRenderer>();
        tempSpriteRenderer.DOColor(new Color(1f, 1f, 1f, 1f), 0.6f);
        if(!ClassRoomPageManager.Instance.STEP_3)
        {
            ClassRoomPageManager.Instance.STEP_3 = true;
            ClassRoomPageManager.Instance.quanpingParticle.Play();
            ClassRoomPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
    }

    // Plane fly action
    public IEnumerator PlayPlaneFlyAnim(CollisionTriggerTool tool)
    {
        m_AnimatorPlane.gameObject.SetActive(true);
        m_AnimatorPlane.Play("animation");
        AudioManager.Instance.PlaySoundEffect("Level_ClassRoom/Paper_Flip_03");
        // Waits a fixed 2.7 s for the plane animation before opening the letter's first page.
        yield return new WaitForSeconds(2.7f);
        m_AnimatorLoveLetter.gameObject.SetActive(true);
        m_LetterPageManager.enabled = true;
        m_LetterPageManager.OpenFirstPage();
        // Checks every 0.1 s until the page manager reports m_PageIsFinish; the tool's drag target
        // stays hidden meanwhile, since OnTool4Hover deactivated it.
        while(!m_LetterPageManager.m_PageIsFinish)
        {
            yield return new WaitForSeconds(0.1f);
        }
        m_AnimatorLoveLetter.gameObject.SetActive(false);
        m_AnimatorPlane.gameObject.SetActive(false);
        tool.drager.dragTarget.gameObject.SetActive(true);
        tool.drager.BackPosition();
        tool.drager.SetDefaultScale();
        tool.SetDragEnable(true);
        tool.enabled = true;
        ZoomOut();
        ClassRoomUIController.Instance.ShowFirstBar();
        if(!ClassRoomPageManager.Instance.STEP_4)
        {
            ClassRoomPageManager.Instance.STEP_4 = true;
            ClassRoomPageManager.Instance.CheckLevelComplete();
        }
        ClassRoomPageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");
    }

    void OnDisable()
    {
        // Unity's object truth test skips null or destroyed entries, and only cached textures are
        // written back to their shared materials.
        if (m_CachedPlaneAnimTex && m_PlaneAnimMat)
        {
            m_PlaneAnimMat.mainTexture = m_CachedPlaneAnimTex;
        }
        if (m_CachedSpencerAnimTex && m_SpencerAnimMat)
        {
            m_SpencerAnimMat.mainTexture = m_CachedSpencerAnimTex;
        }
        if (m_CachedBellaAnimTex && m_BellaAnimMat)
        {
            m_BellaAnimMat.mainTexture = m_CachedBellaAnimTex;
        }
    }
}
