/*
 * Runs one onion-frying machine as a small state loop driven by Update. InitFriedOnion places the
 * machine and enters WAIT. A click in WAIT that the tutorial allows loads the fixed input stuff
 * and starts PLAY. The per-frame timer then moves PLAY to COMPLETE, and COMPLETE back to WAIT,
 * each after half the machine's operation time. Leaving COMPLETE stops the frying sound, plays the
 * finish sound and puts a bowl of the output on free second-table slots, up to the machine's slot
 * count. The frying sound handle is shared with PauseSound and ResumeSound.
 */
using UnityEngine;
using Spine;

public class FriedOnion : MonoBehaviour {

    private SkeletonAnimation m_Ani;

    private enum FRIEDONINON_MOTION {
        NONE,
        WAIT,
        PLAY,
        COMPLETE,
    }

    /// <summary>
    /// Current state. Only PLAY and COMPLETE advance in CheckFriedOnionTimer, and WAIT waits for a
    /// click.
    /// </summary>
    private FRIEDONINON_MOTION m_CurMotion;
    private float m_Time;
    /// <summary>
    /// Whole seconds for a full cycle, split into two equal integer halves.
    /// </summary>
    private int m_MakeTime;

    private MachineInfo m_MachineInfo;
    private StuffInfo m_InputStuff;
    private Sound m_Sound;

    private GameObject m_GoodsPrefab;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
		// While paused or after game over the timer stands still, so elapsed time resumes where it
		// stopped.
		if (GameManager.GetPtr().m_bPause || GameManager.GetPtr().m_bGameOver) return;
        CheckFriedOnionTimer();
	}

    public void InitFriedOnion(MachineInfo info)
    {
        m_MachineInfo = info;
        // The object name is the machine ID, and ClickFriedOnion passes it to the tutorial check.
        name = "" + info.ID;
        gameObject.transform.position = new Vector3(560f, -550f, -100f);
        m_Time = 0f;
        m_MakeTime = info.OperationTime;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // The skin is picked by operation level, so level 2 uses skin "2".
        m_Ani.skeleton.SetSkin("" + info.OperationLv);

        // Must be set before SetFriedOnionMotion, which builds the animation names from this
        // stuff's image with its underscores removed.
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_3013);

        SetFriedOnionMotion(FRIEDONINON_MOTION.WAIT);

        MyAssetBundle.ChangeShader(gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "S_3014");
    }

    void SetFriedOnionMotion(FRIEDONINON_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        string name = m_InputStuff.Image.Replace("_", string.Empty);
        switch (m_CurMotion)
        {
            case FRIEDONINON_MOTION.WAIT:
                // Entering WAIT resets the machine info, so the next click starts from empty.
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "1_wait_lv" + name, false);
                break;
            case FRIEDONINON_MOTION.PLAY:
                m_Sound = Sound.Play(SND.ONION_FRY_SND, false);
                m_Ani.state.SetAnimation(0, "2_play_lv" + name, true);
                break;
            case FRIEDONINON_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "3_play_lv" + name, true); 
                break;
        }        
    }

    void StopSound()
    {
        if (m_Sound)
        {
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if (m_Sound)
        {
            m_Sound.Pause();
        }
    }

    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
        else
        {
            // With no live sound handle, the frying sound is restarted only during PLAY.
            if (m_CurMotion == FRIEDONINON_MOTION.PLAY)
            {
                m_Sound = Sound.Play(SND.ONION_FRY_SND, false);
            }
        }
    }

    void CheckFriedOnionTimer()
    {
        switch (m_CurMotion)
        {
            case FRIEDONINON_MOTION.PLAY:
                m_Time += Time.deltaTime;
                // m_MakeTime / 2 is integer division: an operation time of 5 gives 2 seconds per
                // phase, 4 seconds in total.
                if (m_Time >= m_MakeTime / 2)
                {
                    // Reset so that COMPLETE counts its own half from zero.
                    m_Time = 0f;
                    SetFriedOnionMotion(FRIEDONINON_MOTION.COMPLETE);
                }
                break;
            case FRIEDONINON_MOTION.COMPLETE:
                m_Time += Time.deltaTime;
                if (m_Time >= m_MakeTime / 2)
                {
                    StopSound();
                    Sound.Play(SND.ONION_MAKE_SND, false);
                    CreateGoods();
                    m_Time = 0f;
                    SetFriedOnionMotion(FRIEDONINON_MOTION.WAIT);
                }
                break;
        }
    }

    public void ClickFriedOnion()
    {
        // Clicks are ignored unless the tutorial allows this object's name.
        if (!TutorialManager.GetPtr().IsButtonDown(name)) return;

        if (m_CurMotion == FRIEDONINON_MOTION.WAIT)
        {
            int
            burntTime = 0;
            // Clicks in PLAY or COMPLETE do nothing, and the burn time that Making reports is
            // discarded here.
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out burntTime);
            SetFriedOnionMotion(FRIEDONINON_MOTION.PLAY);
        }       
    }

    void CreateGoods()
    {
        // One bowl per slot, each made from the first output. A slot is skipped when no
        // second-table index is free, so fewer bowls may appear.
        for (int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            int
            slot = -1;
            slot = ThemeManager.GetPtr().m_GrillShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
            if (slot == -1) continue;
            GameObject
            go = Instantiate(m_GoodsPrefab) as GameObject;
            MyAssetBundle.ChangeShader(go);
            Vector3
            pos = ThemeManager.GetPtr().m_GrillShop.GetTablePos(TABLE_TYPE.SECOND, slot);
            Bowl
            bowl = go.AddComponent<Bowl>();
            bowl.InitBowl(
                m_MachineInfo.Output [0],
                TABLE_TYPE.SECOND,
                slot,
                pos,
                ThemeManager.GetPtr().m_GrillShop.GetTableScale(TABLE_TYPE.SECOND, slot),
                string.Empty);

            // Registers the bowl with the shop object through SendMessage.
            ThemeManager.GetPtr().m_ObjShop.SendMessage("AddBowlList", bowl);
        }
    }
}
