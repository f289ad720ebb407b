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
        [SerializeField] Material m_Material;

        public Color color = Color.white;
        public bool raycastTarget = true;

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
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite;

        /// <summary>When above 0, the pointer only hits where the sprite's alpha is at least this.</summary>
        public float alphaHitTestMinimumThreshold;

        /// <summary>The shown part, from 0 to 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        internal override bool HitsScreenPoint(Vector2 point)
        {
            Rect r;
            if (!ScreenRect(out r) || !r.Contains(point))
                return false;
            if (alphaHitTestMinimumThreshold <= 0f || sprite == null || sprite.texture == null)
                return true;
            // The sprite is stretched over the rectangle; read the texel under the point.
            Rect tr = sprite.textureRect;
            float u = r.width != 0f ? (point.x - r.x) / r.width : 0f;
            float v = r.height != 0f ? (point.y - r.y) / r.height : 0f;
            int px = Mathf.Clamp((int)(tr.x + u * tr.width), 0, sprite.texture.width - 1);
            int py = Mathf.Clamp((int)(tr.y + v * tr.height), 0, sprite.texture.height - 1);
            return sprite.texture.GetPixel(px, py).a >= alphaHitTestMinimumThreshold;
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
        public bool interactable = true;
    }

    /// <summary>A clickable control; the host or a test calls onClick.</summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>Lays children out in a grid (here only the cell size and spacing are kept).</summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
    }

    /// <summary>Keeps an element at a width/height ratio (here only the ratio is kept).</summary>
    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio = 1f;
    }

    /// <summary>A scrollable area (here only whether it scrolls vertically is kept).</summary>
    public class ScrollRect : UIBehaviour
    {
        public bool vertical = true;
    }
}
