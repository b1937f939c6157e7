/*
 * Runs a green tea machine that produces on its own. Entering WAIT loads the input and runs
 * Making, and after m_MakeTime seconds the timer moves to START. From there, clip completions
 * chain START, PLAY and END. At END a bowl is placed on a free FOURTH table and the machine enters
 * COMPLETE, where it stays until that bowl's CallBack reports "success", which returns it to WAIT.
 * The steam effect follows the state: one kind while waiting, another while pouring, removed when
 * brewing starts and shortly after completion. InitGreenTea must run first because every step uses
 * m_Ani and m_MachineInfo.
 */
using UnityEngine;

/// <summary>
/// 녹차 - greentea 스크립트
/// </summary>
public class GreenTea : MonoBehaviour
{
    // MotionList
    enum GREENTEA_MOTION
    {
        NONE,
        WAIT,
        START,
        PLAY,
        END,
        COMPLETE
    }

    ///스켈레톤 애니
    private SkeletonAnimation m_Ani;
    ///현재 모션
    GREENTEA_MOTION m_CurMotion = GREENTEA_MOTION.NONE;
    ///기계 정보
    private MachineInfo m_MachineInfo;
    ///재료 정보
    private StuffInfo m_InputStuff;
    ///경과 시간
    private float m_Time = 0;

    ///만드는 시간 계산
    private int m_MakeTime = 0;
    ///완성그릇
    private GameObject m_CompleteGoods = null;
    ///그릇 프리팹
    private GameObject m_GoodsPrefab = null;

    ///연기 이펙트
    private GameObject m_FxEffect;

    // Use this for initialization
    void Start()
    {
         
    }

    // Update is called once per frame
    void Update ()
    {
        // Pause and game over stop the WAIT timer, but not the Spine clips; Pause and Resume
        // handle those through timeScale.
        if (GameManager.GetPtr().m_bPause == true || GameManager.GetPtr().m_bGameOver == true)
			return;

        CheckGreenTeaTimer();
	}

    ///일시정지
    public void Pause()
    {
        // A timeScale of 0 freezes the Spine clips, so no completion events fire and the state
        // chain halts until Resume.
        m_Ani.timeScale = 0f;
    }

    ///일시정지 해제
    public void Resume()
    {
        m_Ani.timeScale = 1f;
    }

	///녹차 초기화
	public void InitGreenTea (MachineInfo info)
	{
        //스페셜 정보
        StuffInfo special = GameManager.GetPtr().m_Info.GetInfo(StuffItems.S_4025);

        // 머신 정보
        m_MachineInfo = info;

        // 오브젝트 정보
        gameObject.name = info.ID.ToString();
        gameObject.transform.position = new Vector3(635f, -378f, -150f);

        //재료 정보
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_4025);

