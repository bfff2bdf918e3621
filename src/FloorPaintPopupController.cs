using UnityEngine;
using UnityEngine.UI;

// The party floor: a colour for the floor and a painting over it, handed on to the party when it closes.
public class FloorPaintPopupController : BasePopUp
{
    public RenderTexturePainter paintCanvas;
    public Image bg;

    void Update()
    {
        if (IapPopUp.Instance != null) return;

        if (Input.GetMouseButton(0))
        {
            paintCanvas.Drawing(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            paintCanvas.EndDraw();
        }
    }

    public void ChangePenColor(GameObject go)
    {
        paintCanvas.paintType = RenderTexturePainter.PaintType.DrawLine;
        paintCanvas.penColor = go.transform.Find("Color").GetComponent<Image>().color;
        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "button_common");
    }

    public void ChangeBgColor(GameObject go)
    {
        bg.color = go.transform.Find("Color").GetComponent<Image>().color;
        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "button_common");
    }

    protected override void OnClose()
    {
        PartyDecoaManager.Instance.viewController.ShowFloorPaint(bg.color, paintCanvas.canvasTexture);
        base.OnClose();
    }
}
