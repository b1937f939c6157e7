// Stand-in for NGUI 3.x (UI library, global namespace): buttons, grid, scroll view, progress bar
// and input field (UIWidgetContainer, UIButtonColor, UIButton, UIButtonScale, UIGrid,
// UIScrollView, UIProgressBar, UIInput), written for this project. The UI camera is not here:
// the host presses buttons and types text through NGUIHost.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
    public GameObject tweenTarget;
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string disabledSprite;

    [SerializeField] string mNormalSprite;
    [System.NonSerialized] bool mInit;

    // Taken from the target's UISprite at first use; setting it shows it on that sprite.
    public string normalSprite
    {
        get
        {
            Init();
            return mNormalSprite;
        }
        set
        {
            Init();
            mNormalSprite = value;
            UISprite sprite = TargetSprite();
            if (sprite != null && (isEnabled || string.IsNullOrEmpty(disabledSprite))) sprite.spriteName = value;
        }
    }

    // Enabled component with an enabled collider (the UI camera only reaches colliders).
    public virtual bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            if (c != null && c.enabled) return true;
            Collider2D c2 = GetComponent<Collider2D>();
            return c2 != null && c2.enabled;
        }
        set
        {
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            Collider2D c2 = GetComponent<Collider2D>();
            if (c2 != null) c2.enabled = value;
            UISprite sprite = TargetSprite();
            if (sprite != null)
            {
                string name = value ? normalSprite : disabledSprite;
                if (!string.IsNullOrEmpty(name)) sprite.spriteName = name;
            }
        }
    }

    void Init()
    {
        if (mInit) return;
        mInit = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        if (string.IsNullOrEmpty(mNormalSprite))
        {
            UISprite sprite = TargetSprite();
            if (sprite != null) mNormalSprite = sprite.spriteName;
        }
    }

    UISprite TargetSprite()
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        return go.GetComponent<UISprite>();
    }
}

public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;
}

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;

    [System.NonSerialized] bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    // Children in sibling order (sorted when `sorting` asks), skipping inactive ones if hideInactive.
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            if (c == null || (hideInactive && !c.gameObject.activeSelf)) continue;
            list.Add(c);
        }
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        return list;
    }

    // Lays out the remaining children without t (t itself stays a child of the grid).
    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        if (!list.Remove(t)) return false;
        Layout(list);
        return true;
    }

    public virtual void Reposition()
    {
        mReposition = false;
        Layout(GetChildList());
    }

    protected virtual void Start() { Reposition(); }

    protected virtual void Update()
    {
        if (mReposition) Reposition();
    }

    // Cells from the grid's origin: x grows right, y grows down; maxPerLine > 0 wraps lines.
    void Layout(List<Transform> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int across = maxPerLine > 0 ? i / maxPerLine : 0;
            int col = arrangement == Arrangement.Horizontal ? along : across;
            int row = arrangement == Arrangement.Horizontal ? across : along;
            Vector3 p = list[i].localPosition;
            list[i].localPosition = new Vector3(col * cellWidth, -row * cellHeight, p.z);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public bool disableDragIfFits;
    public OnDragNotification onDragFinished;

    [System.NonSerialized] Vector2 mDragAmount;

    // Nothing scrolls: the content area is the view's own position.
    public virtual Bounds bounds { get { return new Bounds(transform.localPosition, Vector3.zero); } }

    public virtual void SetDragAmount(float x, float y, bool updateScrollbars) { mDragAmount = new Vector2(x, y); }
}

public class UIProgressBar : UIWidgetContainer
{
    [SerializeField] float mValue = 1f;

    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public UILabel label;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue = "";

    // The text; a change is written into the label (the first UILabel under the input when none
    // is set) and runs onChange.
    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            if (label == null) label = GetComponentInChildren<UILabel>(true);
            if (label != null) label.text = value;
            UIInput before = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = before; }
        }
    }

    public void Submit()
    {
        UIInput before = current;
        current = this;
        try { EventDelegate.Execute(onSubmit); }
        finally { current = before; }
    }
}
