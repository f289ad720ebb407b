// Stand-in for the Unity engine (UnityEngine): 2D colliders, layer masks and Physics2D.OverlapPoint.
// Boxes only, in world space, rotation ignored; there is no simulation.
using System;

namespace UnityEngine
{
    /// <summary>A set of layers as bits: layer n is the bit 1 << n.</summary>
    [Serializable]
    public struct LayerMask
    {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask layerMask) { return layerMask.mask; }

        public static implicit operator LayerMask(int bits)
        {
            LayerMask m = new LayerMask();
            m.mask = bits;
            return m;
        }
    }

    /// <summary>A 2D shape on its object; the base answers with an empty box at the object's position.</summary>
    public class Collider2D : Behaviour
    {
        /// <summary>The world-space box around the shape (z extent zero).</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, new Vector3(0f, 0f, 0f)); }
        }

        /// <summary>Whether the world point lies inside (or on the edge of) the shape.</summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            Vector3 c = b.center, s = b.size;
            return point.x >= c.x - s.x * 0.5f && point.x <= c.x + s.x * 0.5f
                && point.y >= c.y - s.y * 0.5f && point.y <= c.y + s.y * 0.5f;
        }
    }

    /// <summary>
    /// A rectangle of 'size' centred at 'offset', both in local units: in the world its centre is
    /// position + offset * lossyScale and its size is size * |lossyScale|.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset = new Vector2(0f, 0f);

        public override Bounds bounds
        {
            get
            {
                Vector3 p = transform.position;
                Vector3 scale = transform.lossyScale;
                Vector3 center = new Vector3(p.x + offset.x * scale.x, p.y + offset.y * scale.y, p.z);
                Vector3 extent = new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0f);
                return new Bounds(center, extent);
            }
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The first live, enabled collider on an active object whose layer is in layerMask and whose
        /// shape contains the point; null if none.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
        {
            foreach (Collider2D c in Engine.Live<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy)
                    continue;
                int layer = c.gameObject.layer;
                if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0)
                    continue;
                if (c.OverlapPoint(point))
                    return c;
            }
            return null;
        }
    }
}
