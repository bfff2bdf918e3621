/*
 * Runs one draggable colour bottle in the cake-making step. When the dragged tool hovers the tank,
 * OnTankHover checks the palette's target list and starts PlayDumpAnim. PlayDumpAnim tilts the
 * bottle, drains its water image sideways, sets the controller's current water colour, spawns the
 * pour effect, then refills the image. PlayCapAnim opens or closes the cap, and SetDisable greys
 * the bottle out. OnTankHover does nothing until SetColorPaletter has stored a palette, and
 * PlayCapAnim(0) needs that palette too.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class Bottle : MonoBehaviour
{
    [Space(10)]
    public Image m_BottleWaterImage;
    public Image m_CapImage;
    public Image m_BodyImage;
    /// <summary>
    /// Also used 1-based: OnTankHover passes this value minus one to the tank image change.
    /// </summary>
    public int m_CurrentType;
    public int m_CurrentColorIndex;

    [HideInInspector]
    public Transform m_Root;
    [HideInInspector]
    public ColorPaletterPopup m_ColorPaletter;
    [HideInInspector]
    public bool m_IsEnable = true;
    public bool m_is_complete = false;
    
    void Awake()
    {
        m_Root = transform;
    }

    public void SetColorPaletter(Transform colorPaletter)
    {
        m_ColorPaletter = colorPaletter.GetComponent<ColorPaletterPopup>();
    }

    public void InitBottle(Sprite botImg, Sprite capImg, Sprite bodyImg, int colorIndex)
    {
        SetBottleImage(botImg, capImg, bodyImg);
        m_CurrentColorIndex = colorIndex;
    }

    /// <summary>
    /// Copies the other bottle's base sprites, not its overrideSprites, into this bottle's
    /// overrideSprites.
    /// </summary>
    public void InitBottle(Bottle bottle, int colorIndex)
    {
        m_BottleWaterImage.overrideSprite = bottle.m_BottleWaterImage.sprite;
        m_CapImage.overrideSprite = bottle.m_CapImage.sprite;
        m_BodyImage.overrideSprite = bottle.m_BodyImage.sprite;
        m_CurrentColorIndex = colorIndex;
    }

    public void SetBottleImage(Sprite botWaterImg, Sprite capImg, Sprite bodyImg)
    {
        m_BottleWaterImage.overrideSprite = botWaterImg;
        m_CapImage.overrideSprite = capImg;
        m_BodyImage.overrideSprite = bodyImg;
    }

    public void OnTankHover(CollisionTriggerTool tool)
    {
        // Only colours still in the palette's target list trigger a pour.
        if (m_ColorPaletter != null && m_ColorPaletter.IsInTargetList(m_CurrentColorIndex))
        {
            // Dragging is switched off here and switched back on by PlayDumpAnim once the water
            // has drained.
            tool.SetDragEnable(false);
            tool.enabled = false;
            tool.HideDraggingTip();
            m_ColorPaletter.m_LastSelectColor = m_CurrentColorIndex;
            StartCoroutine(PlayDumpAnim(tool, m_CurrentColorIndex));
            StartCoroutine(m_ColorPaletter.ChangeTankWaterImage(m_CurrentColorIndex - 1));
            m_ColorPaletter.SetTargetDisable(m_CurrentColorIndex);                      
        }       
    }

    /// <summary>
    /// Step times: move 0.3s, then tilt 0.4s and drain 0.35s running together, a 0.4s pause after
    /// the tool is released, then a 0.4s vertical refill.
    /// </summary>
    public IEnumerator PlayDumpAnim(CollisionTriggerTool tool, int colorIndex)
    {
        yield return tool.drager.dragTarget.DOAnchorPos(new Vector2(-80, -105), 0.3f).WaitForCompletion();
        // Not awaited, so the drain below starts while the bottle is still tilting.
        tool.drager.dragTarget.DORotate(new Vector3(0, 0, -100), 0.4f);
        // Horizontal fill from the right makes the water empty sideways while tilted. The vertical
        // bottom fill is restored before the refill.
        m_BottleWaterImage.fillMethod = Image.FillMethod.Horizontal;
        m_BottleWaterImage.fillOrigin = (int)Image.OriginHorizontal.Right;
        MakeCakeGameController.Instance.m_CurrentWaterColor = MakeCakeGameController.Instance.GetCakeColorByIndex(colorIndex);
        AudioManager.Instance.PlaySoundEffect("Level_MakeCake/drink_use");
        StartCoroutine(MakeCakeGameController.Instance.PlayMagicWaterEffect(MakeCakeGameController.Instance.m_CurrentWaterColor,
            MakeCakeGameController.Instance.m_BottleDumpWaterStartPos.position,
            MakeCakeGameController.Instance.m_BottleDumpWaterEndPos.position));
        yield return m_BottleWaterImage.DOFillAmount(0, 0.35f).WaitForCompletion();
        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;
        yield return new WaitForSeconds(0.4f);
        m_BottleWaterImage.fillMethod = Image.FillMethod.Vertical;
        m_BottleWaterImage.fillOrigin = (int)Image.OriginVertical.Bottom;
        yield return m_BottleWaterImage.DOFillAmount(1, 0.4f).WaitForCompletion();

        // The palette's m_is_complete flag makes this block run once, even if several bottle pours
        // finish after the palette is complete.
        if (m_ColorPaletter.IsComplete() && m_ColorPaletter.m_is_complete == false)
        {
            Debug.LogError("bool : " + m_ColorPaletter.m_is_complete);
            m_ColorPaletter.m_is_complete = true;
            if (!m_ColorPaletter.m_Spoon.gameObject.activeSelf)
                m_ColorPaletter.m_Spoon.gameObject.SetActive(true);
        }
            
    }

    public void PlayCapAnim(int anim)
    {
        // 0 opens the cap and any other value closes it.
        if (anim == 0)
        {
            m_ColorPaletter.OnBottleStartDrag();
            GamePageManager.gamePageInstance.PlayRandomSound("bottle_start_drag");
            AudioManager.Instance.PlaySoundEffect("Level_MakeCake/cleansingmilk_pick");
            // One jump of height 60 to (36, -46) over 0.5s. The close branch moves the cap back to
            // (0, 44.9).
            m_CapImage.rectTransform.DOJumpAnchorPos(new Vector2(36, -46), 60, 1, 0.5f);
        }
        else
        {
            m_CapImage.rectTransform.DOAnchorPos(new Vector2(0, 44.9f), 0.5f);
        }
    }

    public void SetDisable()
    {
        m_IsEnable = false;
        // A 0.5 tint halves every colour channel of the sprite and keeps it fully opaque.
        m_BottleWaterImage.color = new Color(0.5f, 0.5f, 0.5f, 1);
        m_CapImage.color = new Color(0.5f, 0.5f, 0.5f, 1);
        m_BodyImage.color = new Color(0.5f, 0.5f, 0.5f, 1);
    }
}
