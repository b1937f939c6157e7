/*
 * Runs one wine machine in one of three slots as a repeating Spine cycle of start, make, end and
 * complete, where each non-looping stage advances from the Complete handler. The make animation is
 * slowed or sped up so it lasts the machine's OperationTime. The end stage spawns an S_3012 bowl
 * built from the first machine output, and the machine loops in complete until that bowl reports
 * success, when the cycle restarts. Pause and Resume freeze the cycle through the skeleton's time
 * scale.
 */
using UnityEngine;
using Spine;

public class GrillWine : MonoBehaviour {


    private int m_SlotID = 0;

    enum GRILLWINE_MOTION
    {
        NONE = 0,
        START = 1,
        MAKE,
        END,
        COMPLETE
    }
    /// <summary>
    /// Indexed by slot, so the slot passed to InitGrillWine must be 0, 1 or 2.
    /// </summary>
    Vector3[] m_WinePos = new Vector3[]
    { new Vector3(-580f,-340f,-160f),
      new Vector3(-675f,-340f,-150f),
      new Vector3(-770f,-340f,-140f)
    };
    SkeletonAnimation m_Ani = null;
    GRILLWINE_MOTION m_CurMotion = GRILLWINE_MOTION.NONE;
    /// <summary>
    /// OperationTime divided by the make animation's own length. Example: a 2 second animation with
    /// an OperationTime of 10 gives 5, so the make stage plays at 1/5 speed and lasts 10 seconds.
    /// </summary>
    float m_TimeScale = 0f;
    MachineInfo m_MachineInfo;
    StuffInfo m_InputStuff;


    float m_OldTimeScale;
    GameObject m_GoodsPrefab = null;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void Pause()
    {
        // The current speed is saved before it is zeroed, so Resume restores whichever stage speed
        // was active.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0f;
    }
    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }
    public void InitGrillWine(MachineInfo info, int slot)
    {
        m_MachineInfo = info;
        m_SlotID = slot;
        
        this.gameObject.name = info.ID.ToString();
        this.gameObject.transform.position = m_WinePos[m_SlotID];
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_3011);

        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndGrillWineMotion;
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());

        // Animation names end in the input image with underscores removed; an image of 1_0 gives
        // 2_play_lv10. That animation must exist, or FindAnimation returns null and reading its
        // duration throws.
        string ret = m_InputStuff.Image.Replace("_", string.Empty);
        Spine.Animation duration = m_Ani.Skeleton.Data.FindAnimation("2_play_lv" + ret);
        m_TimeScale = (float)info.OperationTime / duration.duration;
        SetGrillWineMotion(GRILLWINE_MOTION.START);
        MyAssetBundle.ChangeShader(this.gameObject);

        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "S_3012");
    }
    void SetGrillWineMotion(GRILLWINE_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        string ret = m_InputStuff.Image.Replace("_",string.Empty);
        switch (m_CurMotion)
        {
            case GRILLWINE_MOTION.START:
                // Each start clears the machine info and feeds it the S_3011 input, so Making
                // refreshes the output that CreateGoods reads later. The burn time it reports is
                // not used.
                m_MachineInfo.Clear();
                int burn = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out burn);
                m_Ani.timeScale = 1f;
                m_Ani.state.SetAnimation(0, "1_start_lv" + ret, false);
                break;
            case GRILLWINE_MOTION.MAKE:
                m_Sound = Sound.Play(SND.GRILL_WINE_SND, false);
                m_Ani.timeScale = 1f/m_TimeScale;
                m_Ani.state.SetAnimation(0, "2_play_lv" + ret, false);
                break;
            case GRILLWINE_MOTION.END:
                m_Ani.timeScale = 1f;
                m_Ani.state.SetAnimation(0, "3_end_lv" + ret, false);
                break;
            case GRILLWINE_MOTION.COMPLETE:
                {
                    StopSound();
                    m_Ani.timeScale = 1f;
                    m_Ani.state.SetAnimation(0, "4_complete_lv" + ret, true);
                }
                break;
        }
    }
    Sound m_Sound = null;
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
    public void ResumeSound()
    {
        if (m_Sound != null)
        {
            m_Sound.Resume();
        }
        else
        {
            if (m_CurMotion == GRILLWINE_MOTION.MAKE)
                m_Sound = Sound.Play(SND.GRILL_WINE_SND, false);
        }
    }
    private void EndGrillWineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case GRILLWINE_MOTION.START:
                SetGrillWineMotion(GRILLWINE_MOTION.MAKE);
                break;
            case GRILLWINE_MOTION.MAKE:
                SetGrillWineMotion(GRILLWINE_MOTION.END);
                break;
            case GRILLWINE_MOTION.END:
                // The bowl is built from the first output before complete begins, so Making must
                // have produced at least one output.
                CreateGoods(m_MachineInfo.Output[0]);
                SetGrillWineMotion(GRILLWINE_MOTION.COMPLETE);
                break;
        }
    }
    void CreateGoods(StuffInfo stuff)
    {
        GameObject goods = GameObject.Instantiate(m_GoodsPrefab) as GameObject;
        MyAssetBundle.ChangeShader(goods);
        goods.transform.parent = this.gameObject.transform;
        // The bowl sits at a fixed offset on the machine and is handed to the shop object's
        // AddBowlList. Its CallBack restarts the cycle only on success; any other result leaves
        // the machine in complete.
        goods.transform.localPosition = new Vector3(-12.85748f,82.06146f, -1f);
        Bowl bowl = goods.AddComponent<Bowl>();        
        bowl.InitBowl(stuff, TABLE_TYPE.NONE, 0, goods.transform.position, new Vector3(1f, 1f, 1f), string.Empty);
        ThemeManager.GetPtr().m_ObjShop.SendMessage("AddBowlList", bowl);
        CallBack callback = goods.AddComponent<CallBack>();
        callback.SetCallBack(DeleteGoods);
    }
    void DeleteGoods(string str)
    {
        if (str.Equals("success"))
        {
            SetGrillWineMotion(GRILLWINE_MOTION.START);
        }
    }
}
