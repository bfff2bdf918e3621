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

    // The floor keeps a copy of the painting: the canvas's own texture goes with the popup.
    protected override void OnClose()
    {
        Texture2D canvas = paintCanvas.canvasTexture;
        Texture2D painting = new Texture2D(canvas.width, canvas.height, TextureFormat.ARGB32, false);
        painting.SetPixels32(canvas.GetPixels32());
        painting.Apply();
        PartyDecoaManager.Instance.viewController.ShowFloorPaint(bg.color, painting);
        base.OnClose();
    }
}
