// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton components whose AnimationState only records
// which animation each track plays and which ones are queued after it. Nothing is posed, played or drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Spine
{
    /// <summary>A named animation of a skeleton.</summary>
    public class Animation
    {
        public Animation(string name) { Name = name; }

        public string Name { get; private set; }

        public override string ToString() { return Name; }
    }

    /// <summary>One animation placed on a track.</summary>
    public class TrackEntry
    {
        public Animation Animation { get; internal set; }

        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    /// <summary>
    /// Per track, the entry playing now and the entries queued after it. Time does not advance here:
    /// queued entries stay queued until SetAnimation replaces the track.
    /// </summary>
    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        readonly Dictionary<int, List<TrackEntry>> queued = new Dictionary<int, List<TrackEntry>>();

        static TrackEntry Entry(string animationName)
        {
            return new TrackEntry { Animation = new Animation(animationName) };
        }

        /// <summary>Plays the animation on the track now, dropping what the track had queued.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry e = Entry(animationName);
            current[trackIndex] = e;
            queued.Remove(trackIndex);
            return e;
        }

        /// <summary>Queues the animation after the track's last one; on an empty track it plays now.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry e = Entry(animationName);
            if (!current.ContainsKey(trackIndex))
            {
                current[trackIndex] = e;
                return e;
            }
            List<TrackEntry> q;
            if (!queued.TryGetValue(trackIndex, out q))
                queued[trackIndex] = q = new List<TrackEntry>();
            q.Add(e);
            return e;
        }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry e;
            return current.TryGetValue(trackIndex, out e) ? e : null;
        }

        /// <summary>Read-back for tests: the entries queued after the current one, in order (a copy).</summary>
        public List<TrackEntry> Queue(int trackIndex)
        {
            List<TrackEntry> q;
            return queued.TryGetValue(trackIndex, out q) ? new List<TrackEntry>(q) : new List<TrackEntry>();
        }
    }
}

namespace Spine.Unity
{
    /// <summary>The skeleton and animations a component shows (no data is loaded).</summary>
    public class SkeletonDataAsset : UnityEngine.ScriptableObject
    {
    }

    /// <summary>Marks a string field as naming a Spine animation (an editor aid only).</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class SpineAnimationAttribute : Attribute
    {
    }

    // The state of each skeleton component, kept outside the component so that a copy made by
    // Instantiate starts with its own state instead of sharing the original's.
    static class SkeletonStates
    {
        static readonly ConditionalWeakTable<object, Spine.AnimationState> states = new ConditionalWeakTable<object, Spine.AnimationState>();

        public static Spine.AnimationState Get(object owner) { return states.GetValue(owner, o => new Spine.AnimationState()); }

        public static void Reset(object owner) { states.Remove(owner); }
    }

    /// <summary>A skeleton shown as a UI element.</summary>
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;

        /// <summary>Made on first use and kept until Clear or Initialize(true).</summary>
        public Spine.AnimationState AnimationState { get { return SkeletonStates.Get(this); } }

        /// <summary>Drops the skeleton's state: the next AnimationState is a new, empty one.</summary>
        public void Clear()
        {
            SkeletonStates.Reset(this);
        }

        /// <summary>Builds the state for skeletonDataAsset; with overwrite, a state already built is replaced by an empty one.</summary>
        public void Initialize(bool overwrite)
        {
            if (overwrite)
                SkeletonStates.Reset(this);
            SkeletonStates.Get(this);
        }
    }

    /// <summary>A skeleton shown in the world.</summary>
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        /// <summary>Made on first use.</summary>
        public Spine.AnimationState AnimationState { get { return SkeletonStates.Get(this); } }
    }
}
