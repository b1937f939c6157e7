/*
 * Runs one grill slot that cooks a single beef through a chain of Spine animations. When an
 * accepted stuff is dropped, Collision creates the beef. Update advances a timer in each wait
 * stage, and when a non-looping rotate animation ends, EndBeefMotion swaps the beef's stuff info
 * to the next output and starts the next wait. After well-done the beef enters a danger stage and,
 * unless a guarding in-game item is in use, burns into waste. The timer and sizzle stop while the
 * beef is caught, and a success callback removes the beef and frees the slot.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using System;

public class GrillSlot : MonoBehaviour {

    private SkeletonAnimation m_Ani = null;
    /// <summary>
    /// Current cooking stage. NONE means the slot is empty; only the four wait stages and the
    /// danger stage advance in CheckGrillTimer.
    /// </summary>
    private BEEF_MOTION m_CurMotion = BEEF_MOTION.NONE;
    private int m_SlotID = 0;
    /// <summary>
    /// Effect prefabs keyed by name, filled by LoadEffectPrefabs and read by CreateFxEffect; a name
    /// not in it throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string,GameObject> m_EffectPrefabsDic = new Dictionary<string,GameObject>();
	
	public GameObject m_ProductObj = null;
    MachineInfo m_MachineInfo;
    StuffInfo   m_InputStuff;
    /// <summary>
    /// Seconds each wait stage lasts, copied from the machine's OperationTime at init.
    /// </summary>
    int         m_MakeTime = 0;
    /// <summary>
    /// Seconds spent in the current timed stage. It is reset to zero on every timed transition and
    /// on success.
    /// </summary>
    float       m_Time = 0f;
    /// <summary>
    /// Seconds the beef may stay in the danger stage before failing, written by MachineInfo.Making
    /// when the beef is placed.
    /// </summary>
    int         m_BurnTime = 0;
    GameObject  m_Beef;
    Stuff m_Stuff = null;
    /// <summary>
    /// True while the player holds the beef. It freezes the stage timer and keeps the sizzle from
    /// starting.
    /// </summary>
    bool m_bCatch = false;
    StuffItems  m_SelectItem;
    BoxCollider2D m_Collider = null;
    GameObject m_FxEffect = null;
    GameObject m_BeefPrefab = null;
    Sound m_Sound = null;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        // Pause and game-over freeze cooking entirely, so m_Time does not grow while either flag
        // is set.
        if (GameManager.GetPtr().m_bPause == true || GameManager.GetPtr().m_bGameOver == true) return;
        CheckGrillTimer();
	}
    /// <summary>
    /// In the tutorial only slot 1 uses the real cooking time; every other slot moves through each
    /// stage after one second.
    /// </summary>
    int GetMakeTime()
    {
        if (TutorialManager.GetPtr().m_IsTutorial == true)
        {
            if (m_SlotID == 1)
                return m_MakeTime;
            else
                return 1;
        }
        else
        {
            return m_MakeTime;
        }
    }
    void CheckGrillTimer()
    {
        // Each wait stage adds frame time while the beef is not caught, and once the stage time is
        // reached it starts the matching rotate animation. The rotate stages are timed by Spine
        // and finished in EndBeefMotion.
        switch (m_CurMotion)
        {
            case BEEF_MOTION.BLUE_WAIT:
                if (m_bCatch == false)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= GetMakeTime())
                    {
                        m_Time = 0f;
                        SetBeefMotion(BEEF_MOTION.BLUE_ROTATE);
                    }
                }
                break;
            case BEEF_MOTION.RARE_WAIT:
                // In the tutorial, slot 1 holds at rare while the tutorial's current goods is
                // G_3001, G_3002 or G_3003, so its timer does not run at all.
                if (TutorialManager.GetPtr().m_IsTutorial == true && m_SlotID == 1)
                {
                    switch (TutorialManager.GetPtr().m_Goods)
                    {
                        case GoodsItems.G_3001:
                        case GoodsItems.G_3002:
                        case GoodsItems.G_3003:
                            break;
                        default:
                            if (m_bCatch == false)
                            {
                                m_Time += Time.deltaTime;
                                if (m_Time >= GetMakeTime())
                                {
                                    m_Time = 0f;
                                    SetBeefMotion(BEEF_MOTION.RARE_ROTATE);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    if (m_bCatch == false)
                    {
                        m_Time += Time.deltaTime;
                        if (m_Time >= GetMakeTime())
                        {
                            m_Time = 0f;
                            SetBeefMotion(BEEF_MOTION.RARE_ROTATE);
                        }
                    }
                }
                break;
            case BEEF_MOTION.MEDIUM_WAIT:
                if (TutorialManager.GetPtr().m_IsTutorial == true && m_SlotID == 1)
                {
                    // Tutorial slot 1 holds at medium only while the current goods is G_3014; any
                    // other goods lets the timer run.
                    if (TutorialManager.GetPtr().m_Goods != GoodsItems.G_3014)
                    {
                        if (m_bCatch == false)
                        {
                            m_Time += Time.deltaTime;
                            if (m_Time >= GetMakeTime())
                            {
                                m_Time = 0f;
                                SetBeefMotion(BEEF_MOTION.MEDIUM_ROTATE);
                            }
                        }
                    }
                }
                else
                {
                    if (m_bCatch == false)
                    {
                        m_Time += Time.deltaTime;
                        if (m_Time >= GetMakeTime())
                        {
                            m_Time = 0f;
                            SetBeefMotion(BEEF_MOTION.MEDIUM_ROTATE);
                        }
                    }
                }
                break;
            case BEEF_MOTION.WELLDONE_WAIT:
                if (m_bCatch == false)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= GetMakeTime())
                    {
                        m_Time = 0f;
                        SetBeefMotion(BEEF_MOTION.WELLDONE_DANGRY);
                    }
                }
                break;
            case BEEF_MOTION.WELLDONE_DANGRY:
                // While IT_0001 or ITI_0001 is in the use list the danger timer stops, so the beef
                // cannot burn. The time already spent is kept and counting resumes once neither
                // item is listed.
                if (GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.IT_0001) == false &&
                    GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.ITI_0001) == false)
                {
                    if (m_bCatch == false)
                    {
                        m_Time += Time.deltaTime;
                        if (m_Time >= m_BurnTime)
                        {
                            m_Time = 0f;
                            SetBeefMotion(BEEF_MOTION.FAIL);
                            // Failing turns the beef into the machine's waste stuff and replaces
                            // the white steam with black steam.
                            m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
                            CreateFxEffect("NewGrillBlackSteam");
                        }
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Must run once before the slot is used: it resets the cooking state, empties the machine info
    /// and loads the beef and effect prefabs. A second call would throw in LoadEffectPrefabs,
    /// because Dictionary.Add rejects keys it already holds.
    /// </summary>
    public void InitGrillSlot(MachineInfo info, int id)
    {
        m_MachineInfo = info;
        m_CurMotion = BEEF_MOTION.NONE;
        m_SlotID = id;
        m_Time = 0f;
        m_MakeTime = info.OperationTime;
        m_MachineInfo.Clear();
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_3001);
        MyAssetBundle.ChangeShader(this.gameObject);

        m_Collider = this.gameObject.GetComponent<BoxCollider2D>();
        m_BeefPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "Beef");
        LoadEffectPrefabs();
    }
    void LoadEffectPrefabs()
    {
        string[] str = { "GrillWhiteSteam", "NewGrillBlackSteam" };
        
        for (int i = 0; i < str.Length; i++)
        {
            GameObject prefab = Resources.Load("Prefabs/Effect/" + str[i]) as GameObject;
            m_EffectPrefabsDic.Add(str[i], prefab);
        }
    }
    void CreateBeef()
    {
        // The beef is parented to the slot and placed at its position, so it moves with the slot
        // and sits among the children searched for the skeleton below.
        m_Beef = GameObject.Instantiate(m_BeefPrefab) as GameObject;
        m_Beef.transform.parent = this.gameObject.transform;
        m_Beef.transform.position = this.gameObject.transform.position;
        StuffInfo input = GameExtern.InputSutff(StuffItems.S_3001);
        m_Stuff = m_Beef.AddComponent<Stuff>();
        m_Stuff.InitStuffWithSpine(input, "S_3001_Grill");
        // Slots 0 to 2 show the beef at full size; slot 3 and above use 0.9.
        if (m_SlotID <= 2)
            m_Beef.transform.localScale = new Vector3(1f, 1f, 1f);
        else
            m_Beef.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Each beef is a new instance with its own animation state, so the Complete handler is
        // attached once per beef. That handler drives every rotate-to-wait step.
        m_Ani.state.Complete += EndBeefMotion;
        SetBeefMotion(BEEF_MOTION.BLUE_WAIT);
        // The collider stays off while a beef is on the grill, so nothing else can be dropped
        // here; Moving turns it back on at success.
        m_Collider.enabled = false;
        CreateFxEffect("GrillWhiteSteam");

        // The CallBack on the beef reports drag results to Moving as strings such as catch and
        // success.
        CallBack callback = m_Beef.AddComponent<CallBack>();
        callback.SetCallBack(Moving);
        Sound.Play(SND.STEAK_GETIN_SND, false);
        MyAssetBundle.ChangeShader(m_Beef);
    }
    /// <summary>
    /// Any current effect is destroyed first. The new one is parented under the beef, 30 units
    /// below its pivot and one unit lower in z than the beef; with no beef, the old effect is only
    /// removed.
    /// </summary>
    void CreateFxEffect(string name)
    {
        if (m_FxEffect != null)
            GameObject.Destroy(m_FxEffect);
        if (m_Beef != null)
        {
            m_FxEffect = GameObject.Instantiate(m_EffectPrefabsDic[name]) as GameObject;
            m_FxEffect.transform.parent = m_Beef.transform;
            m_FxEffect.transform.localPosition = new Vector3(0f, -30f, m_Beef.transform.localPosition.z-1f);
        }
    }

    /// <summary>
    /// Any string other than catch releases the beef and starts the sizzle. Success also goes
    /// through that branch, so the sound it starts is stopped right after, and then the slot is
    /// emptied and its collider turned back on.
    /// </summary>
    public void Moving(string str)
    {
        if (str.Equals("catch"))
        {
            m_bCatch = true;
            StopSound();
        }
        else
        {
            m_bCatch = false;
            PlaySound();
        }
        if (str.Equals("success"))
        {
            StopSound();
            m_Time = 0f;
            m_CurMotion = BEEF_MOTION.NONE;
            m_Collider.enabled = true;
            m_MachineInfo.Clear();
            GameObject.Destroy(m_Beef);
            m_Beef = null;
        }
    }
    /// <summary>
    /// Searches the machine outputs one by one for the item id and returns null when none matches;
    /// EndBeefMotion passes that result straight to SetStuffInfo.
    /// </summary>
    StuffInfo GetStuffInfo(StuffItems item)
    {
        for (int i = 0; i < m_MachineInfo.Output.Count; i++)
        {
            if (m_MachineInfo.Output[i].ID == item)
            {
                return m_MachineInfo.Output[i];
            }
        }
        return null;
    }

    void SetBeefMotion(BEEF_MOTION motion)
    {
        // The skeleton is reset to its setup pose before each change so poses left by the previous
        // animation do not carry over, and the skin is reapplied from the input image every time.
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        m_Ani.skeleton.SetSkin("beef" + m_InputStuff.Image);
        // Wait stages loop and sizzle. Rotate stages play once with the sound stopped, so their
        // end triggers EndBeefMotion. Danger loops without touching the sound, and fail loops
        // silent.
        switch (m_CurMotion)
        {
            case BEEF_MOTION.BLUE_WAIT:
                PlaySound();
                m_Ani.state.SetAnimation(0, "1_blue_wait", true);
                break;

            case BEEF_MOTION.BLUE_ROTATE:
                StopSound();
                m_Ani.state.SetAnimation(0, "2_blue_rotate", false);
                break;
            case BEEF_MOTION.RARE_WAIT:
                PlaySound();
                m_Ani.state.SetAnimation(0, "3_rare_wait", true);
                break;
            case BEEF_MOTION.RARE_ROTATE:
                StopSound();
                m_Ani.state.SetAnimation(0, "4_rare_rotate", false);
                break;
            case BEEF_MOTION.MEDIUM_WAIT:
                PlaySound();
                m_Ani.state.SetAnimation(0, "5_medium_wait", true);
                break;
            case BEEF_MOTION.MEDIUM_ROTATE:
                StopSound();
                m_Ani.state.SetAnimation(0, "6_medium_rotate", false);
                break;
            case BEEF_MOTION.WELLDONE_WAIT:
                PlaySound();
                m_Ani.state.SetAnimation(0, "7_welldone_wait", true);
                break;
            case BEEF_MOTION.WELLDONE_DANGRY:
                m_Ani.state.SetAnimation(0, "8_welldone_danger", true);
                break;
            case BEEF_MOTION.FAIL:
                StopSound();
                m_Ani.state.SetAnimation(0, "9_fail", true);
                break;
        }
    }
    void PlaySound()
    {
        // A caught beef never starts the sizzle; Moving starts it again on release.
        if (m_bCatch == false)
            m_Sound = Sound.Play(SND.STEAK_BURNING_SND, false);
    }
    void StopSound()
    {
        if (m_Sound != null)
        {
            m_Sound.Stop();
            m_Sound = null;
        }
    }
    public void PauseSound()
    {
        if (m_Sound != null)
            m_Sound.Pause();
    }
    /// <summary>
    /// With no sound held, one is started only in the four wait stages, the same stages where
    /// SetBeefMotion plays it.
    /// </summary>
    public void ResumeSound()
    {
        if (m_Sound != null)
        {
            m_Sound.Resume();
        }
        else
        {
            switch (m_CurMotion)
            {
                case BEEF_MOTION.BLUE_WAIT:
                case BEEF_MOTION.RARE_WAIT:
                case BEEF_MOTION.MEDIUM_WAIT:
                case BEEF_MOTION.WELLDONE_WAIT:
                    PlaySound();
                    break;
            }
        }
    }
    /// <summary>
    /// Runs on every Spine Complete, but only the three rotate stages react, so a looping animation
    /// finishing a loop changes nothing. Example: when BLUE_ROTATE ends, the beef becomes S_3002
    /// and RARE_WAIT begins.
    /// </summary>
    private void EndBeefMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case BEEF_MOTION.BLUE_ROTATE:
                m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_3002));
                SetBeefMotion(BEEF_MOTION.RARE_WAIT);
                break;
            case BEEF_MOTION.RARE_ROTATE:
                m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_3003));
                SetBeefMotion(BEEF_MOTION.MEDIUM_WAIT);
                break;
            case BEEF_MOTION.MEDIUM_ROTATE:
                m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_3004));
                SetBeefMotion(BEEF_MOTION.WELLDONE_WAIT);
                break;
        }
    }
    /// <summary>
    /// A beef is placed only when the slot is empty and Making succeeds after the input is added;
    /// Making also supplies the burn time. On success the scale that Selected enlarged is set back
    /// to 1.
    /// </summary>
    public bool Collision(string name)
    {
        if (m_Beef == null)
        {
            m_MachineInfo.AddStuff(m_InputStuff);
            if (m_MachineInfo.Making(out m_BurnTime) == false)
            {
                return false;
            }
            CreateBeef();
            this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            return true;
        }
        return false;
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        // Only objects whose name contains S_ are considered, and Spine-type stuff is ignored. The
        // name must parse exactly as a StuffItems member, or Enum.Parse throws.
        if ((col.name.Contains("S_") == false))
        {
            return;
        }
        Stuff tmp = col.GetComponent<Stuff>();
        if (tmp.m_Type == STUFF_TYPE.SPINE)
        {
            return;
        }
        if (m_Beef == null)
        {
            m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if (m_MachineInfo.IsAddStuff(m_SelectItem) == true)
            {
                // Reported to the GameManager only when the slot is empty and the machine accepts
                // that item.
                GameManager.GetPtr().TriggerEnter(col.gameObject, this.gameObject);                
            }                       
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.GetPtr().TriggerExit(this.gameObject);
    }
    /// <summary>
    /// Re-runs the enter check every frame unless this slot is already the GameManager's collision
    /// object, so a slot that empties while something hovers over it can still become the target.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.GetPtr().m_CollisionObj == this.gameObject)
            return;
        OnTriggerEnter2D(col);
    }
    /// <summary>
    /// Enlarges the slot to 1.1 only when it is empty; UnSelected and a successful Collision set it
    /// back to 1.
    /// </summary>
    void Selected()
    {
        if (m_Beef == null)
        {
            this.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
        }
    }
    void UnSelected()
    {
        this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }
}
