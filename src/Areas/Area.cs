/*
 * A paintable region of a drawing. At Start each paintable area adds itself to
 * Draw.instance.totalAreas, turns transparent and shows its colorId plus one as a label, so
 * colorId 0 shows "1". A click paints it white only when the selected color matches, then reports
 * to Draw.instance. Non-paintable areas count as already painted and take no raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Areas
{
    public class Area : MonoBehaviour
    {
        [Header("Id color")]
        public int colorId;
        [Header("References")]
        public Image image;
        public GameObject button;
        public Text text;
        [Header("Debug")]
        public bool painted;
        public bool paintable = true;
        
        // Start is called before the first frame update
        void Start()
        {
            if (image == null)
                image = GetComponent<Image>();
            if (paintable)
            {
                Draw.instance.totalAreas++;
                image.raycastTarget = true;
                // Clicks only register on pixels of the sprite whose alpha is at least 0.5, so
                // transparent corners fall through to areas beneath.
                image.alphaHitTestMinimumThreshold = 0.5f;
                image.color = ManagerPalette.TransparentWhite;
                text = GetComponentInChildren<Text>();
                painted = false;
                text.text = string.Empty + (colorId + 1);
            }
            else
            {
                image.raycastTarget = false;
                painted = true;
            }
        }

        public void OnButtonDown()
        {
            // Ignored once painted or when the selected palette index differs from this area's
            // colorId.
            if (painted || Draw.instance.selectedColor != colorId)
                return;
            Wallet.instance.StarsExplosion(42, Camera.main.ScreenToWorldPoint(Input.mousePosition));
            button.SetActive(false);
            text.text = string.Empty;
            painted = true;
            image.color = Color.white;
            Draw.instance.AreaPainted();
        }
    }
}
