/*
 * Keeps an ordered list of open popup objects and provides NGUI tween helpers that animate popups
 * open and closed. Popups add themselves with AddPopup and take themselves out with RemoveObject.
 * Order matters because Escape closes only the last entry by sending it ClickClose. With an empty
 * list, Escape instead calls the pause button in the GAME scene or opens the exit popup elsewhere,
 * and Escape is ignored while either tutorial manager reports a tutorial. Each tween helper adds a
 * new tween component to the target and, when given a receiver, names a method to call on it when
 * the tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUIManager : MonoBehaviour
{
    private static PopupUIManager _instance = null;
    /// <summary>
    /// Same lazy lookup as PausePopup: the cached instance, else one found in the scene, else one
    /// created on a new GameObject named PopupUIManager.
    /// </summary>
    public static PopupUIManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(PopupUIManager)) as PopupUIManager;
                if (!_instance)
                {
                    var obj = new GameObject();
                    obj.name = "PopupUIManager";
                    _instance = obj.AddComponent(typeof(PopupUIManager)) as PopupUIManager;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Newest popup at the end. AddPopup does not check for duplicates.
    /// </summary>
    private List<GameObject> objPopupList = new List<GameObject>();

    public void Init()
    {
        objPopupList.Clear();
    }

	void Update () 
    {
        // GetKeyDown is true only in the frame the key goes down, so holding Escape closes one
        // popup rather than one per frame.
        if (Input.GetKeyDown(KeyCode.Escape) && IsTutorial() == false)
        {
            RemovePopup();
        }
	}

    private bool IsTutorial()
    {
        if (UITutorialManager.GetPtr().m_IsTutorial)
            return true;

        if (TutorialManager.GetPtr().m_IsTutorial)
            return true;

        return false;
    }

    public bool IsContains(GameObject Obj)
    {
        return objPopupList.Contains(Obj);
    }

    /// <summary>
    /// Linear search by GameObject name. Returns true at the first match and false for an empty
    /// list.
    /// </summary>
    public bool IsContains(string objName)
    {
        for (int i =0 ; i < objPopupList.Count; ++i)
        {
            if(objPopupList[i].name.Equals(objName))
                return true;
        }

        return false;
    }

    public void AddPopup(GameObject Obj)
    {
        objPopupList.Add(Obj);
    }

    private void RemovePopup()
    {
        // nSize is the index of the last entry, so a value below zero means no popup is open.
        int nSize = objPopupList.Count - 1;
        if (nSize < 0)
        {
            if (Extern.m_CurScene == SCENE.GAME)
            {
                GameManager.GetPtr().m_GameUI.ClickPauseBtn();
            }
            else
            {
                ExitPopup.Instance.Init();
            }
            return;
        }

        // SendMessage calls ClickClose on each component of that object that defines it, and this
        // method leaves the list unchanged. PausePopup removes itself in ClickClose but ignores
        // the call while its open tween runs, so Escape during opening has no effect.
        objPopupList[nSize].SendMessage("ClickClose");
    }

    public void RemoveObject(GameObject Obj)
    {
        objPopupList.Remove(Obj);
    }

    /// <summary>
    /// Sends Release to each popup by index, then empties the list in one step instead of removing
    /// entries one at a time.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < objPopupList.Count; ++i)
        {
            objPopupList[i].SendMessage("Release");
        }
        objPopupList.Clear();
    }

    public bool IsShowPopup()
    {
        if (objPopupList.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the UI tutorial blocks buttons here, while IsTutorial also checks TutorialManager.
    /// </summary>
    public bool CanNotClickButton()
    {
        if (UITutorialManager.GetPtr().m_IsTutorial)
        {
            return true;
        }

        return false;
    }

    // FALL
    public void StartOpenShow_Fall(GameObject Obj, GameObject CallBackObj = null, string CallBackFunc = "", UITweener.Method Method = UITweener.Method.EaseInOut, float Duration = 0.3f)
    {
        // Moves the object from 1080 units above its rest position down to zero. The close variant
        // continues from zero to 1080 below.
        TweenPosition findComponent = Obj.AddComponent<TweenPosition>();
        findComponent.from = new Vector3(0.0f, 1080f, 0.0f);
        findComponent.to = new Vector3(0.0f, 0.0f, 0.0f);
        findComponent.duration = Duration;
        findComponent.method = Method;

        // The callback is set only when a receiver is given, so CallBackFunc is ignored without
        // one.
        if (CallBackObj != null)
        {
            findComponent.eventReceiver = CallBackObj;
            findComponent.callWhenFinished = CallBackFunc;
        }
    }

    public void StartCloseShow_Fall(GameObject Obj, GameObject CallBackObj = null, string CallBackFunc = "", UITweener.Method Method = UITweener.Method.EaseInOut, float Duration = 0.3f)
    {
        TweenPosition findComponent = Obj.AddComponent<TweenPosition>();
        findComponent.from = new Vector3(0.0f, 0.0f, 0.0f);
        findComponent.to = new Vector3(0.0f, -1080f, 0.0f);
        findComponent.duration = Duration;
        findComponent.method = Method;

        if (CallBackObj != null)
        {
            findComponent.eventReceiver = CallBackObj;
            findComponent.callWhenFinished = CallBackFunc;
        }
    }

    // Move
    public void StartOpenShow_Move(GameObject Obj, GameObject CallBackObj = null, string CallBackFunc = "", UITweener.Method Method = UITweener.Method.EaseInOut, float Duration = 0.3f)
    {
        // Slides in on x from -1920 to zero. The close variant slides on from zero to 1920 and
        // defaults to a shorter 0.2 seconds.
        TweenPosition findComponent = Obj.AddComponent<TweenPosition>();
        findComponent.from = new Vector3(-1920, 0.0f, 0f);
        findComponent.to = new Vector3(0.0f, 0.0f, 0f);
        findComponent.duration = Duration;
        findComponent.method = Method;

        if (CallBackObj != null)
        {
            findComponent.eventReceiver = CallBackObj;
            findComponent.callWhenFinished = CallBackFunc;
        }
    }

    public void StartCloseShow_Move(GameObject Obj, GameObject CallBackObj = null, string CallBackFunc = "", UITweener.Method Method = UITweener.Method.EaseInOut, float Duration = 0.2f)
    {
        TweenPosition findComponent = Obj.AddComponent<TweenPosition>();
        findComponent.from = new Vector3(0.0f, 0.0f, 0f);
        findComponent.to = new Vector3(1920f, 0.0f, 0f);
        findComponent.duration = Duration;
        findComponent.method = Method;

        if (CallBackObj != null)
        {
            findComponent.eventReceiver = CallBackObj;
            findComponent.callWhenFinished = CallBackFunc;
        }
    }

    // GROW
    public void StartOpenShow_Grow(GameObject Obj, GameObject CallBackObj = null, string CallBackFunc = "", UITweener.Method Method = UITweener.Method.EaseInOut, float Duration = 0.3f)
    {
        // Scales from zero to full size; StartCloseShow_Grow reverses this, from full size to
        // zero.
        TweenScale findComponent = Obj.AddComponent<TweenScale>();
        findComponent.from = new Vector3(0, 0, 0);
        findComponent.to = new Vector3(1f, 1f, 1f);
        findComponent.duration = Duration;
        findComponent.method = Method;

        if (CallBackObj != null)
        {
            findComponent.eventReceiver = CallBackObj;
            findComponent.callWhenFinished = CallBackFunc;
        }
    }

    public void StartOpenShow_GrowEdge(GameObject Obj, GameObject CallBackObj = null, string CallBackFunc = "")
    {
        // The curve maps tween progress to a factor of 0 at the start, 2 at the midpoint and 1 at
        // the end. Scale is 0.95 + 0.05 × factor, so it overshoots to 1.05 at halfway and settles
        // at 1 after 0.3 seconds.
        AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 2), new Keyframe(1, 1));

        TweenScale findComponent = Obj.AddComponent<TweenScale>();
        findComponent.from = new Vector3(0.95f, 0.95f, 0.95f);
        findComponent.to = new Vector3(1f, 1f, 1f);
        findComponent.duration = 0.3f;
        findComponent.animationCurve = curve;
        findComponent.style = UITweener.Style.Once;
        findComponent.method = UITweener.Method.EaseInOut;


        if (CallBackObj != null)
        {
            findComponent.eventReceiver = CallBackObj;
            findComponent.callWhenFinished = CallBackFunc;
        }
    }

    public void StartCloseShow_Grow(GameObject Obj, GameObject CallBackObj = null, string CallBackFunc = "", UITweener.Method Method = UITweener.Method.EaseInOut, float Duration = 0.3f)
    {
        TweenScale findComponent = Obj.AddComponent<TweenScale>();
        findComponent.from = new Vector3(1f, 1f, 1f);
        findComponent.to = new Vector3(0, 0, 0);
        findComponent.duration = Duration;
        findComponent.method = Method;

        if (CallBackObj != null)
        {
            findComponent.eventReceiver = CallBackObj;
            findComponent.callWhenFinished = CallBackFunc;
        }
    }

    public void StartCloseShow_GrowEdge(GameObject Obj, GameObject CallBackObj = null, string CallBackFunc = "")
    {
        // The factor goes 0, -0.5, 1. At the midpoint the scale is 1 + (0.95 - 1) × -0.5 = 1.025,
        // so the panel swells slightly before shrinking to 0.95.
        AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, -0.5f), new Keyframe(1, 1));

        TweenScale findComponent = Obj.AddComponent<TweenScale>();
        findComponent.from = new Vector3(1f, 1f, 1f);
        findComponent.to = new Vector3(0.95f, 0.95f, 0.95f);
        findComponent.duration = 0.3f;
        findComponent.animationCurve = curve;
        findComponent.style = UITweener.Style.Once;
        findComponent.method = UITweener.Method.EaseInOut;

        if (CallBackObj != null)
        {
            findComponent.eventReceiver = CallBackObj;
            findComponent.callWhenFinished = CallBackFunc;
        }
    }

    // Rotation
    public void StartOpenShow_Rotation(GameObject Obj, UITweener.Method Method = UITweener.Method.EaseInOut, float Duration = 0.3f)
    {
        // One turn on z from 0 to -360, with no callback parameters.
        TweenRotation findComponent = Obj.AddComponent<TweenRotation>();
        findComponent.from = new Vector3(0f, 0f, 0f);
        findComponent.to = new Vector3(0, 0, -360);
        findComponent.duration = Duration;
        findComponent.method = Method;
    }

    public void HelperOpen_Move(GameObject Obj, Vector3 StartPos, Vector3 EndPos, GameObject CallBackObj = null, string CallBackFunc = "", UITweener.Method Method = UITweener.Method.EaseInOut, float Duration = 0.3f)
    {
        TweenPosition findComponent = Obj.AddComponent<TweenPosition>();
        findComponent.from = StartPos;
        findComponent.to = EndPos;
        findComponent.duration = Duration;
        findComponent.method = Method;
        // Unlike the other helpers, the receiver and callback name are always assigned, even when
        // they are null or empty.
        findComponent.eventReceiver = CallBackObj;
        findComponent.callWhenFinished = CallBackFunc;
    }
}
