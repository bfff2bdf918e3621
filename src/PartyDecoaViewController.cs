/*
 * Runs a party-decorating level view. Init fills the scene from BasePageManager's preloaded
 * sprites and textures, swaps the level-end material's texture, and rebuilds the cake from the
 * choices stored on Cake. Drag-tool and button handlers change the room, then set
 * PartyDecoaManager's STEP_1 to STEP_5 flags. Each handler calls CheckLevelComplete only the first
 * time it sets its flag. ShowAnim plays a timed dialogue that ends, through the next button or
 * OnClickSkip, in the manager's ShowLevelComplete, and OnDisable restores the material texture
 * that Init replaced.
 */
using DG.Tweening;
using LunaFramework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class PartyDecoaViewController : BaseView
{
    public Transform btnSkip;//跳过按钮

    [Space]
    public SpriteRenderer bg;
    public SpriteRenderer rubbish1;
    public SpriteRenderer rubbish2;
    public SpriteRenderer rubbish3;
    /// <summary>
    /// Counts rubbish pieces removed in step 1. When the third removal finishes, the tool's return
    /// movement is what completes the step.
    /// </summary>
    int m_RubbishCount = 0;

    public Transform m_Flower1;//花1
    public Transform m_Flower2;//花2

    public Animator lightLAnim;
    public Animator lightRAnim;
    public SpriteRenderer lightL;
    public SpriteRenderer lightR;
    /// <summary>
    /// Ten colours chosen by ChangeLightColor from the clicked object's name suffix minus one.
    /// Suffix "1" gives index 0 and "10" gives index 9; any other suffix is out of range.
    /// </summary>
    readonly Color32[] m_LightColors = new Color32[] 
    {
        new Color32(0xED, 0xFF, 0x47, 0xFF),
        new Color32(0xFF, 0x33, 0x33, 0xFF),
        new Color32(0x33, 0xFF, 0xEE, 0xFF),
        new Color32(0xFF, 0x72, 0x33, 0xFF),
        new Color32(0xFF, 0x33, 0xF9, 0xFF),
        new Color32(0x4B, 0x33, 0xFF, 0xFF),
        new Color32(0x8E, 0x33, 0xFF, 0xFF),
        new Color32(0x33, 0xCC, 0xFF, 0xFF),
        new Color32(0xB9, 0xFF, 0x33, 0xFF),
        new Color32(0xFF, 0x33, 0xD8, 0xFF),
    };

    //灯光
    public SpriteRenderer decoraLight1;//碎玻璃左
    public SpriteRenderer decoraLight2;//碎玻璃右

    //地板
    public SpriteRenderer bgColorSprite;
    public SpriteRenderer bgPaintSprite;

    public SkeletonAnimation anim;
    public TalkUIController talkController;

    public Cake m_Cake;
    public List<Transform> m_CakeList;

    public Transform m_TopBufferRoot;

    [Space]
    public Material m_LevelEndAnimationMat;
    /// <summary>
    /// Holds the material's texture from before Init so OnDisable can put it back. Without this,
    /// the swapped texture would stay on the shared material after this view is gone.
    /// </summary>
    Texture m_CachedLevelEndAnimationTex;

    public AudioClip storyBgMusic;

    public void Init()
    {
        bg.sprite = BasePageManager.loadedSprite["Level_Party/bg.jpg"];
        rubbish1.sprite = BasePageManager.loadedSprite["Level_Party/Rubbish_1.png"];
        rubbish2.sprite = BasePageManager.loadedSprite["Level_Party/Rubbish_2.png"];
        rubbish3.sprite = BasePageManager.loadedSprite["Level_Party/Rubbish_3.png"];

        // The original texture must be cached before the next line overwrites it.
        m_CachedLevelEndAnimationTex = m_LevelEndAnimationMat.mainTexture;
        m_LevelEndAnimationMat.mainTexture = BasePageManager.loadedTexture2D["Level_Party/Level_Party_End.png"];

        // LoadCake has to run first because the loop below reads m_Cake.m_CakeList.
        m_Cake.LoadCake();

        // Scene layer i takes colour, fruit and butter from Cake entry i, so Cake's list needs at
        // least as many entries as m_CakeList.
        for (int i = 0; i < m_CakeList.Count; i++)
        {
            SetCakeColor(m_CakeList[i], m_Cake.m_CakeList[i].m_Color);
            SetCakeFruit(i, m_Cake.m_CakeList[i].m_Fruit);
            SetCakeBuffer(i, m_Cake.m_CakeList[i].m_Butter);
        }


        m_Cake.ShowCakeCard();
        m_Cake.m_Card.Find("Bg").GetComponent<SpriteRenderer>().color = Cake.s_CakeCardColorList[m_Cake.m_CardColorIndex];

        //顶层布丁
        if (m_Cake.m_TopBufferIndex != 0)
        {
            // A stored index of 0 means no top topping; any other value is one-based. For example,
            // 5 gives idx 4, which selects "Image4" and takes the single-copy branch.
            int idx = m_Cake.m_TopBufferIndex - 1;
            Image img = m_Cake.transform.Find("TopBuffer/ImageList/Image" + idx).GetComponent<Image>();
            //顶层布丁 各一个
            if (idx == 4 || idx == 6)
            {
                Transform parent = m_TopBufferRoot.Find("One/Slot");
                Transform topBuffer = Cake.CreateTopBuffer(parent, img);
                topBuffer.localPosition = Vector3.zero;
                topBuffer.localScale = Vector3.one * 2;
            }
            //样顶布丁 组合3个
            else
            {
                Transform parent = m_TopBufferRoot.Find("Three");
                for (int i = 0; i < parent.childCount; i++)
                {
                    Transform slot = parent.GetChild(i);
                    Transform topBuffer = Cake.CreateTopBuffer(slot, img);
                    topBuffer.localPosition = Vector3.zero;
                    topBuffer.localScale = Vector3.one * 0.8f;
                }
            }
        }

    }

    /// <summary>
    /// colorIndex must be a valid position in Cake.s_CakeColorList.
    /// </summary>
    public void SetCakeColor(Transform cake, int colorIndex)
    {
        cake.GetComponent<SpriteRenderer>().color = Cake.s_CakeColorList[colorIndex];
    }

    /// <summary>
    /// Shows only the Fruit child at fruitIndex and hides all the others. An index outside the
    /// child range hides every fruit, and a layer with no Fruit child is left unchanged.
    /// </summary>
    public void SetCakeFruit(int index, int fruitIndex)
    {
        Transform fruit = m_CakeList[index].Find("Fruit");
        if (fruit != null)
        {
            int count = fruit.childCount;
            for (int i = 0; i < count; i++)
            {
                if (i == fruitIndex)
                {
                    fruit.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    fruit.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// Works like SetCakeFruit, but on the layer's Buffer children.
    /// </summary>
    public void SetCakeBuffer(int index, int bufferIndex)
    {
        Transform buffer = m_CakeList[index].Find("Buffer");
        if (buffer != null)
        {
            int count = buffer.childCount;
            for (int i = 0; i < count ; i++)
            {
                if (i == bufferIndex)
                {
                    buffer.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    buffer.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

    }

    #region Step_1

    /// <summary>
    /// Hides the icon on the resting tool and shows the copy on the drag target. The end handler is
    /// removed before it is added, so repeated drags keep exactly one subscription.
    /// </summary>
    public void OnTool1StartDrag(CollisionTriggerTool tool)
    {
        Transform sprites = tool.transform.Find("Icon");
        sprites.gameObject.SetActive(false);
        Transform dragSprites = tool.drager.dragTarget.Find("Icon");
        dragSprites.gameObject.SetActive(true);

        tool.drager.OnTweenOverAction -= OnTool1EndDrag;
        tool.drager.OnTweenOverAction += OnTool1EndDrag;
    }

    /// <summary>
    /// Undoes OnTool1StartDrag. Here the drag copy is found by the path DragTarget/Icon under the
    /// drager itself.
    /// </summary>
    public void OnTool1EndDrag(UGUIDrag tool)
    {
        Transform sprites   = tool.transform.Find("Icon");
        Transform dragSprites = tool.transform.Find("DragTarget/Icon");

        sprites.gameObject.SetActive(true);
        dragSprites.gameObject.SetActive(false);
    }

    public void OnTool1HoverRubbish(CollisionTriggerTool tool)
    {
        //标示正在拖拽
        tool.enabled = false;
        tool.SetDragEnable(false);

        Vector3 offset = tool.drager.originToTriggerOffset;
        Transform target = tool.drager.dragTarget;

        Sequence sequence = DOTween.Sequence();
        // Timeline: a 0.2 s move near the rubbish (collider position plus drag offset plus a small
        // nudge), a sound, then three tilt-and-return wiggles of 0.4 s each, for 1.4 s in total.
        sequence.Append(target.DOMove(tool.currentCollider.transform.position + offset + new Vector3(0.25f, 0.4f, 0f), 0.2f));
        sequence.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect("Common/blusher_use");
        });
        sequence.Append(target.DOLocalRotate(new Vector3(0, 0, 20f), 0.2f));
        sequence.Append(target.DOLocalRotate(new Vector3(0, 0f, 0), 0.2f));

        sequence.Append(target.DOLocalRotate(new Vector3(0, 0, 20f), 0.2f));
        sequence.Append(target.DOLocalRotate(new Vector3(0, 0f, 0), 0.2f));

        sequence.Append(target.DOLocalRotate(new Vector3(0, 0, 20f), 0.2f));
        sequence.Append(target.DOLocalRotate(new Vector3(0, 0f, 0), 0.2f));

        sequence.Play();

        tool.HideDraggingTip();

        target.GetComponentInChildren<ParticleSystem>().Play();

        var sr = tool.currentCollider.GetComponent<SpriteRenderer>();
        // The rubbish starts sliding off to the left 0.2 s before the sequence ends, that is 1.2 s
        // after it starts.
        sr.transform.DOLocalMoveX(-5.5f, 0.75f).SetDelay(sequence.Duration() - 0.2f).SetEase(Ease.InBack);

        // The position is captured now because the collider's GameObject is destroyed inside
        // OnComplete.
        Vector3 rubbishPos = tool.currentCollider.transform.position;
        // The block layer stops input for the whole animation; OnComplete removes it.
        BlockLayer.Show("BlockLayer2");

        sequence.OnComplete(() =>
        {
            PartyDecoaManager.Instance.quanpingsmallParticle.transform.position = rubbishPos;
            PartyDecoaManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            target.GetComponentInChildren<ParticleSystem>().Stop();

            GameObject.Destroy(tool.currentCollider.gameObject);
            tool.enabled = false;
            tool.SetDragEnable(true);
            tool.enabled = true;

            // BackPosition starts the tool's return. The handler subscribed below on the third
            // removal fires when that return ends.
            tool.drager.BackPosition(-1);//返回初始位置

            m_RubbishCount++;

            // Compares with exactly 3, so the subscription happens once, on the third piece
            // removed.
            if (m_RubbishCount == 3)
            {
                tool.drager.OnTweenOverAction -= OnRubbishToolBack;
                tool.drager.OnTweenOverAction += OnRubbishToolBack;
            }

            BlockLayer.Remove();
            // Destroys the rubbish sprite's texture and Sprite objects as well as its GameObject,
            // so their memory is released with it.
            DestroyImmediate(sr.sprite.texture);
            DestroyImmediate(sr.sprite);
            Destroy(sr.gameObject);
        });
    }

    /// <summary>
    /// A one-shot handler that unsubscribes itself. The STEP_1 guard keeps the particles,
    /// completion check and sound from repeating.
    /// </summary>
    void OnRubbishToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnRubbishToolBack;

        if (!PartyDecoaManager.Instance.STEP_1)
        {
            PartyDecoaManager.Instance.STEP_1 = true;

            PartyDecoaManager.Instance.quanpingParticle.Play();
            PartyDecoaManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }

    }

    #endregion
    #region Step_4
    /// <summary>
    /// On hover, the drag target visits the first four children of the hovered collider in order,
    /// 0.4 s each (1.6 s in all). The collider must therefore have at least four children.
    /// </summary>
    public void OnTool4Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;

        Sequence dragSequence = DOTween.Sequence();
        Transform info = tool.currentCollider.transform;

        dragSequence.Append(tool.drager.dragTarget.DOMove(info.GetChild(0).position, 0.4f));
        dragSequence.Append(tool.drager.dragTarget.DOMove(info.GetChild(1).position, 0.4f));
        dragSequence.Append(tool.drager.dragTarget.DOMove(info.GetChild(2).position, 0.4f));
        dragSequence.Append(tool.drager.dragTarget.DOMove(info.GetChild(3).position, 0.4f));
        dragSequence.Play();

        // This block layer is not removed in OnComplete. It stays up through the tool's return
        // until OnTool4Callback removes it.
        BlockLayer.Show("BlockLayer2");
        dragSequence.OnComplete(() =>
        {
            tool.drager.OnTweenOverAction -= OnTool4Callback;
            tool.drager.OnTweenOverAction += OnTool4Callback;
            tool.drager.BackPosition(-1);//返回初始位置
            tool.SetDragEnable(true);
            tool.enabled = true;
        });

    }

    private void OnTool4Callback(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool4Callback;
        BlockLayer.Remove();

        // The floor-paint popup opens only after the tool is back in place, with the drager's
        // transform passed to it.
        BasePopUp.Show<FloorPaintPopupController>("FloorPaintPopup", drager.transform);
    }

    #endregion

    #region Step_2
    /// <summary>
    /// Reads the style number after the last underscore of the clicked object's name, so "Flower_7"
    /// gives "7".
    /// </summary>
    public void ChangeFlower(GameObject go)
    {
        string num = go.name.Substring(go.name.LastIndexOf("_") + 1);

        AudioManager.Instance.PlaySoundEffect("Common/stars");

        SpriteRenderer flower1 = m_Flower1.GetChild(0).GetComponent<SpriteRenderer>();
        SpriteRenderer flower2 = m_Flower2.GetChild(0).GetComponent<SpriteRenderer>();

        // Both flowers are reset to the origin before any style offset is applied, so offsets
        // never pile up across picks. Style 2 lifts both by 1.5 and style 10 by 3. Styles 7 and 9
        // place them 0.3 left and 0.3 right. Any other style stays centred.
        flower1.transform.localPosition = Vector3.zero;
        flower2.transform.localPosition = Vector3.zero;

        if(num == "2")
        {
            Vector3 pos = flower1.transform.localPosition;
            pos.y += 1.5f;
            flower1.transform.localPosition = pos;
            pos = flower2.transform.localPosition;
            pos.y += 1.5f;
            flower2.transform.localPosition = pos;
        }
        else if(num == "7")
        {
            Vector3 pos = flower1.transform.localPosition;
            pos.x -= 0.3f;
            flower1.transform.localPosition = pos;
            pos = flower2.transform.localPosition;
            pos.x = 0.3f;
            flower2.transform.localPosition = pos;
        }
        else if (num == "10")
        {
            Vector3 pos = flower1.transform.localPosition;
            pos.y += 3f;
            flower1.transform.localPosition = pos;
            pos = flower2.transform.localPosition;
            pos.y += 3f;
            flower2.transform.localPosition = pos;
        }
        else if (num == "9")
        {
            Vector3 pos = flower1.transform.localPosition;
            pos.x -= 0.3f;
            flower1.transform.localPosition = pos;
            pos = flower2.transform.localPosition;
            pos.x += 0.3f;
            flower2.transform.localPosition = pos;
        }

        string path = "Level_Party/flowers/Style_5_" + num + ".png";
        // flower2 copies flower1's sprite in the callback, after the load has replaced it.
        StartCoroutine(LoadSpriteAndReplace(path, flower1, (obj) => {

            flower2.sprite = flower1.sprite;

        }));

        // Sets the pool of praise sounds that the next line picks from at random.
        GamePageManager.gamePageInstance.SetSounds(new string[]
        {
                "Common/satisfying",
                "Common/great",
                "Common/lovely"
        });

        GamePageManager.gamePageInstance.PlayRandomSound();
        flower1.GetComponentInChildren<ParticleSystem>().Play();
        flower2.GetComponentInChildren<ParticleSystem>().Play();

        if (!PartyDecoaManager.Instance.STEP_2)
        {
            PartyDecoaManager.Instance.STEP_2 = true;
            PartyDecoaManager.Instance.CheckLevelComplete();
        }
    }
    #endregion
    #region Step_3
    public void ChangeLightColor(GameObject go)
    {
        string num = go.name.Substring(go.name.LastIndexOf("_") + 1);
        // int.Parse throws if the suffix is not a number.
        lightL.color = m_LightColors[int.Parse(num) - 1];
        lightR.color = lightL.color;

        GamePageManager.gamePageInstance.SetSounds(new string[]
        {
            "Common/perfect",
            "Common/lovely",
            "Common/satisfying"
        });

        GamePageManager.gamePageInstance.PlayRandomSound();
        // The particle effect is found under the grandparent of the left light.
        lightL.transform.parent.parent.GetComponentInChildren<ParticleSystem>().Play();
        lightLAnim.enabled = true;
        lightRAnim.enabled = true;

        if (!PartyDecoaManager.Instance.STEP_3)
        {
            PartyDecoaManager.Instance.STEP_3 = true;
            PartyDecoaManager.Instance.CheckLevelComplete();
        }
    }
    #endregion
    #region Step_5
    public void ChangeDecoraLight(string index)
    {
        // Style "2" uses parts 6 and 7; every other style uses parts 5 and 6. For example, "3"
        // loads Debris_5_3_5 on the left and Debris_5_3_6 on the right.
        int i = 5;
        if (index.Equals("2"))
            i = 6;
        string path = "Level_Party/decoalight/part/Debris_5_"+index+"_"+ i + ".png";
        StartCoroutine(LoadSpriteAndReplace(path, decoraLight1, null));

        path = "Level_Party/decoalight/part/Debris_5_" + index + "_" + (i + 1) + ".png";
        StartCoroutine(LoadSpriteAndReplace(path, decoraLight2, null));

        if (!PartyDecoaManager.Instance.STEP_5)
        {
            PartyDecoaManager.Instance.STEP_5 = true;
            PartyDecoaManager.Instance.CheckLevelComplete();
        }

        GamePageManager.gamePageInstance.SetSounds(new string[]
        {
            "Common/perfect",
            "Common/lovely",
            "Common/satisfying"
        });

        GamePageManager.gamePageInstance.PlayRandomSound();
        decoraLight1.GetComponentInChildren<ParticleSystem>().Play();
        AudioManager.Instance.PlaySoundEffect("Common/stars");

    }
    #endregion

    public void ShowFloorPaint(Color bgColor,Texture2D tex)
    {
        AudioManager.Instance.PlaySoundEffect("lv5/trendystyle");
        //切换背景
        if (bgPaintSprite)
        {
            // The previous paint sprite and its texture are destroyed before being replaced, so
            // repeated paints do not build up textures.
            if(bgPaintSprite.sprite)
            {
                DestroyImmediate(bgPaintSprite.sprite.texture);
                DestroyImmediate(bgPaintSprite.sprite);
            }
            bgPaintSprite.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * .5f);

            // Scale is inversely proportional to screen height, with 1136 as the reference height.
            // At a height of 1136 the scale is 1.054 by 0.417; at 2272 both values halve.
            float scaleX = (1136f / Screen.height) * 1.054f;
            float scaleY = (1136f / Screen.height) * 0.417f;

            bgPaintSprite.transform.localScale = new Vector3(scaleX, scaleY, 1);
        }
        //切换颜色
        if (bgColorSprite)
        {
            bgColorSprite.color = bgColor;
            bgColorSprite.GetComponentInChildren<ParticleSystem>().Play();
        }

        // Step 4 completes here, on the first paint applied, rather than in the step 4 tool
        // handlers.
        if (!PartyDecoaManager.Instance.STEP_4)
        {
            PartyDecoaManager.Instance.quanpingParticle.Play();
            PartyDecoaManager.Instance.STEP_4 = true;
            PartyDecoaManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
    }

    /// <summary>
    /// A coroutine that plays the story. The skip button pops in 2.5 s after the Spine animation
    /// starts, nine dialogue lines follow on fixed delays, and then a next button appears.
    /// OnClickSkip can cut this short at any point.
    /// </summary>
    public IEnumerator ShowAnim()
    {
        AudioManager.Instance.PlayBgMusic(storyBgMusic, true);
        talkController.gameObject.SetActive(true);
        // Waits one frame after activating the talk UI before the Spine animation is started.
        yield return new WaitForEndOfFrame();

        anim.AnimationName = "animation";
        yield return new WaitForSeconds(2.5f);
        btnSkip.DOScale(1, 0.7f).SetEase(Ease.OutBack);

        talkController.ShowRight("dialog/dialogue4_1.png", "Level_Party/dialogue7",false,0);
        yield return new WaitForSeconds(4.5f);

        talkController.Hide();
        yield return new WaitForSeconds(1.5f);

        talkController.ShowRight("dialog/dialogue4_2.png", "Level_Party/dialogue8",false,0);
        yield return new WaitForSeconds(1.8f);

        talkController.ShowLeft("dialog/dialogue4_3.png", "Level_Party/dialogue9",false,0);
        yield return new WaitForSeconds(2.9f);

        talkController.ShowRight("dialog/dialogue4_4.png", "Level_Party/dialogue10",false,0);
        yield return new WaitForSeconds(3.5f);

        talkController.ShowLeft("dialog/dialogue4_5.png", "Level_Party/dialogue11",false,0);
        yield return new WaitForSeconds(4f);

        talkController.Hide();
        talkController.ShowLeft("dialog/dialogue4_6.png", "Level_Party/dialogue12", false, 1);
        yield return new WaitForSeconds(2f);

        talkController.ShowRight("dialog/dialogue4_7.png", "Level_Party/dialogue13",false,0);
        yield return new WaitForSeconds(4.8f);

        talkController.ShowLeft("dialog/dialogue4_8.png", "Level_Party/dialogue14",false,0);
        yield return new WaitForSeconds(2.2f);

        talkController.ShowRight("dialog/dialogue4_9.png", "Level_Party/dialogue15",false,0);
        yield return new WaitForSeconds(2f);
        talkController.ShowNextBtn();

        // Choosing next removes the skip button if it still exists and hands off to the manager's
        // level-complete coroutine.
        talkController.onNext = () =>
        {
            if (btnSkip)
            {
                GameObject.Destroy(btnSkip.gameObject);
            }

            talkController.Hide();

            PartyDecoaManager.Instance.StartCoroutine(PartyDecoaManager.Instance.ShowLevelComplete());
        };
    }

    public void OnClickSkip()
    {

        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // Kills the pop-in tween and turns off raycasts so the shrinking button cannot be clicked
        // a second time.
        btnSkip.DOKill();

        btnSkip.GetComponent<Graphic>().raycastTarget = false;

        btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(() =>
        {
            GameObject.Destroy(btnSkip.gameObject);
        });

        // Stops ShowAnim and the talk UI's own coroutines and sound before destroying the talk UI.
        // This keeps any queued line from running on a destroyed object.
        StopAllCoroutines();
        talkController.StopAllCoroutines();
        talkController.StopSound();

        Destroy(talkController.gameObject);
        // ShowLevelComplete runs on the manager, so this view's StopAllCoroutines does not stop
        // it.
        PartyDecoaManager.Instance.StartCoroutine(PartyDecoaManager.Instance.ShowLevelComplete());
    }

    void OnDisable()
    {
        // Puts the original texture back on the shared level-end material once this view is
        // disabled.
        if(m_CachedLevelEndAnimationTex && m_LevelEndAnimationMat)
        {
            m_LevelEndAnimationMat.mainTexture = m_CachedLevelEndAnimationTex;
        }
    }

}
