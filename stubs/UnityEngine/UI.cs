// Stand-in for Unity's UI (UnityEngine.UI): graphics hold what they show; a toggle flips on a tap.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Graphics only store the values set on them, and a Toggle fires onValueChanged only when isOn
    /// actually changes.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public enum FillMethod
        {
            Horizontal,
            Vertical
        }

        public enum OriginHorizontal
        {
            Left,
            Right
        }

        public enum OriginVertical
        {
            Bottom
        }

        public Sprite sprite;
        public Sprite overrideSprite;
        public float fillAmount = 1f;
        public FillMethod fillMethod;
        public int fillOrigin;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Toggle : MonoBehaviour, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// This flips on any click, unlike Unity, which ignores non-left buttons and inactive or
        /// non-interactable toggles.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { isOn = !isOn; }
    }
}
