/*
 * Holds an inspector reference to the UI-based Drawable canvas.
 */
using UnityEngine;

namespace PaintUI
{
    public class Controller : MonoBehaviour
    {
        [Header("Refs")]
        public Drawable drawable;
    }
}
