/*
 * Runs the world map scene. Start sets up the asset bundle holder, world objects, menu and
 * scrolling camera, then chains server requests: an area-buy request for the first theme when it
 * has no star record, then the daily reward check, and only after that are clicks enabled. Taps on
 * shop objects go through CollisionObject and OpenArea to StartStage. StartStage loads the area's
 * asset bundle behind a spinner or a progress UI, then fades and switches to the stage scene.
 * Quest trigger and update packets go through VirtualServer, and their replies drive the quest
 * popups and the character icons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WorldManager : MonoBehaviour {

    private Loading        m_Loading;
    private MyAssetBundle  m_AssetBundle;
    
    private Vector3 m_ClickPos;
    private bool    m_bCachedAsset;

    /// <summary>
    /// Public because each WorldChar reads it too; false blocks all world taps until EnableClick
    /// runs.
    /// </summary>
    public bool     m_bEnableClick;

    /// <summary>
    /// Set by SendTriggerPacket and read later in RecvTriggerPacket, so it links a request to the
    /// handling of its reply.
    /// </summary>
    private bool m_bDailyPopup;

    public WorldManager()
    {

    }

    private static WorldManager m_Ptr = null;
    /// <summary>
    /// Lazy singleton: uses an existing WorldManager in the scene, or creates a new GameObject with
    /// one if none exists.
    /// </summary>
    public static WorldManager GetPtr()
    {
        if (m_Ptr == null)
        {
            m_Ptr = GameObject.FindObjectOfType(typeof(WorldManager)) as WorldManager;
            if (m_Ptr == null) 
            {
                GameObject obj = new GameObject("WorldManager");
                m_Ptr = obj.AddComponent(typeof(WorldManager)) as WorldManager;
            }
        }
        return m_Ptr;
    }

    void Awake()
    {
        Extern.UIRootChange_WebGl();
    }

    void Start()
    {
        // Kept false while the startup packets run; EnableClick sets it true at the end of the
        // chain.
        m_bEnableClick = false;
        GC.Collect();

        InitAssetBundle();
       
        WorldObjectManager.GetPtr().InitWorldObjectManager();
        CanManager.GetPtr().Init();
        
        // FreeTicketManager is initialised on only about half of the scene loads, because Range(0,
        // 100) < 50 holds for 0 to 49.
        if (UnityEngine.Random.Range(0, 100) < 50)
            FreeTicketManager.GetPtr().Init();
        
        WorldMenuUI.Instance.Init();
        WorldMenuUI.Instance.IsShow(false);

        ScrollCameraManager.GetPtr().InitScrollMap(1920, 0, SCENE_TYPE.WORLD);
        
        // The first entry of ThemaSeq is checked; a star count of -1 for it leads to an area-buy
        // request before the daily reward.
        AreaItems area = GameExtern.GetPtr().ThemaSeq[0];
        if (ModelManager.GetInstance().GetStageModel().GetAreaStars(area) == -1)
        {
            SendAreaBuyPacket(area.ToString(), 0);
        }
        else
        {
            SendDailyRewardPacket();
        }

        FacebookSDKManager.Instance.LogScene("Scene", "WorldMap");
    }

    /// <summary>
    /// Reuses a MyAssetBundle object that already exists in the scene; only a newly created one
    /// runs its init coroutine.
    /// </summary>
    void InitAssetBundle()
    {
        GameObject obj = GameObject.Find("MyAssetBundle");
        if (obj == null)
        {
            obj = new GameObject("MyAssetBundle");
            m_AssetBundle = obj.AddComponent<MyAssetBundle>();
            StartCoroutine(m_AssetBundle.InitMyAssetBundle(new InitAssetBundleFunc(InitSuccess)));
        }
        else
        {
            m_AssetBundle = obj.GetComponent<MyAssetBundle>();
        }
    }

    void InitSuccess()
    {

    }

    void Update()
    {
        if (m_bEnableClick == false)
            return;

        // Progress is refreshed only while clicks are enabled, because the check above returns
        // earlier. Example: 42 shows "42%" and a fill of 0.42.
        if (m_Loading)
        {
            int loading_percent = AssetBundleManager.GetLoadingPercent(GameExtern.GetPtr().GetAreaString());
            m_Loading.UpdateState(loading_percent + "%", loading_percent / 100f);
        }
        
        if (PopupUIManager.Instance.IsShowPopup())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            if (PopupUIManager.Instance.IsShowPopup())
                return;
            //클릭한곳
            m_ClickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (PopupUIManager.Instance.IsShowPopup())
                return;

            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
            if (hit.collider != null)
            {
                // From here only the object named "Shop_None" reaches CollisionObject; the method
                // itself is public and accepts any name containing "Shop_".
                if (hit.collider.gameObject.name.Equals("Shop_None"))
                {
                    float dist = Vector3.Distance(m_ClickPos, pos);
                    if (dist <= 10f)
                    {
                        //손을뗸곳
                        CollisionObject(hit.collider.gameObject);
                    }
                }
            }
        }
    }

    public void CollisionObject(GameObject obj)
    {
        if (obj.name.Contains("Shop_"))
        {         
            // A name like "Shop_X" gives "X", which Enum.Parse must match to an AreaItems member,
            // or it throws.
            string area_str = obj.name.Replace("Shop_", string.Empty);
            AreaItems area_id = (AreaItems)System.Enum.Parse(typeof(AreaItems), area_str);

            // When the tutorial rejects this button, the tap is dropped before the sound plays.
            if (UITutorialManager.GetPtr().IsButtonDown(obj.name) == false)
                return;
                        
            // During the tutorial the area unlock checks are skipped and the stage starts at once.
            if (UITutorialManager.GetPtr().m_IsTutorial)
            {
                StartStage(area_id);
            }
            else
            {
                // None has no content, so an update notice is shown.
                if (area_id != AreaItems.None)
                {                    
                    AreaItems preArea_id = GameExtern.GetPtr().GetPreviousThemaID(area_id);
                    OpenArea(preArea_id, area_id);                   
                }
                else
                {
                    GameExtern.OkBox(Extern.GetMsg("UPDATE_THEMA"), null);
                }
            }
            Sound.Play(SND.RESTAURANT_BT_SND, false);    
        }
    }
   
    /// <summary>
    /// Starts the stage at once when there is no previous area or when Now already has a star
    /// record (0 or more). Otherwise the previous area must have a record before the unlock popup
    /// opens. Example: Now at -1 and PreArea at 3 stars opens OpenThemaPopup.
    /// </summary>
    private void OpenArea(AreaItems PreArea, AreaItems Now)
    {
        if (PreArea != AreaItems.None)
        {
            if (ModelManager.GetInstance().GetStageModel().GetAreaStars(Now) < 0)
            {
                int StarsNum = ModelManager.GetInstance().GetStageModel().GetAreaStars(PreArea);
                if (StarsNum < 0)
                {
                    string msg = string.Format(Extern.GetMsg("OPEN_PREVIOUS_THEMA"), Extern.GetMsg("THEMA_NAME_" + PreArea.ToString()));
                    GameExtern.OkBox(msg, null);
                    return;
                }

                OpenThemaPopup.Instance.Init(PreArea, Now);
                return;
            }
        }

        StartStage(Now);
    }

    public void StartStage(AreaItems item)
    {       
        // Set first because every later step in the load and scene change reads the area from
        // GameExtern.
        GameExtern.GetPtr().AreaItem = item;

        //에셋번들에 캐쉬가 있는지 확인하고, 없으면 다운로드 있으면 로딩.
        m_bCachedAsset = MyAssetBundle.ExistMyAssetBundle(GameExtern.GetPtr().AreaItem.ToString());

        // m_bCachedAsset is shared with LoadStageFromAssetBundle and LoadDone: cached bundles use
        // the network spinner and others use the progress UI, so it must not change while a load
        // is running.
        if (m_bCachedAsset)
        {
           LoadStageFromAssetBundle(GameExtern.GetPtr().AreaItem.ToString());
        }
       else
       {
          DownLoadAssetBundle();
       }
    }

    void DownLoadAssetBundle()
    {
        LoadStageFromAssetBundle(GameExtern.GetPtr().AreaItem.ToString());
    }

    void LoadStageFromAssetBundle(string bundle_name)
    {
        if (m_bCachedAsset)
        {
            Network.GetPtr().AssetLoading();
        }
        else
        {
            CreateLoading();
        }

        // LoadDone is called back when the coroutine finishes, whether or not the bundle was
        // cached.
        StartCoroutine(m_AssetBundle.DownloadAssetBundle(bundle_name, "Data", new CompleteDownLoadFunc(LoadDone)));
    }


    void LoadDone()
    {
        if (m_bCachedAsset)
        {
            Network.GetPtr().DeleteAssetLoading();
        }
        else
        {
            DeleteLoading();
        }
        
		//타이틀에서 받았던 어셋번들들을 언로드 해줌.
		MyAssetBundle.UnloadAssetBundle(GameExtern.GetPtr().GetAreaString());

        // Fades to black over one second, then calls GoStageScene.
        FadeInOut.StartAlphaFade(Color.black, false, 1.0f, 0, GoStageScene);
    }

    void GoStageScene()
    {
        int nStars = ModelManager.GetInstance().GetStageModel().GetAreaStars(GameExtern.GetPtr().AreaItem);        
        // Picks the sales group for the area's current star count; its Grade, or 0 when no group
        // is found, goes into Extern.m_OldGrade before the scene changes.
        AreaAutoSales item = JsonParse.GetInstance().GetItemInfo(GameExtern.GetPtr().AreaItem).GetSalesGroup(nStars);
        if (item != null)
        {
            Extern.m_OldGrade = item.Grade;
        }
        else
        {
            Extern.m_OldGrade = 0;
        }
        
        Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.WORLD);
    }

    void CreateLoading()
    {
        // The progress values in Update go to this Loading component until DeleteLoading clears
        // it.
        GameObject loadingobj = GameObject.Instantiate(Resources.Load("Over100/UI/LoadingUI")) as GameObject;
        m_Loading = loadingobj.AddComponent<Loading>();
        m_Loading.Init(Extern.GetMsg("FILE_ANALYSIS"), true);
    }

    void DeleteLoading()
    {
        if (m_Loading)
        {
            m_Loading.Release();
            m_Loading = null;
        }
    }

    /// <summary>
    /// The request is a component on a new GameObject; VirtualServer sends it and calls DoneFun
    /// with the parsed JSON and an error code.
    /// </summary>
    void SendAreaBuyPacket(string area_id, int open_type)
    {
        ModelManager model = ModelManager.GetInstance();
        Request packet = new GameObject("Request").AddComponent<Request>();
        packet.JsonInsertString(model.GetSessionKey(), "session_key");
        packet.JsonInsertString(area_id, "area_id");
        packet.JsonInsertInt(open_type, "open_type");
        packet.DoneFun = new DoneFunc(RecvAreaBuyPacket);
        packet.m_nCmd = Cmds.AREA_BUY;
        VirtualServer.GetPtr().PushPacket(packet);
    }

    /// <summary>
    /// The daily reward check follows on success and on every error, so a failed area purchase
    /// cannot leave clicks disabled.
    /// </summary>
    void RecvAreaBuyPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    // On success the bought area is read from response["area"]["area"] and parsed
                    // as an AreaItems name.
                    AreaItems areaItem = (AreaItems)System.Enum.Parse(typeof(AreaItems), response["area"]["area"].Value);
                    WorldObjectManager.GetPtr().AreaBuy(areaItem);

                    SendDailyRewardPacket();
                    return;
                }

            default:
                SendDailyRewardPacket();
                break;
        }
    }

    void SendDailyRewardPacket()
    {
        // A request is sent only when IsNew is 0; otherwise clicks are enabled after a one-second
        // delay with no server call.
        if (ModelManager.GetInstance().GetDailyData().GetTodayBonus().IsNew == 0)
        {
            Request packet = new GameObject("Request").AddComponent<Request>();
            packet.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
            packet.DoneFun = new DoneFunc(RecvDailyRewardPacket);
            packet.m_nCmd = Cmds.DAILY;
            VirtualServer.GetPtr().PushPacket(packet);
        }
        else
        {
            // Invoke looks up "EnableClick" by name, so renaming the method would leave the map
            // unclickable.
            Invoke("EnableClick", 1f);
        }
    }

    private void EnableClick()
    {
        m_bEnableClick = true;
        WorldMenuUI.Instance.IsShow(true);
    }

    /// <summary>
    /// EnableClick runs after the switch for every result, including errors, so the map always
    /// becomes usable once this reply arrives.
    /// </summary>
    void RecvDailyRewardPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    // IsNew is read again here after the reply; a value of 1 shows the reward
                    // popup, adds the C_2006 trigger and the GQ_1024 quest, and sends them to the
                    // server.
                    if (ModelManager.GetInstance().GetDailyData().GetTodayBonus().IsNew == 1)
                    {
                        DailyRewardPopup.Instance.Init(false);
                        ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_2006, 1);
                        ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1024, 1);
                        SendQuestPacket();
                    }
                    else
                    {
                        WorldObjectManager.GetPtr().CheckTutorial();
                    }                   
                    break;
                }
            default:
                {
                    break;
                }
        }

        EnableClick();
    }

    /// <summary>
    /// With dailyPopup true, the tutorial check runs even when there are no triggers to send, and
    /// in the reply it runs before any quest popup.
    /// </summary>
    public void SendTriggerPacket(bool dailyPopup = false)
    {
        m_bDailyPopup = dailyPopup;

        string strTrigger = ModelManager.GetInstance().GetGuestQuestManager().GetTriggerString();
        if (strTrigger.Length == 0)
        {
            if (m_bDailyPopup)
            WorldObjectManager.GetPtr().CheckTutorial();

            return;
        }

        Request packet = new GameObject("Request").AddComponent<Request>();
        packet.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
        packet.JsonInsertString(strTrigger, "trigger");
        packet.DoneFun = new DoneFunc(RecvTriggerPacket);
        packet.m_nCmd = Cmds.QUEST_TRIGGER;
        VirtualServer.GetPtr().PushPacket(packet);
    }

    void RecvTriggerPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    List<GuestQuestItems> questlist = new List<GuestQuestItems>();
                    // Collects every quest id in the reply into a list for QuestPopupManager.
                    for (int i = 0; i < response["quest"].Count; i++)
                    {
                        questlist.Add((GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value));
                    }

                    if (m_bDailyPopup)
                    {
                        // The quest popup appears only when CheckTutorial returns false.
                        if (!WorldObjectManager.GetPtr().CheckTutorial())
                        {
                            QuestPopupManager.Instance.InitQuestManager(questlist, GuestQuestStatus.NotEnought, true);
                        }
                    }
                    else
                    {
                        QuestPopupManager.Instance.InitQuestManager(questlist, GuestQuestStatus.NotEnought, true);
                    }



                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Does nothing when the quest string is empty; otherwise the reply switches the icons of
    /// completed quests.
    /// </summary>
    public void SendQuestPacket()
    {
        string strQuest = ModelManager.GetInstance().GetGuestQuestManager().GetQuestString();
        if (strQuest.Length == 0)
            return;

        Request packet = new GameObject("Request").AddComponent<Request>();
        packet.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
        packet.JsonInsertString(strQuest, "quest");
        packet.DoneFun = new DoneFunc(RecvQuestPacket);
        packet.m_nCmd = Cmds.QUEST_UPDATE;
        VirtualServer.GetPtr().PushPacket(packet);
    }

    void RecvQuestPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    for (int i = 0; i < response["quest"].Count; i++)
                    {
                        // Entries whose status equals the integer value of
                        // GuestQuestStatus.Complete have their guest found by quest id and that
                        // guest's icon switched through WorldObjectManager.
                        if (response["quest"][i]["status"].AsInt == (int)GuestQuestStatus.Complete)
                        {
                            GuestQuestItems questitem = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value);
                            GuestItems guest = JsonParse.GetInstance().GetGuestByQuestID(questitem);
                            WorldObjectManager.GetPtr().CompleteQuestIcon(guest);
                        }
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
} // WorldManager
