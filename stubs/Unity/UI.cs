// Stand-in for the Unity engine's UI (UnityEngine.UI, plus Canvas, CanvasGroup and CanvasRenderer in
// UnityEngine): the components keep the values the game sets and reads; nothing is drawn or laid out.
// UI is screen-space: an element's position is its screen position in pixels.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>The root of a UI tree. Disabling it hides its elements from the pointer.</summary>
    public class Canvas : Behaviour
    {
        /// <summary>There is no layout engine, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Fades a UI subtree as one: only the alpha is kept.</summary>
    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }

    /// <summary>Would draw a UI element; here it only marks the object as a UI element.</summary>
    public class CanvasRenderer : Component
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>A UI element that would be drawn: colour, pointer target flag and material.</summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The graphic's own material, made on first use.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material == null)
                    m_Material = new Material();
                return m_Material;
            }
            set { m_Material = value; }
        }

        /// <summary>
        /// Whether a screen point lies in the element's rectangle: sizeDelta times lossyScale, placed on
        /// the element's position by its pivot. Rotation is ignored.
        /// </summary>
        internal virtual bool HitsScreenPoint(Vector2 point)
        {
            Rect r;
            return ScreenRect(out r) && r.Contains(point);
        }

        internal bool ScreenRect(out Rect r)
        {
            r = Rect.zero;
            RectTransform rt = rectTransform;
            if (rt == null)
                return false;
            Vector3 scale = rt.lossyScale;
            Vector2 size = new Vector2(rt.sizeDelta.x * scale.x, rt.sizeDelta.y * scale.y);
            Vector3 pos = rt.position;
            r = new Rect(pos.x - rt.pivot.x * size.x, pos.y - rt.pivot.y * size.y, size.x, size.y);
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Shows a sprite, optionally only a filled part of it.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        float m_AlphaHitTestMinimumThreshold;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>The shown part, from 0 to 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>When above 0, the pointer only hits where the sprite's alpha is at least this.</summary>
        public float alphaHitTestMinimumThreshold
        {
            get { return m_AlphaHitTestMinimumThreshold; }
            set { m_AlphaHitTestMinimumThreshold = value; }
        }

        internal override bool HitsScreenPoint(Vector2 point)
        {
            Rect r;
            if (!ScreenRect(out r) || !r.Contains(point))
                return false;
            if (m_AlphaHitTestMinimumThreshold <= 0f || m_Sprite == null || m_Sprite.texture == null)
                return true;
            // The sprite is stretched over the rectangle; read the texel under the point.
            Rect tr = m_Sprite.textureRect;
            float u = r.width != 0f ? (point.x - r.x) / r.width : 0f;
            float v = r.height != 0f ? (point.y - r.y) / r.height : 0f;
            int px = Mathf.Clamp((int)(tr.x + u * tr.width), 0, m_Sprite.texture.width - 1);
            int py = Mathf.Clamp((int)(tr.y + v * tr.height), 0, m_Sprite.texture.height - 1);
            return m_Sprite.texture.GetPixel(px, py).a >= m_AlphaHitTestMinimumThreshold;
        }
    }

    /// <summary>Shows a string.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    /// <summary>A UI control that can be switched off.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    /// <summary>A clickable control: a click on an active, interactable button calls onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                m_OnClick.Invoke();
        }
    }

    /// <summary>Lays children out in a grid (here only the cell size and spacing are kept).</summary>
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    /// <summary>Keeps an element at a width/height ratio (here only the ratio is kept).</summary>
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float m_AspectRatio = 1f;

        public float aspectRatio
        {
            get { return m_AspectRatio; }
            set { m_AspectRatio = value; }
        }
    }

    /// <summary>A scrollable area (here only the allowed directions are kept).</summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }
    }
}
