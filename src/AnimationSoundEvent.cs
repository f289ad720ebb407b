/*
 * Plays one inspector-assigned clip through ManagerSound on the channel picked by type; PlaySound
 * takes no arguments, so an animation event or a UI event can call it.
 */
using UnityEngine;

public class AnimationSoundEvent : MonoBehaviour
{
    public enum Type
    {
        Effect = 0,
        Narration = 1,
        Background = 2
    }
    public AudioClip sound;
    public Type type;

    public void PlaySound()
    {
        switch (type)
        {
            case Type.Effect:
                ManagerSound.PlayEffect(sound);
                break;
            case Type.Narration:
                ManagerSound.PlayNarration(sound);
                break;
            case Type.Background:
                ManagerSound.PlayBackground(sound);
                break;
        }
    }
}
