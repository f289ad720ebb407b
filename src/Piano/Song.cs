/*
 * One entry of the songs JSON: 1-based key numbers and a parallel list of note lengths in rithm
 * units.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Piano
{
    [System.Serializable]
    public class Song
    {
        public string name;
        public List<int> notes;
        public List<float> rithm;
    }
}
