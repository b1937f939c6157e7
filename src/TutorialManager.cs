/*
 * Runs a step-by-step tutorial for the first goods item of the current stage, and only while that
 * stage has no stars yet. The steps come as a TutorialStruct list from JsonParse. An Action step
 * shows a hand that points at, or moves between, two named scene objects, and IsButtonDown and
 * IsButtonUp decide which game buttons may react. A Ment step shows a character and a speech
 * balloon whose text types out, and a click moves the tutorial on. Next builds the visuals for
 * m_Step, NextStep tears them down and advances, and StopTutorial logs the end and destroys
 * everything, this manager's GameObject included.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour {

    private static TutorialManager m_Ptr = null;
    /// <summary>
    /// Finds a TutorialManager already in the scene, or creates a new GameObject carrying one, and
    /// caches it in m_Ptr. Later calls return the cached instance until it is destroyed.
    /// </summary>
    public static TutorialManager GetPtr()
    {
        if( m_Ptr == null )
        {
            m_Ptr = FindObjectOfType( typeof( TutorialManager ) ) as TutorialManager;
            if( m_Ptr == null )
            {
                GameObject instance = new GameObject( "TutorialManager" );
                m_Ptr = instance.AddComponent( typeof( TutorialManager ) ) as TutorialManager;
            }
        }
        return m_Ptr;
    }

    /// <summary>
    /// True only between a successful InitTutorialManager and StopTutorial. While false, Update
    /// does nothing and both button checks let every input through.
    /// </summary>
    public bool m_IsTutorial;

    /// <summary>
    /// Index into m_CurList of the step on screen. It runs from 0 to m_MaxStep - 1, and reaching
    /// m_MaxStep ends the tutorial.
    /// </summary>
    public int m_Step;
    private int m_MaxStep;

    GameObject m_Hand;
    GameObject m_Char;
    GameObject m_Balloon;

    /// <summary>
    /// Hand endpoints set by CreateHand. m_Start is where the hand appears and where it returns
    /// after each pass, and m_End is where MoveHand tweens it. Both take z = -300.
    /// </summary>
    private Vector3 m_Start = Vector3.zero;
    private Vector3 m_End = Vector3.zero;

    SkeletonAnimation m_Ani;
    List<TutorialStruct> m_CurList;

    private UILabel m_Ment;
    private TypingString m_TypingStr;

    /// <summary>
    /// Motion last started by SetNormaMotion; EndNormaMotion reads it to pick what plays next.
    /// </summary>
    private NORMA_MOTION m_CurMotion;

    /// <summary>
    /// One parameter map reused for the start and end analytics events and cleared before each use.
    /// </summary>
    private Dictionary<string, object> logParams = new Dictionary<string, object> ();



    void Start()
    {
        System.GC.Collect();
    }


    void Update()
    {
        // m_CurList stays unset when InitTutorialManager returns early, so nothing here may run
        // before the flag is set.
        if (!m_IsTutorial)
        {
            return;
        }

        // During a Ment step the label takes whatever part of the text TypingString has produced
        // so far, every frame. A left click goes to NextStep, which first finishes the typing and
        // only on a later click advances.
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


    private GameObject m_UIRoot;
    public GoodsItems m_Goods;
    /// <summary>
    /// Looks up the OpenGoods list for GameExtern's current area item and stage. It returns without
    /// starting when that list is empty, when star is above 0, or when JsonParse has no tutorial
    /// for the first goods item. On success it shows step 0 and logs a start event.
    /// </summary>
    public void InitTutorialManager(string area, int star)
    {
        // Every hand, character and balloon is parented under UI Root and takes its layer, so the
        // root is cached before any step is built.
        m_UIRoot = GameObject.Find("UI Root");

        List<GoodsItems> List = Extern.m_JsonParse.GetStageSetting(
            GameExtern.GetPtr().AreaItem,
            GameExtern.GetPtr().Stage).OpenGoods;

        if (List.Count <= 0)
            return;

        if (star > 0)
            return;

        // Only the first goods item drives the tutorial, and its string form also labels the
        // analytics events.
        m_Goods = List[0];
        m_CurList = JsonParse.GetInstance().GetTutorialList(m_Goods);
        if (m_CurList == null)
        {
            return;
        }
        m_IsTutorial = true;

        m_Step = 0;
        // m_MaxStep is the step count: with 3 steps, m_Step goes 0, 1, 2, and the tutorial stops
        // when it reaches 3.
        m_MaxStep = m_CurList.Count;
        this.Next();

        logParams.Clear();
        logParams.Add("Tutorial Goods", m_Goods.ToString());
        FacebookSDKManager.Instance.LogEvent("Tutorial Start", logParams);
    }


    /// <summary>
    /// Logs the end event with the same goods label as the start, asks ThemeManager to
    /// CheckImageShot, destroys the character and balloon if they exist, then destroys this
    /// manager's own GameObject.
    /// </summary>
    private void DeleteTutorial()
    {
        logParams.Clear();
        logParams.Add("Tutorial Goods", m_Goods.ToString());
        FacebookSDKManager.Instance.LogEvent("Tutorial End", logParams);

        ThemeManager.GetPtr().CheckImageShot();

        if (m_Char)
        {
            Destroy(m_Char);
        }
        if (m_Balloon)
        {
            Destroy(m_Balloon);
        }
        // After this destruction m_Ptr compares equal to null under Unity's object equality, so a
        // later GetPtr builds a fresh manager.
        Destroy(this.gameObject);
    }


    /// <summary>
    /// Builds the visuals for the current step and tints every customer's goods: white for an
    /// Action step, gray for a Ment step. The tint is stored first so GetGoodsColor reports the
    /// same color the customers received.
    /// </summary>
    private void Next()
    {
        if (m_CurList[m_Step].Type == TutorialTypes.Action)
        {
            CreateHand();
            m_GoodsColor = Color.white;
        }
        else
        {
            CreateMent();
            m_GoodsColor = Color.gray;
        }

        foreach (Customer customer in CustomerManager.GetPtr().m_CustomerList)
        {
            customer.SetGoodsColor(m_GoodsColor);
        }
    }

    private Color m_GoodsColor;
    public Color GetGoodsColor()
    {
        return m_GoodsColor;
    }


    /// <summary>
    /// Can end the tutorial at any step. DeleteTutorial runs while m_Goods is still set, so the end
    /// event carries the goods label, and the counters are reset after it.
    /// </summary>
    public void StopTutorial()
    {
        this.DeleteTutorial();
        m_IsTutorial = false;
        m_Step = 0;
        m_MaxStep = 0;
    }


    /// <summary>
    /// Gates a button press named name. Outside a tutorial every press passes, and during a Ment
    /// step every press is blocked. During an Action step the press passes only if the step's Focus
    /// contains name; Contains is a substring test, so a name that is part of Focus also passes.
    /// Example: Focus "BuyBtn" with an empty Target, so pressing "BuyBtn" returns true and
    /// schedules NextStep 0.1 s later, while pressing "Other" returns false.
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
            // With no Target the press alone completes the step; with a Target, IsButtonUp
            // completes it instead.
            if (m_CurList[m_Step].Target.Length <= 0)
            {
                this.Invoke("NextStep", 0.1f);
            }
            return true;
        }

        return false;
    }


    /// <summary>
    /// Gates a button release for an Action step. It passes and schedules NextStep 0.1 s later when
    /// the step's Target contains name.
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

        // A step whose Target is exactly "Order_UI" accepts a release of any name.
        if( m_CurList[m_Step].Target.Equals( "Order_UI" ) )
        {
            this.Invoke( "NextStep", 0.1f );
            return true;
        }

        return false;
    }


    /// <summary>
    /// Action steps drop the hand and advance at once. Ment steps advance only when DoneTyping
    /// reports the text was already complete. Past the last step StopTutorial runs instead of Next.
    /// Update calls this method, and Invoke calls it by its string name, so renaming it breaks
    /// those calls.
    /// </summary>
    private void NextStep()
    {
        if (m_CurList[m_Step].Type == TutorialTypes.Action)
        {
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
        }
        else
        {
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
        }
    }


    private void CreateHand()
    {
        if (m_Step >= m_MaxStep)
        {
            return;
        }

        // The character from an earlier Ment step is kept and only moved out of view at z = -1000,
        // so CreateMent can reuse it.
        if (m_Char)
        {
            m_Char.transform.position = new Vector3(0, 0, -1000);
        }

        // The Focus object, and a non-empty Target, may not exist yet. In that case CreateHand
        // retries itself every second, and the step-range check above ends the retries once the
        // tutorial has stopped.
        GameObject target = GameObject.Find(m_CurList[m_Step].Focus);
        if (target == null)
        {
            this.Invoke("CreateHand", 1f);
            return;
        }

        // m_Start takes the Focus object's world position. ShowHand later applies it as a local
        // position under UI Root.
        m_Start = target.transform.position;
        m_Start.z = -300;
        if (m_CurList[m_Step].Target.Length > 0)
        {
            target = GameObject.Find(m_CurList[m_Step].Target);
            if (target != null)
            {
                // For "Order_UI" the end point uses the target's local x with y fixed at 100. Any
                // other target uses its full world position.
                if( target.name.Equals("Order_UI") )
                {
                    m_End = new Vector3( target.transform.localPosition.x, 100f, -300 );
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

    /// <summary>
    /// Shows the hand at m_Start unless the step index has already passed the end of the list.
    /// </summary>
    void DelayShowHand()
    {
        if (m_Step >= m_MaxStep)
        {
            return;
        }
        this.ShowHand(m_Start);
    }

    /// <summary>
    /// Replaces any existing hand with MoveHand when the step has a Target, or with PointHand when
    /// it has none. It parents the hand under UI Root at 0.7 scale with sortingOrder 2, which draws
    /// it above the character at 1, then starts the looping move for Target steps.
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
        m_Hand.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        m_Hand.layer = m_UIRoot.layer;
        m_Hand.transform.localPosition = pos;
        m_Hand.GetComponent<MeshRenderer>().sortingOrder = 2;

        if (m_CurList[m_Step].Target.Length > 0)
        {
            this.MoveHand();
        }
    }

    /// <summary>
    /// iTween calls this by name when a pass ends. It snaps the hand back to m_Start and starts
    /// another pass, so the motion repeats until the hand is destroyed.
    /// </summary>
    private void DoneMove()
    {
        m_Hand.transform.localPosition = m_Start;
        this.MoveHand();
    }

    /// <summary>
    /// Tweens the hand's local x and y to m_End over 1.2 s at constant speed, then calls DoneMove
    /// on this GameObject.
    /// </summary>
    private void MoveHand()
    {
        Hashtable tween = new Hashtable();
        tween.Add("islocal", true);
        tween.Add("x", m_End.x);
        tween.Add("y", m_End.y);
        tween.Add("time", 1.2f);
        tween.Add("easetype", iTween.EaseType.linear);
        tween.Add("oncomplete", "DoneMove");
        tween.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_Hand, tween);
    }


    /// <summary>
    /// The Prefabs/Char/Norma character is created only once; later Ment steps reuse it.
    /// EndNormaMotion is hooked to its animation completions at that time. Each Ment step builds a
    /// new balloon.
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

        // Right: the character stands at x = 670, turned 180 degrees about y, and the balloon sits
        // at x = -100. Left: the character stands at x = -670, unrotated, and the balloon sits at
        // x = 100.
        if (m_CurList[m_Step].Charpos == TutorialCharPos.Right)
        {
            m_Balloon = Instantiate(Resources.Load("Prefabs/Tutorial/Balloon_Right")) as GameObject;
            m_Balloon.transform.parent = m_UIRoot.transform;
            m_Balloon.transform.localScale = new Vector3(1, 1, 1);
            m_Balloon.layer = m_UIRoot.layer;

            m_Char.transform.localPosition = new Vector3(670, -540, -300);
            m_Char.transform.localRotation = Quaternion.Euler(0, 180, 0);
            m_Balloon.transform.localPosition = new Vector3(-100, 110, -100);
        }
        else
        {
            m_Balloon = Instantiate(Resources.Load("Prefabs/Tutorial/Balloon_Left")) as GameObject;
            m_Balloon.transform.parent = m_UIRoot.transform;
            m_Balloon.transform.localScale = new Vector3(1, 1, 1);
            m_Balloon.layer = m_UIRoot.layer;

            m_Char.transform.localPosition = new Vector3(-670, -540, -300);
            m_Char.transform.localRotation = Quaternion.Euler(0, 0, 0);
            m_Balloon.transform.localPosition = new Vector3(100, 110, -100);
        }

        // The label takes its font from Config. The TypingString attached to the balloon holds the
        // step text, and Update copies it into the label.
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
    /// Handles a click in two stages. If the text has finished typing, the TypingString is deleted
    /// and true lets the step advance. Otherwise typing is forced to finish and false keeps the
    /// step, so the next click advances.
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
    /// Resets the skeleton to its setup pose, records the motion, and plays its animation on track
    /// 0. Only the four idle motions loop; every other motion plays once.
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
    /// Runs each time an animation completes. ANGRY, FIGHTING and SURSPISE move to their matching
    /// idle, and idles that are already looping are left alone. Any other one-shot motion falls
    /// back to IDLE. Example: HELLO finishes, so the default case starts IDLE.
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
