/*
 * Wraps the Facebook Unity SDK for the game as one singleton that lives across scenes: setup,
 * login, the player's profile and friends, sharing, invites, ticket gifts sent as app requests,
 * and analytics events. Requests are asynchronous; each SDK callback parses the Graph JSON with
 * SimpleJSON, fills the public dictionaries and lists, and sets the matching received flag. Setup,
 * login and profile results go through m_Func, which each Init, Login and RequestMyInfo call
 * overwrites, so only the latest caller is notified. Sharing, invitable friends, gift sending and
 * gift receiving report through the public completeCallFunc instead. FacebookID must be set by a
 * login or profile read before SetFriendFromMyInfo can find the player's own entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSON;
using System;

public class FacebookSDKManager : MonoBehaviour {
  //---------------------------------------------
  private MyFaceBookFunc m_Func;
  public MyFaceBookFunc completeCallFunc;
  public string StateMsg = string.Empty;

  /// <summary>
  /// Keyed by user ID. It holds the player's own entry and their friends, and RecvGiftCallback
  /// matches gift senders against it.
  /// </summary>
  public Dictionary<string ,FacebookFriend> myFriendDic = new Dictionary<string, FacebookFriend>();
  public Dictionary<string, FacebookFriend> invitableFriendsList = new Dictionary<string, FacebookFriend>();
  /// <summary>
  /// recvGiftList holds each gift sender once, while recvApprequetList holds the ID of every
  /// matched request so DeleteGift can remove them.
  /// </summary>
  public List<FacebookFriend> recvGiftList = new List<FacebookFriend>();
  public List<string> recvApprequetList = new List<string>();


  public bool isMyFriendListReceived;
  public bool isInvitableFriendListReceived;
  public bool isMyInfoReceived;
  public bool isAutoLogin;

  private static FacebookSDKManager _Instance;
  public static FacebookSDKManager Instance
  {
    get
    {
      // An existing component in the scene is reused first. A new object is created and kept
      // across scene loads only when none exists.
      if (!_Instance)
      {
        _Instance = FindObjectOfType(typeof(FacebookSDKManager)) as FacebookSDKManager;
        if (!_Instance)
        {
          GameObject go = new GameObject();
          go.name = "FacebookSDKManager";
          _Instance = go.AddComponent(typeof(FacebookSDKManager)) as FacebookSDKManager;
          DontDestroyOnLoad(go);
        }
      }
      return _Instance;
    }
  }

  private string _FacebookID = string.Empty;
  public string FacebookID
  {
    set
    {
      _FacebookID = value;
    }
    get
    {
      return _FacebookID;
    }
  }

  public string NextPage = string.Empty;
  public string PreviousPage = string.Empty;

  public void Init(MyFaceBookFunc Func)
  {
    // All cached friend data and the received flags are reset before setup. When the SDK is
    // already initialised, the callback runs at once inside this call instead of later.
    Clear();
    isMyFriendListReceived = false;
    isMyInfoReceived = false;
    m_Func = Func;
    if (!FB.IsInitialized)
    {
      FB.Init(InitCallback, OnHideUnity);
    }
    else
    {
      FB.ActivateApp();
      if (m_Func != null)
      {
        m_Func(true);
      }
    }
  }

  //==============================================
  // FriendMap
  //==============================================

  public void Clear()
  {
    myFriendDic.Clear();
    invitableFriendsList.Clear();
    recvGiftList.Clear();
    recvApprequetList.Clear();
  }

  //==============================================
  // initialize
  //==============================================
  private void InitCallback()
  {
    if (FB.IsInitialized)
    {
      FB.ActivateApp();
      if (m_Func != null)
      {
        m_Func(true);
      }
    }
    else
    {
      if (m_Func != null)
      {
        m_Func(false);
      }
    }
  }

  private void OnHideUnity(bool isGameShown)
  {
    // Pauses game time while the Facebook overlay hides the game and resumes it when the game is
    // shown again.
    if (!isGameShown)
    {
      Time.timeScale = 0;
    }
    else
    {
      Time.timeScale = 1;
    }
  } 
  //==============================================
  // login
  //==============================================
  public void Login(MyFaceBookFunc Func)
  {
    m_Func = Func;
    // An existing session counts as an auto login and succeeds at once without reading the token,
    // so FacebookID is only filled later by RequestMyInfo.
    if (FB.IsLoggedIn)
    {
            isAutoLogin = true;
      if (m_Func != null)
      {
        m_Func(true);
      }
      return;
    }

    var permission = new List<string>() {"public_profile", "email", "user_friends"};
    FB.LogInWithReadPermissions(permission, AuthCallback);

  }

  public bool IsLogin()
  {
    return FB.IsLoggedIn;
  }
  //------------------------------------------------------------
  private void AuthCallback(ILoginResult result)
  {
    if (FB.IsLoggedIn)
    {
      // A fresh login marks isAutoLogin false and copies the token's user ID into the game config.
      AccessToken token = AccessToken.CurrentAccessToken;
      this.FacebookID = token.UserId;
      Config.GetPtr().FBID = FacebookID;
      StateMsg = "Login success";
      isAutoLogin = false;
      if (m_Func != null)
      {
        m_Func(true);
      }
    }
    else
    {
      if (m_Func != null)
      {
        m_Func(false);
      }
    }
  }
  //------------------------------------------------------------
  public void Logout()
  {
    FB.LogOut();
    StateMsg = "Logout!";
    isAutoLogin = false;
    Clear();
  }

  //==============================================
  // MyInfo
  //==============================================
  public void RequestMyInfo(MyFaceBookFunc Func)
  {
    m_Func = Func;
    FB.API("me?fields=id,name,picture", HttpMethod.GET, RequestMyInfoCallback);
  }
  private void RequestMyInfoCallback(IGraphResult result)
  {
    // The flag is set first and put back to false on an error or an empty body, so it ends true
    // only when the profile was parsed. On failure m_Func is never called.
    isMyInfoReceived = true;

    if (!string.IsNullOrEmpty(result.Error))
    {
      isMyInfoReceived = false;
      return;
    }

    if (result.RawResult.Length < 1)
    {
      isMyInfoReceived = false;
      return;
    }

    JSONNode friendsObject = JSON.Parse(result.RawResult);
    FacebookFriend myFriend = new FacebookFriend(friendsObject["id"].Value,
                                                friendsObject["name"].Value,
                                                friendsObject["picture"]["data"]["url"].Value,
                                                true);
    this.FacebookID = myFriend.UserID;
    Config.GetPtr().FBID = FacebookID;
    if (myFriendDic.ContainsKey(myFriend.UserID) == false)
    {
      myFriendDic.Add(myFriend.UserID, myFriend);
    }
    if (m_Func != null)
    {
      // Passes isAutoLogin rather than a success flag, so the callback gets true only when the
      // session already existed at Login.
      m_Func(isAutoLogin);
    }
  }

  public void SetFriendFromMyInfo()
  {
    // Throws away any previous friend map and builds a fresh one with empty buckets for every
    // stage.
    if (GameExtern.GetPtr().m_FaceBookFriend != null)
    {
      GameExtern.GetPtr().m_FaceBookFriend.Clear();
      GameExtern.GetPtr().m_FaceBookFriend = null;
    }
    GameExtern.GetPtr().m_FaceBookFriend = new FacebookFriendMap();
    LocalData cLData = LocalData.GetInstance();
    JSONNode saveData;
    FacebookFriend pFriend = GetFacebookMyInfo();
    foreach (AreaItems area in System.Enum.GetValues(typeof(AreaItems)))
    {
      if (area == AreaItems.None)
        continue;

      saveData = cLData.Load(area, HashItems.STAGES);
      if (saveData.Count > 0)
      {
        // With saved stage data, the first field of the last saved entry becomes the player's
        // reached stage and the whole saved list becomes the scores.
        pFriend.SetMap(area, saveData[saveData.Count - 1][0].AsInt);
        pFriend.SetScore(area, saveData);
      }
    }
    pFriend.AddFriend();
  }

  public FacebookFriend GetFacebookMyInfo()
  {
    if (myFriendDic.ContainsKey(FacebookID))
    {
      return myFriendDic[FacebookID]; 
    }
    else
    {
      return null;
    }
  }

  //==============================================
  // friends
  //==============================================
  /// <summary>
  /// Requests the user's friends list
  /// </summary>
    public void RequestMyFriendsList(string query = "?fields=id,name,picture")
  {
    // Does nothing when logged out. Otherwise it marks the list incomplete until the last page
    // arrives.
    if (!FB.IsLoggedIn)
    {
      return;
    }
    isMyFriendListReceived = false;
    FB.API("/me/friends"+query, HttpMethod.GET, RequestMyFriendsListCallback);
  }
  public void RequestMyFriendsListFromFile()
  {
    // Loads a friends list in the same shape as the Graph response from a bundled text resource.
    // It adds entries but sets no received flag.
    TextAsset txtAsset = (TextAsset)Resources.Load("Data/Friend");
    JSONNode myObject = JSON.Parse (txtAsset.ToString ());
    for (int i = 0; i < myObject ["data"].Count; i++) {
      FacebookFriend myFriend = new FacebookFriend (myObject ["data"] [i] ["id"].Value,
                                   myObject ["data"] [i] ["name"].Value,
                                   myObject ["data"] [i] ["picture"] ["data"] ["url"].Value, false);
      if (myFriendDic.ContainsKey (myFriend.UserID) == false) {
        myFriendDic.Add (myFriend.UserID, myFriend);
      }
    }
  }
  //------------------------------------------------------------
  private void RequestMyFriendsListCallback (IGraphResult result)
  {
    if (!string.IsNullOrEmpty (result.Error)) {
      return;
    }
    if (result.RawResult.Length < 1) {
      return;
    }
    JSONNode myObject = JSON.Parse(result.RawResult);
    for (int i = 0; i < myObject["data"].Count; i++)
    {
      FacebookFriend myFriend = new FacebookFriend(myObject["data"][i]["id"].Value,
                                                  myObject["data"][i]["name"].Value,
                                                  myObject["data"][i]["picture"]["data"]["url"].Value,false);
      if (myFriendDic.ContainsKey(myFriend.UserID) == false)
      {
        myFriendDic.Add(myFriend.UserID, myFriend);
      }
    }
    // The next link counts only when SimpleJSON holds it as a plain value node. Then just its
    // query string is reused, so the follow-up call still targets /me/friends; without a link the
    // list is complete. An error or an empty body stops the chain and leaves the flag false.
    if (myObject["paging"]["next"].GetType().Name == "JSONData")
    {
      System.Uri uriResult = new System.Uri(myObject["paging"]["next"].Value);
      RequestMyFriendsList(uriResult.Query);
    }
    else
    {
      isMyFriendListReceived = true;
      StateMsg = "Request Success";
    }
  }

  //==============================================
  // share
  //==============================================
  static string LINK_URL = "http://share.example/cookingadventure2016";
  static string PHOTO_URL = "https://cdn.cookingadventure.example/facebook_share/";
  /// <summary>
  /// Feeds the share.
  /// </summary>
  public void FeedShare(string ImageID, string Ment)
  {
    if (!FB.IsLoggedIn)
    {
      return;
    }
    // The image URL is the share folder plus the ID and .jpg, so an ImageID of 12 names the file
    // 12.jpg.
    string PHOTO_URL2 = PHOTO_URL + ImageID + ".jpg";
    FB.FeedShare(this.FacebookID, null, "#CookingAdventure  (Google Play, Apple AppStore)", "Bluefin Studio", Ment, new Uri(PHOTO_URL2), null, FeedShareCallback);
  }
  private void FeedShareCallback(IShareResult result)
  {
    JSONNode myObject = JSON.Parse(result.RawResult);
    bool Success = false;
    // Cancelling counts as a failure, just like an error.
    if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
    {
      Success = false;
    }
    else
    {
      Success = true;
    }
    if (completeCallFunc != null)
    {
      completeCallFunc(Success);
    }
  }

  //==============================================
  // Invite MyFriendsList
  //==============================================
  public void RequestInvitableFriendsList(string query="")
  {
    if (!FB.IsLoggedIn)
    {
      return;
    }
    // Each request starts a fresh page: the cached list and both page links are reset.
    NextPage = string.Empty;
    PreviousPage = string.Empty;
    invitableFriendsList.Clear();
    isInvitableFriendListReceived = false;
    FB.API("/me/invitable_friends"+query,  HttpMethod.GET, InvitableFriendsListCallback);
  }
  private void InvitableFriendsListCallback(IGraphResult result)
  {
    if (!string.IsNullOrEmpty(result.Error))
    {
      return;
    }
    if (result.RawResult.Length < 1)
    {
      return;
    }
    JSONNode myObject = JSON.Parse(result.RawResult);
    for (int i = 0; i < myObject["data"].Count; i++)
    {
      FacebookFriend myFriend = new FacebookFriend(myObject["data"][i]["id"].Value,
                                                  myObject["data"][i]["name"].Value,
                                                  myObject["data"][i]["picture"]["data"]["url"].Value);
      if (invitableFriendsList.ContainsKey(myFriend.UserID) == false)
      {
        invitableFriendsList.Add(myFriend.UserID, myFriend);
      }
    }
    // Unlike the friends list, further pages are not fetched here. The full next and previous URLs
    // are kept in NextPage and PreviousPage.
    if (myObject["paging"]["next"].GetType().Name == "JSONData")
    {
      NextPage = myObject["paging"]["next"].Value;
    }
    if (myObject["paging"]["previous"].GetType().Name == "JSONData")
    {
      PreviousPage = myObject["paging"]["previous"].Value;
    }
    // Success is reported even for an empty page. An error or an empty body returns earlier,
    // leaves the flag false and calls no callback.
    isInvitableFriendListReceived = true;
    StateMsg = "invitable friends Success";
    if (completeCallFunc != null)
    {
      completeCallFunc(true);
    }
  }

  /// <summary>
  /// Invites the friend.
  /// </summary>
  public void IniviteFriend(List<string> inviteList)
  {
    // The request's data field is set to invite, which RecvGiftCallback does not count as a gift.
    FB.AppRequest(
      "Enjoy Together!",
      inviteList,
      null,
      null,
      null,
      "invite",
      null,
      InviteFriendCallback
      );
  }
  private void InviteFriendCallback(IAppRequestResult result)
  {
    if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
    {
      return;
    }
  }
  //==============================================
  // send gift MyFriendsList
  //==============================================
  public void SendGift(List<string> toList)
  {
    if (!FB.IsLoggedIn)
    {
      return;
    }
    // The request's data field is set to ticket, and RecvGiftCallback counts only incoming
    // requests whose data contains ticket.
    FB.AppRequest(
      "My Gift!!",
      toList,
      null,
      null,
      null,
      "ticket",
      null,
      SendGiftCallback
      );
  }

  private void SendGiftCallback(IAppRequestResult result)
  {
    // completeCallFunc is called only on success; a cancelled or failed send reports nothing.
    if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
    {
      return;
    }
    else
    {
      if (completeCallFunc != null)
      {
        completeCallFunc(true);
      }
    }
  }

  //==============================================
  // receive gift MyFriendsList
  //==============================================

  public void RecvGift(string query = "")
  {
    // Both lists and the gift counts of the friends in the list are rebuilt from this response, so
    // a friend's Gift counts the requests pending now.
    foreach (FacebookFriend friend in recvGiftList) friend.Gift = 0;
    recvGiftList.Clear();
    recvApprequetList.Clear();
    // Only one page of up to 100 requests is read. Any query is appended after limit=100, so extra
    // parameters must begin with an ampersand.
    FB.API("/me/apprequests?limit=100" + query, HttpMethod.GET, RecvGiftCallback);
  }
  

  private void RecvGiftCallback(IGraphResult result)
  {
    // On a cancelled or failed read the lists stay empty and completeCallFunc is not called.
    if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
    {
    }
    else
    {
      JSONNode array = JSON.Parse(result.RawResult);
      for (int i = 0; i < array["data"].Count; i++)
      {
        if (array["data"][i]["data"].Value.Contains("ticket"))
        {
          // Only ticket requests from senders already in myFriendDic are counted; other requests
          // are skipped and their IDs are not recorded, so DeleteGift leaves them in place. For
          // example, two ticket requests from one friend give that friend a Gift of 2, one entry
          // in recvGiftList and two recorded IDs.
          if (myFriendDic.ContainsKey (array ["data"] [i] ["from"] ["id"].Value)) 
          {
            FacebookFriend friendinfo = myFriendDic[array["data"][i]["from"]["id"].Value];
            friendinfo.Gift++;
            if (recvGiftList.Contains(friendinfo) == false)
            {
              recvGiftList.Add(friendinfo);
            }
            
            recvApprequetList.Add(array["data"][i]["id"].Value);
          }
        }
        else
        {
          //invite request
        }
      }
      if (completeCallFunc != null)
      {
        completeCallFunc(true);
      }
    }
  }

  public void DeleteGift()
  {
    recvGiftList.Clear();
    // Sends one DELETE per recorded request ID without a callback. The ID list and the friends'
    // Gift counts stay as they are until the next RecvGift.
    for (int i = 0; i < recvApprequetList.Count; i++)
    {
      string saveID = recvApprequetList[i];
      FB.API("/" + saveID, HttpMethod.DELETE, null);
    }
  }
  private void DeleteGiftCallback(IGraphResult result)
  {
    if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
    {
    }
  }

  //==============================================
  // canvas purchase function
  //==============================================
  /// <summary>
  /// canvas purchse function
  /// </summary>
  public void CanvasPurchase()
  {
    FacebookDelegate<IPayResult> callback = delegate (IPayResult response)
    {
      JSONNode result = JSON.Parse(response.RawResult);
      Debug.Log("canvas purchase" + response.RawResult);
      if (result["response"]["status"].Value.Equals("completed"))
      {
        Debug.Log("canvas purchase ..success");
      }
    };
    FB.Canvas.Pay("YOUR_PRODUCT_ID", "purchaseitem", 1, null, null, "player1234", null, null, callback);
  }
  //===============================================
  //LogSceneChanged.
  //===============================================
  public void LogScene(string EventName,string SceneName)
  {
    // The scene name becomes a parameter key with the value 1, next to the player's user ID.
    Dictionary<string, object> dic = new Dictionary<string, object> { { SceneName, 1 }, { "UserID", ModelManager.GetInstance().GetUserData().UserID } };
    FB.LogAppEvent(EventName,null, dic);
  }
  //===============================================
  //LogGameEvent.
  //===============================================
  public void LogEvent(string EventName, Dictionary<string, object> ParamsDic)
  {
    
    // Adds UserID into the caller's own dictionary, so a dictionary that already has UserID makes
    // Dictionary.Add throw. Callers that reuse one must clear it first.
    ParamsDic.Add("UserID", ModelManager.GetInstance().GetUserData().UserID);
    FB.LogAppEvent(EventName, null, ParamsDic);
  } 
  //===============================================
  public void LogPurchase(float Price,string Currency ,Dictionary<string, object> ParamsDic)
  {

    // Same as LogEvent: UserID is added to the caller's dictionary, which must not already contain
    // it.
    ParamsDic.Add("UserID", ModelManager.GetInstance().GetUserData().UserID);
    FB.LogPurchase(Price, Currency, ParamsDic);
  }

  //==============================================
  // log
  //==============================================
  public Dictionary<string, object> _LogDic = new Dictionary<string, object>();
}
