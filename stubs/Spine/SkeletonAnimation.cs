// Stand-in for the Spine runtime's Unity components (spine-unity, global namespace as the game uses
// them): SkeletonRenderer and SkeletonAnimation, written for this project. Nothing is drawn; the
// component keeps a Skeleton and an AnimationState and advances the state every frame.
// View fields (not in the real library): `durations` = "name=seconds;name=seconds" gives clip
// lengths, `defaultDuration` (1 s) is the length of every other clip.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    public string durations = "";
    public float defaultDuration = 1f;
    public string initialSkinName;

    [NonSerialized] public Spine.Skeleton skeleton;
    [NonSerialized] public bool valid;

    [NonSerialized] string m_ParsedFrom;
    [NonSerialized] Dictionary<string, float> m_Durations = new Dictionary<string, float>();

    // The skeleton exists from construction, so code that reaches it before Awake finds it.
    public SkeletonRenderer() { Initialize(true); }

    public virtual void Initialize(bool overwrite)
    {
        if (valid && !overwrite) return;
        skeleton = new Spine.Skeleton(new Spine.SkeletonData(DurationOf));
        if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
        valid = true;
    }

    protected virtual void Awake()
    {
        if (!string.IsNullOrEmpty(initialSkinName) && skeleton.Skin == null) skeleton.SetSkin(initialSkinName);
    }

    public float DurationOf(string animationName)
    {
        if (!ReferenceEquals(m_ParsedFrom, durations))
        {
            m_ParsedFrom = durations;
            m_Durations = new Dictionary<string, float>();
            foreach (string part in (durations ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                float d;
                if (eq > 0 && float.TryParse(part.Substring(eq + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d > 0f)
                    m_Durations[part.Substring(0, eq).Trim()] = d;
            }
        }
        float found;
        if (animationName != null && m_Durations.TryGetValue(animationName, out found)) return found;
        return defaultDuration > 0f ? defaultDuration : 1f;
    }
}

public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
{
    public float timeScale = 1f;
    public bool loop;
    [SerializeField] string _animationName;

    [NonSerialized] public Spine.AnimationState state;

    public event UpdateBonesDelegate UpdateLocal;
    public event UpdateBonesDelegate UpdateWorld;
    public event UpdateBonesDelegate UpdateComplete;

    public Spine.Skeleton Skeleton { get { return skeleton; } }

    // Setting a name plays it on track 0 with `loop`; an empty name clears the track.
    public string AnimationName
    {
        get
        {
            Spine.TrackEntry e = state == null ? null : state.GetCurrent(0);
            return e == null ? _animationName : e.Animation.Name;
        }
        set
        {
            if (value == AnimationName && state != null && state.GetCurrent(0) != null) return;
            _animationName = value;
            if (state == null) return;
            if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
            else state.SetAnimation(0, value, loop);
        }
    }

    public override void Initialize(bool overwrite)
    {
        if (valid && !overwrite) return;
        base.Initialize(overwrite);
        state = new Spine.AnimationState(new Spine.AnimationStateData(skeleton.Data));
        if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
    }

    // A view's starting clip (set through _animationName) plays once the fields are in place.
    protected virtual void Start()
    {
        if (!string.IsNullOrEmpty(_animationName) && state.GetCurrent(0) == null) state.SetAnimation(0, _animationName, loop);
    }

    public virtual void Update()
    {
        if (!valid || state == null) return;
        state.Update(Time.deltaTime * timeScale);
        state.Apply(skeleton);
    }

    public virtual void LateUpdate()
    {
        if (!valid) return;
        if (UpdateLocal != null) UpdateLocal(this);
        if (UpdateWorld != null) UpdateWorld(this);
        if (UpdateComplete != null) UpdateComplete(this);
    }
}
