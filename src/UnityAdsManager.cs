/*
 * Shows Unity Ads rewarded videos and plays the reward that follows. ShowRewardedAd records the
 * kind and starts a coroutine that waits for a ready placement and shows it. A finished view sends
 * a WATCH_ADS request with the kind, and the server reply drives CreateEffect, which spawns a
 * Spine animation and a number label. The animation moves from open to reward through its Complete
 * event and ends in Release, which destroys the effect objects and this manager; a skipped or
 * failed view or a server error calls Release at once. Unity treats a destroyed instance as
 * missing, so Instance creates a new one on next use.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using System.Collections.Generic;

public class UnityAdsManager : MonoBehaviour
{
    /// <summary>
    /// FREE_TICKET shares ROBBY's value, and the server receives the numeric kind: NEON_SIGN is 0,
    /// the other two are 1.
    /// </summary>
    public enum ADS_KIND
    {
        NEON_SIGN,
        ROBBY,
        FREE_TICKET = ROBBY
    }
    private ADS_KIND m_Kind;
    public static UnityAdsManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(UnityAdsManager)) as UnityAdsManager;
                if (!_instance)
                    _instance = new GameObject { name = "UnityAdsManager" }
                        .AddComponent(typeof(UnityAdsManager)) as UnityAdsManager;
            }
            return _instance;
        }
    }

    private static UnityAdsManager _instance = null;

    public void ShowAd()
    {
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }
    }
    public void ShowRewardedAd(ADS_KIND kind)
    {
        m_Kind = kind;
        StartCoroutine("ViewADS");
    }
    IEnumerator ViewADS()
    {
        int cur = 0;
        string[] id = { @"rewardedVideo", @"rewardedVideo_1", @"rewardedVideo_2", @"rewardedVideo_3" };

        if (m_Kind == ADS_KIND.NEON_SIGN){
          // Neon sign views spread over the first three placements by frame number: frame 1001
          // gives 1001 % 3 = 2, which picks rewardedVideo_2. Other kinds always use the fourth
          // placement. The loop polls every half second with no time limit.
          cur = (Time.frameCount % 3) ;
          while(!Advertisement.isInitialized || !Advertisement.IsReady(id[cur])) {
            yield return new WaitForSeconds(0.5f);
          }
        }
        else {
          cur = 3;
          while(!Advertisement.isInitialized || !Advertisement.IsReady(id[3])) {
            yield return new WaitForSeconds(0.5f);
          }
        }
        

        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show(id[cur], options);
        // Registers this object with the popup manager; Release removes it again.
        PopupUIManager.Instance.AddPopup(gameObject);
    }
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // Only a neon sign view also notifies the config before the reward request is
                // sent.
                if (m_Kind == ADS_KIND.NEON_SIGN)
                {
                    Config.GetPtr().ShowAds();
                }
                SendADSPacket();
                break;
            case ShowResult.Skipped:
                Release();
                break;
            case ShowResult.Failed:
                Release();
                break;
            default:
                break;
        }
    }
    private void Release()
    {
        PopupUIManager.Instance.RemoveObject(gameObject);
        if (saAni != null)
            Destroy(saAni.gameObject);
        Destroy(rewardCntObj);
        Destroy(gameObject);
    }

    public enum ADS_REWARD_MOTION
    {
        WAIT,
        OPEN,
        REWARD
    }
    string motionName;
    int rewardCnt;
    GameObject rewardCntObj;
    SkeletonAnimation saAni;
    ADS_REWARD_MOTION curAdsRewardMotion;
    UILabel labelRewardCnt;

    void ClickClose()
    {
    }

    Dictionary<string, object> logParams = new Dictionary<string, object>();
    public void CreateEffect(int gem, int coin, int ticket)
    {
        // The amounts are checked in the order gem, ticket, coin, and each positive one overwrites
        // the last, so coin wins when several are positive. Coin picks its motion by range: up to
        // 30, 31 to 300, 301 to 1000, 1001 to 3000, and above that; 500 coins gives cony_5000.
        // With all amounts zero, the previous motion name and count stay.
        if (gem > 0)
        {
            rewardCnt = gem;
            motionName = "jem_1";
        }
        if (ticket > 0)
        {
            rewardCnt = ticket;
            motionName = "ticket";
        }
        if (coin > 0)
        {
            rewardCnt = coin;
            if (coin <= 30)
            {
                motionName = "cony_1000";
            }
            else if (coin > 30 && coin <= 300)
            {
                motionName = "cony_3000";
            }
            else if (coin > 300 && coin <= 1000)
            {
                motionName = "cony_5000";
            }
            else if (coin > 1000 && coin <= 3000)
            {
                motionName = "cony_7000";
            }
            else
            {
                motionName = "cony_9000";
            }
        }

        GameObject CameraObj;
        CameraObj = GameObject.Find("Main Camera");

        GameObject EffectObj = Resources.Load("Prefabs/WorldObject/AdsReward") as GameObject;
        GameObject EInstance = (GameObject)Instantiate(EffectObj);
        EInstance.transform.position = new Vector3(CameraObj.transform.position.x, 0, -100);
        saAni = EInstance.GetComponent<SkeletonAnimation>();
        // The Complete handler drives the motion chain. It starts at OPEN, so WAIT is never
        // entered from here.
        saAni.state.Complete += EndAdsRewardMotion;
        SetAdsRewardMotion(ADS_REWARD_MOTION.OPEN);
        CreateNumber(rewardCnt);
    }
    void CreateNumber(int cnt)
    {
        UnityEngine.GameObject ui_root = GameObject.Find("UI Root");
        GameObject Instance = Instantiate(Resources.Load("Prefabs/WorldObject/AdsNumber")) as GameObject;
        rewardCntObj = Instance;
        Instance.transform.parent = ui_root.transform;
        Instance.transform.localScale = new Vector3(1, 1, 1);
        labelRewardCnt = Instance.GetComponentInChildren<UILabel>();
        // The label stays empty until the REWARD motion writes the amount.
        labelRewardCnt.text = string.Empty;
    }

    void SetAdsRewardMotion(ADS_REWARD_MOTION motion)
    {
        // Resets the skeleton before each motion so the previous one leaves no pose behind. Motion
        // names are a step prefix plus motionName, for example 1_ticket and then 2_ticket.
        saAni.skeleton.SetToSetupPose();
        curAdsRewardMotion = motion;
        switch (curAdsRewardMotion)
        {
            case ADS_REWARD_MOTION.WAIT:
                saAni.state.SetAnimation(0, "0_wait", false);
                break;
            case ADS_REWARD_MOTION.OPEN:

                Sound.Play(SND.GIFT_GET_SND);
                saAni.state.SetAnimation(0, "1_" + motionName, false);
                break;
            case ADS_REWARD_MOTION.REWARD:
                // A count of 500 shows +500, and the money display is refreshed at the same
                // moment.
                labelRewardCnt.text = "+" + rewardCnt;
                saAni.state.SetAnimation(0, "2_" + motionName, false);
                UserMoneyUI.Instance.UpdateUserMoney();
                break;
            default:
                break;
        }
    }

    void EndAdsRewardMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (curAdsRewardMotion)
        {
            case ADS_REWARD_MOTION.WAIT:
                {
                    SetAdsRewardMotion(ADS_REWARD_MOTION.OPEN);
                }
                break;
            case ADS_REWARD_MOTION.OPEN:
                {
                    SetAdsRewardMotion(ADS_REWARD_MOTION.REWARD);                    
                }
                break;
            case ADS_REWARD_MOTION.REWARD:
                {
                    // Once the reward motion ends, the world gets SendTriggerPacket(false) and
                    // every effect object and this manager are released.
                    WorldManager.GetPtr().SendTriggerPacket(false);
                    Release();         
                }
                break;
        }
    }
    void SendADSPacket()
    {
        // Builds a request on a new GameObject that carries the session key and the numeric kind;
        // the reply arrives in RecvADSPacket.
        Request  cReq = new GameObject("Request").AddComponent<Request>();
        cReq.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
        cReq.JsonInsertInt((int)m_Kind,"kind");
        cReq.DoneFun = RecvADSPacket;
        cReq.m_nCmd = Cmds.WATCH_ADS;
        VirtualServer.GetPtr().PushPacket(cReq);
    }
    void RecvADSPacket(SimpleJSON.JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    int nCoin, nJem, nTicket;
                    // Reads the granted amounts, plays the reward effect, counts the guest quest
                    // trigger and logs the grant. logParams is cleared first because LogEvent adds
                    // UserID to it and would throw on a second add.
                    nCoin = response["user"]["add_coin"].AsInt;
                    nJem = response["user"]["add_gem"].AsInt;
                    nTicket = response["user"]["add_ticket"].AsInt;
                    CreateEffect(nJem, nCoin, nTicket);
                    ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_1005, 1);
                    logParams.Clear();
                    logParams.Add("Add Gem", nJem);
                    logParams.Add("Add Coin", nCoin);
                    logParams.Add("Add Ticket", nTicket);
                    FacebookSDKManager.Instance.LogEvent("Ads",logParams);

                }
                break;
            // E_CANT_WATCH_ADS and any other error release at once without a reward effect.
            case Errors.E_CANT_WATCH_ADS:
                {
                    Release();
                }
                break;
            default:
                {
                    Release();
                }
                break;              
        }
    }
}
