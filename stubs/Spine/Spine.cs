// Stand-in for the Spine runtime (spine-csharp, namespace Spine): skeleton data, skeleton and an
// AnimationState with a clock per track, written for this project. There is no skeleton data:
// any animation or skin name is accepted, and a clip lasts the duration its SkeletonData gives it.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        internal string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name { get { return name; } }
        public float Duration { get { return duration; } set { duration = value; } }
        public override string ToString() { return name; }
    }

    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; private set; }
        public override string ToString() { return Name; }
    }

    public class SkeletonData
    {
        readonly Dictionary<string, Animation> m_Animations = new Dictionary<string, Animation>();
        readonly Func<string, float> m_DurationOf;

        // durationOf gives the length of a clip by name; null means 1 s for every clip.
        public SkeletonData(Func<string, float> durationOf) { m_DurationOf = durationOf; }

        public string Name { get; set; }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) return null;
            float d = m_DurationOf != null ? m_DurationOf(animationName) : 1f;
            Animation a;
            // Any name gives an animation here, made on first request and given the length from
            // the duration callback on every lookup; in spine-csharp an unknown name gives null,
            // and SetAnimation by that name throws.
            if (!m_Animations.TryGetValue(animationName, out a)) m_Animations[animationName] = a = new Animation(animationName, d);
            a.duration = d;
            return a;
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; set; }

        /// <summary>
        /// Any skin name is accepted here, and an empty one clears the skin; spine-csharp throws
        /// for a name that the skeleton data lacks.
        /// </summary>
        public void SetSkin(string skinName) { Skin = string.IsNullOrEmpty(skinName) ? null : new Skin(skinName); }
        public void SetSkin(Skin newSkin) { Skin = newSkin; }
        public void SetToSetupPose() { SetBonesToSetupPose(); SetSlotsToSetupPose(); }
        /// <summary>
        /// Bones and slots are not reset in this stub, unlike spine-csharp, which returns them to
        /// the setup pose.
        /// </summary>
        public void SetBonesToSetupPose() { }
        public void SetSlotsToSetupPose() { }
    }

    public class AnimationStateData
    {
        readonly Dictionary<KeyValuePair<string, string>, float> m_Mix = new Dictionary<KeyValuePair<string, string>, float>();

        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }

        public SkeletonData SkeletonData { get; private set; }
        public float DefaultMix { get; set; }

        public void SetMix(string fromName, string toName, float duration) { m_Mix[new KeyValuePair<string, string>(fromName, toName)] = duration; }
        public float GetMix(string fromName, string toName)
        {
            float d;
            return m_Mix.TryGetValue(new KeyValuePair<string, string>(fromName, toName), out d) ? d : DefaultMix;
        }
    }

    public class TrackEntry
    {
        internal TrackEntry next;

        public TrackEntry() { TimeScale = 1f; }

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public float Time { get; set; }
        public float LastTime { get; set; }
        public float Delay { get; set; }
        public float EndTime { get; set; }
        public float TimeScale { get; set; }
        public bool Loop { get; set; }
        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data)
        {
            Data = data;
            TimeScale = 1f;
        }

        public AnimationStateData Data { get; private set; }
        public float TimeScale { get; set; }

        public event CompleteDelegate Complete;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop);
        }

        // Replaces the track's entry and drops its queue; the old entry does not complete.
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry e = NewEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, e);
            return e;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop, delay);
        }

        // Queues after the last entry of the track; a delay <= 0 counts from the end of the entry before.
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry e = NewEntry(trackIndex, animation, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, e);
                return e;
            }
            while (last.next != null) last = last.next;
            last.next = e;
            if (delay <= 0f) delay += last.EndTime;
            e.Delay = delay;
            return e;
        }

        public void ClearTracks()
        {
            m_Tracks.Clear();
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= 0 && trackIndex < m_Tracks.Count) m_Tracks[trackIndex] = null;
        }

        // Advances every track; Complete fires each time an entry reaches its end (every loop for
        // looping entries). A queued entry takes over once the current one's time passes its delay.
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry e = m_Tracks[i];
                if (e == null) continue;
                float d = delta * e.TimeScale;
                if (d <= 0f) continue;
                float last = e.Time;
                e.LastTime = last;
                e.Time = last + d;
                float end = e.EndTime;
                if (end > 0f)
                {
                    if (e.Loop)
                    {
                        int before = (int)Math.Floor(last / end), after = (int)Math.Floor(e.Time / end);
                        for (int k = before + 1; k <= after && GetCurrent(i) == e; k++) OnComplete(i, k);
                    }
                    else if (last < end && e.Time >= end) OnComplete(i, 1);
                }
                if (GetCurrent(i) != e) continue;
                TrackEntry next = e.next;
                if (next != null && e.Time >= next.Delay)
                {
                    float over = e.Time - next.Delay;
                    SetCurrent(i, next);
                    next.Time = over;
                }
            }
        }

        /// <summary>
        /// Nothing is posed on the skeleton here; spine-csharp applies each track's animation to
        /// it.
        /// </summary>
        public void Apply(Skeleton skeleton) { }

        public override string ToString()
        {
            List<string> names = new List<string>();
            foreach (TrackEntry e in m_Tracks) if (e != null) names.Add(e.ToString());
            return names.Count == 0 ? "<none>" : string.Join(", ", names.ToArray());
        }

        void OnComplete(int trackIndex, int loopCount)
        {
            if (Complete != null) Complete(this, trackIndex, loopCount);
        }

        static TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            return new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop, EndTime = animation.Duration };
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (m_Tracks.Count <= index) m_Tracks.Add(null);
            m_Tracks[index] = entry;
        }
    }
}

namespace Spine.Unity
{
}
