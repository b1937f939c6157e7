/*
 * Runs one play session: it shows the opening goal effect, starts the managers and game UI, lets
 * the player drag ingredients and dishes onto bowls, and reports the result to the server.
 * Start-up runs LoadOpen, then OpenAnimation, whose tween completions call MoveOut and then
 * PlayGame; InitGame must have set the model before PlayGame builds the UI. Dragging shares
 * m_SelectObj, m_OrgPos and m_CollisionObj across SelectObject, TriggerEnter, TriggerExit,
 * CheckCollisionBowl and RemoveSelectObj. The game ends through GameOver or EndTimeBonusEffect,
 * which lead to a single guarded stage-clear request whose reply opens the result popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Height in world units that a picked-up object is lifted above its original spot.
    /// </summary>
    protected const int TOUCH_GAP = 50;
    /// <summary>
    /// World z that the held object is moved to while it is being dragged.
    /// </summary>
    protected const int SELECT_OBJ_ZORDER = -300;

    protected ModelManager m_Model;
    protected SpriteRenderer m_BgBack;
    protected SpriteRenderer m_BgFront;
    /// <summary>
    /// Record whether each background phase in CheckBgEffect has begun, so each sprite swap happens
    /// only once.
    /// </summary>
    bool m_bFirstChange = false;
    bool m_bSecondChange = false;
    /// <summary>
    /// Starting alpha applied to the front background when a phase begins.
    /// </summary>
    float m_Alpha;

    public GameObject m_SelectObj;
    tk2dSprite m_SelectSpr;
    /// <summary>
    /// Position the held object had before it was lifted; RemoveSelectObj tweens it back here.
    /// </summary>
    Vector3 m_OrgPos;
    /// <summary>
    /// Current drop target under the dragged object, set by TriggerEnter and TriggerExit and read
    /// by CheckCollisionBowl.
    /// </summary>
    public GameObject m_CollisionObj;

    public bool m_bGameOver;
    public bool m_bTimeOver;
    public bool m_bPause;
    /// <summary>
    /// Set once the stage-clear request has gone out, so later send calls return early; only a
    /// retry clears it.
    /// </summary>
    protected bool m_bSendStageClear;
    protected bool m_bPlayGame;

    public DataType m_TotalCoin = new DataType();
    public DataType m_TotalTip = new DataType();
    public DataType m_TimeBonus = new DataType();
    public int m_OldStar;
    public int m_OldScore;

    public GameInterface m_GameUI;
    public InfoManager m_Info;
    GameObject m_OpenObj;
    UI2DSprite m_GoalBg;
    UITexture m_OpenTexture;

    public bool m_UseTrashCan = false;

    Dictionary<string, object> logParams = new Dictionary<string, object>();

    static protected GameManager m_Ptr = null;
    /// <summary>
    /// Returns the shared instance. On first use it finds one in the scene, or creates a new
    /// GameObject with this component if there is none.
    /// </summary>
    static public GameManager GetPtr()
    {
        if (m_Ptr == null)
        {
            m_Ptr = FindObjectOfType(typeof(GameManager)) as GameManager; 
            if (m_Ptr == null)
            {            
                GameObject Obj = new GameObject("GameManager");                
                m_Ptr = Obj.AddComponent(typeof(GameManager)) as GameManager;                
            }                
        }
        return m_Ptr;
    }
	void Start () 
	{		
	}	
	void Update ()
	{
		
	}

    public void LoadOpen()
    {
        m_bPlayGame = false;

        // Instantiates the ready effect and caches its sprite and texture for OpenAnimation;
        // m_bPlayGame stays false until PlayGame.
        m_OpenObj = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/ReadyEffect"));
        m_GoalBg = m_OpenObj.GetComponentInChildren<UI2DSprite>();
        m_OpenTexture = m_OpenObj.GetComponentInChildren<UITexture>();

        StageStruct stageStruct = Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem
                                                                    , GameExtern.GetPtr().Stage);

        UILabel goalLabel = m_OpenObj.GetComponentInChildren<UILabel>();
        // Shows the first of the stage's star targets as the goal.
        goalLabel.text = stageStruct.Stars[0].ToString();
    }

    public void OpenAnimation()
    {
        Hashtable hash = new Hashtable();
        hash.Add("y", -100); 
        hash.Add("time", 0.1f);
        hash.Add("easetype", iTween.EaseType.easeInOutExpo);            
        // When this short drop finishes, MoveOut runs on this object and then chains to PlayGame,
        // so the game starts only after these tweens complete.
        hash.Add("oncomplete", "MoveOut"); 
        hash.Add("oncompletetarget", gameObject);    
        iTween.MoveTo(m_GoalBg.gameObject, hash);

        // Fades the opening texture from opaque to transparent over 0.3 seconds.
        TweenColor tweenColor = m_OpenTexture.gameObject.AddComponent<TweenColor>();
        tweenColor.from = new Color(1f, 1f, 1f, 1f);
        tweenColor.to = new Color(1f, 1f, 1f, 0f);
        tweenColor.duration = 0.3f;

        Sound.Play(SND.GAME_START_SND, false);
    }
    public void MoveOut()
    {
        Hashtable hash = new Hashtable();
        hash.Add("y", 1000); 
        hash.Add("time", 0.2f);
        hash.Add("easetype", iTween.EaseType.easeInOutExpo);            
        hash.Add("oncomplete", "PlayGame"); 
        hash.Add("oncompletetarget", gameObject);            
        iTween.MoveTo(m_GoalBg.gameObject, hash);
    }

    public void InitGame()
    {                
        m_Info = new InfoManager();
        m_Info.FindStage(GameExtern.GetPtr().AreaItem
                        ,GameExtern.GetPtr().Stage);

        m_Model = ModelManager.GetInstance();
        // Stars and score already recorded for this stage; they are passed on to the tutorial and
        // the result popup.
        m_OldStar = m_Model.GetStageModel().GetStage(GameExtern.GetPtr().Stage).STAR;
        m_OldScore = m_Model.GetStageModel().GetStage(GameExtern.GetPtr().Stage).SCORE;

        //Start Log
        logParams.Clear();
        logParams.Add("Current Thema", GameExtern.GetPtr().GetAreaString());
        logParams.Add("Current Stage", GameExtern.GetPtr().Stage);
        logParams.Add("Current Star", m_OldStar);
        logParams.Add("Use Item Count", GameExtern.GetPtr().m_UseItemList.Count);

        if (GameExtern.GetPtr().m_UseItemList.Count > 0)
        {
            string useItems = string.Empty;
            foreach (InGameItems item in GameExtern.GetPtr().m_UseItemList)
            {
                useItems += item.ToString() + "|";
            }

            // Strips the trailing separator, so two items give "A|B|" and then "A|B". The count
            // check above means at least one item has been appended.
            useItems = useItems.Substring(0, useItems.Length - 1);
            logParams.Add("Use Item ID", useItems);
        }

        FacebookSDKManager.Instance.LogEvent("Game Start", logParams);
        //End Log
    }

    public void PlayGame()
    {
        // Removes the opening effect before the customer, chair, UI and tutorial managers are set
        // up.
        Destroy(m_OpenObj);

        CustomerManager.GetPtr().InitCustomerManager();
        ChairManager.GetPtr().InitChairManager();
        CreateGameInterface();
        TutorialManager.GetPtr().InitTutorialManager(GameExtern.GetPtr().GetAreaString()
                                                    , m_OldStar);

        m_bPlayGame = true;
    }

    void CreateGameInterface()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GameUI"));
        m_GameUI = obj.AddComponent<GameInterface>();
        m_GameUI.InitGameInterface(m_Model);
    }

    public void UpdateUI()
    {
        m_GameUI.UpdateCoin();
    }

    public void AddPlayTime(int sec)
    {
        // Time added after game over is ignored.
        if (m_bGameOver)
            return;

        m_GameUI.AddPlayTime(sec);
    }

    public void TimeOver()
    {
        // Guarded so the time-over effect is created only once.
        if (!m_bTimeOver)
        {
            m_bTimeOver = true;

            m_GameUI.DeleteWarning();

            GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/TimeOver"));
            TimeOver effect = obj.AddComponent<TimeOver>();
            effect.InitTimeOver();
        }
    }

    public void GameOver()
    {        
        if (m_bGameOver)
            return;

        m_bGameOver = true;       
        // The remaining time becomes the time bonus. With none left the result is sent at once;
        // otherwise sending is left to EndTimeBonusEffect.
        m_TimeBonus.INT = m_GameUI.GetRemainingTime();

        if (m_TimeBonus.INT <= 0)
        {
            SendStageClearPacket();
        }
    }

    public void EndTimeBonusEffect()
    {
        SendStageClearPacket();
    }

    /// <summary>
    /// Picks up obj for dragging unless the tutorial blocks it or its mesh is hidden. It sends
    /// "catch" to a CallBack, lifts the object by TOUCH_GAP, moves it to SELECT_OBJ_ZORDER and adds
    /// a kinematic body. Names containing "S_" also switch a sprite-type Stuff to its on sprite.
    /// </summary>
    public void SelectObject(GameObject obj)
    {
        if (TutorialManager.GetPtr().IsButtonDown(obj.name) == false)
            return;
        
        if (obj.GetComponent<MeshRenderer>().enabled == false)
            return;

        CallBack cb = obj.GetComponent<CallBack>();
        if(cb != null) { cb.ActionCallBack("catch"); }

        m_OrgPos = obj.transform.position;
        m_SelectObj = obj;
        m_SelectObj.transform.position = new Vector3(m_OrgPos.x, m_OrgPos.y + TOUCH_GAP, SELECT_OBJ_ZORDER);

        m_SelectSpr = m_SelectObj.GetComponent<tk2dSprite>();

        AddRigidbody(m_SelectObj);
        // The existing collider is removed here, and a trigger collider is added at the end of the
        // method.
        RemoveBoxCollider(m_SelectObj);

        if (obj.name.Contains("S_"))
        {
            Stuff stuff = obj.GetComponentInChildren<Stuff>();
            if (stuff.m_Type == STUFF_TYPE.TK2DSPRITE)
            {
                m_SelectSpr.SetSprite(stuff.m_On);
            }            
        }

        AddBoxCollider(m_SelectObj);
    }

    /// <summary>
    /// Drops the held object. A plain object tweens back to m_OrgPos and finishes in
    /// DoneReposition. A RailDish snaps onto its dish one unit lower in z, gets its collider back
    /// and is released at once. Either way, the drop target is cleared.
    /// </summary>
    public void RemoveSelectObj()
    {
        if (m_SelectObj != null)
        {
            RemoveBoxCollider(m_SelectObj);
            RemoveRigidbody(m_SelectObj);

            RailDish railDish = m_SelectObj.GetComponent<RailDish>();
            if (railDish == null)
            {
                Hashtable hash = new Hashtable();
                hash.Add("x", m_OrgPos.x);
                hash.Add("y", m_OrgPos.y);
                hash.Add("z", m_OrgPos.z);
                hash.Add("time", 0.1f);
                hash.Add("easetype", iTween.EaseType.easeInOutExpo);
                hash.Add("oncomplete", "DoneReposition");
                hash.Add("oncompletetarget", gameObject);
                iTween.MoveTo(m_SelectObj, hash);
            }
            else
            {
                AddBoxCollider(m_SelectObj);
                Vector3 pos = railDish.m_Dish.transform.localPosition;
                pos.z -= 1f;
                m_SelectObj.transform.localPosition = pos;

                CallBack cb = m_SelectObj.GetComponent<CallBack>();
                if (cb != null) { cb.ActionCallBack("free"); }
                m_SelectObj = null;
            }
        }

        m_CollisionObj = null;
    }

    /// <summary>
    /// Finishes the return tween. Stuff whose name is on the disposal list is destroyed with
    /// "fail", which nulls m_SelectObj so the release below is skipped; other stuff switches back
    /// to its off sprite. Anything still held gets a trigger collider and a "free" callback, and is
    /// then released.
    /// </summary>
    void DoneReposition()
    {
        if (m_SelectObj.name.Contains("S_"))
        {
            if (CheckDestoryObject(m_SelectObj.name)) // 파기물
            {
                DeleteSelectObj("fail");
            }
            else
            {
                Stuff stuff = m_SelectObj.GetComponentInChildren<Stuff>();
                if (stuff.m_Type == STUFF_TYPE.TK2DSPRITE)
                {
                    m_SelectSpr.SetSprite(stuff.m_Off);
                }
            }
        }

        if (m_SelectObj != null)
        {
            AddBoxCollider(m_SelectObj);

            CallBack cb = m_SelectObj.GetComponent<CallBack>();
            if (cb != null) { cb.ActionCallBack("free"); }
            m_SelectObj = null;
        }
    }

    /// <summary>
    /// Sends str to the object's CallBack, then destroys the object and clears the selection.
    /// </summary>
    public void DeleteSelectObj(string str)
    {
        CallBack cb = m_SelectObj.GetComponent<CallBack>();
        if (cb != null) { cb.ActionCallBack(str); }

        Destroy(m_SelectObj);
        m_SelectObj = null;
    }

    /// <summary>
    /// Exact-name match against a fixed list of IDs; a name that only contains one of them does not
    /// match.
    /// </summary>
    bool CheckDestoryObject(string name)
    {
        string[] stuff = {"S_1006", "S_1009", "S_1012", "S_2002", "S_2003", "S_2004", 
                          "S_2005", "S_2006", "S_2007", "S_2008", "S_3001", "S_3008", "S_3009",
                          "S_3010", "S_4003", "S_4004", "S_4005", "S_4006", "S_4007", "S_4008", "S_4009",
						  "S_4010"
                         };
        for (int i = 0; i < stuff.Length; i++)
        {
            if (name.Equals(stuff[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only the bowl that is the current drop target is tried. When its Collision returns an item,
    /// "S_" stuff on the removal list and any "M_" object are destroyed with "success", while other
    /// stuff stays held. Returns StuffItems.None if no bowl matched or the bowl rejected the
    /// object.
    /// </summary>
    public StuffItems CheckCollisionBowl(List<Bowl> list)
    {
        for (int i = 0 ; i < list.Count ; i++)
        {
            if (list[i].gameObject == m_CollisionObj)
            {
                StuffItems stuff = list[i].Collision(m_SelectObj);
                if (stuff != StuffItems.None)
                {
                    if (m_SelectObj.name.Contains("S_"))
                    {
                        if (DestoryStuffFromCollisionBowl(m_SelectObj.name))
                        {
                            DeleteSelectObj("success");
                        }
                    }
                    else if (m_SelectObj.name.Contains("M_"))
                    {
                        DeleteSelectObj("success");
                    }
                    return stuff;
                }
            }
        }

        return StuffItems.None;
    }

    bool DestoryStuffFromCollisionBowl(string name)
    {
        string[] stuff = {"S_1002", "S_1005", "S_1006", "S_2005", "S_2006", "S_2007", 
                          "S_2008", "S_3002", "S_3003", "S_3004", "S_3008", "S_3009", "S_3010",
                          "S_4002", "S_4003", "S_4004", "S_4005", "S_4006", "S_4007", "S_4008", "S_4009", "S_4010",
						  "S_4011"
                         };
        for (int i = 0; i < stuff.Length; i++)
        {
            if (name.Equals(stuff[i]))
                return true;
        }
        return false;
    }

    void AddRigidbody(GameObject obj)
    {
        // Kinematic with zero gravity, so physics never moves the held object.
        Rigidbody2D rigidbody = obj.AddComponent<Rigidbody2D>();
        if (rigidbody)
        {
            rigidbody.isKinematic = true;
            rigidbody.gravityScale = 0;
        }
    }
    void RemoveRigidbody(GameObject obj)
    {
        Rigidbody2D rigidbody = obj.GetComponent<Rigidbody2D>();
        if (rigidbody)
            Destroy(rigidbody);
    }
    void AddBoxCollider(GameObject obj)
    {
        BoxCollider2D collider = obj.AddComponent<BoxCollider2D>();
        if (collider)
        {
            // A trigger collider reports overlaps without pushing other bodies.
            collider.isTrigger = true;
        }
    }
    void RemoveBoxCollider(GameObject obj)
    {
        BoxCollider2D collider = obj.GetComponent<BoxCollider2D>();
        if (collider)
            Destroy(collider);
    }

    /// <summary>
    /// Instantiates the prefab named by the info ID from the current area's bundle and attaches a
    /// Stuff initialised from info.
    /// </summary>
    protected GameObject CreateSauce(StuffInfo info)
    {
        GameObject gameObject = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), info.ID.ToString());

        GameObject obj = GameObject.Instantiate(gameObject) as GameObject;
        MyAssetBundle.ChangeShader(obj);
        Stuff stuff = obj.AddComponent<Stuff>();
        stuff.InitStuff(info);

        return obj;
    }

    /// <summary>
    /// Does nothing for items the stage does not enable. Otherwise it loads "UI_" plus the item
    /// name, uses that as the object name, and picks the sprite for the item's level, so level 2
    /// gives "UI_&lt;item&gt;_2". m_Info must already be set by InitGame.
    /// </summary>
    protected void LoadSauceUI(AreaItems area, int stage, StuffItems item)
    {
        if (!Extern.m_JsonParse.IsEnableItem(area, stage, item))
        {
            return;
        }

        string nickname = "UI_" + item.ToString();
        GameObject sauceObj = MyAssetBundle.LoadPrefab(area.ToString(), nickname);
        GameObject obj = Instantiate(sauceObj) as GameObject;
        MyAssetBundle.ChangeShader(obj);
        tk2dSprite sauceSpr = obj.GetComponent<tk2dSprite>();
        obj.name = nickname;
        StuffInfo info = m_Info.GetInfo(item);   
        string spriteName = nickname + "_" + info.Lv;
        sauceSpr.SetSprite(spriteName);
    }

    protected void LoadSauceUI(AreaItems area, int stage, BowlItems item)
    {
        if (!Extern.m_JsonParse.IsEnableItem(area, stage, item))
        {
            return;
        }

        string nickname = "UI_" + item.ToString();
        GameObject sauceObj = MyAssetBundle.LoadPrefab(area.ToString(), nickname);
        GameObject obj = Instantiate(sauceObj) as GameObject;
        MyAssetBundle.ChangeShader(obj);
        tk2dSprite sauceSpr = obj.GetComponent<tk2dSprite>();
        obj.name = nickname;
        BowlInfo info = m_Info.GetInfo(item);    
        sauceSpr.SetSprite(nickname + "_" + info.Lv);
    }

    /// <summary>
    /// Keeps the closest trigger as the drop target. If the moving object was itself the target, it
    /// is cleared first. A new trigger replaces the current one when it is at least as close to the
    /// moving object (30 versus 30 switches), and the old one is unselected.
    /// </summary>
    public void TriggerEnter(GameObject moveObj, GameObject triggerObj)
    {        
        if (moveObj == m_CollisionObj)
        {
            m_CollisionObj = null;
        }
        if (m_CollisionObj == null)
        {
            m_CollisionObj = triggerObj;
            triggerObj.SendMessage("Selected");
        }
        else 
        {
            float oldDist = Vector2.Distance(m_CollisionObj.transform.position, moveObj.transform.position);
            float newDist = Vector2.Distance(triggerObj.transform.position, moveObj.transform.position);

            if (Mathf.Abs(newDist) <= Mathf.Abs(oldDist))
            {
                TriggerExit(m_CollisionObj);
                m_CollisionObj = triggerObj;
                triggerObj.SendMessage("Selected");
            }
        }
    }
    /// <summary>
    /// Unselects obj, and clears the drop target only if obj is the current one.
    /// </summary>
    public void TriggerExit(GameObject obj)
    {
        if (obj != null)
        {
            obj.SendMessage("UnSelected");
        }      
        if (m_CollisionObj == obj)
        {
            m_CollisionObj = null;
        }
    }

    /// <summary>
    /// Selects the bowl nearest the pointer. Distances are truncated to whole units and only those
    /// under 100 count; the lower index wins ties, and the winner goes to SelectObject.
    /// </summary>
    protected bool FindNearObject(List<Bowl> list)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        int selectIndex = -1;
        int BowlNear = 100;
        int OtherNear = 100;
        for (int i = 0; i < list.Count; i++)
        {         
            if (list[i].gameObject != null)
            {
                int distance = (int)Vector2.Distance(pos, list[i].gameObject.transform.position);
                if (distance < OtherNear)            
                {
                    if (distance < BowlNear)
                    {
                        BowlNear = distance;
                        selectIndex = i;
                    }                    
                }  
            }
        } 
        
        if (selectIndex == -1)
        {
            return false;
        }
        else
        {
            SelectObject(list[selectIndex].gameObject);
            return true;
        }        
    }

    /// <summary>
    /// Sends the result only once. The submitted score is coins minus the time bonus: 500 coins, 10
    /// remaining and an area rate of 5 give 500 - 50 = 450. The remaining time is sent alongside.
    /// </summary>
    private void SendStageClearPacket()
    {
        if (m_bSendStageClear)
            return;

        m_GameUI.DeleteWarning();
        m_bSendStageClear = true;

        AreaStruct areaItem = Extern.m_JsonParse.GetItemInfo(GameExtern.GetPtr().AreaItem);
        int timeBonus = m_TimeBonus.INT * areaItem.TimeBonus;
        int score = m_TotalCoin.INT - timeBonus;

        // The request is a new GameObject queued on VirtualServer, and its reply goes to
        // RecvStageClearPacket.
        Request packet = new GameObject("Request").AddComponent<Request>();
        packet.JsonInsertString(m_Model.GetSessionKey(), "session_key");
        packet.JsonInsertString(GameExtern.GetPtr().AreaItem.ToString(), "area_id");
        packet.JsonInsertInt(GameExtern.GetPtr().Stage, "stage");
        packet.JsonInsertInt(score, "score");
        packet.JsonInsertInt(m_TimeBonus.INT, "remaining");
        packet.DoneFun = RecvStageClearPacket;
        packet.m_nCmd = Cmds.STAGE_CLEAR;

        VirtualServer.GetPtr().PushPacket(packet);
    }

    /// <summary>
    /// On success it updates the player's stored score and map when logged in, stops background and
    /// effect sound, opens the result popup and queues the stage's local mails. A network error
    /// offers a retry or a return to the stage scene; any other error shows a message.
    /// </summary>
    private void RecvStageClearPacket(SimpleJSON.JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                int score = response["stage"][0]["score"].AsInt;
                int stage = response["stage"][0]["stage"].AsInt;
                int event_gem = response["user"]["event_gem"].AsInt;
                int event_coin = response["user"]["event_coin"].AsInt;

                if (FacebookSDKManager.Instance.IsLogin())
                {
                    FacebookFriend info = FacebookSDKManager.Instance.GetFacebookMyInfo();
                    if (info != null)
                    {
                        info.SetScore(GameExtern.GetPtr().AreaItem, stage, score);
                        info.SetMap(GameExtern.GetPtr().AreaItem, m_Model.GetStageModel().GetClearStage());
                        info.UpdateStages(GameExtern.GetPtr().AreaItem);
                    }
                }

                AreaStruct areaItem = Extern.m_JsonParse.GetItemInfo(GameExtern.GetPtr().AreaItem);
                int timeBonus = m_TimeBonus.INT * areaItem.TimeBonus;
                // The popup's base score also leaves out tips, which it shows separately: 500
                // coins, 80 tips and a 50 bonus give 370.
                int score1 = m_TotalCoin.INT - m_TotalTip.INT - timeBonus;

                //for stop BGM, EFFECT sound
                ThemeManager.GetPtr().m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.BGM);
                ThemeManager.GetPtr().m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.EFFECT);

                ResultPopup.Instance.Init(score1, m_TotalTip.INT, timeBonus
                    , m_OldStar, m_OldScore, event_gem, event_coin
                    , CustomerManager.GetPtr().IsNotService());
                SendLocalMail(GameExtern.GetPtr().AreaItem, stage);
                break;

            case Errors.UNSTABLE_NETWORK:
                GameExtern.ConfirmBox(Extern.GetMsg("RETRY_RESULT_PACKET"), ReSendStageClearPacket, GoStageScene);
                break;

            default:
                GameExtern.OkBox("Error: " + error, null);
                break;
        }
    }

    void SendLocalMail(AreaItems area, int stage)
    {
        List<LocalMailID> idList = JsonParse.GetInstance().FindLocalMail(GameExtern.GetPtr().AreaItem, stage);
        for (int i = 0; i < idList.Count; i++)
        {
            ModelManager.GetInstance().GetMailManager().NewLocalMail(idList[i]);
        }
    }

    /// <summary>
    /// Clears the sent flag first, since SendStageClearPacket would otherwise return without
    /// sending.
    /// </summary>
    private void ReSendStageClearPacket()
    {
        m_bSendStageClear = false;
        SendStageClearPacket();
    }

    private void GoStageScene()
    {
        Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
    }

    /// <summary>
    /// Sums one upgrade attribute over the area's "I" items; items at level 0 add nothing.
    /// </summary>
    public int GetInteirorValue(UpgradeAttribute attr)
    {
        int value = 0;
        List<ItemStruct> list = Extern.m_JsonParse.GetItemList(GameExtern.GetPtr().AreaItem, "I");
        foreach (ItemStruct ii in list)
        {
            int lv = 0;
            switch (attr)
            {
                case UpgradeAttribute.PlayTime:
                    lv = m_Model.GetItemData().GetPlaytimeLv(ii.ID);
                    if (lv > 0)
                        value += Extern.m_JsonParse.GetUpgradePlaytime(ii.ID, lv).Value;
                    break;
                case UpgradeAttribute.WaitTime:
                    lv = m_Model.GetItemData().GetWaittimeLv(ii.ID);
                    if (lv > 0)
                        value += Extern.m_JsonParse.GetUpgradeWaittime(ii.ID, lv).Value;
                    break;
                case UpgradeAttribute.Bonus:
                    lv = m_Model.GetItemData().GetBonusLv(ii.ID);
                    if (lv > 0)
                        value += Extern.m_JsonParse.GetUpgradeBonus(ii.ID, lv).Value;
                    break;
            }
        }

        return value;
    }

    /// <summary>
    /// Caches the back and front hall sprites by child name; CheckBgEffect needs both.
    /// </summary>
    protected void SetBgEffectObj(GameObject obj)
    {
        SpriteRenderer[] SpriteList = obj.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spr in SpriteList)
        {
            if (spr.name.Equals("Hall_Back"))
            {
                m_BgBack = spr;
            }
            if (spr.name.Equals("Hall_Back_Front"))
            {
                m_BgFront = spr;
            }
        }
    }

    /// <summary>
    /// Fades in background phases by play time. With a maximum of 100, from 50 to 70 the front
    /// shows hall_back_1 fading in over 20 (alpha 0.5 at 60). From 70 to 90 the back takes
    /// hall_back_1 and the front fades in hall_back_2. From 90 on the front is opaque, and before
    /// 50 it is hidden.
    /// </summary>
    protected void CheckBgEffect()
    {
        if (m_GameUI == null)
            return;

        float first = m_GameUI.m_MaxPlayTime * 0.5f;        // 풍선 폭죽 초기 
        float second = m_GameUI.m_MaxPlayTime * 0.7f;       // 풍선 폭죽 마지막

        float third = m_GameUI.m_MaxPlayTime * 0.9f;        // 유저 얼굴 
        float firstLast = m_GameUI.m_MaxPlayTime * 0.2f;
        float secondLast = m_GameUI.m_MaxPlayTime * 0.2f;

        if (m_GameUI.m_PlayTime >= first && m_GameUI.m_PlayTime < second)
        {
            // Once the second phase has started, falling back into this window hides the front
            // layer instead of restarting the fade.
            if (!m_bSecondChange)
            {
                if (!m_bFirstChange)
                {
                    m_bFirstChange = true;

                    // 풀어있던 알파 값 초기화 
                    m_Alpha = 0f;

                    m_BgFront.sprite = MyAssetBundle.LoadSprite(GameExtern.GetPtr().GetAreaString(), "hall_back_1");
                    m_BgFront.color = new Color(1f, 1f, 1f, m_Alpha);
                }

                float curTime = m_GameUI.m_PlayTime - first;
                float alpha = curTime / firstLast;

                if (alpha >= 1)
                    alpha = 1;

                m_BgFront.color = new Color(1f, 1f, 1f, alpha);
            }
            else
            {
                m_BgFront.color = new Color(1f, 1f, 1f, 0);
            }
        }
        else if (m_GameUI.m_PlayTime >= second && m_GameUI.m_PlayTime < third)
        {
            if (!m_bSecondChange)
            {
                m_bSecondChange = true;

                // 풀어있던 알파 값 초기화 
                m_Alpha = 0f;

                m_BgBack.sprite = MyAssetBundle.LoadSprite(GameExtern.GetPtr().GetAreaString(), "hall_back_1");
                m_BgFront.sprite = MyAssetBundle.LoadSprite(GameExtern.GetPtr().GetAreaString(), "hall_back_2");
                m_BgFront.color = new Color(1f, 1f, 1f, m_Alpha);
            }

            float curTime = m_GameUI.m_PlayTime - second;
            float alpha = curTime / secondLast;

            if (alpha >= 1)
                alpha = 1;

            m_BgFront.color = new Color(1f, 1f, 1f, alpha);
        }
        else if (m_GameUI.m_PlayTime >= third)
        {
            m_BgFront.color = new Color(1f, 1f, 1f, 1);
        }
        else
        {
            m_BgFront.color = new Color(1f, 1f, 1f, 0);
        }
    }

    /// <summary>
    /// Sends a stage clear with the given score and zero remaining time, using the same once-only
    /// flag and reply handler as SendStageClearPacket.
    /// </summary>
    public void SendStageClearCheatPacket(int score)
    {
        if (m_bSendStageClear)
            return;

        m_GameUI.DeleteWarning();
        m_bSendStageClear = true;

        AreaStruct areaItem = Extern.m_JsonParse.GetItemInfo(GameExtern.GetPtr().AreaItem);
        int timeBonus = m_TimeBonus.INT * areaItem.TimeBonus;
        int score1 = m_TotalCoin.INT - timeBonus;

        Request packet = new GameObject("Request").AddComponent<Request>();
        packet.JsonInsertString(m_Model.GetSessionKey(), "session_key");
        packet.JsonInsertString(GameExtern.GetPtr().AreaItem.ToString(), "area_id");
        packet.JsonInsertInt(GameExtern.GetPtr().Stage, "stage");
        packet.JsonInsertInt(score, "score");
        packet.JsonInsertInt(0, "remaining");
        packet.DoneFun = RecvStageClearPacket;
        packet.m_nCmd = Cmds.STAGE_CLEAR;

        VirtualServer.GetPtr().PushPacket(packet);
    }
}
