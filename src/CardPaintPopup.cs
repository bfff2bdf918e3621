/*
 * Runs a card-decorating popup: freehand painting on a RenderTexturePainter, sprite stickers that
 * can be dragged, pinched to scale and twisted to rotate, a background color and an overlay
 * texture. ShowSecondBar decides which tool bar sits in secondContent, and Update checks that bar
 * to decide whether pointer input paints. Sticker colliders and multi-touch are switched on only
 * while the sticker bar is shown. OnDown and OnUp grab and release stickers, while Update moves,
 * scales, rotates and drops the held one through shared gesture fields. Close renders the card
 * region through screenShotCamera into m_ScreenTexture and PNG bytes for the cake, and OnClose
 * then hands that texture and the background color on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CardPaintPopup : BasePopUp 
{
    [Space]
    public RectTransform secondContent;
    public RectTransform penIcons;
    public RectTransform stickerIcons;
    public RectTransform bgColorIcons;
    public RectTransform texIcons;
    public Image bg; //卡片背景
    public RenderTexturePainter paintCanvas;
    public Transform m_CardTex; //卡片原有贴图
    public RectTransform stickerContainer;
    public Camera screenShotCamera;
    /// <summary>
    /// Its first two children mark the capture corners: child 0 must be left of and above child 1,
    /// or Close computes a negative width or height.
    /// </summary>
    public Transform rect;
    /// <summary>
    /// Sticker being held; set by OnDown and cleared once all touches end or OnUp fires for it.
    /// </summary>
    GameObject m_SelectedSticker;
    /// <summary>
    /// Written in Close and read in OnClose, so Close must run before the close callback.
    /// </summary>
    Texture2D m_ScreenTexture;
    public Material maskMat;
    public RectTransform handTip; //手指的箭头提示

    //用于计算双指缩放和旋转的变量
    private float lastDistance;
    private float preRadian;
    /// <summary>
    /// Stays true from the first two-finger frame until every finger lifts, so lifting one finger
    /// after a pinch doesn't snap the sticker to the remaining pointer.
    /// </summary>
    private bool isTwoFinger = false;

    /// <summary>
    /// Index into Cake.s_CakeCardColorList, parsed from the pressed button's name and reported on
    /// Close.
    /// </summary>
    public int m_CurrentSelectCardColorIndex;

    private string[] m_Sounds = { "Common/satisfying2", "Common/nice", "Common/perfect", "Common/stunning", "Common/great", "Common/good_job" };

    static int index = 0;

	void Awake ()
    {
        // Every bar starts hidden; OnShow then brings in the pen bar as the default tool.
        penIcons.gameObject.SetActive(false);
        stickerIcons.gameObject.SetActive(false);
        bgColorIcons.gameObject.SetActive(false);
	}
	

    protected override void OnShow()
    {
        base.OnShow();
        paintCanvas.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        GamePageManager.gamePageInstance.SetSounds(m_Sounds);

        ShowSecondBar(penIcons);
        paintCanvas.canvasMat.SetFloat("_BlendSrc", 1);
    }

    /// <summary>
    /// 显示第二级工具栏内容
    /// </summary>
    /// <param name="bar"></param>
    public void ShowSecondBar(RectTransform bar)
    {
        // The old bar must be moved out first, otherwise the new bar would become a second child
        // and GetChild(0) would still return the old one.
        ClearSecondBarContent();

        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        // Starts the bar 30% of its width to the right and slides it to 0 with an overshoot, e.g.
        // a width of 800 starts at 240 and settles at 0 after a 0.1s delay and 1s tween.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0f);
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;
        // Kills any running slide so rapid tool switches don't stack tweens on the same bar.
        bar.DOKill();
        bar.DOAnchorPosX(0f, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
      
        // Stickers can be grabbed only while their bar is shown, so painting strokes on the card
        // don't pick them up; the true argument also reaches inactive stickers.
        if (bar == stickerIcons)
        {
            foreach (Collider2D coll in stickerContainer.GetComponentsInChildren<Collider2D>(true))
            {
                coll.enabled = true;
            }
       
            Input.multiTouchEnabled = true;
        }
        else
        {
            foreach (Collider2D coll in stickerContainer.GetComponentsInChildren<Collider2D>(true))
            {
                coll.enabled = false;
            }
           
            Input.multiTouchEnabled = false;
        }
    }

    /// <summary>
    /// 清空第二栏工具栏的内容
    /// </summary>
    void ClearSecondBarContent()
    {
        if(secondContent.childCount > 0)
        {
            // The bar is parked back under the popup, off-screen and inactive, so a later
            // ShowSecondBar can parent it again.
            RectTransform preBar = secondContent.GetChild(0) as RectTransform;
            preBar.SetParent(transform);
            preBar.anchoredPosition = new Vector2(2000, 2000);
            preBar.gameObject.SetActive(false);
        }
    }

    void Update ()
    {
        // Input is ignored while a purchase popup exists.
        if (IapPopUp.Instance != null) return;

        //拖动铅笔工具
        if (secondContent.childCount > 0 && secondContent.GetChild(0) == penIcons)
        {
            if (Input.GetMouseButton(0))
            {
                paintCanvas.Drawing(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                paintCanvas.EndDraw();
            }
        }

        //拖动贴图
        if (m_SelectedSticker)
        {
            // With fewer than two touches the sticker follows the pointer in world space, keeping
            // its own z so the stacking set by OnDown survives.
            if (Input.touchCount < 2)
            {
                if (isTwoFinger == false)
                {
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    pos.z = m_SelectedSticker.transform.position.z;
                    m_SelectedSticker.transform.position = pos;
                }
            }
            else
            {
                // 对选中物体进行双指操作 
                Touch touch1 = Input.touches[0];
                Touch touch2 = Input.touches[1];

                //以下为缩放逻辑 X轴以及Y轴坐标的距离 
                float xMove = touch1.position.x - touch2.position.x;
                float yMove = touch1.position.y - touch2.position.y;
                //得到两点之间的实际距离 
                float distance = Mathf.Sqrt(xMove * xMove + yMove * yMove);
                // On the first two-finger frame the baselines are reseeded, so the first change is
                // zero instead of a jump.
                if (isTwoFinger == false)
                {
                    lastDistance = distance;
                }

                // Scale changes one unit per pixel of finger spread: at scale 100, fingers moving
                // apart from 200 to 230 px give 130; the result is clamped uniformly to 70–300.
                float changeDistance = distance - lastDistance;
                m_SelectedSticker.transform.localScale += new Vector3(changeDistance, changeDistance, 0);
                if (m_SelectedSticker.transform.localScale.x < 70.0f)
                {
                    m_SelectedSticker.transform.localScale = new Vector3(70.0f, 70.0f, 1.0f);
                }
                else if (m_SelectedSticker.transform.localScale.x > 300.0f)
                {
                    m_SelectedSticker.transform.localScale = new Vector3(300.0f, 300.0f, 1.0f);
                }
                lastDistance = distance;
                // 通过向量相减，得到两根手指触摸位置的向量，再通过反正切函数来确定手指之间连线与 X 轴之间的夹角，这里弧度制的，我们需要将 弧度转换为我们常用的单位，即角度。 
                float twoPointsRadian = Mathf.Atan2(touch1.position.y - touch2.position.y, touch1.position.x - touch2.position.x);
                if (isTwoFinger == false)
                {
                    preRadian = twoPointsRadian;
                }
                m_SelectedSticker.transform.Rotate(0f, 0f, Mathf.Rad2Deg * (twoPointsRadian - preRadian));
                preRadian = twoPointsRadian;
                isTwoFinger = true;
            }
            
        }
        // When no finger touches, the gesture resets and a held sticker whose local position lies
        // outside the container's 0..sizeDelta box is destroyed.
        if (Input.touchCount == 0)
        {
            isTwoFinger = false;
            if (m_SelectedSticker)
            {
                if (m_SelectedSticker.transform.localPosition.x < 0 ||
                    m_SelectedSticker.transform.localPosition.x > stickerContainer.sizeDelta.x ||
                    m_SelectedSticker.transform.localPosition.y < 0 ||
                    m_SelectedSticker.transform.localPosition.y > stickerContainer.sizeDelta.y)
                {
                    Destroy(m_SelectedSticker.gameObject);
                }
                m_SelectedSticker = null;
            }
        }
        
    }

    /// <summary>
    /// Builds a new sprite sticker from the button's Icon image at the container center, at scale
    /// 100 so it starts inside the 70–300 pinch range.
    /// </summary>
    public void AddSticker(GameObject go)
    {
        GameObject newSticker = new GameObject(go.name);

        SpriteRenderer sr = newSticker.AddComponent<SpriteRenderer>();
        sr.material = maskMat;
        sr.sortingLayerName = "UI";
        sr.sortingOrder = 10;
        sr.sprite = go.transform.Find("Icon").GetComponent<Image>().sprite;

        newSticker.transform.parent = stickerContainer;
        newSticker.layer = stickerContainer.gameObject.layer;
        newSticker.transform.localScale = Vector3.one * 100;
        // The childCount already includes the new sticker, so with three stickers it gets z =
        // -0.003 and sits in front of older ones.
        newSticker.transform.localPosition = new Vector3(stickerContainer.sizeDelta.x * 0.5f, stickerContainer.sizeDelta.y * 0.5f, -stickerContainer.childCount * 0.001f);
        // The trigger collider is what lets the touch events in OnDown report this sticker.
        BoxCollider2D collider = newSticker.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        GamePageManager.gamePageInstance.PlayRandomSound("select_card_editor");
    }

    
    /// <summary>
    /// Takes a sticker only when none is held and the pressed object is a direct child of the
    /// container, then renumbers every child's z from its sibling index so the grabbed one, now
    /// last, is frontmost.
    /// </summary>
    void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        if (m_SelectedSticker == null && m_SelectedSticker != evt.pressObject && evt.pressObject.transform.parent == stickerContainer)
        {
      
            m_SelectedSticker = evt.pressObject;
            m_SelectedSticker.transform.SetAsLastSibling();
            for (int i = 0; i < stickerContainer.childCount; i++)
            {
                Transform child = stickerContainer.GetChild(i);
                Vector3 vec = child.localPosition;
                vec.z = -i * 0.001f;
                child.localPosition = vec;
            }
        }
    }

    void OnUp(SpriteLayerInputManager.TouchEvent evt)
    {
        // Applies the same out-of-bounds removal as Update, for a release reported on the held
        // sticker.
        if (m_SelectedSticker && m_SelectedSticker == evt.pressObject && evt.pressObject.transform.parent == stickerContainer)
        {
            Transform child = m_SelectedSticker.transform;
            if (child.localPosition.x < 0 ||
                    child.localPosition.x > stickerContainer.sizeDelta.x ||
                    child.localPosition.y < 0 ||
                    child.localPosition.y > stickerContainer.sizeDelta.y)
            {
                Destroy(m_SelectedSticker.gameObject);
            }
            m_SelectedSticker = null;
        }
    }

    public void ChangePenColor(GameObject go)
    {
        // The button named Item_0 picks the multicolor pen; any other reads its color from the
        // Image on its Color child.
        if (go.name == "Item_0") //彩色画笔
        {
            paintCanvas.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        }
        else
        {
            paintCanvas.paintType = RenderTexturePainter.PaintType.DrawLine;
            paintCanvas.penColor = go.transform.Find("Color").GetComponent<Image>().color;
        }
        GamePageManager.gamePageInstance.PlayRandomSound("select_card_editor");
    }

    public void ChangeBgColor(GameObject go)
    {
        bg.DOKill();
        // Takes the number after the last underscore, e.g. a name ending "_4" selects color 4; a
        // non-numeric suffix makes int.Parse throw.
        m_CurrentSelectCardColorIndex = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1));
        bg.DOColor(Cake.s_CakeCardColorList[m_CurrentSelectCardColorIndex], 0.5f);
        GamePageManager.gamePageInstance.PlayRandomSound("select_card_editor");

    }

    public void ChangeCardTex(int index)
    {
        string path = "Level_MakeCake/CardTex/wangge_" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(path, m_CardTex.GetComponent<SpriteRenderer>(), null));
        GamePageManager.gamePageInstance.PlayRandomSound("select_card_editor");
    }

    public void Clear()
    {
        paintCanvas.ClearCanvas();

        // Collects the stickers first, then destroys them, so the loop over children is not run
        // while removing them.
        List<GameObject> deleteObjList = new List<GameObject>();
        for (int i = 0; i < stickerContainer.childCount; i++)
        {
            deleteObjList.Add(stickerContainer.GetChild(i).gameObject);
        }

        foreach (GameObject go in deleteObjList)
        {
            Destroy(go);
        }

        // Resets the card to color 0, drops the overlay sprite and hides every child of the card
        // texture.
        m_CurrentSelectCardColorIndex = 0;
        bg.color = Cake.s_CakeCardColorList[0];
        m_CardTex.GetComponent<SpriteRenderer>().sprite = null;

        for(int i = 0; i < m_CardTex.childCount; i++)
        {
            Transform go = m_CardTex.GetChild(i);
            if(go != null)
            {
                go.gameObject.SetActive(false);
            }
            
        }
    }

    public override void Close()
    {
        // Anti-aliasing is turned off for the capture and restored at the end.
        index += 1;
        //老版本截图
        int oldAntiLevel = QualitySettings.antiAliasing;
        QualitySettings.antiAliasing = 0;
        RenderTexture temp = new RenderTexture(Screen.width, Screen.height, 0);
        Graphics.SetRenderTarget(temp);
        // Clears to transparent so areas the capture camera doesn't draw stay transparent in the
        // PNG.
        GL.Clear(true, true, new Color(1F, 1F, 1F, 0F));
        RenderTexture.active = null;

        Vector3 start = rect.GetChild(0).position;
        Vector3 end = rect.GetChild(1).position;
        Rect capRect = new Rect();
        start = Camera.main.WorldToScreenPoint(start);
        end = Camera.main.WorldToScreenPoint(end);
        // Builds the screen rectangle from the two corner markers, e.g. start (100, 900) and end
        // (700, 300) give x 100, y 300, width 600, height 600.
        capRect.x = start.x;
        capRect.y = end.y;
        capRect.width = end.x - start.x;
        capRect.height = start.y - end.y;

        screenShotCamera.gameObject.SetActive(true);
        screenShotCamera.targetTexture = temp;
        screenShotCamera.Render();
        RenderTexture.active = temp;
        m_ScreenTexture = new Texture2D((int)capRect.width, (int)capRect.height, TextureFormat.ARGB32, false);
        // Copies the rectangle from the active render texture; the PNG bytes go to the cake before
        // the camera and texture are released.
        m_ScreenTexture.ReadPixels(capRect, 0, 0, false);
        byte[] bytes = m_ScreenTexture.EncodeToPNG();
        MakeCakeGameController.Instance.m_Cake.SetCakeCardData(bytes);
        m_ScreenTexture.Apply();
        RenderTexture.active = null;
        temp.Release();
        Destroy(temp);
        // The capture camera is destroyed after use, so each popup instance captures only once.
        Destroy(screenShotCamera.gameObject);
        QualitySettings.antiAliasing = oldAntiLevel;

        base.Close();

        // After closing, reports the chosen card color as info slot 3.
        MakeCakeGameController.Instance.SetCurrentSelectCakeInfo(3, m_CurrentSelectCardColorIndex);
        AudioManager.Instance.PlaySoundEffect("Level_MakeCake/finishcard");
    }

    protected override void OnClose()
    {
        // Shows the captured texture and the current background color on the cake.
        MakeCakePageManager.Instance.m_GameController.ShowPlayerPaintCard(bg.color, m_ScreenTexture);
        base.OnClose();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        // Turns off multi-touch, which the sticker bar may have left on, then marks step 5 done
        // and checks level completion.
        Input.multiTouchEnabled = false;
        if (MakeCakePageManager.Instance.STEP_5 == false)
        {
            MakeCakePageManager.Instance.STEP_5 = true;
        }

        MakeCakePageManager.Instance.quanpingParticle.Play();
        MakeCakePageManager.Instance.CheckLevelComplete(true);
        AudioManager.Instance.PlaySoundEffect("UI/magic");
    }
}