		// Spine
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(special.Lv.ToString());
        // Every clip end calls EndGreenTeaMotion, which advances the state from m_CurMotion.
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndGreenTeaMotion);

        //초기화
        m_Time = 0;
        // Whole seconds spent in WAIT before brewing starts.
        m_MakeTime = info.OperationTime;

        //동작
        SetGreenTeaMotion(GREENTEA_MOTION.WAIT);

        //쉐이더 변경
        MyAssetBundle.ChangeShader(gameObject);
        
        //완성그릇
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "S_4026");
    }

    ///녹차 동작 설정
    void SetGreenTeaMotion(GREENTEA_MOTION motion)
    {

        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;
        int operationLv = m_MachineInfo.OperationLv;


        switch (m_CurMotion)
        {

            case GREENTEA_MOTION.WAIT:
                {
                    // Clears the machine, then loads the input and runs Making right away, so
                    // Output[0] is ready for the bowl made at END.
                    m_MachineInfo.Clear();
                    
                    // 자동생산
                    int burnTime = 0;
                    m_MachineInfo.AddStuff(m_InputStuff);
                    m_MachineInfo.Making(out burnTime);

                    // 파라미터 추가
                    m_Ani.state.SetAnimation(0, "1_wait_lv" + operationLv , true);
                    CreateFxEffect(m_CurMotion);
                }
                break;
            case GREENTEA_MOTION.START:
                // Removes the waiting steam before the start clip plays.
                DeleteFxEffect();
                m_Ani.state.SetAnimation(0, "2_start_lv" + operationLv, false);
                break;

			case GREENTEA_MOTION.PLAY:
				{

                    // 사운드
                    Sound.Play(SND.GREEN_TEA_SND, false);
                    // The pouring steam appears 0.05 s after the sound and play clip start.
                    Invoke("PourTea", 0.05f);

                    // 파라미터 추가
					m_Ani.state.SetAnimation(0, "3_play_lv" + operationLv , false);
                }
                break;
			case GREENTEA_MOTION.END:
				{
                    // 파라미터 추가
					m_Ani.state.SetAnimation(0, "4_end_lv" + operationLv , false);
                }
				break;
            case GREENTEA_MOTION.COMPLETE:
                {
                    // The pour steam is removed 0.2 s after entering COMPLETE.
                    Invoke("DeleteFxEffect", 0.2f);
                    m_Ani.state.SetAnimation(0, "5_endwait_lv" + operationLv, false);
                }
                break;
        }
    }

    /// <summary>
    /// A parameterless wrapper so Invoke can call CreateFxEffect with the PLAY effect.
    /// </summary>
    void PourTea()
    {
        CreateFxEffect(GREENTEA_MOTION.PLAY);
    }

    ///녹차 동작 끝
    void EndGreenTeaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // WAIT and COMPLETE clip ends cause no change; COMPLETE waits for DeleteGoods.
        switch (m_CurMotion)
        {

            case GREENTEA_MOTION.START:
                SetGreenTeaMotion(GREENTEA_MOTION.PLAY);
                break;
            case GREENTEA_MOTION.PLAY:
				SetGreenTeaMotion(GREENTEA_MOTION.END);
                break;

            case GREENTEA_MOTION.END:
                {
                    // The bowl is made before COMPLETE is set, so its CallBack is in place while
                    // the machine waits.
                    CreateGoods(m_MachineInfo.Output[0]);
					SetGreenTeaMotion(GREENTEA_MOTION.COMPLETE);
                }
                break;
        }
    }

    ///녹차 시간 체크
    void CheckGreenTeaTimer()
    {
        // Only WAIT is timed; the later states move on through clip ends and the bowl callback.
        if (m_CurMotion == GREENTEA_MOTION.WAIT)
        {
            m_Time += Time.deltaTime;
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0;
                SetGreenTeaMotion(GREENTEA_MOTION.START);
            }
        }
    }

    ///녹차그릇 생성
    void CreateGoods(StuffInfo stuff)
    {
        int empty = -1;
        empty = ThemeManager.GetPtr().m_SushiShop.GetEmptyTableIndex(TABLE_TYPE.FOURTH);
        // With no free FOURTH table, nothing is created and no callback is attached.
        if (empty == -1)
            return;

        m_CompleteGoods = (GameObject)GameObject.Instantiate(m_GoodsPrefab);
        MyAssetBundle.ChangeShader(m_CompleteGoods);

        // 테이블 속성
        Vector3 pos = ThemeManager.GetPtr().m_SushiShop.GetTablePos(TABLE_TYPE.FOURTH, empty);

        // 초밥그릇 정보 초기화
        Bowl B = m_CompleteGoods.AddComponent<Bowl>();
        B.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.FOURTH, empty, pos, ThemeManager.GetPtr().m_SushiShop.GetTableScale(TABLE_TYPE.FOURTH, empty), string.Empty);

        // 뷰에 전달
        ThemeManager.GetPtr().m_ObjShop.SendMessage("AddBowlList", B);

        //클릭 기능
        CallBack m_CallBack = m_CompleteGoods.AddComponent<CallBack>();
        // The bowl's CallBack result is what brings the machine back to WAIT, in DeleteGoods.
        m_CallBack.SetCallBack(DeleteGoods);

    }

    ///녹차그릇 삭제
    void DeleteGoods(string str)
    {
        // Other results leave the machine in COMPLETE.
        if (str.Equals("success") == true)
        {
            SetGreenTeaMotion(GREENTEA_MOTION.WAIT);
        }
    }

    ///연기 생성
    void CreateFxEffect(GREENTEA_MOTION motion)
    {
        // Removes any current steam before adding another, so at most one effect exists at a time.
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }

        if (motion == GREENTEA_MOTION.WAIT)
        {
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            // The steam is set one unit below the machine's local z and offset to the spout for
            // that state.
            m_FxEffect.transform.localPosition = new Vector3(-105f, 232f, gameObject.transform.localPosition.z - 1);
        }
        else
        {
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam2")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            m_FxEffect.transform.localPosition = new Vector3(43f, 87f, gameObject.transform.localPosition.z - 1);
        }
    }

    ///연기삭제
    void DeleteFxEffect()
    {
        // Destroys the effect but keeps the field. Later checks still test false, because Unity
        // treats destroyed objects as false.
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }
    }
}
