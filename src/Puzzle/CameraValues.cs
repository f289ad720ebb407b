using System;
using UnityEngine;

namespace Puzzle
{
    /// <summary>
    /// A camera preset for one screen aspect ratio.
    /// </summary>
    [Serializable]
    public class CameraValues
    {
        public string name;
        public float aspectRatio;
        public float size;
        public Vector3 position;
    }
}
