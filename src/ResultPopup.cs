/*
 * Shows the end-of-stage result popup. Init takes the round's scores, works out success and the
 * star count from the stage's thresholds, records quest triggers and an analytics event, then
 * builds the UI from a prefab by finding children by name. The rest runs as a callback chain: the
 * grow-edge open show calls EndOpen, which starts the per-frame score count and slides in the
 * helper. The count releases the paused star animation and the timed gem effects, and the helper's
 * arrival unlocks the buttons. Closing fades the screen, destroys the popup objects and loads the
 * stage scene, while retry reloads the game scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class ResultPopup : MonoBehaviour {

#region -passiveValue.
    private static ResultPopup _instance = null;
    public static ResultPopup Instance
    {
        get
        {
            // Unity's object-to-bool conversion is false for both null and a destroyed object. So
            // after Release destroys the popup, the next access searches the scene again and, if
            // it finds none, creates a fresh GameObject named ResultPopup with this component.
            if (_instance == false)
            {
                _instance = FindObjectOfType(typeof(ResultPopup)) as ResultPopup;
                if (_instance == false)
                {
                    GameObject obj = new GameObject();
                    obj.name = "ResultPopup";
                    _instance = obj.AddComponent(typeof(ResultPopup)) as ResultPopup;
                }
            }
            
            return _instance;
        }
    }
#endregion
    
#region -param.
    private string curAniName = string.Empty;
    private GameObject objPrefab = null;
    private UISprite sprLeftArrow = null;
    private UISprite sprRightArrow = null;
    private SkeletonAnimation saResultEffect = null;
    private SkeletonAnimation saNewRecordEffect = null;
    private SkeletonAnimation saGiftBox = null;
    /// <summary>
    /// Indexed by the number after GemEffect_ in each child's name, so the prefab's gem children
    /// must be suffixed 0 to 2. isGemEffectStart uses the same indices.
    /// </summary>
    private SkeletonAnimation[] saGem = new SkeletonAnimation[3];
    private bool[] isGemEffectStart = new bool[3];
    private UILabel labelReceipts = null;
    private UILabel labelTip = null;
    private UILabel labelTimeBonus = null;
    private UILabel labelTotal = null;
    private UILabel labelExplain = null;
    private UIButton btnOk = null;
    private UIButton btnUpgrade = null;
    private UIButton btnGiftBox = null;
    private UISprite sprMentBack = null;
    private UILabel labelMent = null;
    private UIWidget widgetBg = null;
    private GameObject objNorma = null;
    private GameObject objFlowerEffect = null;
    private float[] positionStarBack = new float[3];

    private bool isSuccess = false;
    private int receiptsScore = 0;
    private int tipScore = 0;
    private int timeBonusScore = 0;
    private int totalScore = 0;
    private bool isNewRecord = false;
    /// <summary>
    /// Seconds elapsed since the score count began; Init resets it, and it advances only while
    /// isScoreAni is set.
    /// </summary>
    private float changAniTime = 0.0f;
    private bool isScoreAni = false;

    private StageGiftBox eventType = StageGiftBox.GB_0000;
    private int eventValue = 0;
    private string eventName;
    private SkeletonAnimation boxEventAni = null;
    private BOX_MOTION curBoxMotion = BOX_MOTION.NONE;

    /// <summary>
    /// Length of the score count in seconds, set by SetResultState: the star animation's duration
    /// plus one on success, or a fixed 1.5 on failure.
    /// </summary>
    private float scoreAniTime = 0.0f;

    private bool isNonService = false;
    /// <summary>
    /// True from Init until HelperAct runs. ClickOK and ClickUpgrade return early while it is set,
    /// so the popup cannot close during its opening sequence.
    /// </summary>
    private bool isOpenShowing = false;

    private int oldStarCount = 0;
    private int curStarCount = 0;
    /// <summary>
    /// Score thresholds for the stage, in order, with index 0 as the pass mark. Init reads index 0
    /// without a count check, so the stage setting must hold at least one entry.
    /// </summary>
    private List<int> starScoreList = null;


    private SkeletonAnimation helperAni = null;
    private NORMA_MOTION helperMotion = NORMA_MOTION.NONE;

    /// <summary>
    /// Reused for each result event; Init clears it first because Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    private Dictionary<string, object> logParams = new Dictionary<string, object>();
#endregion
    
#region -function.
    /// <summary>
    /// Called every frame, but UpdateScoreEffect returns at once until EndOpen sets isScoreAni.
    /// </summary>
    void Update() {
        UpdateScoreEffect();
    }
    
    public void Init(int Receipts, int Tip, int TimeBonus, int OldStar, int OldScore, int EventGem, int EventCoin, bool IsNonService) {
        // When both rewards are positive, the coin block runs second and wins. eventName becomes
        // the suffix of the gift box animation names: EventGem 5 gives jem_5, so the open
        // animation is 1_jem_5.
        if (EventGem > 0) {
            eventType = StageGiftBox.GB_0001;
            eventValue = EventGem;
            eventName = "jem_" + eventValue;            
        }
        if(EventCoin > 0) {
            eventType = StageGiftBox.GB_0002;
            eventValue = EventCoin;
            eventName = "cony_" + EventCoin;
        }
        
        isOpenShowing = true;
        isNonService = IsNonService;
        PopupUIManager.Instance.AddPopup(this.gameObject);
        receiptsScore = Receipts;
        tipScore = Tip;
        timeBonusScore = TimeBonus;
        totalScore = receiptsScore + tipScore + timeBonusScore;
        
        changAniTime = 0.0f;
        isScoreAni = false;
        isNewRecord = false;
        
        // Star count example: with thresholds 1000, 2000, 3000 a total of 2500 passes the first
        // test, and the loop counts 1000 and 2000 for two stars. A total of 900 is below the pass
        // mark and gives zero stars.
        starScoreList = Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage).Stars;
        if(totalScore < starScoreList[0]) {
            isSuccess = false;
            curStarCount = 0;
            Sound.Play(SND.RESULT_FALE_SND, false);
            Config.GetPtr().SetFocusStage(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage);
        }
        else {
            isSuccess = true;
            for(int i = 0; i < starScoreList.Count; i++) {
                if(starScoreList[i] <= totalScore) {
                    curStarCount++;
                }
            }
            
            // The focus moves one stage past the current one, capped at the area's stage count:
            // with 10 stages, stage 10 gives 11, which is held at 10.
            int MaxStage = Extern.m_JsonParse.GetStageCount(GameExtern.GetPtr().AreaItem);
            int nextStage = GameExtern.GetPtr().Stage + 1;
            if (nextStage >= MaxStage) {
                nextStage = MaxStage;
            }          
            Config.GetPtr().SetFocusStage(GameExtern.GetPtr().AreaItem, nextStage);
        }
        // isSuccess, curStarCount and oldStarCount must all be set before CreatePopup, which uses
        // them to choose the backgrounds, hide gems and pick the message.
        oldStarCount = OldStar;
        
        CreatePopup();
        // Must follow CreatePopup, which binds the arrow sprites and the explain label this method
        // writes to.
        CreateRankScroll();
        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget item in widgets) {
            if (item.name.Equals("Bg")) {
                widgetBg = item;
                // The open show receives EndOpen by name as a string, so a rename of that method
                // must be matched here. The first child named Bg is kept because the close show
                // later targets it too.
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndOpen");
                break;
            }
        }
        
#region -pack.
        // C_1004 fires only on a first clear, old 0 and now at least one star. C_2003 gets the
        // number of new stars, so old 1 and current 3 give 2.
        if(curStarCount == 0){			
            ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_1006, 1);
        }
        if(oldStarCount == 0 && curStarCount >= 1) {
            ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_1004, 1);
        }
        if(TimeBonus > 0) {
            ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_1007, TimeBonus);
        }
        if(oldStarCount < curStarCount) {
            ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_2003, (curStarCount-oldStarCount));
        }
        
        // GQ_1011 and GQ_1012 test the game manager's time bonus, while C_1007 above uses the
        // TimeBonus argument.
        if(GameManager.GetPtr().m_TimeBonus.INT > 0) {
            ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1011, GameManager.GetPtr().m_TimeBonus.INT);
        }
        if(!(GameManager.GetPtr().m_UseTrashCan)) {
            ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1013);
        }
        if(GameManager.GetPtr().m_TimeBonus.INT > 0) {
            int usedTime = (int)GameManager.GetPtr().m_GameUI.m_PlayTime;
            ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1012, usedTime);
        }
        if(totalScore > 0) {
            ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1015, totalScore);
        }
        if(Tip > 0) {
            ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1016, Tip);
        }
        // isNewRecord is set here even on failure, but its badge is shown only from
        // ResultEffectEndMotion. That handler is hooked up on the success path only.
        if(OldScore < totalScore) {
            isNewRecord = true;
            ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1019);
        }      
        if(curStarCount >= 3) {
            ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1023);
        }
        SendQuestPacket();
#endregion
#region -analytics.
        logParams.Clear();
        logParams.Add("Current Thema", GameExtern.GetPtr().GetAreaString());
        logParams.Add("Current Stage", GameExtern.GetPtr().Stage);
        logParams.Add("Previous Star", OldStar);
        logParams.Add("Current Star", curStarCount);
        logParams.Add("Bonus Time", TimeBonus);
        logParams.Add("Previous Coin", OldScore);
        logParams.Add("Curent Coin", totalScore);
        logParams.Add("Use Item Count", GameExtern.GetPtr().m_UseItemList.Count);
        // Items are joined with a bar: items A and B build A|B|, and the trailing bar is cut to
        // give A|B. The count check guarantees there is a bar to cut.
        if(GameExtern.GetPtr().m_UseItemList.Count > 0) {
            string usedItem = string.Empty;
            foreach (InGameItems item in GameExtern.GetPtr().m_UseItemList) {
                usedItem += item.ToString();
                usedItem += "|";
            }
            //맨 끝의 "|" 떼기.
            usedItem = usedItem.Substring(0, usedItem.Length - 1);
            logParams.Add("Use Item ID", usedItem);
        }
        
        FacebookSDKManager.Instance.LogEvent("Game Result", logParams);
#endregion
    }
    
    /// <summary>
    /// Instantiates the popup under UI Root and binds fields by searching each component type for
    /// children with fixed names. These searches skip inactive children. A name missing from the
    /// prefab leaves its field null, and the later accesses throw.
    /// </summary>
    private void CreatePopup()
    {
        //prefab.
        objPrefab = Instantiate(Resources.Load("Over100/UI/ResultPopup")) as GameObject;
        GameObject objRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = objRoot.transform;
        objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        objPrefab.transform.localPosition = new Vector3(0, -60.0f, 0);
        
        UI2DSprite[] spr2D = objPrefab.GetComponentsInChildren<UI2DSprite>();
        foreach (UI2DSprite item in spr2D) {
            // Back1 stays visible only on success and Back2 only on failure.
            if (item.name.Equals("Back1")) {
                if (!(isSuccess)) {
                    item.gameObject.SetActive(false);
                }
            }
            else if (item.name.Equals("Back2")) {
                if(isSuccess) {
                    item.gameObject.SetActive(false);
                }
            }
        }

        SkeletonAnimation[] spineAni = objPrefab.GetComponentsInChildren<SkeletonAnimation>();
        foreach (SkeletonAnimation item in spineAni) {
            if (item.name.Equals("StarEffect")) {
                saResultEffect = item;
            }
            else if(item.name.Contains("GemEffect_")) {
                // The suffix becomes the array index, so GemEffect_1 fills slot 1. A non-numeric
                // suffix throws FormatException, and one above 2 falls outside the three-slot
                // arrays.
                int starCount = System.Convert.ToInt32(item.name.Replace("GemEffect_", string.Empty));
                saGem[starCount] = item;
                saGem[starCount].state.SetAnimation(0, "jem_wait", true);
                isGemEffectStart[starCount] = false;
                if(!isSuccess) {	//실패
                    saGem[starCount].gameObject.SetActive(false);			
                }
                else {	//성공
                    // Gems for stars earned before are hidden, so only newly earned ones can
                    // animate: an old count of 1 hides slot 0 only.
                    if(starCount < oldStarCount) {
                        saGem[starCount].gameObject.SetActive(false);
                    }
                }
            }
            if (item.name.Equals("NewRecordEffect")) {
                saNewRecordEffect = item;
                saNewRecordEffect.gameObject.SetActive(false);
            }
        }

        UISprite[] sprite = objPrefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite item in sprite) {
            if (item.name.Equals("LeftArrow")) {
                sprLeftArrow = item;
            }
            else if (item.name.Equals("RightArrow")) {
                sprRightArrow = item;
            }
            else if (item.name.Equals("MentBack")) {
                sprMentBack = item;
                UILabel menttxt = sprMentBack.gameObject.GetComponentInChildren<UILabel>();
                menttxt.trueTypeFont = Config.GetPtr().FONT;
                // Zero to two stars pick a message whose key depends on isNonService, while three
                // stars hide the balloon. Only a balloon still shown is closed by CloseMent,
                // invoked by name after five seconds.
                switch (curStarCount) {
                    case 0:
                        if(isNonService) {
                            menttxt.text = Extern.GetMsg("RESULT_MENT_0");
                        }
                        else {
                            menttxt.text = Extern.GetMsg("RESULT_MENT_3");
                        }
                        break;
                    case 1:
                        if(isNonService) {
                            menttxt.text = Extern.GetMsg("RESULT_MENT_1");
                        }
                        else {
                            menttxt.text = Extern.GetMsg("RESULT_MENT_4");
                        }
                        break;
                    case 2:
                        if(isNonService) {
                            menttxt.text = Extern.GetMsg("RESULT_MENT_2");
                        }
                        else {
                            menttxt.text = Extern.GetMsg("RESULT_MENT_5");
                        }
                        break;
                    default:
                        sprMentBack.gameObject.SetActive(false);
                        break;
                }
                if(sprMentBack.gameObject.activeSelf) {
                    Invoke("CloseMent", 5.0f);
                }
            }
        }

        UILabel[] label = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel item in label) {
            if (item.name.Equals("ReceiptsScore")) {
                labelReceipts = item;
            }
            else if (item.name.Equals("TipScore")) {
                labelTip = item;
            }
            else if (item.name.Equals("TimeBonusScore")) {
                labelTimeBonus = item;
            }
            else if (item.name.Equals("TotalScore")) {
                labelTotal = item;
            }
            else if (item.name.Equals("Explain")) {
                item.trueTypeFont = Config.GetPtr().FONT;
                labelExplain = item;
                labelExplain.text = string.Empty;
            }
            else if(item.name.Contains("TotalScore_Title")) {
                item.trueTypeFont = Config.GetPtr().FONT;
                item.text = Extern.GetMsg("EARNED_NOW");
            }
            else if(item.name.Contains("ReceiptsScore_Title")) {
                item.trueTypeFont = Config.GetPtr().FONT;
                item.text = Extern.GetMsg("EARNINGS");
            }
            else if(item.name.Contains("TipScore_Title")) {
                item.trueTypeFont = Config.GetPtr().FONT;
                item.text = Extern.GetMsg("TIPS");
            }
            else if(item.name.Contains("TimeBonus_Title")) {
                item.trueTypeFont = Config.GetPtr().FONT;
                item.text = Extern.GetMsg("TIME_BONUS");
            }
        }
        labelReceipts.text = Extern.GetByTheThousands(receiptsScore);
        labelTip.text = Extern.GetByTheThousands(tipScore);
        labelTimeBonus.text = Extern.GetByTheThousands(timeBonusScore);
        // The total starts at zero; UpdateScoreEffect counts it up once the open show ends.
        labelTotal.text = "0";
        
        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton item in btns) {
            if (item.name.Equals("OKBtn")) {
                btnOk = item;
                btnOk.onClick.Add(new EventDelegate(ClickOK));
            }
            else if (item.name.Equals("UpgradeBtn")) {
                btnUpgrade = item;
                btnUpgrade.onClick.Add(new EventDelegate(ClickUpgrade));
            }
            else if (item.name.Equals("GiftBoxBtn")) {
                btnGiftBox = item;
                btnGiftBox.onClick.Add(new EventDelegate(ClickGiftBox));
                saGiftBox = btnGiftBox.GetComponentInChildren<SkeletonAnimation>();
                // Hidden here; SetResultState shows it again when a success comes with an event
                // reward.
                btnGiftBox.gameObject.SetActive(false);
            }
        }

        // Runs last because it needs the buttons and the result effect bound above.
        SetResultState();
    }
    
    void CloseMent() {
        sprMentBack.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Named as a string in Init's open show call; starts the score count and the helper's
    /// slide-in.
    /// </summary>
    void EndOpen() 
    {
        isScoreAni = true;
        Sound.Play(SND.RESULT_COUNT_SND, false);
        
        CreateHelper();
    }
    
    /// <summary>
    /// Hooked to the star animation's Complete event on success only. That animation does not loop,
    /// so the event marks the end of the star reveal. The new record badge then plays start once
    /// and loops wait. Three stars also add a flower effect, created without a parent.
    /// </summary>
    void ResultEffectEndMotion(Spine.AnimationState state, int trackIndex, int loopcnt) {
        if(isNewRecord) {
            saNewRecordEffect.gameObject.SetActive(true);
            saNewRecordEffect.skeleton.SetToSetupPose();
            saNewRecordEffect.state.SetAnimation(0, "start", false);
            saNewRecordEffect.state.AddAnimation(0, "wait", true, 0.0f);
        }
        if(curStarCount == 3) {
            objFlowerEffect = Instantiate(Resources.Load("Prefabs/Effect/ResultStarEffect")) as GameObject;
        }
    }
    
    void UpdateScoreEffect() {
        if(!(isScoreAni)) {
            return;
        }
        changAniTime += Time.deltaTime;
        // The count is linear: a total of 3000 over 2.5 seconds shows 1200 after 1 second. Once
        // the cast value reaches the total, the count stops and the exact total is shown; a total
        // of 0 ends it on the first frame.
        float updateScore = changAniTime * totalScore / scoreAniTime;
        if((int)updateScore >= totalScore) {
            isScoreAni = false;
            updateScore = (float)totalScore;			
        }
        // SetResultState holds the success animation at timeScale 0. It is released once, when the
        // shown score first reaches the pass mark, and the zero check keeps StartGemEffect from
        // running again.
        if(isSuccess && saResultEffect.timeScale == 0.0f) {
            if((int)updateScore >= starScoreList[0]) {
                saResultEffect.timeScale = 1.0f;
                StartGemEffect();
            }
        }
        labelTotal.text = Extern.GetByTheThousands((int)updateScore);
    }
    
    /// <summary>
    /// Schedules GemEffect_0 to GemEffect_2 by name at 1.0, 1.3 and 1.6 seconds, for earned stars
    /// whose gem is still active. With old 1 and current 3 stars, gems 1 and 2 play at 1.3 and 1.6
    /// seconds.
    /// </summary>
    void StartGemEffect() {
        for(int i=0; i < 3; i++) {
            if(i >= curStarCount) {
                continue;
            }
            if(!(saGem[i].gameObject.activeSelf)) {
                continue;
            }
            isGemEffectStart[i] = true;
            Invoke("GemEffect_" + (i), (1.0f+(i*0.3f)));
        }
    }
    void GemEffect_0() {
        Sound.Play(SND.RESULT_STAR_SND, false);
        saGem[0].state.SetAnimation(0, "jem", false);
    }
    void GemEffect_1() {
        Sound.Play(SND.RESULT_STAR_SND, false);
        saGem[1].state.SetAnimation(0, "jem", false);
    }
    void GemEffect_2() {
        Sound.Play(SND.RESULT_STAR_SND, false);
        saGem[2].state.SetAnimation(0, "jem", false);
    }
    
    void SetResultState() {
        if(isSuccess) {
            btnUpgrade.normalSprite = "btn_2";
            // An event reward replaces OK and Upgrade with the gift box until EndBoxMotion
            // restores them.
            if(eventType != StageGiftBox.GB_0000) {
                btnOk.gameObject.SetActive(false);
                btnUpgrade.gameObject.SetActive(false);
                btnGiftBox.gameObject.SetActive(true);
                // Fetched after the button is activated, because GetComponentInChildren without
                // arguments ignores inactive objects.
                boxEventAni = btnGiftBox.GetComponentInChildren<SkeletonAnimation>();
                boxEventAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndBoxMotion);
                SetBoxMotion(BOX_MOTION.WAIT);
            }
            // The animation is chosen by count, such as star_2, and paused at timeScale 0 until
            // UpdateScoreEffect releases it. The count lasts its duration plus one second, so a 2
            // second animation gives a 3 second count. A missing star_N animation leaves ani null.
            curAniName = "star_" + curStarCount;
            saResultEffect.skeleton.SetToSetupPose();
            saResultEffect.state.SetAnimation(0, curAniName, false);
            saResultEffect.timeScale = 0.0f;
            saResultEffect.state.Complete += new Spine.AnimationState.CompleteDelegate(ResultEffectEndMotion);
            Spine.Animation ani = saResultEffect.Skeleton.Data.FindAnimation(curAniName);
            scoreAniTime = ani.Duration + 1.0f;
        }
        else {
            // On failure the fail animation loops at once and the count takes a fixed 1.5 seconds;
            // no Complete handler is added.
            btnUpgrade.normalSprite = "btn_1";
            saResultEffect.skeleton.SetToSetupPose();
            saResultEffect.state.SetAnimation(0, "fail", true);
            saResultEffect.timeScale = 1.0f;
            scoreAniTime = 1.5f;
        }
    }
    
    /// <summary>
    /// Without friend data, the arrows are hidden and the explain label shows a login prompt.
    /// Otherwise at most 20 friend rows are built in list order, ranked from 1.
    /// </summary>
    void CreateRankScroll() {
        if(GameExtern.GetPtr().m_FaceBookFriend == null) {
            sprLeftArrow.enabled = false;
            sprRightArrow.enabled = false;
            labelExplain.text = Extern.GetMsg("LET_IS_LOGIN");
            return;
        }
        UIScrollView scrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        UIGrid rankGrid = objPrefab.GetComponentInChildren<UIGrid>();
        UIPanel scrollPanel = scrollView.gameObject.GetComponent<UIPanel>();
        List<FacebookFriend> scoreList = GameExtern.GetPtr().m_FaceBookFriend.GetFriendScore(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage);
        FacebookFriend addInfo;
        int listCount = scoreList.Count;
        if(listCount > 20) {
            listCount = 20;
        }
        for(int i=0; i<listCount; ++i) {
            addInfo = scoreList[i];
            GameObject cell = Instantiate(Resources.Load("Over100/UI/UserRankCell")) as GameObject;
            cell.name = string.Format("cell_{0}", i);
            cell.transform.parent = rankGrid.gameObject.transform;
            cell.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // The player's own row gets another sprite on the first UISprite the search finds in
            // the cell.
            if(addInfo.ME) {
                UISprite sprBack = cell.GetComponentInChildren<UISprite>();
                sprBack.spriteName = "photo_user";
            }
            UILabel[] label = cell.GetComponentsInChildren<UILabel>();
            foreach (UILabel item in label) {
                if (item.name.Equals("ranking")) {
                    item.text = (i+1).ToString();
                }
                else if (item.name.Equals("name")) {
                    item.trueTypeFont = Config.GetPtr().FONT;
                    item.text = addInfo.UserName;
                }
                else if (item.name.Equals("score")) {
                    item.trueTypeFont = Config.GetPtr().FONT;
                    item.text = Extern.GetByTheThousands(addInfo.GetScore(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage));
                }
            }
            UITexture photoTex = cell.GetComponentInChildren<UITexture>();
            // A Photo component added to each cell loads the picture from PictureUrl into that
            // cell's texture.
            Photo phthoSprite = cell.AddComponent(typeof(Photo)) as Photo;
            phthoSprite.SetInfoFromUrl(addInfo.PictureUrl, photoTex, LayerMask.NameToLayer("NGUI"));
        }
        // Layout is refreshed after all cells exist. OnDragFinished is then called once directly,
        // so the arrows match the starting position before any drag.
        rankGrid.Reposition();
        scrollPanel.Refresh();
        scrollView.disableDragIfFits = true;
        scrollView.onDragFinished = OnDragFinished;
        OnDragFinished();
    }
    
    /// <summary>
    /// Shows both arrows, then hides one based on the panel's constrain offset for the content
    /// bounds. A non-negative x hides the right arrow and any other x hides the left, so each call
    /// hides exactly one.
    /// </summary>
    void OnDragFinished() {
        sprLeftArrow.enabled = true;
        sprRightArrow.enabled = true;
        UIScrollView scrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        UIPanel scrollPanel = scrollView.gameObject.GetComponent<UIPanel>();
        Vector3 vOffset = scrollPanel.CalculateConstrainOffset(scrollView.bounds.min, scrollView.bounds.max);
        if(vOffset.x >= 0.0f) {
            sprRightArrow.enabled = false;
        }
        else if(vOffset.x <= 0.0f) {
            sprLeftArrow.enabled = false;
        }        
    }
    
    /// <summary>
    /// The helper keeps its prefab position as its local position under the popup and slides in
    /// from 400 units to the left. HelperAct is named as a string for the end of the move.
    /// </summary>
    void CreateHelper() {
        //prefab.
        objNorma = Instantiate(Resources.Load("Prefabs/Char/PopupNorma")) as GameObject;
        Vector3 vPos = objNorma.transform.position;
        objNorma.transform.parent = objPrefab.transform;
        objNorma.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        objNorma.transform.localPosition = vPos;
        
        Vector3 vStartPos = vPos;
        vStartPos.x -= 400.0f;
        Vector3 vEndPos = vPos;
        PopupUIManager.Instance.HelperOpen_Move(objNorma, vStartPos, vEndPos, this.gameObject, "HelperAct", UITweener.Method.EaseInOut, 0.15f);
    }
    /// <summary>
    /// Zero stars, or any count outside 1 to 3, play the fail motion. Clearing isOpenShowing here
    /// is what lets OK and Upgrade respond.
    /// </summary>
    void HelperAct() {
        helperAni = objNorma.GetComponentInChildren<SkeletonAnimation>();
        switch (curStarCount) {
            case 1:
                SetHelperMotion(NORMA_MOTION.STAR_1);	
                break;
            case 2:
                SetHelperMotion(NORMA_MOTION.STAR_2);
                break;
            case 3:
                SetHelperMotion(NORMA_MOTION.STAR_3);
                break;
            default:
                SetHelperMotion(NORMA_MOTION.FAIL);	
                break;
        }
        helperAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndHelperMotion);
        isOpenShowing = false;
    }
    /// <summary>
    /// Returns the skeleton to its setup pose before each switch, so bones keyed by the previous
    /// animation do not carry over. HelperAct never chooses IDLE.
    /// </summary>
    void SetHelperMotion(NORMA_MOTION motion) {
        helperAni.skeleton.SetToSetupPose();
        helperMotion = motion;	        
        switch (helperMotion) {
            case NORMA_MOTION.STAR_1:
                helperAni.state.SetAnimation(0, "1star", true);
                break;
            case NORMA_MOTION.STAR_2:
                helperAni.state.SetAnimation(0, "2star", true);
                break;
            case NORMA_MOTION.STAR_3:
                helperAni.state.SetAnimation(0, "3star", true);
                break;
            case NORMA_MOTION.FAIL:
                helperAni.state.SetAnimation(0, "fail", true);
                break;
            case NORMA_MOTION.IDLE:
                helperAni.state.SetAnimation(0, "idle", true);
                break;
        }
    }
    void EndHelperMotion(Spine.AnimationState state, int trackIndex, int loopcnt) {
    }
    
    void ClickGiftBox() {
        // Disabling the collider makes the open motion start only once.
        btnGiftBox.GetComponent<BoxCollider>().enabled = false;
        SetBoxMotion(BOX_MOTION.OPEN);		
    }
    
    void ClickOK()
    {
        if(isOpenShowing) {
            return;
        }
        Sound.Play(SND.SELECT_BT_SND, false);
        // Removed from the popup manager before the close show. The show names CloseResultPopup,
        // which fades to black and then, through GoStageScene, releases the objects and loads the
        // stage scene.
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "CloseResultPopup");
    }
    
    void ClickClose() {
        ClickOK();
    }
    
    void CloseResultPopup() {
		FadeInOut.StartAlphaFade(Color.black, false, 1.0f, 0.0f, new System.Action(GoStageScene));
    }
    
    void GoStageScene() {
        Release();
        Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
    }
    
    void ClickUpgrade() {
        if(isOpenShowing) {
            return;
        }
        Sound.Play(SND.SELECT_BT_SND, false);
        // On success Upgrade acts as retry behind a confirm box. On failure it sets the upgrade
        // shop flag and closes the same way as OK.
        if(isSuccess) {
            GameExtern.ConfirmBox(Extern.GetMsg("RETRY_GAME"), new PopupCallBackFunc(RetryGame));
        }
        else {
            GameExtern.GetPtr().m_IsUpgradeShop = true;
            PopupUIManager.Instance.RemoveObject(this.gameObject);
            PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "CloseResultPopup");
        }
    }
    
    /// <summary>
    /// Rebuilds the item list for the next game from the area's three item slots. A slot's product
    /// ID is added only when its shop display reports SoldOut, and then the game scene loads.
    /// </summary>
    void RetryGame() {
        GameExtern.GetPtr().m_UseItemList.Clear();
        for(int i = 0; i < 3; ++i) {
            InGameItemsStruct connectItem = Extern.m_JsonParse.GetGameItem(GameExtern.GetPtr().AreaItem, i);
            InGameItemShop item = JsonParse.GetInstance().GetInGameItemShopDisplay(GameExtern.GetPtr().AreaItem, connectItem.SpcialItemId);
            if(item.IsSale == SaleState.SoldOut) {
                GameExtern.GetPtr().m_UseItemList.Add(item.ProductId);
            }
        }
        Extern.GoScene(SCENE.GAME, SCENE.NONE);
    }
#endregion

    /// <summary>
    /// The flower effect was created without a parent, so it has to be destroyed on its own. The
    /// helper and prefab go before the popup object itself.
    /// </summary>
    void Release() {
        //flower effect destroy.
        if(objFlowerEffect != null) {
            Destroy(objFlowerEffect);
        }
        Destroy(objNorma);
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
    
    /// <summary>
    /// WAIT loops, while OPEN and REWARD play once with eventName as the suffix, such as 1_jem_5
    /// and then 2_jem_5.
    /// </summary>
    void SetBoxMotion(BOX_MOTION motion) {
        boxEventAni.skeleton.SetToSetupPose();
        curBoxMotion = motion;		
        switch (curBoxMotion) {
            case BOX_MOTION.WAIT:
                boxEventAni.state.SetAnimation(0, "0_wait", true);
                break;
            case BOX_MOTION.OPEN:
                Sound.Play(SND.GIFT_GET_SND, false);
                boxEventAni.state.SetAnimation(0, "1_" + eventName, false);					
                break;
            case BOX_MOTION.REWARD:
                boxEventAni.state.SetAnimation(0, "2_" + eventName, false);
                break;
        }
    }
    
    /// <summary>
    /// Complete also fires at the end of each WAIT loop, which the default case ignores. OPEN
    /// chains into REWARD, and the end of REWARD removes the box animation and brings back OK and
    /// Upgrade.
    /// </summary>
    void EndBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt) {
        switch (curBoxMotion) {
            case BOX_MOTION.OPEN:
                SetBoxMotion(BOX_MOTION.REWARD);
                break;
            case BOX_MOTION.REWARD:
                Destroy(boxEventAni.gameObject);
                btnGiftBox.gameObject.SetActive(false);
                btnOk.gameObject.SetActive(true);
                btnUpgrade.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }
    
#region -quest.
	/// <summary>
	/// An empty quest string sends nothing. Otherwise a Request object carries the session key and
	/// the quest string with command QUEST_UPDATE to the virtual server, with RecvQuestPacket as
	/// its completion callback.
	/// </summary>
	public void SendQuestPacket()
	{
	    string quest = ModelManager.GetInstance().GetGuestQuestManager().GetQuestString();
		if(quest.Length == 0)
		{
			return;// quest 정보 없으면 패스
		}
		Request packet = new GameObject("Request").AddComponent<Request>();
		packet.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		packet.JsonInsertString(quest, "quest");
		packet.DoneFun = new DoneFunc(RecvQuestPacket);
		packet.m_nCmd = Cmds.QUEST_UPDATE;
		VirtualServer.GetPtr().PushPacket(packet);
	}
	
	private void RecvQuestPacket(SimpleJSON.JSONNode response, Errors error)
	{
        switch(error)
        {
            case Errors.NO_ERROR:
            break;
        }
	}	
#endregion
}
