using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays every sound of the game on one of three channels, each with its own volume times the
/// global one. Sources are copies of the prefab kept across scene loads, so music goes on from one
/// scene into the next until it is stopped.
/// </summary>
public static class ManagerSound
{
    /// <summary>
    /// Channel numbers. They are flags, so StopType can take several channels at once.
    /// </summary>
    public static class SoundType
    {
        public const int NARRATION = 1;
        public const int EFFECT = 2;
        public const int BACKGROUND = 4;
    }

    static GameObject prefab;
    static float globalVolume;
    static bool muted;
    static Dictionary<int, float> volumes = new Dictionary<int, float>();
    static Dictionary<int, List<ManagerSoundSource>> sources = new Dictionary<int, List<ManagerSoundSource>>
    {
        { SoundType.NARRATION, new List<ManagerSoundSource>() },
        { SoundType.EFFECT, new List<ManagerSoundSource>() },
        { SoundType.BACKGROUND, new List<ManagerSoundSource>() }
    };
    // The narrations of the user's language by clip name.
    static Dictionary<string, AudioClip> narrationClips = new Dictionary<string, AudioClip>();

    public static void Init(GameObject soundSourcePrefab, float background, float narrations, float effects, float global)
    {
        prefab = soundSourcePrefab;
        volumes[SoundType.BACKGROUND] = background;
        volumes[SoundType.NARRATION] = narrations;
        volumes[SoundType.EFFECT] = effects;
        globalVolume = global;

        LoadNarrations();
    }

    public static ManagerSoundSource PlayBackground(AudioClip clip)
    {
        return PlaySound(clip, true, 1f, 1f, SoundType.BACKGROUND);
    }

    /// <summary>
    /// The loaded narration with the clip's name is played instead, so it is heard in the user's
    /// language.
    /// </summary>
    public static ManagerSoundSource PlayNarration(AudioClip clip)
    {
        AudioClip translated;
        if (clip != null && narrationClips.TryGetValue(clip.name, out translated))
            clip = translated;

        return PlaySound(clip, false, 1f, 1f, SoundType.NARRATION);
    }

    public static ManagerSoundSource PlayEffect(AudioClip clip)
    {
        return PlaySound(clip, false, 1f, 1f, SoundType.EFFECT);
    }

    /// <summary>
    /// A null clip plays nothing and returns null.
    /// </summary>
    public static ManagerSoundSource PlaySound(AudioClip clip, bool loop, float volume, float pitch, int type)
    {
        if (clip == null)
            return null;

        ManagerSoundSource sound = Object.Instantiate(prefab).GetComponent<ManagerSoundSource>();
        Object.DontDestroyOnLoad(sound.gameObject);

        sound.Init(clip, loop, type, sources[type]);
        sound.source.volume = volume * volumes[type] * globalVolume;
        sound.source.pitch = pitch;
        sound.source.mute = muted;
        sources[type].Add(sound);
        sound.Play();

        return sound;
    }

    /// <summary>
    /// Stops, or fades out over duration, every playing source of the given channels.
    /// </summary>
    public static void StopType(int type, float duration = 0f)
    {
        foreach (KeyValuePair<int, List<ManagerSoundSource>> channel in sources)
        {
            if ((channel.Key & type) == 0)
                continue;

            // Copied, since a stopped source leaves its list.
            foreach (ManagerSoundSource sound in channel.Value.ToArray())
                sound.Stop(duration);
        }
    }

    public static void StopSound(ManagerSoundSource source)
    {
        source.reference.Remove(source);
        Object.Destroy(source.gameObject);
    }

    /// <summary>
    /// Toggles all sound, playing and to come, and returns whether it is now muted.
    /// </summary>
    public static bool Mute()
    {
        muted = !muted;

        foreach (List<ManagerSoundSource> channel in sources.Values)
        {
            foreach (ManagerSoundSource sound in channel)
                sound.source.mute = muted;
        }

        ManagerUser.UserInfo.Muted = muted;

        return muted;
    }

    public static void LoadNarrations()
    {
        foreach (AudioClip clip in Resources.LoadAll<AudioClip>("Narrations/" + ManagerUser.UserInfo.Language))
            narrationClips[clip.name] = clip;
    }

    public static void UnloadNarrations()
    {
        narrationClips.Clear();
    }
}
