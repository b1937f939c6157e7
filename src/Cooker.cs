/*
 * Runs a rice cooker through a Spine-animated cycle. A click in WAIT starts cooking (START), the
 * clip end moves it to PLAY, a timer moves it to COMPLETE, and the COMPLETE clip end refills the
 * rice basket and returns to WAIT. InitCooker must run first: it sets the machine data, the slot
 * positions and the animation, and it hooks clip completion to EndCookerMotion, while Update
 * advances the PLAY timer. The rice objects sit in m_Rice, and each index matches the same index
 * in m_RicePos. A click on the basket picks the last rice and hands it to GameManager, and
 * DeleteRice later removes it or puts it back.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 밥 - cooker 스크립트
/// </summary>
public class Cooker : MonoBehaviour
{

    // MotionList
    enum COOKER_MOTION
    {
        NONE,
        WAIT,
        START,
        PLAY,
        COMPLETE
    }

    ///코커 정보
    private MachineInfo m_MachineInfo;
    ///스켈레톤 애니
    private SkeletonAnimation m_Ani;
    ///현재 모션
    COOKER_MOTION m_CurMotion = COOKER_MOTION.NONE;

    ///만드는시간
    private int m_MakeTime = 0;
    /// <summary>
    /// Seconds spent in PLAY so far. It is compared with the whole-second m_MakeTime and reset to 0
    /// when the cooking time is reached.
    /// </summary>
    private float m_Time = 0;

    ///밥 프리팹
    private GameObject m_GoodsPrefab = null;

    ///재료 밥
    private StuffInfo m_InputStuff = null;
    ///밥그릇 밥
    private List<GameObject> m_Rice = new List<GameObject>();
    /// <summary>
    /// Slot positions filled by SetRicePos. Entry i is where the i-th rice in m_Rice is placed, and
    /// where it returns when a drop fails.
    /// </summary>
    private List<Vector3> m_RicePos = new List<Vector3>();


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        // While paused or after game over, neither the cooking timer nor basket clicks are
        // processed, so progress freezes.
        if (GameManager.GetPtr().m_bPause == true || GameManager.GetPtr().m_bGameOver == true)
            return;

        // The timer runs before click handling, but it only advances during PLAY.
        CheckCookerTimer();

        if (Input.GetMouseButtonDown(0) == true)
        {
            // 클릭된 객체 체크
            Vector3 clickWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hitInfo = Physics2D.Raycast(new Vector2(clickWorldPos.x, clickWorldPos.y), Vector2.zero);
            // Only a hit on the object named "RiceBasket" counts, and only while rice remains. The
            // last-added rice (top of the stack) is the one taken.
            if (hitInfo.collider != null && hitInfo.collider.gameObject.name.Equals("RiceBasket") == true && m_Rice.Count > 0)
            {
                // 선택된 물건 체크
                int stack = m_Rice.Count - 1;
                Stuff ST = m_Rice[stack].GetComponent<Stuff>();

                // Only x and y follow the cursor; z is kept so the rice's depth order is
                // unchanged.
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 objPos = m_Rice[stack].transform.position;
                objPos.x = mousePos.x;
                objPos.y = mousePos.y;
                m_Rice[stack].transform.position = objPos;

                // 체크 오브젝트 정보 변경
                GameManager.GetPtr().SelectObject(m_Rice[stack]);
            }
        }

    }


    ///코커 초기화
    public void InitCooker(MachineInfo info)
    {
        // 머신 정보
        m_MachineInfo = info;

        // 밥 위치 세팅
        SetRicePos(m_MachineInfo.SlotCount);

        // Spine
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // The skin name is the operation level as text, so level 2 selects skin "2".
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
        // Every clip completion on this animation state calls EndCookerMotion, which decides what
        // to do from m_CurMotion.
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndCookerMotion);

        // 초기화
        m_Time = 0;
        // Whole seconds of PLAY before COMPLETE. For example, 5 ends cooking on the first frame
        // where the accumulated m_Time reaches 5.0.
        m_MakeTime = info.OperationTime;

        // 오브젝트 정보
        gameObject.name = info.ID.ToString();
        gameObject.transform.position = new Vector3(-246f, -487f, -100f);

        // Resource 로드
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_4001);

        // 쉐이더
        MyAssetBundle.ChangeShader(gameObject);

        // 동작
        SetCookerMotion(COOKER_MOTION.WAIT);

        // 밥 초기화
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), "S_4002");
        // Fills the basket at start-up, so rice is available before the first cooking cycle.
        PreparedRice();

    }

    ///코커 동작 설정
    void SetCookerMotion(COOKER_MOTION motion)
    {
        // Resets bones to the setup pose, so the previous clip leaves no pose behind.
        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;


        switch (m_CurMotion)
        {
            case COOKER_MOTION.WAIT:
                // Entering WAIT empties the machine's contents, so the next click starts from a
                // fresh input.
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "1_wait", false);
                break;

            case COOKER_MOTION.START:
                Sound.Play(SND.RICE_MACHINE_START_SND, false);
                m_Ani.state.SetAnimation(0, "2_start", false);
                break;

            case COOKER_MOTION.PLAY:
                // Only PLAY loops, because its end comes from CheckCookerTimer and not from a clip
                // finishing.
                m_Ani.state.SetAnimation(0, "3_play", true);
                break;

            case COOKER_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "4_end", false);
                break;
        }
    }
    ///코커 동작 끝
    void EndCookerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Only START and COMPLETE react to a clip end. WAIT's clip ending does nothing, and PLAY's
        // looping clip is ended by the timer.
        switch (m_CurMotion)
        {

            case COOKER_MOTION.START:
                SetCookerMotion(COOKER_MOTION.PLAY);
                break;

            case COOKER_MOTION.COMPLETE:
                CreateRice();
                break;
        }
    }

    ///코커 시간 체크
    void CheckCookerTimer()
    {
        if (COOKER_MOTION.PLAY == m_CurMotion)
        {
            m_Time += Time.deltaTime;
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0;
                SetCookerMotion(COOKER_MOTION.COMPLETE);
            }
        }
    }

    ///코커기계 클릭
    public void ClickCookerMachine()
    {
        // The tutorial can block the click; nothing happens unless this object's button is
        // allowed.
        if (TutorialManager.GetPtr().IsButtonDown(gameObject.name) == false)
            return;

        if (m_CurMotion == COOKER_MOTION.WAIT)
        {
            int burnTime = 0;

            // The burn time from Making is not used by the cooker.
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out burnTime);

            SetCookerMotion(COOKER_MOTION.START);
        }
    }

    ///밥그릇 밥 상태 따라서..
    void SetRicePos(int slot)
    {
        // Only 3, 4 and 5 slots have layouts. Each larger layout repeats the smaller one and adds
        // one position, with z stepping from -100 down to -130, so later rice sits at lower z.
        switch (slot)
        {
            case 3:
                m_RicePos.Add(new Vector3(-1.183014f, -399.0138f, -100f));
                m_RicePos.Add(new Vector3(-51.09462f, -433.3798f, -110f));
                m_RicePos.Add(new Vector3(48.41458f, -435.4463f, -110f));
                break;

            case 4:
                m_RicePos.Add(new Vector3(-1.183014f, -399.0138f, -100f));
                m_RicePos.Add(new Vector3(-51.09462f, -433.3798f, -110f));
                m_RicePos.Add(new Vector3(48.41458f, -435.4463f, -110f));
                m_RicePos.Add(new Vector3(-3.743088f, -448.653f, -120f));
                break;

            case 5:
                m_RicePos.Add(new Vector3(-1.183014f, -399.0138f, -100f));
                m_RicePos.Add(new Vector3(-51.09462f, -433.3798f, -110f));
                m_RicePos.Add(new Vector3(48.41458f, -435.4463f, -110f));
                m_RicePos.Add(new Vector3(-3.743088f, -448.653f, -120f));
                m_RicePos.Add(new Vector3(12.39941f, -463.4033f, -130f));
                break;

            default:
                break;

        }
    }

    ///밥 생성
    void CreateRice()
    {
        // While a rice object (name containing the S_4002 prefab key) is held, creation is put off
        // and retried every 0.1 s until nothing matching is selected.
        if (GameManager.GetPtr().m_SelectObj != null &&
            GameManager.GetPtr().m_SelectObj.name.Contains("S_4002") == true)
        {
            Invoke("CreateRice", 0.1f);
            return;
        }

        // Starts from the current count, so only empty slots are filled. For example, SlotCount 4
        // with 1 rice left creates indices 1, 2 and 3.
        for (int i = m_Rice.Count; i < m_MachineInfo.SlotCount; i++)
        {
            // 오브젝트 생성
            StuffInfo info = m_MachineInfo.Output[0];
            string gname = info.ID.ToString();
            GameObject obj = (GameObject)Instantiate(m_GoodsPrefab);

            // 쉐이더
            MyAssetBundle.ChangeShader(obj);

            //클릭 기능
            CallBack m_CallBack = obj.AddComponent<CallBack>();
            m_CallBack.SetCallBack(DeleteRice);

            // Collider
            BoxCollider2D box = obj.GetComponent<BoxCollider2D>();
            // The rice's own collider starts off; picking happens through the basket raycast in
            // Update.
            box.enabled = false;

            // 재료 생성
            Stuff ST = obj.AddComponent<Stuff>();
            // The image name is ID, Image and "_on" joined together. For example, ID 10 with Image
            // "a" gives "10a_on".
            string imgname = string.Format("{0}{1}_{2}", info.ID, info.Image, "on");
            // The sorting layer number is one-based: index 0 uses "rice_1".
            string layer = "rice_" + (i + 1);

            ST.InitStuffWithImageName(info, m_RicePos[i], imgname, layer);
            m_Rice.Add(obj);
        }

        // The cooker goes back to WAIT only after refilling, so it cannot be clicked again while
        // COMPLETE is pending.
        SetCookerMotion(COOKER_MOTION.WAIT);

    }

    ///밥 삭제
    void DeleteRice(string str)
    {
        // Always acts on the last rice, which is the same one Update hands to GameManager.
        int stack = m_Rice.Count - 1;

        if (str.Equals("success") == true)
        {
            // On "success" the rice only leaves the list, and its slot becomes free for the next
            // CreateRice.
            m_Rice.RemoveAt(stack);
        }
        else
        {
            // Any other result snaps the rice back to its slot and turns its collider off again.
            m_Rice[stack].transform.position = m_RicePos[stack];
            m_Rice[stack].GetComponent<BoxCollider2D>().enabled = false;
        }

    }

    void PreparedRice()
    {
        // Clears the machine, loads one input and runs Making, so Output[0] exists before
        // CreateRice reads it.
        m_MachineInfo.Clear();

        int tmp = 0;
        m_MachineInfo.AddStuff(m_InputStuff);
        m_MachineInfo.Making(out tmp);

        CreateRice();
    }
}
