/*
 * Runs a tutorial chosen by a string key instead of by stage goods, with the same hand, character
 * and typing-balloon machinery as TutorialManager. It adds a CamaraMove step type, which pans the
 * main camera out and back and then advances by itself. The balloon sprite's height is chosen when
 * the tutorial starts. The hand's starting point is converted into UI Root local space, except for
 * three Focus names that use fixed positions. InitUITutorialManager loads the steps, Next and
 * NextStep walk through them, and StopTutorial destroys every object, this manager included.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITutorialManager : MonoBehaviour
{
    private static UITutorialManager m_Ptr = null;
    /// <summary>
    /// The same lazy find-or-create singleton as TutorialManager.GetPtr, cached in m_Ptr.
    /// </summary>
    public static UITutorialManager GetPtr()
    {
        if (m_Ptr == null)
        {
            m_Ptr = FindObjectOfType(typeof(UITutorialManager)) as UITutorialManager;
            if (m_Ptr == null)
            {
                GameObject instance = new GameObject("UITutorialManager");
                m_Ptr = instance.AddComponent(typeof(UITutorialManager)) as UITutorialManager;
            }
        }
        return m_Ptr;
    }

    /// <summary>
    /// True only between a successful InitUITutorialManager and StopTutorial. While false, Update
    /// does nothing and both button checks let all input through.
    /// </summary>
    public bool m_IsTutorial;

    /// <summary>
    /// Index into m_CurList of the current step; reaching m_MaxStep ends the tutorial.
    /// </summary>
    public int m_Step;
    private int m_MaxStep;

    GameObject m_Hand;
    GameObject m_Char;
    GameObject m_Balloon;

    private Vector3 m_Start = Vector3.zero;
    private Vector3 m_End = Vector3.zero;

    SkeletonAnimation m_Ani;
    List<TutorialStruct> m_CurList;

    private UILabel m_Ment;
    private TypingString m_TypingStr;

    private NORMA_MOTION m_CurMotion;

    /// <summary>
    /// The key the steps were loaded with, kept so the end event names the same tutorial as the
    /// start event.
    /// </summary>
    string m_CurTutorialKey;

    /// <summary>
    /// The camera that CamaraMove steps tween along x.
    /// </summary>
    GameObject m_MainCamera;
    GameObject m_UIRoot;

    /// <summary>
    /// Local y given to the "Balloon" sprite inside each balloon prefab: -389 when balloon_pos is
    /// true, otherwise 110.
    /// </summary>
    int m_BalloonYpos;

    private Dictionary<string, object> logParams = new Dictionary<string, object>();


    void Start()
    {
        System.GC.Collect();
    }


    void Update()
    {
        if (!m_IsTutorial)
        {
            return;
        }

        // During a Ment step the label follows the typing each frame, and a left click finishes
        // the typing or advances.
        if (m_CurList[m_Step].Type == TutorialTypes.Ment)
        {
            if (m_Ment != null)
            {
                m_Ment.text = m_TypingStr.GetTypingString();
            }

            if (Input.GetMouseButtonDown(0))
            {
                NextStep();
            }
        }
    }


    /// <summary>
    /// Caches UI Root and Main Camera by name and fixes the balloon height. It returns without
    /// starting when JsonParse has no list for key. There is no stage or star condition here.
    /// </summary>
    public void InitUITutorialManager(string key, bool balloon_pos = false)
    {
        m_UIRoot = GameObject.Find("UI Root");
        m_MainCamera = GameObject.Find("Main Camera");
        m_CurTutorialKey = key;

        if (balloon_pos)
        {
            m_BalloonYpos = -389;
        }
        else
        {
            m_BalloonYpos = 110;
        }

        // m_CurList stays null when no list exists, and m_IsTutorial stays false, which keeps
        // Update and the button checks away from the list.
        m_CurList = JsonParse.GetInstance().GetTutorialList(key);
        if (m_CurList == null)
        {
            return;
        }
        m_IsTutorial = true;

        m_Step = 0;
        m_MaxStep = m_CurList.Count;
        this.Next();

        logParams.Clear();
        logParams.Add("UI Tutorial", key);
        FacebookSDKManager.Instance.LogEvent("Tutorial Start", logParams);
    }


    /// <summary>
    /// Logs the end event under the saved key, then destroys the character, the balloon and any
    /// hand still shown, and finally this manager's GameObject.
    /// </summary>
    private void DeleteTutorial()
    {
        logParams.Clear();
        logParams.Add("UI Tutorial", m_CurTutorialKey);
        FacebookSDKManager.Instance.LogEvent("Tutorial End", logParams);

        if (m_Char)
        {
            Destroy(m_Char);
        }
        if (m_Balloon)
        {
            Destroy(m_Balloon);
        }
        if (m_Hand)
        {
            Destroy(m_Hand);
            m_Hand = null;
        }
        Destroy(this.gameObject);
    }


    /// <summary>
    /// Builds the current step by type. A CamaraMove step needs no input, because its tween chain
    /// calls NextStep itself.
    /// </summary>
    private void Next()
    {
        switch (m_CurList[m_Step].Type)
        {
            case TutorialTypes.Action:
                CreateHand();
                break;
            case TutorialTypes.Ment:
                CreateMent();
                break;
            case TutorialTypes.CamaraMove:
                CamaraMoveStart();
                break;
        }
    }


    /// <summary>
    /// Hides the character, then tweens the main camera's x to 1920 over 3 s. CamaraMoveBack
    /// returns it to 0 over another 3 s and then calls NextStep, so the step takes about 6 s in
    /// total.
    /// </summary>
    private void CamaraMoveStart()
    {
        if (m_Step >= m_MaxStep)
        {
            return;
        }

        if (m_Char)
        {
            m_Char.transform.position = new Vector3(0, 0, -1000);
        }

        Hashtable tween = new Hashtable();
        tween.Add("x", 1920);
        tween.Add("time", 3);
        tween.Add("easetype", iTween.EaseType.linear);
        tween.Add("oncomplete", "CamaraMoveBack");
        tween.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_MainCamera, tween);
    }

    /// <summary>
    /// Second half of the camera pan; its completion callback, called by name, advances the
    /// tutorial.
    /// </summary>
    private void CamaraMoveBack()
    {
        Hashtable tween = new Hashtable();
        tween.Add("x", 0);
        tween.Add("time", 3);
        tween.Add("easetype", iTween.EaseType.linear);
        tween.Add("oncomplete", "NextStep");
        tween.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_MainCamera, tween);
    }


    /// <summary>
    /// Can end the tutorial at any step; DeleteTutorial runs first, and the counters are reset
    /// after it.
    /// </summary>
    public void StopTutorial()
    {
        this.DeleteTutorial();
        m_IsTutorial = false;
        m_Step = 0;
        m_MaxStep = 0;
    }


    /// <summary>
    /// Same gating as TutorialManager.IsButtonDown. A CamaraMove step falls through like an Action
    /// step, so a press passes only if Focus contains name.
    /// </summary>
    public bool IsButtonDown(string name)
    {
        if (!m_IsTutorial)
        {
            return true;
        }

        if (m_CurList[m_Step].Type == TutorialTypes.Ment)
        {
            return false;
        }

        if (m_CurList[m_Step].Focus.Contains(name))
        {
            if (m_CurList[m_Step].Target.Length <= 0)
            {
                this.Invoke("NextStep", 0.1f);
            }
            return true;
        }

        return false;
    }


    /// <summary>
    /// Unlike TutorialManager there is no "Order_UI" exception. A release passes, and schedules
    /// NextStep 0.1 s later, only when the step's Target contains name.
    /// </summary>
    public bool IsButtonUp(string name)
    {
        if (!m_IsTutorial)
        {
            return true;
        }

        if (m_CurList[m_Step].Type == TutorialTypes.Ment)
        {
            return false;
        }

        if (m_CurList[m_Step].Target.Contains(name))
        {
            this.Invoke("NextStep", 0.1f);
            return true;
        }

        return false;
    }


    /// <summary>
    /// Action steps drop the hand before advancing, and Ment steps advance only once the typing is
    /// complete. CamaraMove steps advance unconditionally, since CamaraMoveBack only calls this
    /// when the pan is done. Past the last step StopTutorial runs instead of Next.
    /// </summary>
    private void NextStep()
    {
        switch (m_CurList[m_Step].Type)
        {
            case TutorialTypes.Action:
                if (m_Hand)
                {
                    Destroy(m_Hand);
                    m_Hand = null;
                }
                m_Step++;
                if (m_Step >= m_MaxStep)
                {
                    StopTutorial();
                    return;
                }
                this.Next();
                break;
            case TutorialTypes.Ment:
                if (this.DoneTyping())
                {
                    m_Step++;
                    if (m_Step >= m_MaxStep)
                    {
                        StopTutorial();
                        return;
                    }
                    this.Next();
                }
                break;
            case TutorialTypes.CamaraMove:
                m_Step++;
                if (m_Step >= m_MaxStep)
                {
                    StopTutorial();
                    return;
                }
                this.Next();
                break;
        }
    }


    /// <summary>
    /// Hides the character and finds the Focus object, retrying every second through Invoke until
    /// it exists. It then sets m_Start and, for a non-empty Target, m_End before showing the hand.
    /// </summary>
    private void CreateHand()
    {
        if (m_Step >= m_MaxStep)
        {
            return;
        }

        if (m_Char)
        {
            m_Char.transform.position = new Vector3(0, 0, -1000);
        }

        GameObject target = GameObject.Find(m_CurList[m_Step].Focus);
        if (target == null)
        {
            this.Invoke("CreateHand", 1f);
            return;
        }

        // Exact string matches. "UpgradeBtn" starts at (-757, 418), and the other two names share
        // (-410, -295), in UI Root local space. The Focus object must still be found first.
        if (m_CurList[m_Step].Focus.Equals("UpgradeBtn"))
        {
            m_Start = new Vector3(-757, 418, -300);
        }
        else if (m_CurList[m_Step].Focus.Equals("UpgradeBtn_T_3001"))
        {
            m_Start = new Vector3(-410, -295, -300);
        }
        else if (m_CurList[m_Step].Focus.Equals("UpgradeBtn_S_3007"))
        {
            m_Start = new Vector3(-410, -295, -300);
        }
        else
        {
            // The world position is converted to a local position under UI Root.
            m_Start = m_UIRoot.transform.InverseTransformPoint(target.transform.position);
        }

        // Every branch ends at depth -300, the same depth used for m_End.
        m_Start.z = -300;

        if (m_CurList[m_Step].Target.Length > 0)
        {
            target = GameObject.Find(m_CurList[m_Step].Target);
            if (target != null)
            {
                // For "Order_UI" the end point uses the target's world x with y fixed at 100.
                // Other targets use their full world position.
                if( target.name.Equals("Order_UI") )
                {
                    m_End = new Vector3( target.transform.position.x, 100f, -300 );
                }
                else
                {
                    m_End = target.transform.position;
                    m_End.z = -300;
                }
                this.DelayShowHand();
            }
            else
            {
                this.Invoke("CreateHand", 1f);
                return;
            }
        }
        else
        {
            this.DelayShowHand();
        }
    }

    void DelayShowHand()
    {
        if (m_Step >= m_MaxStep)
        {
            return;
        }
        this.ShowHand(m_Start);
    }

    /// <summary>
    /// Replaces any existing hand with MoveHand for Target steps or PointHand otherwise. It parents
    /// the hand under UI Root at scale 1 with sortingOrder 2, above the character's 1, and starts
    /// the looping move for Target steps.
    /// </summary>
    void ShowHand(Vector3 pos)
    {
        if (m_Hand)
        {
            Destroy(m_Hand);
            m_Hand = null;
        }

        if (m_CurList[m_Step].Target.Length > 0)
        {
            m_Hand = Instantiate(Resources.Load("Prefabs/Tutorial/MoveHand")) as GameObject;
        }
        else
        {
            m_Hand = Instantiate(Resources.Load("Prefabs/Tutorial/PointHand")) as GameObject;
        }
        m_Hand.transform.parent = m_UIRoot.transform;
        m_Hand.transform.localScale = new Vector3(1, 1, 1);
        m_Hand.layer = m_UIRoot.layer;
        m_Hand.transform.localPosition = pos;
        m_Hand.GetComponent<MeshRenderer>().sortingOrder = 2;

        if (m_CurList[m_Step].Target.Length > 0)
        {
            this.MoveHand();
        }
    }

    /// <summary>
    /// Resets with local position, as ShowHand set the hand's local position.
    /// </summary>
    private void DoneMove()
    {
        m_Hand.transform.localPosition = m_Start;
        // Each completed pass starts another, so the hand keeps moving until NextStep or
        // DeleteTutorial destroys it.
        this.MoveHand();
    }

    /// <summary>
    /// Tweens the hand's x and y to m_End over 1.2 s at constant speed, then calls DoneMove on this
    /// GameObject by name.
    /// </summary>
    private void MoveHand()
    {
        Hashtable tween = new Hashtable();
        tween.Add("x", m_End.x);
        tween.Add("y", m_End.y);
        tween.Add("time", 1.2f);
        tween.Add("easetype", iTween.EaseType.linear);
        tween.Add("oncomplete", "DoneMove");
        tween.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_Hand, tween);
    }


    /// <summary>
    /// Creates the Prefabs/Char/Norma character once and hooks EndNormaMotion to its animation
    /// completions. Each Ment step then gets a new balloon, text typing through a TypingString, and
    /// the step's Face motion.
    /// </summary>
    private void CreateMent()
    {
        if (m_Char == null)
        {
            m_Char = Instantiate(Resources.Load("Prefabs/Char/Norma")) as GameObject;
            m_Char.transform.parent = m_UIRoot.transform;
            m_Char.transform.localScale = new Vector3(1, 1, 1);
            m_Char.layer = m_UIRoot.layer;
            m_Char.GetComponent<MeshRenderer>().sortingOrder = 1;
            m_Ani = m_Char.GetComponentInChildren<SkeletonAnimation>();
            m_Ani.state.Complete += EndNormaMotion;

        }

        // Right: the character stands at x = 670, turned 180 degrees about y, and the balloon
        // sprite moves to x = -100. Left: the character stands at x = -670, and the sprite moves
        // to x = 100. Both sides use y = m_BalloonYpos.
        if (m_CurList[m_Step].Charpos == TutorialCharPos.Right)
        {
            m_Balloon = Instantiate(Resources.Load("Prefabs/Tutorial/Balloon_Right")) as GameObject;
            m_Balloon.transform.parent = m_UIRoot.transform;
            m_Balloon.transform.localScale = new Vector3(1, 1, 1);
            m_Balloon.layer = m_UIRoot.layer;

            m_Char.transform.localPosition = new Vector3(670, -540, -300);
            m_Char.transform.localRotation = Quaternion.Euler(0, 180, 0);

            // Only children named exactly "Balloon" are moved; the balloon root keeps the position
            // its prefab gives it.
            UI2DSprite[] ui2ds = m_Balloon.GetComponentsInChildren<UI2DSprite>();
            foreach (UI2DSprite s2d in ui2ds)
            {
                if (s2d.name.Equals("Balloon"))
                {
                    s2d.transform.localPosition = new Vector3(-100, m_BalloonYpos, -100);
                }
            }
        }
        else
        {
            m_Balloon = Instantiate(Resources.Load("Prefabs/Tutorial/Balloon_Left")) as GameObject;
            m_Balloon.transform.parent = m_UIRoot.transform;
            m_Balloon.transform.localScale = new Vector3(1, 1, 1);
            m_Balloon.layer = m_UIRoot.layer;

            m_Char.transform.localPosition = new Vector3(-670, -540, -300);
            m_Char.transform.localRotation = Quaternion.Euler(0, 0, 0);

            UI2DSprite[] ui2ds = m_Balloon.GetComponentsInChildren<UI2DSprite>();
            foreach (UI2DSprite s2d in ui2ds)
            {
                if (s2d.name.Equals("Balloon"))
                {
                    s2d.transform.localPosition = new Vector3(100, m_BalloonYpos, -100);
                }
            }
        }

        // The label's font comes from Config. Update copies the TypingString's progress into the
        // label each frame.
        m_Ment = m_Balloon.GetComponentInChildren<UILabel>();
        m_Ment.trueTypeFont = Config.GetPtr().FONT;
        m_TypingStr = m_Balloon.AddComponent<TypingString>();
        m_TypingStr.SetOrgString(m_CurList[m_Step].Text, true);

        this.SetNormaMotion(m_CurList[m_Step].Face);
    }


    /// <summary>
    /// Stops the tutorial at whatever step it has reached.
    /// </summary>
    void ClickSkip()
    {
        this.StopTutorial();
    }


    /// <summary>
    /// If the text has finished typing, the TypingString is deleted and true lets the step advance.
    /// Otherwise typing is forced to finish and false is returned, so the next click advances.
    /// </summary>
    public bool DoneTyping()
    {
        if (m_TypingStr.IsDoneTyping())
        {
            if (m_TypingStr != null)
            {
                m_TypingStr.DeleteTypingString();
                return true;
            }
        }
        else
        {
            m_TypingStr.SetDoneTyping();
        }

        return false;
    }

    /// <summary>
    /// Resets to the setup pose, records the motion, and plays its animation on track 0. Only the
    /// four idle motions loop.
    /// </summary>
    private void SetNormaMotion(NORMA_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case NORMA_MOTION.STAR_1:
                m_Ani.state.SetAnimation(0, "1star", false);
                break;
            case NORMA_MOTION.STAR_2:
                m_Ani.state.SetAnimation(0, "2star", false);
                break;
            case NORMA_MOTION.STAR_3:
                m_Ani.state.SetAnimation(0, "3star", false);
                break;
            case NORMA_MOTION.ANGRY:
                m_Ani.state.SetAnimation(0, "angry", false);
                break;
            case NORMA_MOTION.ANGRY_IDLE:
                m_Ani.state.SetAnimation(0, "angry_idle", true);
                break;
            case NORMA_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "fail", false);
                break;
            case NORMA_MOTION.FIGHTING:
                m_Ani.state.SetAnimation(0, "fighting", false);
                break;
            case NORMA_MOTION.FIGHTING_IDLE:
                m_Ani.state.SetAnimation(0, "fighting_idle", true);
                break;
            case NORMA_MOTION.HELLO:
                m_Ani.state.SetAnimation(0, "hello", false);
                break;
            case NORMA_MOTION.REFER_0:
                m_Ani.state.SetAnimation(0, "refer", false);
                break;
            case NORMA_MOTION.REFER_1:
                m_Ani.state.SetAnimation(0, "refer2", false);
                break;
            case NORMA_MOTION.REFER_2:
                m_Ani.state.SetAnimation(0, "refer3", false);
                break;
            case NORMA_MOTION.REFER_3:
                m_Ani.state.SetAnimation(0, "refer4", false);
                break;
            case NORMA_MOTION.SURSPISE:
                m_Ani.state.SetAnimation(0, "surprised", false);
                break;
            case NORMA_MOTION.SURSPISE_IDLE:
                m_Ani.state.SetAnimation(0, "surprised_idle", true);
                break;
            case NORMA_MOTION.IDLE:
                m_Ani.state.SetAnimation(0, "idle", true);
                break;
        }
    }

    /// <summary>
    /// Runs on each animation completion. ANGRY, FIGHTING and SURSPISE go to their matching idle,
    /// looping idles stay as they are, and any other motion falls back to IDLE. Example: STAR_2
    /// ends, so IDLE starts.
    /// </summary>
    private void EndNormaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case NORMA_MOTION.ANGRY:
                this.SetNormaMotion(NORMA_MOTION.ANGRY_IDLE);
                break;
            case NORMA_MOTION.FIGHTING:
                this.SetNormaMotion(NORMA_MOTION.FIGHTING_IDLE);
                break;
            case NORMA_MOTION.SURSPISE:
                this.SetNormaMotion(NORMA_MOTION.SURSPISE_IDLE);
                break;
            case NORMA_MOTION.IDLE:
            case NORMA_MOTION.ANGRY_IDLE:
            case NORMA_MOTION.SURSPISE_IDLE:
            case NORMA_MOTION.FIGHTING_IDLE:
                break;
            default:
                this.SetNormaMotion(NORMA_MOTION.IDLE);
                break;
        }
    }
}
