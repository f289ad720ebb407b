/*
 * Inspector-editable data for one safari animal, pairing its photo with a Spine skeleton and the
 * animation it plays.
 */
using UnityEngine;
using Spine.Unity;

namespace Safari{
[System.Serializable]
public class Animal {
    public bool flipped;
    public Sprite foto;
    public float sizeFactor = 1;
    public SkeletonDataAsset skeletonDataAsset;
    public string animationName = "Idle";
}
}
