/*
 * Drives the spa level's on-screen reactions to the player's tools. Init assigns preloaded sprites
 * and textures, then tool components call the public handlers as they hover or finish. For steps 1
 * to 4 and 6, the handler does the visible effect and subscribes a one-shot callback on the tool's
 * UGUIDrag, and step 5 calls back directly once tool 6 returns. Only when the tool has tweened
 * back does the callback set the matching STEP flag on SpaPageManager and call CheckLevelComplete.
 * Counters and the tool-5 flag are kept here between calls.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class SpaPageViewController : BaseView
{
    [Space]
    public SpriteRenderer bg;
    public Material idleMat;
    public Transform bella;
    public SpriteRenderer hair;
    public SpriteRenderer backHair;
    public SpriteRenderer faceDiry;
    public Transform waterPrefab;
    public RenderTexturePainter makeupDirty;
    public FoamTool foamTool;

    /// <summary>
    /// makeupDirty needs its source texture assigned before its own Init runs.
    /// </summary>
    public void Init()
    {
        bg.sprite = BasePageManager.loadedSprite["Level_Spa/bg.jpg"];
        idleMat.mainTexture = BasePageManager.loadedTexture2D["Level_Spa/lv5AnimIdle.png"];
        hair.sprite = BasePageManager.loadedSprite["Level_Spa/Femal/Bhair_03.png"];
        backHair.sprite = BasePageManager.loadedSprite["Level_Spa/Femal/backhair.png"];
        faceDiry.sprite = BasePageManager.loadedSprite["Level_Spa/Femal/facedirty.png"];
        makeupDirty.sourceTexture = BasePageManager.loadedTexture2D["Level_Spa/Femal/dirtymakeup.png"];
        makeupDirty.Init();
    }

    public void ShowBella()
    {
        bella.DOLocalMoveX(0.95f, 0.4f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Each hover call lowers the touched tear's alpha by 0.01, so from a full alpha of 1 it takes
    /// about 91 calls to drop below 0.1 and be removed with a particle and sound.
    /// </summary>
    public void OnHoverTear(CollisionTriggerTool tool)
    {
        SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
        var color = sr.color;
        color.a -= 0.01f;
        sr.color = color;
        if (color.a < 0.1f)
        {
            SpaPageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
            SpaPageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            m_TearCount++;
            Destroy(sr.gameObject);
            // Step 1 counts as done only after two tears are gone, and then only once the tool
            // returns; removing before adding keeps a single subscription.
            if (m_TearCount == 2)
            {
                tool.drager.OnTweenOverAction -= OnTool1Back;
                tool.drager.OnTweenOverAction += OnTool1Back;
            }
        }
    }
    int m_TearCount;

    /// <summary>
    /// Unsubscribes itself so it runs once, and the STEP_1 check stops repeat effects.
    /// </summary>
    void OnTool1Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool1Back;
        if (!SpaPageManager.Instance.STEP_1)
        {
            SpaPageManager.Instance.quanpingParticle.Play();
            SpaPageManager.Instance.STEP_1 = true;
            SpaPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
    }

    /// <summary>
    /// Starts at 3 to match the Bhair_03 sprite set in Init; each 90 hover ticks steps it down, 3
    /// to 2 then 2 to 1, giving path Bhair_02.png then Bhair_01.png.
    /// </summary>
    int m_HairShowIndex = 3;
    int m_HoverHairTick;

    public void OnHoverHair(CollisionTriggerTool tool)
    {
        m_HoverHairTick++;
        if (m_HoverHairTick == 90)
        {
            m_HoverHairTick = 0;
            m_HairShowIndex--;
            if (m_HairShowIndex > 0)
            {
                string path = $"Level_Spa/Femal/Bhair_0{m_HairShowIndex}.png";
                StartCoroutine(LoadSpriteAndReplace(path, hair));
                SpaPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.69f, 2.82f, 0f);
                SpaPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
                // At index 1 the last hair sprite is shown, so the tip and collider are removed to
                // stop further hovering and step 3 waits for the tool to return.
                if (m_HairShowIndex == 1)
                {
                    if (tool.draggingTip)
                        Destroy(tool.draggingTip);
                    tool.drager.OnTweenOverAction -= OnTool3Back;
                    tool.drager.OnTweenOverAction += OnTool3Back;
                    Destroy(tool.currentCollider);
                }
            }
        }
    }

    void OnTool3Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool3Back;
        if (!SpaPageManager.Instance.STEP_3)
        {
            SpaPageManager.Instance.quanpingParticle.Play();
            SpaPageManager.Instance.STEP_3 = true;
            SpaPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            AudioManager.Instance.PlaySoundEffect("lv6/just_go_to_bed");
        }
    }

    /// <summary>
    /// Counts eyes cleaned; step 2 needs two.
    /// </summary>
    int m_EyeCount;
    /// <summary>
    /// Blocks input and disables the tool for the whole animation, and all of it is re-enabled only
    /// in the innermost completion callback. The dropper lifts to 0.5 above the eye in 0.3s, then a
    /// water drop fades in 0.2s, holds 0.6s and fades out 0.2s while moving to the eye over 1s, and
    /// is destroyed after 1.2s.
    /// </summary>
    public void OnHoverEye(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;

        Transform threadDragger = tool.drager.dragTarget;
        Vector3 offset = tool.drager.originToTriggerOffset;

        threadDragger.DOMove(tool.currentCollider.transform.position + offset + Vector3.up * 0.5f, 0.3f).OnComplete(
            () =>
            {
                Transform water = Instantiate(waterPrefab);
                water.SetParent(transform);
                water.localScale = Vector3.one;
                water.position = tool.drager.triggerPos.position;
                SpriteRenderer waterSr = water.GetComponent<SpriteRenderer>();
                waterSr.color = new Color(1f, 1f, 1f, 0f);
                var waterSeq = DOTween.Sequence();
                waterSeq.Append(waterSr.DOFade(1f, 0.2f));
                waterSeq.AppendInterval(0.6f);
                waterSeq.Append(waterSr.DOFade(0, 0.2f));
                waterSeq.Play();
                AudioManager.Instance.PlaySoundEffect("lv6/waterDrop");
                water.DOMove(tool.currentCollider.transform.position, 1f).OnComplete(
                    () =>
                    {
                        SpriteRenderer eyeBallSr = tool.currentCollider.GetComponent<SpriteRenderer>();

                        // The eye fades to half then to zero over 1s; the red overlay fades
                        // alongside after a 0.2s delay.
                        var eyeSeq = DOTween.Sequence();
                        eyeSeq.Append(eyeBallSr.DOFade(0.5f, 0.2f));
                        eyeSeq.AppendInterval(0.6f);
                        eyeSeq.Append(eyeBallSr.DOFade(0, 0.2f));
                        eyeSeq.Play();
                        tool.currentCollider.transform.Find("EyeRed").GetComponent<SpriteRenderer>().DOFade(0, 0.6f).SetDelay(0.2f);
                        eyeSeq.OnComplete(() =>
                        {
                            // The particle is placed at the eye before the eye object is
                            // destroyed.
                            SpaPageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
                            SpaPageManager.Instance.togetherParticle.Play();
                            AudioManager.Instance.PlaySoundEffect("UI/shiny");
                            Destroy(tool.currentCollider.gameObject);
                            m_EyeCount++;
                            if (m_EyeCount == 2)
                            {
                                tool.drager.OnTweenOverAction -= OnTool2Back;
                                tool.drager.OnTweenOverAction += OnTool2Back;
                            }
                            // The tool is sent back before it is re-enabled, so with two eyes done
                            // the step-2 callback fires on that return.
                            tool.drager.BackPosition();

                            tool.SetDragEnable(true);
                            tool.enabled = true;

                            BlockLayer.Remove();
                        });
                    });
                Destroy(water.gameObject, 1.2f);
            });
    }

    void OnTool2Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool2Back;
        if (!SpaPageManager.Instance.STEP_2)
        {
            SpaPageManager.Instance.quanpingParticle.Play();
            SpaPageManager.Instance.STEP_2 = true;
            SpaPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
    }

    /// <summary>
    /// Disables the scribble tool so it cannot complete again and removes the dirty makeup layer.
    /// The added lambda is never unsubscribed, so it runs on every later return of that drager, and
    /// the STEP_4 check makes those later runs do nothing.
    /// </summary>
    public void OnTool4Complete(ScribbleCleanTool tool)
    {
        tool.enabled = false;
        UGUIDrag drager = tool.drager;
        SpaPageManager.Instance.togetherParticle.transform.position = faceDiry.transform.position;
        SpaPageManager.Instance.togetherParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        drager.OnTweenOverAction += obj =>
        {
            if (!SpaPageManager.Instance.STEP_4)
            {
                SpaPageManager.Instance.quanpingParticle.Play();
                SpaPageManager.Instance.STEP_4 = true;
                SpaPageManager.Instance.CheckLevelComplete();
                AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
        };
        Destroy(makeupDirty.gameObject);
    }

    /// <summary>
    /// Set by tool 5 and read by CheckTool6Complete, so step 5 needs both foam tools done.
    /// </summary>
    bool m_Tool5Complete;

    public void OnTool5Complete(FoamTool tool)
    {
        tool.drager.OnTweenOverAction -= OnTool5Back;
        tool.drager.OnTweenOverAction += OnTool5Back;
        m_Tool5Complete = true;
        // The face-dirt sprite is faded only if it still exists.
        if (faceDiry)
            faceDiry.DOFade(0, 0.5f);
        SpaPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.7f, 0f);
        SpaPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
    }

    /// <summary>
    /// Swaps tool 5 for its sibling named "Tool6" under the same parent and shows a hand hint from
    /// that tool's position.
    /// </summary>
    void OnTool5Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool5Back;
        var toolGo = drager.transform.parent.Find("Tool6").gameObject;
        toolGo.SetActive(true);
        drager.gameObject.SetActive(false);
        SpaPageManager.Instance.uiController.ShowHandTip(toolGo.transform.position, new Vector3(0.68f, 0.89f, 0f), 2f);
    }

    /// <summary>
    /// Called when tool 6 returns; step 5 completes only if tool 5 finished first, and the foam
    /// tool is reset either way.
    /// </summary>
    public void CheckTool6Complete()
    {
        if (m_Tool5Complete && !SpaPageManager.Instance.STEP_5)
        {
            SpaPageManager.Instance.quanpingParticle.Play();
            SpaPageManager.Instance.STEP_5 = true;
            SpaPageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
        foamTool.ResetStatus();
    }

    /// <summary>
    /// Only plays the effect here; the step is checked in OnTool6Back after the tool has tweened
    /// home.
    /// </summary>
    public void OnTool6Complete(FoamCleanTool tool)
    {
        SpaPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.7f, 0f);
        SpaPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        tool.drager.OnTweenOverAction -= OnTool6Back;
        tool.drager.OnTweenOverAction += OnTool6Back;
    }

    void OnTool6Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool6Back;
        CheckTool6Complete();
    }
}
