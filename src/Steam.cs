/*
 * Runs one of two steam machines as a Spine state machine driven by drag and drop plus a timer. In
 * WAIT, a stuff collider the machine accepts is handed to GameManager.TriggerEnter. Selected and
 * UnSelected toggle between WAIT and OPERATION_READY, and Collision in OPERATION_READY adds the
 * input and starts the run. START's completion begins the looping play clip, and Update's timer
 * moves it to OPERATION_END, where the product is spawned. END then holds until the product's
 * callback reports "success" and returns the machine to WAIT.
 */
using UnityEngine;
using Spine;

public class Steam : MonoBehaviour 
{
    enum STEAM_MOTION
    {
        NONE,
        WAIT,
        OPERATION_READY,
        OPERATION_START,
        OPERATION_PLAY,
        OPERATION_END,
        END,
    }
    
    private SkeletonAnimation m_Ani;
    private STEAM_MOTION m_CurMotion;
    /// <summary>
    /// World positions indexed by slot; InitSteam's slot must be 0 or 1, or the indexing throws.
    /// </summary>
    private Vector3[] m_SteamPos =
    {
         new Vector3(-362f, -238f, -160f),
         new Vector3(-727f, -238f, -160f),
    };

    private int m_Slot = 0;
    private MachineInfo m_MachineInfo;
    private GameObject m_ProductObj;
    private StuffInfo m_InputStuff;
    private float m_OldTimeScale;
    private GameObject m_GoodsPrefab;
    private Sound m_Sound;
    private GameObject m_FxEffect;

    // 우유 자동스팀
    private float m_Time;
    private int m_MakeTime;


    void Start () 
    {
    }
    
    void Update () 
    {
        // Game pause or game over freezes the steam timer, while Pause and Resume separately
        // freeze the skeleton.
        if (GameManager.GetPtr().m_bPause || GameManager.GetPtr().m_bGameOver)
            return;

        CheckSteamTimer();
    }

