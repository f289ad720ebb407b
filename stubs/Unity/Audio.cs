// Stand-in for the Unity engine (UnityEngine): audio clips and audio sources. Keeps the clip's format
// and length and the source's play state in game time; no sound is made.
using System;
using System.Text;

namespace UnityEngine
{
    /// <summary>A sound's length; the samples themselves are not kept.</summary>
    public class AudioClip : Object
    {
        AudioClip() { }

        /// <summary>Duration in seconds.</summary>
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }

        /// <summary>
        /// Reads a RIFF/WAVE file's "fmt " and "data" chunks for the rate and the number of sample frames.
        /// A file that cannot be read gives a clip of length zero.
        /// </summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            if (data == null || data.Length < 12 || Tag(data, 0) != "RIFF" || Tag(data, 8) != "WAVE")
                return clip;

            int blockAlign = 0, sampleRate = 0;
            long dataBytes = -1;
            int pos = 12;
            while (pos + 8 <= data.Length)
            {
                string id = Tag(data, pos);
                long size = BitConverter.ToUInt32(data, pos + 4);
                int body = pos + 8;
                long available = data.Length - body;
                if (id == "fmt " && size >= 16 && available >= 16)
                {
                    sampleRate = (int)BitConverter.ToUInt32(data, body + 4);
                    blockAlign = BitConverter.ToUInt16(data, body + 12);
                    if (blockAlign == 0)
                        blockAlign = BitConverter.ToUInt16(data, body + 2) * ((BitConverter.ToUInt16(data, body + 14) + 7) / 8);
                }
                else if (id == "data")
                {
                    // A streamed file may give a size larger than what is there.
                    dataBytes = Math.Min(size, available);
                }
                long next = body + size + (size & 1); // chunks are padded to an even size
                if (next > data.Length)
                    break;
                pos = (int)next;
            }
            if (blockAlign > 0 && dataBytes > 0 && sampleRate > 0)
                clip.length = dataBytes / blockAlign / (float)sampleRate;
            return clip;
        }

        static string Tag(byte[] data, int at)
        {
            return at + 4 <= data.Length ? Encoding.ASCII.GetString(data, at, 4) : "";
        }
    }

    /// <summary>
    /// Plays a clip in game time (Time.time): a non-looping source stops playing after
    /// clip.length / pitch seconds; a paused one keeps its place until UnPause.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;

        bool started;
        bool paused;
        float startTime;   // game time the clip would have started at, moved forward by pauses
        float pausedAt;

        public void Play()
        {
            if (clip == null)
                return;
            started = true;
            paused = false;
            startTime = Time.time;
        }

        public void Pause()
        {
            if (!started || paused)
                return;
            paused = true;
            pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!paused)
                return;
            paused = false;
            startTime += Time.time - pausedAt;
        }

        public bool isPlaying
        {
            get
            {
                if (!started || paused || clip == null)
                    return false;
                if (loop)
                    return true;
                float speed = Math.Abs(pitch);
                if (speed <= 0f)
                    return true; // a zero pitch never reaches the end
                return Time.time - startTime < clip.length / speed;
            }
        }
    }
}
