/*
 * Runs a shrimp fryer driven only by timers and clicks, with no clip-completion handler. A click
 * in WAIT loads the input, takes the burn time and starts PLAY. After m_MakeTime seconds it
 * switches to DANAGER: a click there serves Output[0], and if m_BurnTime seconds pass first the
 * Waste result is served instead, unless a held item in the use list pauses that countdown. Both
 * outcomes go through CreateGoods, which places bowls on free SECOND tables, stops the frying
 * sound and returns to WAIT. The frying sound is kept in m_Sound so PauseSound and ResumeSound can
 * act on it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 새우튀김 - friedshrimp 스크립트
/// </summary>
public class FriedShrimp : MonoBehaviour {

    // MotionList
    enum FRIEDSHRIMP_MOTION
    {
        NONE,
        WAIT,
        PLAY,
        DANAGER,
        COMPLETE
    }

    ///스켈레톤 애니
    private SkeletonAnimation m_Ani;
    ///현재 모션
    FRIEDSHRIMP_MOTION m_CurMotion = FRIEDSHRIMP_MOTION.NONE;
    /// <summary>
    /// Seconds in the current timed state. It is reset to 0 when PLAY turns into DANAGER, so the
    /// burn countdown starts from zero.
    /// </summary>
    private float m_Time = 0;

    ///만드는시간
    private int m_MakeTime = 0;
    ///태우는시간
    private int m_BurnTime = 0;

    ///그릇 정보
    private MachineInfo m_MachineInfo;
    ///재료 정보
    private StuffInfo m_InputStuff = null;

    ///새우튀김그릇 참조
    private Dictionary<string, GameObject> m_GoodsPrefabsDic = new Dictionary<string, GameObject>();
    ///캡쳐한 새우튀김그릇
    private GameObject m_CompleteGoods = null;
    ///사운드 캐쉬
    private Sound m_Sound;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Pause and game over freeze both the frying and the burning countdowns.
        if (GameManager.GetPtr().m_bPause == true || GameManager.GetPtr().m_bGameOver == true)
            return;
        
        CheckFriedShrimpTimer();
    }

    ///새우튀김 초기화
    public void InitFriedShrimp(MachineInfo info)
    {
        //스페셜 정보
        StuffInfo special = GameManager.GetPtr().m_Info.GetInfo(StuffItems.S_4014);

        // 머신 정보
        m_MachineInfo = info;

        // 오브젝트 정보
        gameObject.name = info.ID.ToString();
        gameObject.transform.position = new Vector3(453f, -469f, -100f);

        //정보 초기화
        m_Time = 0;
        m_MakeTime = info.OperationTime;

        // Spine
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // The skin comes from the S_4014 item's level, not the machine's operation level, which
        // picks the animation names instead.
        m_Ani.skeleton.SetSkin(special.Lv.ToString());

        //리소스 로드
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_4014);

        //동작
        SetFriedShrimpMotion(FRIEDSHRIMP_MOTION.WAIT);

        //쉐이더 변경
        MyAssetBundle.ChangeShader(gameObject);

        //참조 로드
        LoadGoodsPrefabs();
    }

    ///참조 로드
    void LoadGoodsPrefabs()
    {
        // Prefabs are keyed by ID text. CreateGoods looks up info.ID.ToString(), so the Output and
        // Waste IDs must be among these keys.
        string[] friedshrimp = new string[] { "S_4015", "S_4016" };
        for (int i = 0; i < friedshrimp.Length; i++)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), friedshrimp[i]);
            m_GoodsPrefabsDic.Add(friedshrimp[i], obj);
        }
    }

    ///새우튀김 동작 설정
    void SetFriedShrimpMotion(FRIEDSHRIMP_MOTION motion)
    {

        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;
        // Clip names end with the level. For example, level 3 in PLAY plays "2_play_lv3".
        int operationLv = m_MachineInfo.OperationLv;

        switch (m_CurMotion)
        {
            case FRIEDSHRIMP_MOTION.WAIT:
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "1_wait_lv" + operationLv, false);
                break;

            // COMPLETE reuses the wait clip.
            case FRIEDSHRIMP_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "1_wait_lv" + operationLv, false);
                break;

            case FRIEDSHRIMP_MOTION.PLAY:
                {
                    // Only the frying sound is kept, so StopSound, PauseSound and ResumeSound
                    // affect it and not the danger or burning sounds.
                    m_Sound = Sound.Play(SND.SHRIMP_FRY_SND, false);
                    m_Ani.state.SetAnimation(0, "2_play_lv" + operationLv, true);
                }
                break;

            case FRIEDSHRIMP_MOTION.DANAGER:
                {
                    Sound.Play(SND.SUSHI_FRY_SND, false);
                    m_Ani.state.SetAnimation(0, "3_danger_lv" + operationLv, true);
                }
                break;


        }

    }

    ///사운드 스탑
    void StopSound()
    {
        // A Unity object reference tests false once it is null or destroyed.
        if (m_Sound)
        {
            m_Sound.Stop();
            m_Sound = null;
        }
        
    }
    ///일시정지 처리 - 사운드
    public void PauseSound()
    {
        if (m_Sound)
        {
            m_Sound.Pause();
        }
    }
    ///일시정지 처리 - 사운드
    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
        else
        {
            // If the handle is gone but frying is still in progress, ResumeSound starts a new
            // frying sound instead of resuming.
            if (m_CurMotion == FRIEDSHRIMP_MOTION.PLAY)
            {
                m_Sound = Sound.Play(SND.SHRIMP_FRY_SND, false);
            }
        }
    }

    ///새우튀김 시간 체크
    void CheckFriedShrimpTimer()
    {
        switch (m_CurMotion)
        {
            case FRIEDSHRIMP_MOTION.PLAY:
                m_Time += Time.deltaTime;
                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0;
                    SetFriedShrimpMotion(FRIEDSHRIMP_MOTION.DANAGER);
                }
                break;

            case FRIEDSHRIMP_MOTION.DANAGER:
                //if fried delay 아이템 발동 체크
                if (GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.IT_0004) == false && 
                    GameExtern.GetPtr().m_UseItemList.Contains(InGameItems.ITI_0004) == false)
                {
                    m_Time += Time.deltaTime;
                    // m_BurnTime comes from Making at click time. With 0 the shrimp burns on the
                    // first unpaused frame of DANAGER.
                    if (m_Time >= m_BurnTime)
                    {
                        // Burning serves the Waste result, restarts the countdown and plays the
                        // burn sound. CreateGoods also moves the fryer back to WAIT.
                        CreateGoods(m_MachineInfo.Waste);
                        m_Time = 0;
						Sound.Play(SND.BURNING_SND, false);
                    }
                }
                break;
        }
    }

    ///새우튀김기계 클릭
    public void ClickFriedShrimp()
    {
        if (TutorialManager.GetPtr().IsButtonDown(gameObject.name) == false)
            return;

        if (m_CurMotion == FRIEDSHRIMP_MOTION.WAIT)
        {
            // Filled by Making as an out parameter, and it sets how long DANAGER lasts before
            // burning.
            m_BurnTime = 0;

            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out m_BurnTime);

            SetFriedShrimpMotion(FRIEDSHRIMP_MOTION.PLAY);
        }
        else if (m_CurMotion == FRIEDSHRIMP_MOTION.DANAGER)
        {
            // A click while in danger serves the good result, before the burn countdown runs out.
            CreateGoods(m_MachineInfo.Output[0]);
        }
    }

    ///새우튀김그릇 생성
    void CreateGoods(StuffInfo info)
    {
        StopSound();
        // Asks for a free SECOND table once per slot. When none is free that bowl is skipped, so
        // fewer than SlotCount bowls can be made.
        for (int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            // 비어있는 테이블 찾기
            int empty = -1;
            empty = ThemeManager.GetPtr().m_SushiShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);

            if (empty == -1)
                continue;

            // 캡쳐한 초밥그릇 생성
            m_CompleteGoods = (GameObject)Instantiate(m_GoodsPrefabsDic[info.ID.ToString()]);
            MyAssetBundle.ChangeShader(m_CompleteGoods);

            // 테이블 속성
            Vector3 pos = ThemeManager.GetPtr().m_SushiShop.GetTablePos(TABLE_TYPE.SECOND, empty);

            // 초밥그릇 정보 초기화
            Bowl B = m_CompleteGoods.AddComponent<Bowl>();
            B.InitBowl(info, TABLE_TYPE.SECOND, empty, pos, ThemeManager.GetPtr().m_SushiShop.GetTableScale(TABLE_TYPE.SECOND, empty), string.Empty);

            // 뷰에 전달
            ThemeManager.GetPtr().m_ObjShop.SendMessage("AddBowlList", B);
        }

        // Returns to WAIT even if no bowl was placed.
        SetFriedShrimpMotion(FRIEDSHRIMP_MOTION.WAIT);
    }

}
