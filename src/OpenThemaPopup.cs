/*
 * Shows a popup for unlocking a new theme area. It loads a UI prefab under "UI Root", fills its
 * labels and four priced open buttons from the area's data, and places the area's shop building in
 * its locked animation. Init must run first, because it stores the previous and current areas and
 * the previous area's star total, which CreatePopup and SetButtonState read. A chosen open button
 * is checked against the user's gems and coins, confirmed, then sent as an AREA_BUY request, and
 * RecvAreaBuyPacket either applies the purchase or closes the popup. Closing plays a shrink effect
 * that ends in Release, which starts the new area's stage only if the open animation ran.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Over 100
/// </summary>
public class OpenThemaPopup : MonoBehaviour 
{
    //싱글톤
    private static OpenThemaPopup _instance = null;
    /// <summary>
    /// Lazy singleton: returns the cached instance, otherwise the first OpenThemaPopup found in the
    /// scene, otherwise one added to a new GameObject. Unity's overloaded bool check makes a
    /// destroyed instance count as missing, so the lookup runs again after Release.
    /// </summary>
    public static OpenThemaPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(OpenThemaPopup)) as OpenThemaPopup;
                if (!_instance)
                {
                    var obj = new GameObject("OpenThemaPopup");
                    _instance = obj.AddComponent(typeof(OpenThemaPopup)) as OpenThemaPopup;
                }
            }
            return _instance;
        }
    }

    private GameObject objPrefab;
    private GameObject objShop;
    /// <summary>
    /// Description and the four tier prices of the area being opened, read from the parsed JSON in
    /// Init before CreatePopup uses them.
    /// </summary>
    private AreaStruct m_AreaInfo;
    private AreaItems m_NowArea;
    private AreaItems m_PreArea;
    private UIWidget widgetBg;
    /// <summary>
    /// Stars earned in the previous area; SetButtonState compares this with each tier's RequireStar
    /// to pick the one open button that can be pressed.
    /// </summary>
    private int previousAreaStar;
    /// <summary>
    /// isSending blocks new open clicks while a purchase request is pending, and isOpenSuccess
    /// blocks them after a successful purchase.
    /// </summary>
    private bool isSending;
    private bool isOpenSuccess;

    /// <summary>
    /// Open buttons indexed by the number after "OpenBtn_" in their names; SetButtonState reads
    /// slots 1 to 3, and slot 0 when tier 3 qualifies, so the prefab is expected to hold all four
    /// buttons.
    /// </summary>
    private UIButton[] btnOpen = new UIButton[4];
    /// <summary>
    /// Tier of the last clicked button, kept so ConfirmOK can send it after the confirm box is
    /// accepted.
    /// </summary>
    private AreaBuyTypes openType;

    private SkeletonAnimation buildingAni;
    /// <summary>
    /// Set when the open animation starts; Release then starts the newly opened area's stage.
    /// </summary>
    private bool isOpenThema;
    /// <summary>
    /// Analytics values built when the request is sent and logged only when the purchase succeeds.
    /// </summary>
    private Dictionary<string, object> logParams = new Dictionary<string, object>();

    /// <summary>
    /// Order matters: m_AreaInfo, the two areas and previousAreaStar must be set before
    /// CreatePopup, because label text and button states are computed from them during creation.
    /// </summary>
    public void Init(AreaItems pre, AreaItems now)
    {
        isSending = false;
        isOpenSuccess = false;

        PopupUIManager.Instance.AddPopup(gameObject);
        m_AreaInfo = Extern.m_JsonParse.GetItemInfo(now);
        m_NowArea = now;
        m_PreArea = pre;
        previousAreaStar = ModelManager.GetInstance().GetStageModel().GetAreaStars(pre);

        CreatePopup();

        // The first widget named "Container" is both the target of the open and close grow effect
        // and the parent of the building, so CreateBuilding must run after this search.
        UIWidget[] wdgts = objPrefab.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < wdgts.Length; i++)
        {
            if (wdgts[i].name.Equals("Container"))
            {
                widgetBg = wdgts[i];
                break;
            }
        }

        CreateBuilding();
        // When the grow effect finishes, the method named "EndOpen" is invoked on this object.
        PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
    }
    /// <summary>
    /// Lifts the money bar 5 depth units above the popup panel so it stays visible; ClickClose
    /// restores it with ResetDepth.
    /// </summary>
    void EndOpen()
    {
        UIPanel pan = objPrefab.GetComponent<UIPanel>();
        UserMoneyUI.Instance.ChangeDepth(pan.depth + 5);
    }
    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/UI/OpenThemaPopup")) as GameObject;
        GameObject goRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = goRoot.transform;
        objPrefab.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f) ;

        UILabel[] lbls = objPrefab.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < lbls.Length; i++)
        {
            if (lbls[i].name.Equals("MsgLabel"))
            {
                lbls[i].trueTypeFont = Config.GetPtr().FONT;
				string msg = m_AreaInfo.Description2;
				lbls[i].text = msg;
            }
            else if (lbls[i].name.Equals("PreviousStarCount"))
            {
				// The label shows the previous area's name and its stars against three per stage,
				// with the stage count taken from the current area; for 10 stages and 17 stars it
				// reads "(17/30)".
				int count = Extern.m_JsonParse.GetStageCount(m_NowArea);
                lbls[i].trueTypeFont = Config.GetPtr().FONT;
				string msg = Extern.GetMsg("THEMA_NAME_" + m_PreArea.ToString()) + "(" + previousAreaStar + "/" + count*3 + ")";
				lbls[i].text = msg;
            }
        }

        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < btns.Length; i++)
        {
            if (btns[i].name.Equals("CloseBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickClose));
            }
            else if (btns[i].name.Contains("OpenBtn_"))
            {
                // The index comes from the name suffix, so "OpenBtn_2" gives 2 and uses the Open3
                // price; a suffix that is not a number makes Convert.ToInt32 throw.
                int nIdx = Convert.ToInt32(btns[i].name.Replace("OpenBtn_", string.Empty));
                AreaBuyPrice price = null;
                switch (nIdx)
                {
                    case 0: price = m_AreaInfo.Open1; break;
                    case 1: price = m_AreaInfo.Open2; break;
                    case 2: price = m_AreaInfo.Open3; break;
                    case 3: price = m_AreaInfo.Open4; break;
                }

                // ClickOpen is bound by name with the button's own GameObject as its argument, so
                // one handler can tell the four buttons apart by name.
                EventDelegate ed = new EventDelegate(this, "ClickOpen");
                ed.parameters[0] = new EventDelegate.Parameter();
                ed.parameters[0].obj = btns[i].gameObject;
                ed.parameters[0].expectedType = typeof(GameObject);
                EventDelegate.Add(btns[i].onClick, ed);

                btnOpen[nIdx] = btns[i];

				UISprite[] sprs = btns[i].gameObject.GetComponentsInChildren<UISprite>();
				foreach (UISprite spr in sprs) {
					// Tier 0 shows the icon of the area being opened, tiers 1 to 3 show the
					// previous area's icon.
					if (spr.name.Equals("ThemaIcon")) {
						if(nIdx >= 1)
						{
							spr.spriteName = "thema_" + m_PreArea.ToString();
						}else
						{
							spr.spriteName = "thema_" + m_NowArea.ToString();
						}
					}
				}

                UILabel[] lbsl = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < lbsl.Length; j++)
                {
                    // Star, gem and coin labels come from this tier's price; gem and coin amounts
                    // go through Extern.GetByTheThousands for grouping.
                    if (lbsl[j].name.Equals("StarCount"))
                    {
                        lbsl[j].text = price.RequireStar.ToString();
                    }
                    else if (lbsl[j].name.Equals("GemCount"))
                    {
                        lbsl[j].text = Extern.GetByTheThousands(price.RequireGem);
                    }
                    else if (lbsl[j].name.Equals("MoneyCount"))
                    {
                        lbsl[j].text = Extern.GetByTheThousands(price.RequireCoin);
                    }
                }
            }
        }

        // Called only after the button loop so that every btnOpen slot has been filled.
        SetButtonState();
    }

    /// <summary>
    /// First disables tiers 3 to 1 and their scale effects, then walks from 3 down to 1 and
    /// re-enables only the highest tier whose RequireStar the previous area's stars meet, provided
    /// the previous area's last stage is cleared. Example: with RequireStar 30, 20, 10 for tiers 3,
    /// 2, 1 and 25 stars, tier 2 is enabled and tiers 3 and 1 stay disabled.
    /// </summary>
    private void SetButtonState()
    {
        int i;
        for (i = btnOpen.Length - 1; i >= 1; i--)
        {
            btnOpen[i].enabled = false;

            UIButtonScale buttonScale = btnOpen[i].gameObject.GetComponent<UIButtonScale>();
            buttonScale.enabled = false;
        }

        // The loop variable is read after the loop: it holds the enabled tier's index after a
        // break, or 0 when no tier qualifies.
        for (i = btnOpen.Length - 1; i >= 1; --i)
        {
            AreaBuyPrice price = null;
            switch (i)
            {
                case 0: price = m_AreaInfo.Open1; break;
                case 1: price = m_AreaInfo.Open2; break;
                case 2: price = m_AreaInfo.Open3; break;
                case 3: price = m_AreaInfo.Open4; break;
            }

            if (previousAreaStar >= price.RequireStar && IsLastStageClear())
            {
                UISprite UISprite = btnOpen[i].GetComponent<UISprite>();
                UISprite.spriteName = "btn02";
                UISprite.alpha = 1f;
                btnOpen[i].enabled = true;

                UIButtonScale buttonScale = btnOpen[i].gameObject.GetComponent<UIButtonScale>();
                buttonScale.enabled = true;
                break;
            }
        }

        // Only when tier 3 itself was enabled is button 0 greyed out with "btn05" at 0.7 alpha and
        // disabled; otherwise button 0 keeps the state it had in the prefab.
        if (i == btnOpen.Length - 1)
        {
            UISprite UISprite = btnOpen[0].GetComponent<UISprite>();
            UISprite.spriteName = "btn05";
            UISprite.alpha = 0.7f;
            btnOpen[0].enabled = false;

            UIButtonScale buttonScale = btnOpen[0].gameObject.GetComponent<UIButtonScale>();
            buttonScale.enabled = false;
        }
    }

    /// <summary>
    /// The previous area counts as finished when its last stage, whose number equals the area's
    /// stage count, has at least one star.
    /// </summary>
    private bool IsLastStageClear()
    {
        int nLast = Extern.m_JsonParse.GetStageCount(m_PreArea);
        if (ModelManager.GetInstance().GetStageModel().GetStage(nLast, m_PreArea).STAR > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Loads the shop prefab named after the current area, parents it under the Container widget
    /// 100 units above centre, and moves it onto the popup's layer so the UI camera draws it.
    /// </summary>
    private void CreateBuilding()
    {
        objShop = Instantiate (Resources.Load("Prefabs/WorldObject/Shop_"+m_NowArea.ToString())) as GameObject;
        objShop.transform.parent = widgetBg.gameObject.transform;
        objShop.gameObject.layer = widgetBg.gameObject.layer;
        objShop.transform.localScale = new Vector3(1f, 1f, 1f);
        objShop.transform.localPosition = new Vector3(0f, 100f, 0f);

        buildingAni = objShop.GetComponentInChildren<SkeletonAnimation>();
        buildingAni.gameObject.layer = this.objPrefab.layer;
        // Sorting order 1 and the setup-pose reset come before the looping "0_lock" animation, so
        // the building starts in its locked look.
        buildingAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = 1;
        buildingAni.skeleton.SetToSetupPose();
        buildingAni.state.SetAnimation(0, "0_lock", true);
    }

    private void ClickOpen(GameObject objOpen)
    {
        // Both guards stop a second purchase while one is in flight or after one has succeeded.
        if (isSending)
            return;

        if (isOpenSuccess)
            return;

        int nIdx = Convert.ToInt32(objOpen.name.Replace("OpenBtn_", string.Empty));
        // Every index outside 0 to 3 leaves openType at the first tier and price at null.
        openType = AreaBuyTypes.AREA_BUY_1;
        AreaBuyPrice price = null;
        switch (nIdx)
        {
            case 0: price = m_AreaInfo.Open1; openType = AreaBuyTypes.AREA_BUY_1; break;
            case 1: price = m_AreaInfo.Open2; openType = AreaBuyTypes.AREA_BUY_2; break;
            case 2: price = m_AreaInfo.Open3; openType = AreaBuyTypes.AREA_BUY_3; break;
            case 3: price = m_AreaInfo.Open4; openType = AreaBuyTypes.AREA_BUY_4; break;
        }

        // Local checks against the cached gem and coin totals show the shortage message and sound
        // without sending a request; the server reply repeats these checks on its own.
        if (ModelManager.GetInstance().GetUserData().Gem < price.RequireGem)
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
            Sound.Play(SND.LACK_SND);
            return;
        }

        if (ModelManager.GetInstance().GetUserData().Coin < price.RequireCoin)
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
            Sound.Play(SND.LACK_SND);
            return;
        }

        // Only an accepted confirm box reaches ConfirmOK; cancelling leaves the popup open with
        // nothing sent.
        string msg = string.Format(Extern.GetMsg("OPEN_THEMA_QUESTION"), Extern.GetMsg("THEMA_NAME_" + m_NowArea.ToString()));
        GameExtern.ConfirmBox(msg, ConfirmOK, null);
    }

    private void ConfirmOK()
    {
        Sound.Play(SND.SELECT_BT_SND);
        // Once isSending is set, ClickOpen returns early until RecvAreaBuyPacket clears it.
        SendAreaBuyPacket(m_NowArea.ToString(), (int)openType);
        isSending = true;
    }

    //패킷 보내고
    private void SendAreaBuyPacket(string area_id, int open_type)
    {
        // Builds a Request GameObject holding the session key, area id and tier, sets
        // RecvAreaBuyPacket as its callback and queues it. The analytics values are captured here,
        // so they record gems and coins before the purchase.
        ModelManager aLzyWrkModelMngr = ModelManager.GetInstance();

        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(aLzyWrkModelMngr.GetSessionKey(), "session_key");
        req.JsonInsertString(area_id, "area_id");
        req.JsonInsertInt(open_type, "open_type");
        req.DoneFun = RecvAreaBuyPacket;
        req.m_nCmd = Cmds.AREA_BUY;
        VirtualServer.GetPtr().PushPacket(req);

        // The previous theme is looked up again through GameExtern for the analytics star count
        // instead of reusing m_PreArea.
        AreaItems previousThemaID = GameExtern.GetPtr().GetPreviousThemaID(m_NowArea);
        int previousThemaStar = ModelManager.GetInstance().GetStageModel().GetAreaStars(previousThemaID);

        // The same dictionary is reused for every send, so it is cleared first; Dictionary.Add
        // throws on a key that is already present.
        logParams.Clear();
        logParams.Add("Open Thema", GameExtern.GetPtr().GetThemaName(m_NowArea));
        logParams.Add("Open Type", open_type);
        logParams.Add("Previous Thema Star", previousThemaStar);
        logParams.Add("Current Gem", ModelManager.GetInstance().GetUserData().Gem);
        logParams.Add("Current Coin", ModelManager.GetInstance().GetUserData().Coin);
    }

    void RecvAreaBuyPacket(JSONNode response, Errors error)
    {
        // Cleared before the switch so every outcome, including errors, unblocks the open buttons.
        isSending = false;
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    // The opened area's name is read from response["area"]["area"] and parsed into
                    // AreaItems; Enum.Parse throws if the name matches no member.
                    var newArea = (AreaItems)Enum.Parse(typeof(AreaItems), response["area"]["area"].Value);
                    WorldObjectManager.GetPtr().AreaBuy(newArea);
                    UserMoneyUI.Instance.UpdateUserMoney();
                    // OpenAnimation runs when the user dismisses this OK box.
                    GameExtern.OkBox(Extern.GetMsg("OPEN_NEW_STORE"), OpenAnimation);
                    FacebookSDKManager.Instance.LogEvent("Thema Open", logParams);

                    // The popup stays open after success so the open animation can play;
                    // isOpenSuccess keeps the buttons inert.
                    isOpenSuccess = true;
                    break;
                }
            // Server-reported shortages show the same message and sound as the local checks and
            // then close the popup; any other error closes it with no message.
            case Errors.NOT_ENOUGHT_COIN:
                GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
                Sound.Play(SND.LACK_SND);

                ClickClose();
                break;
            case Errors.NOT_ENOUGHT_GEM:
                GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
                Sound.Play(SND.LACK_SND);

                ClickClose();
                break;
            default:
                ClickClose();
                break;
        }
    }

    /// <summary>
    /// Plays "1_open" once from the setup pose; isOpenThema makes the later Release start the new
    /// area's stage.
    /// </summary>
    private void OpenAnimation()
    {
        isOpenThema = true;
        buildingAni.skeleton.SetToSetupPose();
        buildingAni.state.SetAnimation(0, "1_open", false);

        Sound.Play(SND.RESTAURANT_SND);
    }

    /// <summary>
    /// Restores the money bar depth and unregisters the popup before the shrink effect, which calls
    /// "Release" by name when it ends.
    /// </summary>
    private void ClickClose()
    {
        UserMoneyUI.Instance.ResetDepth();
        PopupUIManager.Instance.RemoveObject(gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
    }

    /// <summary>
    /// Same teardown as ClickClose but without the close effect, so Release runs at once.
    /// </summary>
    private void ClickCloseOther()
    {
        UserMoneyUI.Instance.ResetDepth();
        PopupUIManager.Instance.RemoveObject(gameObject);
        Release();
    }

    private void Release()
    {
        // The stage is started before the popup objects are destroyed; Unity's Destroy takes
        // effect at the end of the frame.
        if (isOpenThema)
            WorldManager.GetPtr().StartStage(m_NowArea);

        Destroy(objShop);
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
}
