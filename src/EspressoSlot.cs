/*
 * Runs one espresso slot as a chain of Spine animations. MakeEspresso starts a run from WAIT, and
 * the skeleton's Complete event, hooked by InitEspressoSlot, moves m_CurMotion through
 * OPERATION_START, OPERATION_PLAY and OPERATION_END to END. After OPERATION_END the steam effect
 * is removed and a child product is spawned. That product's callback returns the slot to WAIT on
 * "success". InitEspressoSlot must run first, since Pause, MakeEspresso and the motion changes use
 * the m_Ani and m_MachineInfo it sets.
 */
using UnityEngine;
using Spine;

public class EspressoSlot : MonoBehaviour 
{
    enum ESPRESSO_MOTION
    {
        NONE,
        WAIT,
        OPERATION_START,
        OPERATION_PLAY,
        OPERATION_END,
        END,
    }

    private SkeletonAnimation m_Ani;
    private ESPRESSO_MOTION m_CurMotion;
    public GameObject m_ProductObj = null;
    private MachineInfo m_MachineInfo;
    private StuffInfo m_InputStuff;
    /// <summary>
    /// Holds OperationTime divided by the play clip's length; its reciprocal becomes the skeleton
    /// speed during OPERATION_PLAY.
    /// </summary>
    private float m_TimeScale;
    private float m_OldTimeScale;
    private GameObject m_GoodsPrefab;
    private Sound m_Sound;
    private GameObject m_FxEffect;

	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Saves the current speed before zeroing it, so Resume restores whichever rate the running
    /// motion had (2 for start and end, the derived rate for play).
    /// </summary>
    public void Pause()
    {
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;
    }

    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }
    public void InitEspressoSlot(MachineInfo info, int id)
    {
        m_MachineInfo = info;
        m_CurMotion = ESPRESSO_MOTION.NONE;
        
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += new AnimationState.CompleteDelegate(EndEspressoMotion);

        Spine.Animation anim = m_Ani.Skeleton.Data.FindAnimation("2_operation_play");
        // Worked example: a 2-second play clip with OperationTime 6 gives m_TimeScale 3, so
        // OPERATION_PLAY runs at 1/3 speed and lasts exactly 6 seconds.
        m_TimeScale = info.OperationTime / anim.duration;

        SetEspressoMotion(ESPRESSO_MOTION.WAIT);
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_1001);

        MyAssetBundle.ChangeShader(gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), StuffItems.S_1002.ToString());
    }
    
    public void MakeEspresso()
    {
        // Unity's null comparison treats a destroyed object as null, so a new run is blocked only
        // while the previous product object still exists.
        if (m_ProductObj != null)
            return;

        if (m_CurMotion == ESPRESSO_MOTION.WAIT)
        {
            int ret;

            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out ret);

            SetEspressoMotion(ESPRESSO_MOTION.OPERATION_START);
        }
    }

    private void SetEspressoMotion(ESPRESSO_MOTION motion)
    {
        // Requests for the current motion are ignored, so a repeated call never restarts a clip;
        // SetToSetupPose then clears bone poses left by the previous clip.
        if (m_CurMotion == motion)
            return;
        
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case ESPRESSO_MOTION.WAIT:
                m_MachineInfo.Clear();
                m_Ani.timeScale = 1.0f;
                m_Ani.state.SetAnimation(0, "0_wait", false);
                break;
            // END sets no timeScale and keeps the 2.0 from OPERATION_END. Its completion has no
            // handler, so the slot stays in END until DeleteProduct sees "success".
            case ESPRESSO_MOTION.END:
                m_Ani.state.SetAnimation(0, "4_end", false);
                break;
            case ESPRESSO_MOTION.OPERATION_START:
                m_Sound = Sound.Play(SND.ESPRESO_MACHINE_SND);
                m_Ani.timeScale = 2.0f;
                m_Ani.state.SetAnimation(0, "1_operation_start", false);
                break;
            case ESPRESSO_MOTION.OPERATION_PLAY:
                CreateFxEffect();
                m_Ani.timeScale = 1.0f / m_TimeScale;
                m_Ani.state.SetAnimation(0, "2_operation_play", false);
                break;
            case ESPRESSO_MOTION.OPERATION_END:
                StopSound();
                m_Ani.timeScale = 2.0f;
                m_Ani.state.SetAnimation(0, "3_operation_end", false);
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
            // A missing sound is restarted only while OPERATION_START is playing.
            if (m_CurMotion == ESPRESSO_MOTION.OPERATION_START)
                m_Sound = Sound.Play(SND.ESPRESO_MACHINE_SND);
        }
    }

    private void EndEspressoMotion(AnimationState state, int trackIndex, int loopcnt)
    {
        // Only the three operation motions chain onward; completions of WAIT and END are ignored,
        // which keeps the slot idle.
        switch (m_CurMotion)
        {
            case ESPRESSO_MOTION.OPERATION_START:
                SetEspressoMotion(ESPRESSO_MOTION.OPERATION_PLAY);
                break;
            case ESPRESSO_MOTION.OPERATION_PLAY:
                SetEspressoMotion(ESPRESSO_MOTION.OPERATION_END);
                break;
            case ESPRESSO_MOTION.OPERATION_END:
                DeleteFxEffect();
                CreateProduct();
                SetEspressoMotion(ESPRESSO_MOTION.END);
                break;
        }
    }

    private void CreateProduct()
    {
        // Requires m_MachineInfo.Output to hold at least one entry; only the first is used.
        StuffInfo outputstuff = m_MachineInfo.Output[0];

        m_ProductObj = GameObject.Instantiate(m_GoodsPrefab) as GameObject;
        MyAssetBundle.ChangeShader(m_ProductObj);
        m_ProductObj.transform.parent = this.gameObject.transform;

        CallBack callback = m_ProductObj.AddComponent<CallBack>();
        callback.SetCallBack(DeleteProduct);

        Stuff stuff = m_ProductObj.AddComponent<Stuff>();
        stuff.InitStuff(outputstuff, new Vector3(0.35f, -107f, -1f), "on", "off");
   }

    void DeleteProduct(string str)
    {
        if (str.Equals("success"))
        {        
            SetEspressoMotion(ESPRESSO_MOTION.WAIT);
        }
    }

    void CreateFxEffect()
    {
        m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/CoffeeSlot_Steam")) as GameObject;
        m_FxEffect.transform.parent = this.gameObject.transform;
        // The effect's local z is the slot's own local z minus one; e.g. a slot at local z -150
        // puts the effect at -151.
        m_FxEffect.transform.localPosition = 
            new Vector3(0f, -80f, this.gameObject.transform.localPosition.z-1.0f);
    }

    void DeleteFxEffect()
    {
        Destroy(m_FxEffect);
    }
}
