/*
 * Shows a single guest quest in a popup with the guest's character, the quest text and progress,
 * and up to two reward slots. Init gathers the non-zero coin, gem and ticket rewards and builds
 * the popup under the UI Root. It then slides the character in, and when that tween ends the
 * background and looping animations appear. For an unfinished quest the OK button closes the popup
 * and asks QuestPopupManager for the next queued quest. For a completed quest it sends a
 * QUEST_REWARD request, moves an effect along a Bezier curve for each currency the server granted,
 * and closes only after DestroyBezier is called.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestPopup : MonoBehaviour
{
    private static QuestPopup _instance = null;
    private GameObject objPrefab;
    private GameObject objCharacter;
    private bool isOpenShowing;
    private bool isReward;

    private UIWidget widgetBg;

    private GuestQuestStruct questData;
    private GuestItems m_GuestID;
    private bool bSendPacket;
    private bool bNotExit;
    private SkeletonAnimation saCharacter;
    private SkeletonAnimation saComplete;

    private UISprite[] sprRewardIcon = new UISprite[2];
    private UILabel[] labelRewardCount = new UILabel[2];

    private List<QUEST_REWARD> questRewardList = new List<QUEST_REWARD>();

    private Dictionary<string, object> logParams = new Dictionary<string, object>(); 

    /// <summary>
    /// Returns the existing popup component or creates one on a new GameObject; once Release has
    /// destroyed the popup, the next access builds a fresh one with an empty reward list.
    /// </summary>
    public static QuestPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = (QuestPopup)FindObjectOfType(typeof(QuestPopup));

                if (!_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "QuestPopup";

                    _instance = (QuestPopup)obj.AddComponent(typeof(QuestPopup));
                }
            }
            return _instance;
        }
    }

    void Update() { }

    public void Init(GuestQuestStruct quest)
    {
        PopupUIManager.Instance.AddPopup(gameObject);

        questData = quest;
        // A quest already marked Complete opens in reward mode: "happy" animation, the "complete"
        // animation, Ment text and the claim button sprite.
        if (quest.Status == GuestQuestStatus.Complete)
            isReward = true;
        else
            isReward = false;

        isOpenShowing = true;

        // Rewards are listed in the fixed order coin, gem, ticket, and only those above zero, so a
        // quest paying gems and tickets puts gems in slot 0 and tickets in slot 1.
        if (questData.RewardCoin > 0)
        {
            QUEST_REWARD reward = new QUEST_REWARD(MoneyTypes.Coin, questData.RewardCoin);
            questRewardList.Add(reward);
        }

        if (questData.RewardGem > 0)
        {
            QUEST_REWARD reward = new QUEST_REWARD(MoneyTypes.Gem, questData.RewardGem);
            questRewardList.Add(reward);
        }

        if (questData.RewardTicket > 0)
        {
            QUEST_REWARD reward = new QUEST_REWARD(MoneyTypes.Ticket, questData.RewardTicket);
            questRewardList.Add(reward);
        }

        m_GuestID = JsonParse.GetInstance().GetGuestByQuestID(questData.ID);

        CreatePopup();

        // The background stays hidden until the character has finished sliding in and DoneMove
        // runs.
        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget wiget in widgets)
        {
            if (wiget.name.Equals("Bg"))
            {
                widgetBg = wiget;

                widgetBg.gameObject.SetActive(false);
                break;
            }
        }

        // EndOpen runs straight away, so OK clicks are accepted from here on.
        EndOpen();

        Sound.Play(SND.QUEST_SND, false);
    }

    void EndOpen()
    {
        isOpenShowing = false;

        CreateCharacter();

        UIPanel panel = objPrefab.GetComponent<UIPanel>();
        // Puts the currency bar five depth levels above the popup panel; Close resets it.
        UserMoneyUI.Instance.ChangeDepth(panel.depth + 5);
    }

    void CreateCharacter()
    {
        objCharacter = Instantiate(Resources.Load("Prefabs/Char/" + m_GuestID.ToString())) as GameObject;
        objCharacter.transform.parent = objPrefab.transform;
        objCharacter.gameObject.layer = objPrefab.layer;
        // Mirrored on Y and moved from local y -1080 up to -680 over half a second; iTween then
        // calls DoneMove on this popup's object.
        objCharacter.transform.localScale = new Vector3(1.8f, 1.8f, 1);
        objCharacter.transform.localPosition = new Vector3(-550, -1080, 0);
        objCharacter.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));

        saCharacter = objCharacter.GetComponentInChildren<SkeletonAnimation>();
        saCharacter.gameObject.layer = objPrefab.layer;
        saCharacter.gameObject.GetComponent<MeshRenderer>().sortingOrder = 1;
        saCharacter.skeleton.SetToSetupPose();
        
        Hashtable args = new Hashtable();
        args.Add("islocal", true);
        args.Add("y", -680);
        args.Add("time", 0.5f);
        args.Add("easetype", iTween.EaseType.easeOutBack);
        args.Add("oncomplete", "DoneMove");
        args.Add("oncompletetarget", gameObject);
        iTween.MoveTo(objCharacter, args);
    }

    void DoneMove()
    {
        widgetBg.gameObject.SetActive(true);

        if (isReward == true)
            saCharacter.state.SetAnimation(0, "happy", true);
        else
            saCharacter.state.SetAnimation(0, "wait_1", true);

        if (isReward == true)
        {
            // The "complete" skeleton was frozen at time scale 0 in CreatePopup and starts playing
            // only now.
            saComplete.state.TimeScale = 1.0f;
            saComplete.state.SetAnimation(0, "complete", true);
        }
    }

    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/UI/QuestPopup")) as GameObject;
        
        GameObject obj = GameObject.Find("UI Root");
        objPrefab.transform.parent = obj.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        saComplete = objPrefab.GetComponentInChildren<SkeletonAnimation>();
        // Reward mode keeps the "complete" skeleton but freezes it; otherwise its object is
        // hidden.
        if (isReward == true)
            saComplete.state.TimeScale = 0.0f;
        else
            saComplete.gameObject.SetActive(false);

        UISprite[] sprs = objPrefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprs)
        {
            if (sprite.name.Equals("Icon") == true)
                sprite.spriteName = questData.ID.ToString();
        }

        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in btns)
        {
            if (btn.name.Equals("OkBtn") == true)
            {
                btn.onClick.Add(new EventDelegate(ClickOk));

                if (isReward == true)
                    btn.normalSprite = "quest_btn_1";
            }
        }

        UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("CharacterName") == true)
            {
                label.trueTypeFont = Config.GetPtr().FONT;

                GuestStruct info = Extern.m_JsonParse.GetItemInfo(m_GuestID);
                label.text = info.Name;
            }
            else if (label.name.Equals("Explain") == true)
            {
                label.trueTypeFont = Config.GetPtr().FONT;
                if(isReward == true)
                    label.text = questData.Ment;
                else
                    label.text = questData.Description;
            }
            else if (label.name.Equals("MissionCount") == true)
            {
                // Progress is shown as count over maximum, for example "3/10".
                label.text = questData.Count + "/" + questData.MaxCount;
            }
            else if (label.name.Equals("RewardText") == true)
            {
                label.trueTypeFont = Config.GetPtr().FONT;
                label.text = Extern.GetMsg("REWARD_TEXT");
            }
        }

        UI2DSprite rewardSpr = null;

        UI2DSprite[] spr2ds = objPrefab.GetComponentsInChildren<UI2DSprite>();
        foreach (UI2DSprite spr in spr2ds)
        {
            if(spr.name.Equals("Back") == true)
            {
                rewardSpr = spr;
                break;
            }
        }

        GameObject reward = null;
        
        // Exactly one reward uses the single-slot layout; any other count, including zero, uses
        // the two-slot layout.
        if (questRewardList.Count == 1)
            reward = Instantiate(Resources.Load("Over100/UI/QuestReward_0")) as GameObject;
        else
            reward = Instantiate(Resources.Load("Over100/UI/QuestReward_1")) as GameObject;

        reward.name = "QuestReward";
        reward.transform.parent = rewardSpr.gameObject.transform;
        reward.transform.localPosition = new Vector3(0,0,-1);
        reward.transform.localScale = new Vector3(1, 1, 1);
        
        UILabel[] rewards = reward.GetComponentsInChildren<UILabel>();
        foreach (UILabel rewardLabel in rewards)
        {
            if (rewardLabel.name.Contains("RewardCount_") == true)
            {
                // The slot index is the number after the prefix, so "RewardCount_1" fills
                // labelRewardCount[1]; both arrays have two slots.
                int index = Convert.ToInt32(rewardLabel.name.Replace("RewardCount_", string.Empty));
                labelRewardCount[index] = rewardLabel;
            }
        }

        UISprite[] rewardICons = reward.GetComponentsInChildren<UISprite>();
        foreach (UISprite rewardSprite in rewardICons)
        {
            if (rewardSprite.name.Contains("RewardIcon_") == true)
            {
                int index = Convert.ToInt32(rewardSprite.name.Replace("RewardIcon_", string.Empty));
                sprRewardIcon[index] = rewardSprite;
            }
        }

        // Stops at two slots, so when coin, gem and ticket are all paid, the ticket is not shown.
        for (int i = 0; i < questRewardList.Count && i < labelRewardCount.Length; i++)
        {
            switch (questRewardList[i].m_Type)
            {
                case MoneyTypes.Gem:
                    labelRewardCount[i].text = Extern.GetByTheThousands(questRewardList[i].m_Cnt);
                    sprRewardIcon[i].spriteName = "quest_icon_0";
                    break;
                case MoneyTypes.Coin:
                    labelRewardCount[i].text = Extern.GetByTheThousands(questRewardList[i].m_Cnt);
                    sprRewardIcon[i].spriteName = "quest_icon_1";
                    break;
                case MoneyTypes.Ticket:
                    labelRewardCount[i].text = Extern.GetByTheThousands(questRewardList[i].m_Cnt);
                    sprRewardIcon[i].spriteName = "quest_icon_2";
                    break;
            }
        }
    }
    void ClickOk()
    {
        // Ignored until EndOpen has run.
        if (isOpenShowing == true) return;

        if (isReward == true)
            SendQuestRewardPacket();
        else
            Close();

        Sound.Play(SND.SELECT_BT_SND, false);
    }

    void ClickClose()
    {
    }

    void Close()
    {
        // bNotExit is set while a reward claim and its effects are in progress, which keeps the
        // popup open until DestroyBezier clears it.
        if (bNotExit) return;

        UserMoneyUI.Instance.ResetDepth();

        Destroy(objCharacter);
        Release();
    }
    
    void Release()
    {
        PopupUIManager.Instance.RemoveObject(gameObject);

        Destroy(objPrefab);
        Destroy(gameObject);

        // Only the non-reward path advances the quest queue; a claimed reward closes without
        // calling CheckNextQuest.
        if (isReward == false)
            QuestPopupManager.Instance.CheckNextQuest();
    }

    public void SendQuestRewardPacket()
    {
        // Blocks a second claim while a request is pending; the flag is cleared when the response
        // arrives.
        if (bSendPacket == true) return;

        bSendPacket = true;
        bNotExit = true;
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
        request.JsonInsertString(m_GuestID.ToString(), "guest_id");
        request.JsonInsertString(questData.ID.ToString(), "quest_id");
        request.DoneFun = RecvQuestRewardPacket;
        request.m_nCmd = Cmds.QUEST_REWARD;
        VirtualServer.GetPtr().PushPacket(request);
    }

    void RecvQuestRewardPacket(JSONNode response, Errors error)
    {
        bSendPacket = false;

        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    // One effect per currency the server reports as added, each starting from the
                    // same point and heading to its own spot at y 481.
                    if (response["user"]["add_coin"].AsInt > 0)
                    {
                        CreateRewardEffect(new Vector3(157, -240.0f, -1), new Vector2(-388, 481), "coin");
                    }

                    if (response["user"]["add_gem"].AsInt > 0)
                    {
                        CreateRewardEffect(new Vector3(157, -240.0f, -1), new Vector2(-34, 481), "gem");
                    }

                    if (response["user"]["add_ticket"].AsInt > 0)
                    {
                        CreateRewardEffect(new Vector3(157, -240.0f, -1), new Vector2(258, 481), "ticket");
                    }

                    // The guest is removed from the world once its reward is claimed.
                    WorldObjectManager.GetPtr().DeleteWorldChar(m_GuestID);

                    // The logged ID is taken from the first quest entry in the response, not from
                    // questData.ID.
                    string questId = response["quest"][0]["id"].Value;

                    logParams.Clear();
                    logParams.Add("Quest ID", questId);
                    FacebookSDKManager.Instance.LogEvent("Quest End", logParams);
                }
                break;
        }
    }

    void CreateRewardEffect(Vector3 pos, Vector2 target, string tag)
    {
        GameObject obj = GameObject.Find("UI Root");

        GameObject effect = null;
        
        if (tag.Equals("coin"))
            effect = Instantiate(Resources.Load("Prefabs/Effect/CoinEffect")) as GameObject;
        else if (tag.Equals("gem"))
            effect = Instantiate(Resources.Load("Prefabs/Effect/GemEffect")) as GameObject;
        else
            effect = Instantiate(Resources.Load("Prefabs/Effect/TicketEffect")) as GameObject;

        effect.transform.parent = obj.transform;
        effect.transform.localScale = new Vector3(1, 1, 1);
        effect.transform.localPosition = pos;
        effect.name = tag;

        Bezier bezier = new GameObject("Bezier").AddComponent<Bezier>();
        Vector2 start = new Vector2(pos.x, pos.y);
        Vector2 end = target;
        // The control point sits below the start by half the vertical distance; from y -240 to 481
        // the gap is 721, which puts the control point at y -600.5, so the effect dips before
        // rising.
        Vector2 center = new Vector2(pos.x, pos.y - (Math.Abs(start.y - end.y) / 2));

        // This popup's object is passed along with the effect; the effect's name, set to the tag
        // above, later selects its sprite in DoneBezierCurve.
        bezier.InitBezier(gameObject, effect, start, center, end, 0.02f, false, true);
    }

    public void DoneBezierCurve(GameObject obj)
    {
        // Chooses the end sprite from the effect's name: "coin", "gem", or anything else as a
        // ticket.
        if (obj.name.Equals("coin"))
            obj.GetComponentInChildren<UISprite>().spriteName = "cony_0";
        else if (obj.name.Equals("gem"))
            obj.GetComponentInChildren<UISprite>().spriteName = "jem_0";
        else
            obj.GetComponentInChildren<UISprite>().spriteName = "ticket_0";
    }

    public void DestroyBezier()
    {
        // Clears the exit lock first, since Close returns at once while it is set.
        bNotExit = false;
        UserMoneyUI.Instance.UpdateUserMoney();
        Close();
    }
}