    public void Pause()
    {
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;
    }

    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }

    public void InitSteam(MachineInfo info, int slot)
    {
        m_Slot = slot;
        m_MachineInfo = info;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += new AnimationState.CompleteDelegate(EndSteamMotion);

        SetSteamMotion(STEAM_MOTION.WAIT);

        // 우유 자동스팀
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;

        gameObject.name = info.ID.ToString();
        gameObject.transform.position = m_SteamPos[slot];
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_1004);

        MyAssetBundle.ChangeShader(gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), StuffItems.S_1005.ToString());
    }

    private void CheckSteamTimer()
    {
        if (m_CurMotion == STEAM_MOTION.OPERATION_PLAY)
        {
            m_Time += Time.deltaTime;
            // This timer alone ends OPERATION_PLAY: e.g. with OperationTime 4, OPERATION_END
            // begins once 4 seconds of unpaused play have accumulated.
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0.0f;
                SetSteamMotion(STEAM_MOTION.OPERATION_END);
            }
        }
    }

    private void SetSteamMotion(STEAM_MOTION motion)
    {
        // Requests for the current motion are ignored; otherwise SetToSetupPose and SetAnimation
        // would restart the clip already playing.
        if (m_CurMotion == motion)
            return;

        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case STEAM_MOTION.WAIT:
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "1_wait", false);
                break;
            case STEAM_MOTION.OPERATION_READY:
                m_Ani.state.SetAnimation(0, "2_operation_ready", false);
                break;
            case STEAM_MOTION.OPERATION_START:
                m_Sound = Sound.Play(SND.MILKSTEAM_MACHINE_SND);
                m_Ani.state.SetAnimation(0, "3_operation_start", false);
                break;
            case STEAM_MOTION.OPERATION_PLAY:
                CreateFxEffect();
                // Looping, so the clip lasts as long as the timer allows; each loop still raises
                // Complete.
                m_Ani.state.SetAnimation(0, "4_operation_play", true);
                break;
            case STEAM_MOTION.OPERATION_END:
                // The product appears as soon as OPERATION_END begins, not when its clip
                // completes, and the sound stops at the same moment.
                DeleteFxEffect();
                CreateProduct();
                StopSound();
                m_Ani.state.SetAnimation(0, "5_operation_end", false);
                break;
            case STEAM_MOTION.END:
                m_Ani.state.SetAnimation(0, "6_end", false);
                break;
        }
    }

    private void EndSteamMotion(AnimationState state, int trackIndex, int loopcnt)
    {
        // Only START and OPERATION_END chain onward. PLAY completions are ignored because the
        // timer ends PLAY, and WAIT, READY and END wait for input or the product callback.
        switch (m_CurMotion)
        {
            case STEAM_MOTION.OPERATION_START:
                SetSteamMotion(STEAM_MOTION.OPERATION_PLAY);
                break;
            case STEAM_MOTION.OPERATION_END:
                SetSteamMotion(STEAM_MOTION.END);
                break;
            case STEAM_MOTION.OPERATION_PLAY:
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
            // A missing sound is restarted only in OPERATION_START.
            if (m_CurMotion == STEAM_MOTION.OPERATION_START)
                m_Sound = Sound.Play(SND.MILKSTEAM_MACHINE_SND);
        }
    }

    /// <summary>
    /// In OPERATION_READY it commits the input, starts the run and returns true; in any other
    /// motion it does nothing and returns false.
    /// </summary>
    public bool Collision(string name)
    {
        if (m_CurMotion == STEAM_MOTION.OPERATION_READY)
        {
            int ret;

            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out ret);

            SetSteamMotion(STEAM_MOTION.OPERATION_START);

            return true;
        }
        
        return false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Only colliders whose name contains "S_" are considered. Enum.Parse then needs the full
        // object name to be a StuffItems member name, or it throws.
        if (!col.name.Contains("S_"))
            return;

        if (m_CurMotion == STEAM_MOTION.WAIT)
        {
            StuffItems item = (StuffItems) System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if (m_MachineInfo.IsAddStuff(item))
            {
                GameManager.GetPtr().TriggerEnter(col.gameObject, this.gameObject);
            }
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        // While this machine is GameManager's selected object, a leaving collider does not clear
        // the trigger.
        if (GameManager.GetPtr().m_SelectObj == this.gameObject)
            return;

        GameManager.GetPtr().TriggerExit(this.gameObject);
    }

    void Selected()
    {
        // Selection arms the machine only from WAIT; UnSelected reverts only if no Collision has
        // started a run since.
        if (m_CurMotion == STEAM_MOTION.WAIT)
        {
            SetSteamMotion(STEAM_MOTION.OPERATION_READY);
        }
    }
    
    void UnSelected()
    {
        if (m_CurMotion == STEAM_MOTION.OPERATION_READY)
        {
            SetSteamMotion(STEAM_MOTION.WAIT);
        }
    }

    private void CreateProduct()
    {
        StuffInfo outputstuff = m_MachineInfo.Output[0];
        string path = outputstuff.ID.ToString();
        
        m_ProductObj = GameObject.Instantiate(m_GoodsPrefab) as GameObject;
        MyAssetBundle.ChangeShader(m_ProductObj);
        m_ProductObj.transform.parent = this.gameObject.transform;

        CallBack callback = m_ProductObj.AddComponent<CallBack>();
        callback.SetCallBack(DeleteProduct);

        Stuff stuff = m_ProductObj.AddComponent<Stuff>();
        // The product sits at the machine's local origin with z -1.
        stuff.InitStuff(outputstuff, new Vector3(0f, 0f, -1f), "on", "off");
    }

    void DeleteProduct(string str)
    {
        if (str.Equals("success"))
        {          
            SetSteamMotion(STEAM_MOTION.WAIT);
        }
    }

    void CreateFxEffect()
    {
        m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/Milk_Steam")) as GameObject;
        m_FxEffect.transform.parent = this.gameObject.transform;

        // Slot 0 places the effect at x 50 and slot 1 at x -50, mirroring the two machines; z is
        // the machine's local z minus one.
        if (m_Slot == 0)
        {
            m_FxEffect.transform.localPosition = 
                new Vector3(50f, 80f, this.gameObject.transform.localPosition.z-1.0f);
        }
        else
        {
            m_FxEffect.transform.localPosition = 
                new Vector3(-50f, 80f, this.gameObject.transform.localPosition.z-1.0f);
        }
    }

    void DeleteFxEffect()
    {
        Destroy(m_FxEffect);
    }
}
