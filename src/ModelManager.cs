/*
 * Keeps one persistent client-side model object that maps each command to a server path and
 * encoding, builds request parameters, and applies server responses to the user, item, stage,
 * daily, mail and quest models. GetInstance creates the object on first use: Init fills the path
 * table, checks it against the command enum, and then constructs the sub-models. A request is sent
 * to the URL from GetServerPath with the encoding from GetEncoding. Its reply goes to
 * ParseReponse, which updates the matching model or hands error codes to OnError, and then always
 * calls the request's callback. The ACCOUNT_SESSION reply stores the session key and the cipher
 * key, so later requests that use the session key or Rijndael encoding depend on it arriving
 * first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ModelManager : MonoBehaviour {
  /// <summary>
  /// Filled only by a successful ACCOUNT_SESSION reply and emptied again by OnError on
  /// UNSTABLE_NETWORK; until then, every parameter set that includes it sends an empty key.
  /// </summary>
  private string m_SessionKey = string.Empty;
  private string m_EncryptKey;

  /// <summary>
  /// Command-to-relative-path table, filled once by MakeUrl; GetServerPath prefixes each path with
  /// the HTTP or HTTPS base.
  /// </summary>
  private Dictionary<Cmds, string> m_Cmd = new Dictionary<Cmds, string>();
  private UserData m_UserData;
  private ItemModel m_ItemData;
  private StageModel m_StageModel;
  private DailyDataManager m_daily;  
  private MailManager m_MailManager;
  private GuestQuestManager m_GuestQuestManager;
  // Singleton
  private static ModelManager instance;
  public static int VERSION = 10104;
  
  /// <summary>
  /// An object already in the scene is reused as is, and Init is not called for it. Only an
  /// auto-created object runs Init and survives scene loads. If Init bails out, Clear nulls the
  /// instance, so this call returns null.
  /// </summary>
  public static ModelManager GetInstance() {
    if (instance == null) {
      instance = FindObjectOfType(typeof(ModelManager)) as ModelManager;
    }
    if(instance == null) {
      // Auto generation
      var go = new GameObject("ModelManager");
      instance = go.AddComponent(typeof(ModelManager)) as ModelManager;
      DontDestroyOnLoad(go);
      // Init can call Clear, which resets instance to null before the return below.
      instance.Init();
    }
    return instance;
  }

  public void Clear() {
    GameObject.Destroy(gameObject);
    instance = null;
  }

  /// <summary>
  /// The sub-models are built only after JsonParse reports it is done; otherwise the object
  /// destroys itself and no models exist.
  /// </summary>
  void Init() {
    if (!JsonParse.GetInstance().IsDone) {
      Clear();
      return;
    }

    // MakeUrl must run before CheckUrl, because CheckUrl compares the filled table against the
    // enum.
    MakeUrl();
    CheckUrl();
    m_UserData = new UserData();
    m_ItemData = new ItemModel();
    m_StageModel = new StageModel();
    m_daily = new DailyDataManager();
    m_MailManager = new MailManager();
    m_GuestQuestManager = new GuestQuestManager();
  }

  /// <summary>
  /// Throws unless the table has exactly one entry per Cmds name. A command added to the enum
  /// without a path stops start-up here, and a path added twice already throws in Dictionary.Add.
  /// </summary>
  private void CheckUrl() {
    var cnt = Enum.GetNames(typeof(Cmds)).Length;
    if (cnt != m_Cmd.Count) {
      throw new NotImplementedException("CheckUrl: " + cnt + "!=" + m_Cmd.Count);
    }
  }

  public string GetSessionKey() {
    return m_SessionKey;
  }

  /// <summary>
  /// For example, USER_INFO is not an HTTPS command, so the result is GetHttp() followed by
  /// "user/". An unmapped command throws instead of yielding a partial URL.
  /// </summary>
  public string GetServerPath(Cmds cmd) {
    string path;
    if (PathInfo(cmd)) {
      path = Network.GetPtr().GetHttps();
    }
    else {
      path = Network.GetPtr().GetHttp();
    }

    if (!m_Cmd.ContainsKey(cmd)) {
      throw new NotImplementedException("GetServerPath: " + cmd);
    }
    return path + m_Cmd[cmd];
  }

  /// <summary>
  /// Kept in step with GetServerPath through PathInfo: the session request goes over HTTPS with
  /// Base64, because the Rijndael key only arrives in that request's reply.
  /// </summary>
  public EncodingType GetEncoding(Cmds cmd) {
    if (PathInfo(cmd)) {
      return EncodingType.Base64;
    }
    return EncodingType.Rijndael;
  }

  /// <summary>
  /// True only for ACCOUNT_SESSION; this single switch decides both the HTTPS base and the Base64
  /// encoding.
  /// </summary>
  private bool PathInfo(Cmds cmd) {
    switch (cmd) {
    case Cmds.ACCOUNT_SESSION:
      return true;
    }
    return false;
  }

  public UserData GetUserData() {
    return m_UserData;
  }

  public ItemModel GetItemData() {
    return m_ItemData;
  }

  public StageModel GetStageModel() {
    return m_StageModel;
  }

  public DailyDataManager GetDailyData() {
    return m_daily;
  }

  public MailManager GetMailManager() {
    return m_MailManager;
  }

  public GuestQuestManager GetGuestQuestManager() {
    return m_GuestQuestManager;
  }

  public AreaItems AreaItem { get; set; }

  private void MakeUrl() {
    // Account
    m_Cmd.Add(Cmds.ACCOUNT_SESSION, "account/session");
    m_Cmd.Add(Cmds.ACCOUNT_NEW, "account/new_user");

    // USER_INFO
    m_Cmd.Add(Cmds.USER_INFO, "user/");
    m_Cmd.Add(Cmds.ITEM_INFO, "item/");
    m_Cmd.Add(Cmds.ITEM_UPGRADE, "item/upgrade");
    m_Cmd.Add(Cmds.ITEM_UPGRADE_FREE, "item/upgrade_free");
    m_Cmd.Add(Cmds.STAGE_INFO, "stage/");
    m_Cmd.Add(Cmds.STAGE_CLEAR, "stage/clear");
    m_Cmd.Add(Cmds.AREA_INFO, "stage/area");
    m_Cmd.Add(Cmds.AREA_BUY, "stage/buy");
    m_Cmd.Add(Cmds.DAILY, "user/daily");
    m_Cmd.Add(Cmds.INGAME_ITEM, "stage/start2");
    m_Cmd.Add(Cmds.FACEBOOK, "account/merge");
    m_Cmd.Add(Cmds.FRIEND_SCORE, "stage/score");
    m_Cmd.Add(Cmds.SHOP_INFO, "shop/info");
    m_Cmd.Add(Cmds.SHOP_CANCLE, "shop/cancel");
    m_Cmd.Add(Cmds.SHOP_TESTER, "shop/buy/tester");
    m_Cmd.Add(Cmds.SHOP_ANDROID, "shop/buy/android");
    m_Cmd.Add(Cmds.SHOP_IOS, "shop/buy/ios");
    m_Cmd.Add(Cmds.SHOP_FACEBOOK, "shop/buy/facebook");
    m_Cmd.Add(Cmds.SHOP_ITEM, "shop/buy/item");    
    m_Cmd.Add(Cmds.REWARD_CODE, "user/reward_code");
    m_Cmd.Add(Cmds.POWERBALL_SPIN, "user/power_ball");
    m_Cmd.Add(Cmds.WATCH_ADS, "user/watch_ads_10007");
    m_Cmd.Add(Cmds.STREET_CLEANING, "user/street_cleaning");
    m_Cmd.Add(Cmds.FACEBOOK_SOCIAL, "user/facebook_apprequest");
    m_Cmd.Add(Cmds.DAILY_INCOME, "user/daily_income");
    m_Cmd.Add(Cmds.QUEST, "user/quest");
    m_Cmd.Add(Cmds.QUEST_TRIGGER, "user/quest_trigger");
    m_Cmd.Add(Cmds.QUEST_UPDATE, "user/quest_update");
    m_Cmd.Add(Cmds.QUEST_REWARD, "user/quest_reward");
    m_Cmd.Add(Cmds.PUPPY, "user/puppy");
    m_Cmd.Add(Cmds.POST_MAIL, "user/post");
  }

  /// <summary>
  /// A nonzero "result" skips every model update and goes to OnError. The callback below still runs
  /// in both cases, receiving "output" and the result cast to Errors.
  /// </summary>
  public void ParseReponse(Request req) {
    var json = req.GetRecvBuf();
    if (json["result"].AsInt != 0) {
      OnError(req, json["result"].AsInt);
    } else {
      switch (req.m_nCmd) {
      case Cmds.ACCOUNT_SESSION:
        m_SessionKey = json["output"]["session_key"].Value;
        m_EncryptKey = json["output"]["encrypt_key"].Value;
        // Every later Rijndael-encoded request depends on this key being set here.
        Crypt.SetKey(m_EncryptKey);
        Crypt.SetIv("00000000000000000000000000000000");
        break;
      case Cmds.ACCOUNT_NEW:
        break;

      case Cmds.USER_INFO:
        // The server id is compared after replacing each '-' with '0'. On a mismatch, the postbox
        // local data and the focused stage are reset before the new user data is applied.
        if (!m_UserData.UserID.Equals(json["output"]["user_id"].Value.Replace('-', '0'))) {
          LocalData.GetInstance().DataReset(HashItems.POSTBOX);
          Config.GetPtr().ClearFocusStage();

        }
        m_UserData.Update(json["output"]);
        var item = JsonParse.GetInstance().GetInGameItem();
        foreach (string key in json["output"]["game_item"].Keys) {
          // Enum.Parse throws on a key that is not an InGameItems name, which would abort the rest
          // of this reply's handling and its callback.
          var type = (InGameItems)Enum.Parse(typeof(InGameItems), key);
          item[type].SetSaleState(
              json["output"]["game_item"][key]["date"].Value,
              json["output"]["game_item"][key]["sale"].AsInt);
        }
        break;
      case Cmds.POST_MAIL:
        m_MailManager.PushPostMail(json["output"]["post_data"] as JSONArray);
        break;
      case Cmds.SHOP_TESTER:
        m_UserData.Update(json["output"]);
        break;
      case Cmds.SHOP_ANDROID:
      case Cmds.SHOP_IOS:
        m_UserData.Update(json["output"]["user"]);
        break;
      case Cmds.ITEM_INFO:
        m_ItemData.Update(json["output"]["area"].Value, json["output"]["item"]);
        break;
      case Cmds.ITEM_UPGRADE:
      case Cmds.ITEM_UPGRADE_FREE:
        m_UserData.Update(json["output"]["user"]);
        m_ItemData.Update(json["output"]["area"].Value, json["output"]["item"]);
        break;
      case Cmds.STAGE_INFO:
        // The area comes from the reply. SelectArea must precede Update, because StageModel.Update
        // writes into the selected area's table.
        GameExtern.GetPtr().AreaItem = (AreaItems)Enum.Parse(typeof(AreaItems), json["output"]["area"].Value);
        m_StageModel.SelectArea(GameExtern.GetPtr().AreaItem);
        m_StageModel.Update(json["output"]["stage"]);
        // Stage 정보를 받아와서 최근 Clear한 Stage에 맞게 Item의 갯수를 수정합니다.
        m_ItemData.SetDefault(GameExtern.GetPtr().AreaItem, m_StageModel.GetClearStage());
        break;
      case Cmds.STAGE_CLEAR:
        m_UserData.Update(json["output"]["user"]);
        // The area comes from GameExtern's current value, not from the reply, so it must still
        // hold the area that was played.
        m_StageModel.SelectArea(GameExtern.GetPtr().AreaItem);
        m_StageModel.Update(json["output"]["best"]);
        var display = JsonParse.GetInstance().GetInGameItemShopDisplay(GameExtern.GetPtr().AreaItem);
        foreach (var item1 in display) {
          // Only the first "best" entry is checked. If it has zero stars, no display item goes on
          // sale; otherwise each one gets that entry's stage number.
          if (json["output"]["best"][0]["star"].AsInt == 0) {
            continue;
          }
          item1.OnSale(json["output"]["best"][0]["stage"].AsInt);
        }
        break;
      case Cmds.AREA_INFO:
        m_StageModel.SetAreaInfo(json["output"]["areas"] as JSONArray);
        break;
      case Cmds.AREA_BUY:
        m_UserData.Update(json["output"]["user"]);
        m_StageModel.SetAreaInfo(json["output"]["area"]);
        break;
      case Cmds.DAILY:
        m_UserData.Update(json["output"]["user"]);
        m_daily.ReciveBonus(json["output"]["bonus"]);
        Extern.SetServerTime(json["output"]["utc_time"].Value);
        break;
      case Cmds.INGAME_ITEM:
        m_UserData.Update(json["output"]["user"]);
        break;
      case Cmds.FACEBOOK:
        // userid가 기존의 것과 다르면 로컬 데이터를 초기화한다.
        if (!m_UserData.UserID.Equals(json["output"]["assign_userid"].Value.Replace('-', '0'))) {
          LocalData.GetInstance().SetDefaultHash(HashItems.USER);
          LocalData.GetInstance().SetDefaultHash(HashItems.AREAS);
          LocalData.GetInstance().SetDefaultHash(HashItems.QUEST);
          foreach (AreaItems area in Enum.GetValues(typeof(AreaItems))) {
            if (area == AreaItems.None) {
              continue;
            }
            // StageModel.Clear rebuilds all areas but saves only the selected area's stage hash,
            // so each area is selected in turn to rewrite its saved hash.
            m_StageModel.SelectArea(area);
            m_StageModel.Clear();
          }
          m_ItemData.Clear();
        }
        break;
      case Cmds.FRIEND_SCORE:
        break;
      case Cmds.SHOP_INFO:
        break;
      case Cmds.REWARD_CODE:
        m_UserData.Update(json["output"]["user"]);
        break;
      case Cmds.SHOP_ITEM:
        m_UserData.Update(json["output"]["user"]);
        var inGameItemDB = JsonParse.GetInstance().GetInGameItem();
        InGameItems inGameItems = (InGameItems)Enum.Parse(typeof(InGameItems), json["output"]["item"].Value);
        // Marks the bought item with sale state 2, using the item id echoed in the reply.
        inGameItemDB[inGameItems].SetSaleState(2);
        break;
      case Cmds.POWERBALL_SPIN:
      case Cmds.WATCH_ADS:
      case Cmds.STREET_CLEANING:
      case Cmds.FACEBOOK_SOCIAL:
      case Cmds.DAILY_INCOME:
      case Cmds.PUPPY:
        m_UserData.Update(json["output"]["user"]);
        break;
      case Cmds.QUEST:
        // A full quest reply rebuilds the quest state from scratch; the trigger and update replies
        // below only apply changed counts. Each path then refreshes the quest hash.
        m_GuestQuestManager.Init();
        m_GuestQuestManager.InitTriggerCount(json["output"]["trigger"] as JSONArray, true);
        m_GuestQuestManager.InitQuestCount(json["output"]["quest"] as JSONArray, true);
        m_GuestQuestManager.UpdateQuestHash();
        break;
      case Cmds.QUEST_TRIGGER:
      case Cmds.QUEST_UPDATE:
        m_GuestQuestManager.SetTriggerCount(json["output"]["trigger"] as JSONArray);
        m_GuestQuestManager.SetQuestCount(json["output"]["quest"] as JSONArray);
        m_GuestQuestManager.UpdateQuestHash();
        break;
      case Cmds.QUEST_REWARD:
        m_UserData.Update(json["output"]["user"]);
        m_GuestQuestManager.SetTriggerCount(json["output"]["trigger"] as JSONArray);
        m_GuestQuestManager.SetQuestCount(json["output"]["quest"] as JSONArray);
        m_GuestQuestManager.UpdateQuestHash();
        break;
      default:
        break;
      }
    }
    // Runs after both success and error handling, so callers must check the Errors value
    // themselves.
    if (req.DoneFun != null) {
      req.DoneFun(json["output"], (Errors)json["result"].AsInt);
    }
  }

  /// <summary>
  /// Result codes not listed here fall through with no reaction beyond the callback in
  /// ParseReponse.
  /// </summary>
  private void OnError(Request req, int error) {
    var errors = (Errors)error;
    switch (errors) {
    case Errors.UNSTABLE_NETWORK:
      // A STAGE_CLEAR request is left untouched. For any other command, the session key is
      // dropped, and the request is queued on the virtual server only when it was marked
      // connected; that mark is cleared first, so later failures do not queue again until it is
      // reset.
      if (req.m_nCmd != Cmds.STAGE_CLEAR) {
        m_SessionKey = string.Empty;
        if (VirtualServer.GetPtr().GetConnectStatus()) {
          VirtualServer.GetPtr().SetConnectStatus(false);
          VirtualServer.GetPtr().PushPacket(req);
        }
      }
      break;
    case Errors.BAD_REQUEST:
    case Errors.FORBIDDEN:
    case Errors.NOT_FOUND:
    case Errors.METHOD_NOT_ALLOWED:
    case Errors.NOT_ACCEPTABLE:
    case Errors.INTERNAL_SERVER_ERROR:
    case Errors.NOT_IMPLEMENTED:
    case Errors.BAD_GATEWAY:
    case Errors.SERVICE_UNAVAILABLE:
    case Errors.GATEWAY_TIMEOUT:
    case Errors.MIS_MATCH_HASH:
      GameExtern.OkBox(string.Format("Error Code :{0} On {1}", error, req.m_nCmd), null);
      break;
    // Duplicate-command replies are ignored silently.
    case Errors.DUPLECATION_CMD:
      break;
    case Errors.UNAUTHORIZED:
      // An invalid session cannot be recovered in place; closing the box sends the player back to
      // the title scene.
      GameExtern.OkBox(Extern.GetMsg("INVAILID_SESSION"), RestartGame);
      break;
    }
  }

  private void RestartGame() {
    Extern.GoTitleScene();
  }

  /// <summary>
  /// Builds the form parameters for a command, mostly filled with sample or random values. Config
  /// is re-initialised on every call. Commands without a case here, such as ITEM_UPGRADE_FREE,
  /// FRIEND_SCORE or POST_MAIL, throw.
  /// </summary>
  public Dictionary<string, string> GetPacketDummy(Cmds cmd) {
    Config.GetPtr().Init();
    Dictionary<string, string> dic = new Dictionary<string, string>();
    switch (cmd) {
    case Cmds.ACCOUNT_SESSION: {
      int platform = Config.GetPtr().PLATFORM;
      dic.Add("platform", platform.ToString());
      dic.Add("guid", Config.GetPtr().GUID);
      dic.Add("lang", Config.GetPtr().LANGUAGE.ToString());
      dic.Add("version", Extern.GetVersion().ToString());
      dic.Add("database", JsonParse.GetInstance().GetSettingValue(SettingType.Database).ToString());
      break;
    }
    case Cmds.ACCOUNT_NEW:
    case Cmds.USER_INFO:
    case Cmds.AREA_INFO:
    case Cmds.DAILY:
      dic.Add("session_key", m_SessionKey);
      break;
    case Cmds.ITEM_INFO:
    case Cmds.STAGE_INFO:
      dic.Add("session_key", m_SessionKey);
      dic.Add("area_id", AreaItem.ToString());
      break;
    case Cmds.ITEM_UPGRADE: {
      var item = new string[] {
          "M_1001","M_1002","M_1003","M_1004","B_1001",
          "B_1002","B_1003","S_1001","S_1002","S_1003",
          "S_1004","S_1005","S_1006","S_1007","S_1008",
          "S_1009","S_1010","S_1011","S_1012","S_1013",
          "S_1014","S_1017","S_1018","T_1001"
        }
      ;
      var itemList = new List<String>(item);
      // Random.Range with ints excludes the upper bound, so any of the listed ids can be picked.
      string item_id = itemList[UnityEngine.Random.Range(0, itemList.Count)];
      var func_id = "0";
      // The id's first letter picks func_id. For example, "B_1002" gives "2", "T_1001" gives "1",
      // and an "M" id gets "0" or "1" from the parity of a number from 0 to 98.
      switch (item_id[0]) {
      case 'M':
        int select = UnityEngine.Random.Range(0, 99);
        if (select % 2 == 0) {
          func_id = "0";
        } else {
          func_id = "1";
        }
        break;
      case 'T':
        func_id = "1";
        break;
      case 'B':
        func_id = "2";
        break;
      case 'S':
        func_id = "2";
        break;
      }
      dic.Add("session_key", m_SessionKey);
      dic.Add("area_id", AreaItem.ToString());
      dic.Add("item_id", item_id);
      dic.Add("func_id", func_id);
      break;
    }
    case Cmds.STAGE_CLEAR: {
      // The stage sent is a random number from 1 up to, but not including, the stage to try next.
      int stage = m_StageModel.GetTryStage();
      int star = UnityEngine.Random.Range(1, stage);
      int randMax;
      // The score cap grows with the stage sent. For example, stage 10 falls into the under-17
      // band, so randMax is 200 and the score is from 1 to 199.
      if (star < 4) {
        randMax = 45;
      } else if (star < 9) {
        randMax = 100;
      } else if (star < 17) {
        randMax = 200;
      } else if (star < 25) {
        randMax = 300;
      } else {
        randMax = 500;
      }
      int score = UnityEngine.Random.Range(1, randMax);
      dic.Add("session_key", m_SessionKey);
      dic.Add("area_id", AreaItem.ToString());
      dic.Add("stage", star.ToString());
      dic.Add("score", score.ToString());
      dic.Add("remaining", "0");
      break;
    }
    case Cmds.AREA_BUY: {
      dic.Add("session_key", m_SessionKey);
      dic.Add("area_id", AreaItems.A_0001.ToString());
      dic.Add("open_type", "0");
      break;
    }
    case Cmds.INGAME_ITEM: {
      var item = new List<string> {
          "IT_0001","IT_0002","IT_0003"
        }
      ;
      string item_list = string.Empty;
      // The bound is redrawn on every check. Range(1, 3) yields 1 or 2, so the first pass always
      // runs, the second runs about half the time, and the third never runs. That gives one or two
      // distinct ids, because each chosen id is removed from the list.
      for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++) {
        var rand = UnityEngine.Random.Range(0, item.Count);
        item_list += item[rand] + "|";
        item.RemoveAt(rand);
      }
      // Drops the trailing '|'. For example, "IT_0002|IT_0001|" becomes "IT_0002|IT_0001".
      if (item_list.Length > 0) {
        item_list = item_list.Substring(0, item_list.Length - 1);
      }
      dic.Add("session_key", m_SessionKey);
      dic.Add("area_id", AreaItem.ToString());
      dic.Add("item_id", item_list);
      break;
    }
    case Cmds.SHOP_INFO:
      dic.Add("session_key", m_SessionKey);
      dic.Add("product_id", "PD_0001");
      dic.Add("version", "20151022");
      dic.Add("market", "1");
      break;
    case Cmds.SHOP_CANCLE:
      break;
    case Cmds.SHOP_TESTER:
      break;
    case Cmds.SHOP_ANDROID:
      break;
    case Cmds.SHOP_IOS:
      break;
    case Cmds.SHOP_FACEBOOK:
      break;
    case Cmds.SHOP_ITEM:
      dic.Add("session_key", m_SessionKey);
      dic.Add("item", "ITI_0008");
      dic.Add("version", "20160203");
      break;
    case Cmds.REWARD_CODE:
      dic.Add("session_key", m_SessionKey);
      dic.Add("code", string.Empty);
      break;
    case Cmds.POWERBALL_SPIN:
      dic.Add("session_key", m_SessionKey);
      dic.Add("kind", "0");
      dic.Add("numbers", "1|2|3|4");
      break;
    case Cmds.WATCH_ADS:
    case Cmds.STREET_CLEANING:
      dic.Add("session_key", m_SessionKey);
      break;
    case Cmds.FACEBOOK_SOCIAL:
      dic.Add("session_key", m_SessionKey);
      dic.Add("action", "0");
      dic.Add("count", "10");
      break;
    case Cmds.DAILY_INCOME:
      dic.Add("session_key", m_SessionKey);
      dic.Add("area_id", "A_0003");
      break;
    case Cmds.QUEST:
      dic.Add("session_key", m_SessionKey);
      break;
    case Cmds.QUEST_TRIGGER:
      dic.Add("session_key", m_SessionKey);
      dic.Add("trigger", "C_1001:1|C_1002:1");
      break;
    case Cmds.QUEST_UPDATE:
      dic.Add("session_key", m_SessionKey);
      dic.Add("quest", "GQ_1001:1|GQ_1003:1");
      break;
    case Cmds.QUEST_REWARD:
      dic.Add("session_key", m_SessionKey);
      dic.Add("guest_id", "C_1001");
      dic.Add("quest_id", "GQ_1001");
      break;
    case Cmds.PUPPY:
      dic.Add("session_key", m_SessionKey);
      break;
    default:
      throw new NotImplementedException("PathInfo: " + cmd);
    }
    return dic;
  }
}
