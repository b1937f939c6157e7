/*
 * Runs the title scene's start-up chain, where each step starts the next from its callback:
 * Facebook SDK init, static data download, the notice check, Facebook login or the choice to skip
 * it, and then user, area and quest requests to the server. Area and quest data are requested only
 * when the local hash differs from the one stored from the user info response. When the chain
 * finishes, the loading UI is removed and a touch prompt appears. A tap then opens the intro for a
 * new player or the world otherwise. Only NO_ERROR responses advance the chain; other error codes
 * take no action here.
 */
using UnityEngine;
using SimpleJSON;

public class TitleManager : MonoBehaviour
{
    StaticData m_StaticData;
    bool m_TouchScreen;
    ModelManager m_Model;
    Loading m_Loading;

    static TitleManager _Instance = null;
    /// <summary>
    /// Returns the scene's TitleManager, creating one on a new GameObject if none exists.
    /// </summary>
    public static TitleManager Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = (TitleManager)FindObjectOfType(typeof(TitleManager));

                if (!_Instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "TitleManager";

                    _Instance = (TitleManager)obj.AddComponent(typeof(TitleManager));
                }
            }
            return _Instance;
        }
    }

    void Awake()
    {
        Extern.InitVariable();
        // The network loading indicator stays up until the Facebook SDK reports back in
        // SuccessFacebookInit.
        Network.GetPtr().Loading();
        FacebookSDKManager.Instance.Init(SuccessFacebookInit);
        Extern.UIRootChange_WebGl();
    }

    void Start()
    {
        Sound.Play(SND.TITLE_SND, true);
    }

    void SuccessFacebookInit(bool str)
    {
        Network.GetPtr().DeleteLoading();
        // Static data is loaded only after the SDK is ready; its callback then sets up JsonParse
        // and the model used by later requests.
        LoadStaticData();
    }

    void Update()
    {
        // m_TouchScreen is set only in CreateTouchScreen, so taps are ignored until every request
        // has finished.
        if (Input.GetMouseButtonDown(0) && m_TouchScreen == true)
        {
            if (Config.GetPtr().IsNew == true)
                Extern.GoScene(SCENE.INTRO, SCENE.NONE);
            else
                Extern.GoScene(SCENE.WORLD, SCENE.NONE);
        }
    }

    // Facebook Login
    void FacebookLogin()
    {
        // An existing session skips the prompt; otherwise the player can log in or continue
        // without Facebook.
        if (FacebookSDKManager.Instance.IsLogin() == true)
        {
            FacebookJoin();
        }
        else
        {
            GameExtern.ConfirmBox(Extern.GetMsg("FB_LOGIN"), FacebookJoin, FacebookDonotJoin);
        }
    }

    void FacebookJoin()
    {
        FacebookSDKManager.Instance.Login(FacebookLoginCallback);
    }

    void FacebookLoginCallback(bool isLogin)
    {
        if (isLogin == true)
        {
            FacebookSDKManager.Instance.RequestMyInfo(RequestMyInfoCallback);
        }
        else
        {
            // A failed login asks again, so the player stays here until they log in or decline.
            GameExtern.ConfirmBox(Extern.GetMsg("FB_LOGIN"), FacebookJoin, FacebookDonotJoin);
        }
    }

    void RequestMyInfoCallback(bool isAutoLogin)
    {
        // When the flag is false, the Facebook ID is sent to the server first, and
        // RecvFacebookPacket then makes the same three calls.
        if (isAutoLogin == true)
        {
            SendUserInfoPacket();
            FacebookSDKManager.Instance.SetFriendFromMyInfo();
            FacebookSDKManager.Instance.RequestMyFriendsList("?fields=id,name,picture");
        }
        else
        {
            SendFacebookPacket(FacebookSDKManager.Instance.FacebookID);
        }
    }

    void FacebookDonotJoin()
    {
        // Declining Facebook goes straight to the user info request.
        SendUserInfoPacket();
    }

    // Download Static File From Cdn
    void LoadStaticData()
    {
        GameObject obj = new GameObject("StaticData");
        m_StaticData = obj.AddComponent<StaticData>();
        m_StaticData.LoadStaticFileFromCdn(SuccessStaticData);
    }

    void SuccessStaticData()
    {
        Extern.m_JsonParse = JsonParse.GetInstance();
        m_Model = ModelManager.GetInstance();

        CheckNotice();
    }

    void CheckNotice()
    {
        GameObject obj = new GameObject("CheckNotice");
        Notice notice = obj.AddComponent<Notice>();
        notice.InitNotice(DoneCheckNotice);
    }

    void DoneCheckNotice()
    {
        // The loading UI must exist before FacebookLogin, because SendUserInfoPacket writes its
        // title.
        CreateLoading();

        FacebookLogin();
        m_Loading.SetTitle(Extern.GetMsg("FINISH_DOWNLOAD_FILE"));
    }

    void QuitApp()
    {
        Application.Quit();
    }

    //===================== Network Function =====================//
    // * SendFacebookPacket : 서버로 Facebook ID 를 넘겨주고 유저 정보를 생성한다.
    void SendFacebookPacket(string fb_id)
    {
        ModelManager model = ModelManager.GetInstance();

        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(model.GetSessionKey(), "session_key");
        request.JsonInsertString(fb_id, "fb_id");
        request.DoneFun = RecvFacebookPacket;
        request.m_nCmd = Cmds.FACEBOOK;
        VirtualServer.GetPtr().PushPacket(request);
    }

    void RecvFacebookPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    SendUserInfoPacket();
                    FacebookSDKManager.Instance.SetFriendFromMyInfo();
                    FacebookSDKManager.Instance.RequestMyFriendsList("?fields=id,name,picture");
                }
                break;
        }
    }

    // * SendUserInfoPacket : 서버로 유저 정보를 보내 Model 정보를 받는다.
    void SendUserInfoPacket()
    {
        m_Loading.SetTitle(Extern.GetMsg("GET_USER_INFO"));
        ModelManager model = ModelManager.GetInstance();

        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(model.GetSessionKey(), "session_key");
        request.DoneFun = RecvUserInfoPacket;
        request.m_nCmd = Cmds.USER_INFO;
        VirtualServer.GetPtr().PushPacket(request);
    }

    void RecvUserInfoPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    // The hashes stored here are what SendAreaInfoPacket and SendQuestPacket
                    // compare against.
                    LocalData.GetInstance().SetServerHashs(response["hash"]);
                    SendAreaInfoPacket();
                }
                break;
        }
    }

    void ReLoadTitle()
    {
        Extern.GoTitleScene();
    }

    // * SendAreaInfoPacket : 서버로 유저 정보를 보내 Area 정보를 받는다.
    void SendAreaInfoPacket()
    {
        // A matching area hash skips the request and moves on to quests.
        if (LocalData.GetInstance().CompareHash(HashItems.AREAS) == false)
        {
            m_Loading.SetTitle(Extern.GetMsg("GET_AREA_INFO"));
            Request request = new GameObject("Request").AddComponent<Request>();
            request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
            request.DoneFun = RecvAreaInfoPacket;
            request.m_nCmd = Cmds.AREA_INFO;
            VirtualServer.GetPtr().PushPacket(request);
        }
        else
        {
            SendQuestPacket();
        }
    }

    void RecvAreaInfoPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    SendQuestPacket();
                }
                break;
        }
    }

    // * SendQuestPacket : 서버로 유저 정보를 보내 Quest 정보를 받는다.
    void SendQuestPacket()
    {
        // A matching quest hash ends the chain at once, and no loading title is set for this
        // request.
        if (LocalData.GetInstance().CompareHash(HashItems.QUEST) == false)
        {
            Request request = new GameObject("Request").AddComponent<Request>();
            request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
            request.DoneFun = RecvQuestPacket;
            request.m_nCmd = Cmds.QUEST;
            VirtualServer.GetPtr().PushPacket(request);
        }
        else
        {
            DeleteLoading();
        }
    }

    void RecvQuestPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    DeleteLoading();
                }
                break;
        }
    }

    void CreateLoading()
    {
        GameObject loadingUI = Instantiate(Resources.Load("Over100/UI/LoadingUI")) as GameObject;
        m_Loading = loadingUI.AddComponent<Loading>();
        m_Loading.Init(string.Empty, true);
    }

    void DeleteLoading()
    {
        // Release is called only when a loading UI exists; the touch prompt is created either way.
        if (m_Loading)
            m_Loading.Release();

        CreateTouchScreen();
    }

    void CreateTouchScreen()
    {
        m_TouchScreen = true;

        GameObject obj = Instantiate(Resources.Load("Over100/UI/TouchScreenUI")) as GameObject;
        GameObject uiRoot = GameObject.Find("UI Root");
        obj.transform.parent = uiRoot.transform;
        obj.transform.localScale = new Vector3(1, 1, 1);

        UILabel label = obj.GetComponentInChildren<UILabel>();
        label.trueTypeFont = Config.GetPtr().FONT;
        label.text = Extern.GetMsg("TOUCH_SCREEN");
    }
}
