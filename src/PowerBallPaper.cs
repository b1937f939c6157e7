/*
 * Drives a number-picking ticket. A click in IDLE zooms the paper in, takes spin control from
 * PowerBallManager and spawns a grid of number buttons. Clicking numbers toggles check marks, up
 * to MAX_CHECK. Reaching the limit, or clicking the paper while choosing, zooms back out, removes
 * the grid and returns control. The state moves IDLE → ZOOM_IN → CHOICE → ZOOM_OUT → IDLE, and
 * PlayBall/ReadyBall lock and unlock it from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PowerBallPaper : MonoBehaviour
{
    /// <summary>
    /// Most numbers that can be checked at once; reaching it closes the paper.
    /// </summary>
    private const int MAX_CHECK = 4;

    private GameObject m_ChoiceNumber;
    /// <summary>
    /// Maps each checked number to its check-mark object, and the keys are the player's choice.
    /// </summary>
    private Dictionary<int, GameObject> m_CheckList = new Dictionary<int, GameObject>();
    private PAPER_STATE m_State;
    private UIButton m_PaperBtn;
    private BoxCollider m_PaperCollider;

    // Use this for initialization
    void Start()
    {
    }
	
	// Update is called once per frame
	void Update()
    {
    }

    /// <summary>
    /// Caches the button and collider and registers ClickPaper, so it must run before the first
    /// click.
    /// </summary>
    public void Init(GameObject parent)
    {
        gameObject.transform.parent = parent.transform;
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        gameObject.transform.localPosition = new Vector3(96, 40, -1);

        m_PaperBtn = gameObject.GetComponent<UIButton>();
        m_PaperCollider = gameObject.GetComponent<BoxCollider>();

        m_PaperBtn.onClick.Add(new EventDelegate(ClickPaper));
    }

    public void ClickPaper()
    {
        // Clicks during the zoom tweens or while PLAY_BALL is set fall through and are ignored.
        switch (m_State)
        {
            case PAPER_STATE.IDLE:
                ZoomIn();
                break;
            case PAPER_STATE.CHOICE:
                ZoomOut();
                break;
        }
    }

    private void ZoomIn()
    {
        if (m_State != PAPER_STATE.IDLE) return;

        PowerBallManager.GetPtr().GetOutSpinControl();
        PowerBallManager.GetPtr().SetMcMotion(MC_MOTION.TOUCH);

        m_State = PAPER_STATE.ZOOM_IN;
        // The collider stays off until DoneZoomOut turns it back on.
        m_PaperCollider.enabled = false;

        CreateChoiceNumber();

        // The curve overshoots. At the halfway key its value is 2, giving a scale of 1 + 0.4 × 2 =
        // 1.8, and it settles at 1.4.
        AnimationCurve curve = new AnimationCurve(
            new Keyframe(0.0f, 0.0f),
            new Keyframe(0.5f, 2.0f),
            new Keyframe(1.0f, 1.0f)
        );

        TweenScale ts = gameObject.AddComponent<TweenScale>() as TweenScale;
        ts.from = new Vector3(1.0f, 1.0f, 1.0f);
        ts.to = new Vector3(1.4f, 1.4f, 1.0f);
        ts.duration = 0.3f;
        ts.animationCurve = curve;
        ts.style = UITweener.Style.Once;
        ts.method = UITweener.Method.Linear;
        ts.eventReceiver = this.gameObject;
        // Only the scale tween reports back, calling DoneZoomIn by name; the 0.15 s position tween
        // ends before it.
        ts.callWhenFinished = "DoneZoomIn";

        TweenPosition tp = gameObject.AddComponent<TweenPosition>() as TweenPosition;
        tp.from = gameObject.transform.localPosition;
        Vector3 targetPos = tp.from;
        targetPos.x += 100.0f;
        tp.to = targetPos;
        tp.duration = 0.15f;
        tp.style = UITweener.Style.Once;
        tp.method = UITweener.Method.Linear;
    }

    private void DoneZoomIn()
    {
        // Numbers are accepted for the zoom-out check only from this point, since ZoomOut returns
        // unless the state is CHOICE.
        m_State = PAPER_STATE.CHOICE;

        var comp = gameObject.GetComponent<TweenScale>();
        // Only the TweenScale is removed, so the next zoom adds a fresh one.
        UnityEngine.Object.Destroy(comp);
    }

    private void ZoomOut()
    {
        if (m_State != PAPER_STATE.CHOICE) return;

        m_State = PAPER_STATE.ZOOM_OUT;

        // Reverses the zoom-in without a curve: scale from 1.4 back to 1 and x back by 100 over
        // 0.1 s.
        TweenScale ts = gameObject.AddComponent<TweenScale>() as TweenScale;
        ts.from = new Vector3(1.4f, 1.4f, 1.0f);
        ts.to = new Vector3(1.0f, 1.0f, 1.0f);
        ts.duration = 0.1f;
        ts.style = UITweener.Style.Once;
        ts.method = UITweener.Method.Linear;
        ts.eventReceiver = this.gameObject;
        ts.callWhenFinished = "DoneZoomOut";

        TweenPosition tp = gameObject.AddComponent<TweenPosition>() as TweenPosition;
        tp.from = gameObject.transform.localPosition;
        Vector3 targetPos = tp.from;
        targetPos.x -= 100.0f;
        tp.to = targetPos;
        tp.duration = 0.1f;
        tp.style = UITweener.Style.Once;
        tp.method = UITweener.Method.Linear;
    }

    private void DoneZoomOut()
    {
        PowerBallManager.GetPtr().GetInSpinControl();
        PowerBallManager.GetPtr().SetMcMotion(MC_MOTION.WAIT_0);

        m_State = PAPER_STATE.IDLE;

        // Only the grid is destroyed; check marks are parented to the paper, so they stay visible
        // and stay in m_CheckList.
        UnityEngine.Object.Destroy(m_ChoiceNumber);
        m_PaperCollider.enabled = true;

        var comp = gameObject.GetComponent<TweenScale>();
        UnityEngine.Object.Destroy(comp);
    }

    private void CreateChoiceNumber()
    {
        m_ChoiceNumber = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PowerBall/ChoiceNumber")) as GameObject;

        m_ChoiceNumber.transform.parent = gameObject.transform;
        m_ChoiceNumber.transform.localPosition = new Vector3(0, 0, 0);
        m_ChoiceNumber.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        UIButton[] btnList = m_ChoiceNumber.GetComponentsInChildren<UIButton>();
        foreach (var item in btnList)
        {
            // The delegate names ClickNumber by string and passes each button's own GameObject as
            // its single parameter.
            var ed = new EventDelegate(this, "ClickNumber");
            ed.parameters[0] = new EventDelegate.Parameter();
            ed.parameters[0].obj = item.gameObject;
            ed.parameters[0].expectedType = typeof(GameObject);
            EventDelegate.Add(item.onClick, ed);
        }
    }

    private void ClickNumber(GameObject obj)
    {
        // Button names must be "No_" followed by digits, so "No_17" gives 17; any other name makes
        // Convert.ToInt32 throw.
        int num = Convert.ToInt32(obj.name.Replace("No_", string.Empty));
        if (!m_CheckList.ContainsKey(num))
        {
            // When the limit is reached, clicks on unchecked numbers do nothing, but checked ones
            // can still be cleared.
            if (m_CheckList.Count < MAX_CHECK)
            {
                GameObject checkObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PowerBall/Check")) as GameObject;

                Vector3 pos = obj.transform.localPosition;
                // A z lower by 10 than the number's local z keeps the mark drawn over the number.
                pos.z -= 10; // 숫자 UI 위에 체크표시 보이도록

                checkObj.transform.parent = gameObject.transform;
                checkObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                checkObj.transform.localPosition = pos;

                m_CheckList.Add(num, checkObj);

                Sound.Play(SND.LUCKYBALL_CHECK_SND);
            }
        }
        else
        {
            UnityEngine.Object.Destroy(m_CheckList[num]);
            m_CheckList.Remove(num);
        }

        // ZoomOut returns early unless the state is CHOICE, so a fourth check made during other
        // states does not close the paper.
        if (m_CheckList.Count >= MAX_CHECK)
        {
            ZoomOut();
        }
    }

    public List<int> GetChoiceNumberList()
    {
        // Order follows the dictionary's enumeration, not sorting.
        return m_CheckList.Keys.ToList();
    }

    public string GetChoiceNumber()
    {
        // The numbers 3, 17, 22 and 40 give "3|17|22|40", and an empty selection gives an empty
        // string.
        return string.Join("|", GetChoiceNumberList().Select(x => x.ToString()).ToArray());
    }

    public void PlayBall()
    {
        // In this state ClickPaper ignores every click until ReadyBall sets IDLE.
        m_State = PAPER_STATE.PLAY_BALL;
    }

    public void ReadyBall()
    {
        m_State = PAPER_STATE.IDLE;
    }
}
