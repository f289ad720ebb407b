/*
 * Wraps one AudioSource that plays a single clip. It keeps the clip, loop flag, channel and list
 * it was set up with. Init must run before Play, because Play reads the clip that Init assigns.
 * Both stop paths, the immediate one and the faded one, end by handing this instance to
 * ManagerSound.StopSound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvraTro;

public class ManagerSoundSource : MonoBehaviour
{
    public AudioSource source;
    public AudioClip clip;
    public bool loop;
    public bool paused;
    public List<ManagerSoundSource> reference;
    public int channel;

    public void Init(AudioClip clip, bool loop, int channel, List<ManagerSoundSource> reference)
    {
        this.clip = clip;
        this.loop = loop;
        this.channel = channel;
        this.reference = reference;

        // The AudioSource is configured here, so later changes to the clip or loop fields alone do
        // not affect playback.
        source.clip = clip;
        source.loop = loop;
    }

    public void Play()
    {
        source.Play();

        // A non-looping clip arranges its own Stop through Utils.ActionRoutine, using clip.length
        // as the delay. A looping clip runs until Stop is called from outside.
        if (!loop)
        {
            StartCoroutine(Utils.ActionRoutine(clip.length, () => { Stop(); }));
        }
    }

    public void Pause(bool paused)
    {
        // The flag is stored before the null check, so the requested pause state is kept even when
        // no AudioSource is attached.
        this.paused = paused;

        if(source == null)
        {
            return;
        }

        if (paused)
        {
            source.Pause();
        }
        else
        {
            source.UnPause();
        }
    }

    public void Stop(float duration = 0f)
    {
        // A positive duration fades the sound out first. Zero or a negative duration stops it at
        // once.
        if (duration > 0f)
        {
            StartCoroutine(StopRoutine(duration));

            return;
        }

        ManagerSound.StopSound(this);
    }

    IEnumerator StopRoutine(float duration)
    {
        float t = 0f;
        float v = source.volume;

        while (t < duration)
        {
            yield return null;

            t += Time.deltaTime;
            // Linear fade from the starting volume. For example, with v = 0.8 and duration = 2, at
            // t = 1 the volume is 0.8 × (1 − 0.5) = 0.4.
            source.volume = v * (1f - (t / duration));
        }

        ManagerSound.StopSound(this);
    }

    void OnDestroy()
    {
        // Ends any pending auto-stop or fade coroutine, so none of them calls back into
        // ManagerSound for a destroyed object.
        StopAllCoroutines();
    }
}
