/*
 * Paints with a plain, rainbow or erasing pen on a CPU-side pixel copy of a texture. Init, or the
 * first use through EnsureCanvas, sizes the canvas, fills it from sourceTexture and notes which
 * pixels were opaque there. Drawing turns screen points into canvas pixels and stamps round
 * brushes along the stroke. SetPixel keeps count of those opaque pixels that are clear now, which
 * ErasedRatio reports. Pixels reach the GPU texture only through Upload: after a drawing step that
 * changed any pixel, on ClearCanvas and on Init.
 */
using UnityEngine;

public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType
    {
        DrawLine,
        DrawColorfulLine,
        Erase
    }

    // Canvas pixels of stroke over which the colourful pen goes once round the hues.
    public const float COLORFUL_CYCLE_LENGTH = 300f;
    // Local units per canvas pixel where the transform has no RectTransform size.
    const float PIXELS_PER_UNIT = 100f;

    public PaintType paintType = PaintType.DrawLine;
    public Color penColor = new Color(0f, 0f, 0f, 1f);
    public Material canvasMat;                                  // Shows the canvas: its mainTexture is canvasTexture
    public Texture2D sourceTexture;                             // What the canvas starts with (Init)
    public int brushSize = 16;                                  // The brush's diameter, in canvas pixels
    public Vector2 canvasSize;                                  // The canvas in pixels; zero takes the sizeDelta

    /// <summary>
    /// Owned here: destroyed on OnDestroy, or by Init when the size changes.
    /// </summary>
    Texture2D m_CanvasTexture;
    /// <summary>
    /// The working copy, row by row from the bottom (index y * m_Width + x), the layout SetPixels32
    /// takes; it goes up in one piece.
    /// </summary>
    Color32[] m_Pixels;
    int m_Width;
    int m_Height;
    /// <summary>
    /// True where the sampled source pixel had alpha above 0; only these pixels count toward
    /// m_ErasedCount.
    /// </summary>
    bool[] m_SourceOpaque;
    int m_SourceOpaqueCount;
    int m_ErasedCount;
    bool m_HasLastPoint;
    Vector2 m_LastPoint;
    /// <summary>
    /// Canvas pixels drawn since Init; EndDraw and ClearCanvas keep it, so the rainbow hue carries
    /// on into the next stroke.
    /// </summary>
    float m_StrokeLength;
    /// <summary>
    /// Set by SetPixel and cleared by Upload, so a drawing step that changes no pixel skips the
    /// upload.
    /// </summary>
    bool m_Dirty;

    public Texture2D canvasTexture
    {
        get
        {
            EnsureCanvas();
            return m_CanvasTexture;
        }
    }

    // The share of the source's opaque pixels that are clear now (0 where the source had none).
    public float ErasedRatio
    {
        get { return m_SourceOpaqueCount > 0 ? (float)m_ErasedCount / m_SourceOpaqueCount : 0f; }
    }

    void Start()
    {
        EnsureCanvas();
    }

    void OnDestroy()
    {
        if (m_CanvasTexture != null)
        {
            Destroy(m_CanvasTexture);
        }
    }

    // Makes the canvas anew: a copy of sourceTexture scaled to the canvas size, or clear without one.
    public void Init()
    {
        GetPixelSize(out m_Width, out m_Height);
        // The texture is rebuilt only when the size changes, so canvasMat and other holders keep
        // the same object otherwise.
        if (m_CanvasTexture == null || m_CanvasTexture.width != m_Width || m_CanvasTexture.height != m_Height)
        {
            if (m_CanvasTexture != null)
            {
                Destroy(m_CanvasTexture);
            }
            m_CanvasTexture = new Texture2D(m_Width, m_Height, TextureFormat.ARGB32, false);
            m_CanvasTexture.name = name + "_Canvas";
        }
        m_Pixels = new Color32[m_Width * m_Height];
        m_SourceOpaque = new bool[m_Pixels.Length];
        m_SourceOpaqueCount = 0;
        if (sourceTexture != null)
        {
            Color32[] source = sourceTexture.GetPixels32();
            int sw = sourceTexture.width;
            int sh = sourceTexture.height;
            for (int y = 0; y < m_Height; y++)
            {
                // Nearest sampling: a canvas 300 pixels high over a source 100 high reads source
                // row 299 * 100 / 300 = 99 for canvas row 299.
                int sy = System.Math.Min(sh - 1, y * sh / m_Height);
                for (int x = 0; x < m_Width; x++)
                {
                    int sx = System.Math.Min(sw - 1, x * sw / m_Width);
                    Color32 c = source[sy * sw + sx];
                    int i = y * m_Width + x;
                    m_Pixels[i] = c;
                    if (c.a > 0)
                    {
                        m_SourceOpaque[i] = true;
                        m_SourceOpaqueCount++;
                    }
                }
            }
        }
        // The copy equals the source, so no opaque pixel starts out clear.
        m_ErasedCount = 0;
        m_HasLastPoint = false;
        m_StrokeLength = 0f;
        Upload();
        if (canvasMat != null)
        {
            canvasMat.mainTexture = m_CanvasTexture;
        }
    }

    // Paints the brush from the stroke's last point to this screen point.
    public void Drawing(Vector3 screenPos)
    {
        EnsureCanvas();
        Vector2 point = ScreenToPixel(screenPos);
        if (!m_HasLastPoint)
        {
            // The first point of a stroke gets a single stamp.
            Stamp(point, PaintColor(m_StrokeLength));
        }
        else
        {
            float distance = Vector2.Distance(m_LastPoint, point);
            // Stamps are a quarter brush apart and at least 1 pixel apart, so the line has no
            // gaps: brush 16 and distance 10 give step 4, so 3 stamps, at t = 1/3, 2/3 and 1.
            float step = Mathf.Max(1f, brushSize * 0.25f);
            int steps = System.Math.Max(1, Mathf.FloorToInt(distance / step) + 1);
            // Starting at i = 1 skips the last point, which the previous call already stamped.
            for (int i = 1; i <= steps; i++)
            {
                float t = i / (float)steps;
                Stamp(Vector2.Lerp(m_LastPoint, point, t), PaintColor(m_StrokeLength + distance * t));
            }
            m_StrokeLength += distance;
        }
        m_LastPoint = point;
        m_HasLastPoint = true;
        if (m_Dirty)
        {
            Upload();
        }
    }

    public void EndDraw()
    {
        m_HasLastPoint = false;
    }

    public void ClearCanvas()
    {
        EnsureCanvas();
        for (int i = 0; i < m_Pixels.Length; i++)
        {
            m_Pixels[i] = new Color32(0, 0, 0, 0);
        }
        // Every source-opaque pixel is clear now, so ErasedRatio becomes 1, or stays 0 where the
        // source had none.
        m_ErasedCount = m_SourceOpaqueCount;
        m_HasLastPoint = false;
        Upload();
    }

    void EnsureCanvas()
    {
        if (m_CanvasTexture == null || m_Pixels == null)
        {
            Init();
        }
    }

    void GetPixelSize(out int width, out int height)
    {
        Vector2 size = canvasSize;
        // Size comes from canvasSize, then the sizeDelta, then the source's size, then 256 x 256;
        // it is rounded and kept at 1 or more.
        if (size.x < 1f || size.y < 1f)
        {
            RectTransform rt = transform as RectTransform;
            if (rt != null && rt.sizeDelta.x >= 1f && rt.sizeDelta.y >= 1f)
            {
                size = rt.sizeDelta;
            }
            else if (sourceTexture != null)
            {
                size = new Vector2(sourceTexture.width, sourceTexture.height);
            }
            else
            {
                size = new Vector2(256f, 256f);
            }
        }
        width = System.Math.Max(1, Mathf.RoundToInt(size.x));
        height = System.Math.Max(1, Mathf.RoundToInt(size.y));
    }

    // The canvas's size in the transform's local units: the sizeDelta, centred on the transform.
    Vector2 AreaSize()
    {
        RectTransform rt = transform as RectTransform;
        if (rt != null && rt.sizeDelta.x > 0f && rt.sizeDelta.y > 0f)
        {
            return rt.sizeDelta;
        }
        // Without a RectTransform, 100 pixels fill one local unit, so a 256-pixel canvas spans
        // 2.56 units.
        return new Vector2(m_Width / PIXELS_PER_UNIT, m_Height / PIXELS_PER_UNIT);
    }

    Vector2 ScreenToPixel(Vector3 screenPos)
    {
        // Goes through Camera.main and then the canvas's plane; local (0, 0) is the canvas centre,
        // so local x = area.x / 4 maps to pixel 0.75 * m_Width.
        Vector3 world = Camera.main.ScreenToWorldPoint(screenPos);
        world.z = transform.position.z;
        Vector3 local = transform.InverseTransformPoint(world);
        Vector2 area = AreaSize();
        // The point may lie off the canvas; Stamp clamps its box to the canvas.
        return new Vector2((local.x / area.x + 0.5f) * m_Width, (local.y / area.y + 0.5f) * m_Height);
    }

    Color32 PaintColor(float strokeLength)
    {
        switch (paintType)
        {
            case PaintType.DrawColorfulLine:
                // One round of hues takes 300 stroke pixels: a length of 450 gives hue 1.5,
                // wrapped to 0.5, which HueToColor makes (0, 1, 1).
                float hue = strokeLength / COLORFUL_CYCLE_LENGTH;
                return HueToColor(hue - Mathf.FloorToInt(hue));
            case PaintType.Erase:
                return new Color32(0, 0, 0, 0);
            default:
                return penColor;
        }
    }

    // A round brush of brushSize pixels across, centred on the point (in canvas pixels).
    void Stamp(Vector2 center, Color32 color)
    {
        // Brush 16 gives radius 8; a pixel is painted when its centre (x + 0.5, y + 0.5) lies
        // within the radius.
        float radius = Mathf.Max(0.5f, brushSize * 0.5f);
        int xMin = System.Math.Max(0, Mathf.FloorToInt(center.x - radius));
        int xMax = System.Math.Min(m_Width - 1, Mathf.FloorToInt(center.x + radius));
        int yMin = System.Math.Max(0, Mathf.FloorToInt(center.y - radius));
        int yMax = System.Math.Min(m_Height - 1, Mathf.FloorToInt(center.y + radius));
        float radiusSqr = radius * radius;
        for (int y = yMin; y <= yMax; y++)
        {
            float dy = y + 0.5f - center.y;
            for (int x = xMin; x <= xMax; x++)
            {
                float dx = x + 0.5f - center.x;
                if (dx * dx + dy * dy <= radiusSqr)
                {
                    SetPixel(y * m_Width + x, color);
                }
            }
        }
    }

    void SetPixel(int index, Color32 color)
    {
        bool wasClear = m_Pixels[index].a == 0;
        bool isClear = color.a == 0;
        m_Pixels[index] = color;
        // Only changes between clear and not clear count, so painting over an erased opaque pixel
        // lowers the count again.
        if (m_SourceOpaque[index] && wasClear != isClear)
        {
            m_ErasedCount += isClear ? 1 : -1;
        }
        m_Dirty = true;
    }

    void Upload()
    {
        m_CanvasTexture.SetPixels32(m_Pixels);
        m_CanvasTexture.Apply();
        m_Dirty = false;
    }

    // A full, bright colour of this hue (0..1 round the colour wheel).
    static Color HueToColor(float hue)
    {
        float h = hue * 6f;
        // With hue in 0..1, h stays below 6; the % 6 folds an h of exactly 6 back to sector 0.
        int sector = Mathf.FloorToInt(h) % 6;
        float f = h - Mathf.FloorToInt(h);
        switch (sector)
        {
            case 0: return new Color(1f, f, 0f, 1f);
            case 1: return new Color(1f - f, 1f, 0f, 1f);
            case 2: return new Color(0f, 1f, f, 1f);
            case 3: return new Color(0f, 1f - f, 1f, 1f);
            case 4: return new Color(f, 0f, 1f, 1f);
            // Sector 5 runs from magenta back to red.
            default: return new Color(1f, 0f, 1f - f, 1f);
        }
    }
}
