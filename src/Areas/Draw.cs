/*
 * A single drawing prefab. Awake publishes it as the static instance that its Areas and the game
 * controller use. Start hands its palette to the controller. Each paintable Area's Start raises
 * totalAreas, and AreaPainted counts paints until they match it, then passes this object to
 * controller.Next, which animates it out and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Areas
{
    public class Draw : MonoBehaviour
    {
        public static Controller controller;
        public static Draw instance;

        public AudioClip sound;

        public Color[] colors;
        
        public int selectedColor;
        public int currentAreas;
        public int totalAreas;

        
        private void Awake ()
        {
            instance = this;
        }

        // Start is called before the first frame update
        private void Start()
        {
            controller.SetColors(colors);
        }

        /// <summary>
        /// Call when an area is painted
        /// </summary>
        public void AreaPainted()
        {
            controller.AreaPainted();
            currentAreas++;
            // Exact equality is enough because each Area can report a paint only once.
            if (currentAreas == totalAreas)
                Finish();
        }

        private void Finish()
        {
            controller.Next(gameObject);
        }

        /// <summary>
        /// Returns the button position of the first paintable area with colorId 0, used as the
        /// hand's target, or Vector3.zero if none exists.
        /// </summary>
        public Vector3 GetFirstAreaPos()
        {
            var areas = GetComponentsInChildren<Area>();

            for (int i = 0; i < areas.Length; i++)
            {
                if (areas[i].colorId == 0 && areas[i].paintable)
                {
                    return areas[i].GetComponentInChildren<Button>().transform.position;
                }
            }

            return Vector3.zero;
        }
    }
}
