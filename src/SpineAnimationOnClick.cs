/*
 * On pointer down, plays the Spine reaction animation once on track 0, queues the looping idle
 * animation after it, and plays jumpSound when one is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;

public class SpineAnimationOnClick : MonoBehaviour, IPointerDownHandler
{
    public SkeletonGraphic graphicUI;
    [SpineAnimation] public string reaction;
    [SpineAnimation] public string idle;
    public AudioClip jumpSound;

    public void OnPointerDown(PointerEventData data)
    {
        graphicUI.AnimationState.SetAnimation(0, reaction, false);
        graphicUI.AnimationState.AddAnimation(0, idle, true, 0);

        if (jumpSound != null)
        {
            ManagerSound.PlayEffect(jumpSound);
        }
    }
}
