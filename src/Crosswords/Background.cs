using UnityEngine;

namespace Crosswords
{
    /// <summary>
    /// A pointer released off the grid still ends the drag through the controller.
    /// </summary>
    public class Background : MonoBehaviour
    {
        private Controller cc;
        // Start is called before the first frame update
        void Start()
        {
            cc = GetComponentInParent<Controller>();
        }

        public void PointerUpCallback()
        {
            cc.lastGrid();
        }
    }
}
