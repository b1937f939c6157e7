/*
 * Runs the mixer as a Spine animation loop. ClickMixerMachine starts a run from WAIT, START's
 * completion enters PLAY, and PLAY restarts itself on each completion until the per-frame timer
 * sets m_bMakeDone. The next completion plays END, and END's completion spawns bowls on free
 * SECOND tables and returns to WAIT. m_CurMotion, m_bMakeDone and m_Time are shared between the
 * animation callbacks and Update's timer.
 */
using UnityEngine;
using Spine;

public class Mixer : MonoBehaviour 
{
    enum MIXER_MOTION
    {
        NONE,
        WAIT,
        START,
        PLAY,
        END,
    }

    private SkeletonAnimation m_Ani;
    private MIXER_MOTION m_CurMotion = MIXER_MOTION.NONE;
    private int m_MakeTime = 0;
    private float m_Time = 0.0f;
    private bool m_bMakeDone = false;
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
        // While the game is paused or over, the timer stops accumulating, so a run's length counts
        // only active play time.
        if (GameManager.GetPtr().m_bPause || GameManager.GetPtr().m_bGameOver)
            return;

        CheckMixerTimer();
	}

    public void InitMixer(MachineInfo info)
    {
        m_MachineInfo = info;
        
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += new AnimationState.CompleteDelegate(EndMixerMotion);

        SetMixerMotion(MIXER_MOTION.WAIT);

        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;

        // The object name becomes the machine ID, which ClickMixerMachine passes to the tutorial
        // check.
        gameObject.name = info.ID.ToString();
        gameObject.transform.position = new Vector3(392f, -163f, -150f);

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_1017);

        MyAssetBundle.ChangeShader(gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), StuffItems.S_1018.ToString());
    }

    private void SetMixerMotion(MIXER_MOTION motion)
    {
        // With no check for the current motion, setting PLAY while in PLAY restarts the clip,
        // which is how EndMixerMotion loops PLAY.
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case MIXER_MOTION.WAIT:
                m_MachineInfo.Clear();
                m_bMakeDone = false;
                m_Ani.state.SetAnimation(0, "wait", false);
                break;
            case MIXER_MOTION.START:
                // The start clip depends on the input's level; e.g. Lv 2 selects
                // "1_lv2_operation_start".
                m_Ani.state.SetAnimation(0, "1_lv"+m_InputStuff.Lv+"_operation_start", false);
                break;
            case MIXER_MOTION.PLAY:
                // The sound starts once per run even though PLAY is re-entered on every loop.
                if (m_Sound == null)
                {
                    m_Sound = Sound.Play(SND.MIXER_MACHINE_SND);
                }
                m_Ani.timeScale = 5.0f;
                m_Ani.state.SetAnimation(0, "2_operation_play", false);
                break;
            case MIXER_MOTION.END:
                StopSound();
                m_Ani.timeScale = 1.0f;
                m_Ani.state.SetAnimation(0, "3_operation_end", false);
                break;
        }
    }

    private void EndMixerMotion(AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case MIXER_MOTION.START:
                SetMixerMotion(MIXER_MOTION.PLAY);
                break;
            case MIXER_MOTION.PLAY:
                // The run therefore ends at the first PLAY completion after m_MakeTime has passed,
                // not at the exact moment the timer expires.
                if (m_bMakeDone)
                {
                    SetMixerMotion(MIXER_MOTION.END);
                }
                else
                {
                    SetMixerMotion(MIXER_MOTION.PLAY);
                }
                break;
            case MIXER_MOTION.END:
                // Goods are created before switching to WAIT, which calls m_MachineInfo.Clear.
                CreateGoods();
                SetMixerMotion(MIXER_MOTION.WAIT);
                break;
        }
    }
    
    private void StopSound()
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
            m_Sound.Pause();
    }

    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
        else
        {
            if (m_CurMotion == MIXER_MOTION.PLAY)
                m_Sound = Sound.Play(SND.MIXER_MACHINE_SND);
        }
    }
    
    private void CheckMixerTimer()
    {
        if (m_CurMotion == MIXER_MOTION.PLAY)
        {
            // Worked example: with m_MakeTime 3, about 180 frames at 60 fps pass before
            // m_bMakeDone is set; m_Time is zeroed for the next run.
            m_Time += Time.deltaTime;
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0.0f;
                m_bMakeDone = true;
            }
        }
    }

    public void ClickMixerMachine()
    {
        if (!TutorialManager.GetPtr().IsButtonDown(gameObject.name))
            return;

        if (m_CurMotion == MIXER_MOTION.WAIT)
        {
            int ret;
           
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out ret);
            
            SetMixerMotion(MIXER_MOTION.START);
        }
    }

    private void CreateGoods()
    {
        // At most one bowl per slot. When no SECOND table is empty (index -1), that slot's bowl is
        // skipped, so fewer bowls than SlotCount may appear.
        for (int i = 0; i < m_MachineInfo.SlotCount; ++i)
        {
            int index = -1;

            index = ThemeManager.GetPtr().m_CoffeeShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
            if (index == -1)
                continue;

            GameObject obj = GameObject.Instantiate(m_GoodsPrefab) as GameObject;
            MyAssetBundle.ChangeShader(obj);

            Vector3 pos = ThemeManager.GetPtr().m_CoffeeShop.GetTablePos(TABLE_TYPE.SECOND, index);

            Bowl bowl = obj.AddComponent<Bowl>();
            bowl.InitBowl(m_MachineInfo.Output[0], 
                TABLE_TYPE.SECOND, index, pos, new Vector3(1f, 1f, 1f),
                "_off");

            // Bowls are not parented to the mixer; they sit at the table position and are
            // registered with the shop object through SendMessage.
            ThemeManager.GetPtr().m_ObjShop.SendMessage("AddBowlList", bowl);
        }
    }
}
