/*
 * Shows the options popup. It loads a prefab under "UI Root", sets every label's font, wires each
 * named button to its handler and fills the BGM, sound, Facebook, language and version displays
 * from Config. Init must run first, and isOpenShowing stays true until the open effect calls
 * EndOpen; until then the BGM, sound, Facebook and close buttons ignore clicks. The BGM and sound
 * toggles flip a 0/1 flag in Config and save it at once. Facebook login goes through the SDK, then
 * a profile request, then a FACEBOOK request to the server, whose reply decides between restarting
 * the game and loading friends.
 */
using UnityEngine;
using System;
using SimpleJSON;
using Facebook.Unity;

/// <summary>
/// Over 100
/// </summary>
public class OptionPopup : MonoBehaviour 
{
    //싱글톤
    private static OptionPopup _instance = null;
    /// <summary>
    /// Lazy singleton: returns the cached instance, otherwise the first OptionPopup in the scene,
    /// otherwise one added to a new GameObject; a destroyed instance counts as missing through
    /// Unity's bool check.
    /// </summary>
    public static OptionPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(OptionPopup)) as OptionPopup;
                if (!_instance)
                {
                    var obj = new GameObject("OptionPopup");
                    _instance = obj.AddComponent(typeof(OptionPopup)) as OptionPopup;
                }
            }
            return _instance;
        }
    }

    private GameObject objPrefab;
    private UIWidget widgetBg;
    private UIButton btnBGM;
    private UIButton btnSoundEffect;
    private UIButton btnFacebook;
    private UISprite sprLanguageIcon;
    private UILabel labelUserID;
    /// <summary>
    /// Config's FBID as read in Init, compared with Config's FBID again after login to classify the
    /// account.
    /// </summary>
    private string facebookID;
    /// <summary>
    /// Result of that comparison, set in FacebookLoginCallback and read when the server replies.
    /// </summary>
    private FACEBOOK_ID_STATE idState;
    /// <summary>
    /// True from Init until the open effect calls EndOpen; the toggle, Facebook and close handlers
    /// return early while it is set.
    /// </summary>
    private bool isOpenShowing;
    /// <summary>
    /// Login state last shown on the Facebook button; ClickClose uses it to pick the bench motion.
    /// </summary>
    private bool isFacebookLogin;
    private UILabel[] labelLanguageName = new UILabel[2];

    public void Init()
    {
        // Set before the popup is built, so clicks that arrive during the open effect are ignored.
        isOpenShowing = true;
        facebookID = Config.GetPtr().FBID;

        PopupUIManager.Instance.AddPopup(gameObject);
        CreatePopup();

        // The grow effect starts only if a widget named "Bg" is found; ClickClose also needs
        // widgetBg for the close effect.
        UIWidget[] wdgts = objPrefab.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < wdgts.Length; i++)
        {
            if (wdgts[i].name.Equals("Bg"))
            {
                widgetBg = wdgts[i];
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
                break;
            }
        }

        Sound.Play(SND.SELECT_BT_SND);
    }

    void EndOpen()
    {
        isOpenShowing = false;
    }

    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/UI/OptionPopup")) as GameObject;
        GameObject goRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = goRoot.transform;
        objPrefab.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f) ;

        UILabel[] lbls = objPrefab.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < lbls.Length; i++)
        {
            // Every label in the prefab gets the configured font, not only the ones matched by
            // name below.
            lbls[i].trueTypeFont = Config.GetPtr().FONT;
            if (lbls[i].name.Equals("UserID"))
            {
                labelUserID = lbls[i];
                labelUserID.text = string.Empty;
            }
            else if (lbls[i].name.Equals("Version"))
            {
                // PRODUCT and AWS_CANVAS_PRODUCT builds show only the version; every other build
                // appends " - B - " and the Database setting value.
                switch (Network.GetPtr().GetCompile())
                {
                    case COMPILE.PRODUCT:
                    case COMPILE.AWS_CANVAS_PRODUCT:
                        lbls[i].text = "Ver " + Extern.GetVersionFromString();
                        break;
                    default:
                        lbls[i].text = "Ver " + Extern.GetVersionFromString() + " - B - " + 
                                        JsonParse.GetInstance().GetSettingValue(SettingType.Database).ToString();
                        break;
                }
            }
        }

        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < btns.Length; i++)
        {
            if (btns[i].name.Equals("CloseBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickClose));
            }
            else if (btns[i].name.Equals("BgmBtn"))
            {
                btnBGM = btns[i];
                btnBGM.onClick.Add(new EventDelegate(ClickBGM));
                // Each toggle's sprite is set from Config as soon as its button is found; for BGM
                // this also pauses or resumes the music through ChangeBGM.
                ChangeBGM(Config.GetPtr().MUSIC);
            }
            else if (btns[i].name.Equals("SoundEffectBtn"))
            {
                btnSoundEffect = btns[i];
                btnSoundEffect.onClick.Add(new EventDelegate(ClickSoundEffect));
                ChangeSoundEffect(Config.GetPtr().SOUND);
            }
            else if (btns[i].name.Equals("FacebookBtn"))
            {
                btnFacebook = btns[i];
                btnFacebook.onClick.Add(new EventDelegate(ClickFacebook));
                // SetFacebookImage writes to labelUserID, so it relies on the "UserID" label
                // having been found in the label loop, which runs before this button loop.
                SetFacebookImage(FacebookSDKManager.Instance.IsLogin());
            }
            else if (btns[i].name.Equals("LanguageBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickLanguage));

                UISprite[] sprs = btns[i].GetComponentsInChildren<UISprite>();
                for (int j = 0; j < sprs.Length; j++)
                {
                    if (sprs[j].name.Equals("Icon"))
                    {
                        sprLanguageIcon = sprs[j];
                        break;
                    }
                }

                // Maps the language to an icon "country_0" to "country_9"; traditional and generic
                // Chinese share country_4, and any unlisted language uses English's country_1.
                switch (Config.GetPtr().LANGUAGE)
                {
                    case SystemLanguage.Korean: sprLanguageIcon.spriteName = "country_0"; break;
                    case SystemLanguage.English: sprLanguageIcon.spriteName = "country_1"; break;
                    case SystemLanguage.Japanese: sprLanguageIcon.spriteName = "country_2"; break;
                    case SystemLanguage.ChineseSimplified: sprLanguageIcon.spriteName = "country_3"; break;
                    case SystemLanguage.ChineseTraditional:
                    case SystemLanguage.Chinese: sprLanguageIcon.spriteName = "country_4"; break;
                    case SystemLanguage.Spanish: sprLanguageIcon.spriteName = "country_5"; break;
                    case SystemLanguage.French: sprLanguageIcon.spriteName = "country_6"; break;
                    case SystemLanguage.German: sprLanguageIcon.spriteName = "country_7"; break;
                    case SystemLanguage.Thai: sprLanguageIcon.spriteName = "country_8"; break;
                    case SystemLanguage.Russian: sprLanguageIcon.spriteName = "country_9"; break;
                    default: sprLanguageIcon.spriteName = "country_1"; break;
                }

                UILabel[] labels = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < labels.Length; j++)
                {
                    if (labels[j].name.Equals("Label"))
                    {
                        labels[j].trueTypeFont = Config.GetPtr().FONT;
                        // The icon's sprite name doubles as the message key for the language
                        // label.
                        labels[j].text = Extern.GetMsg(sprLanguageIcon.spriteName);
                    }
                }
            }
            else if (btns[i].name.Equals("CommunityBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickCommunity));
                UILabel[] labels = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < labels.Length; j++)
                {
                    if (labels[j].name.Equals("Label"))
                    {
                        labels[j].trueTypeFont = Config.GetPtr().FONT;
                        labels[j].text = Extern.GetMsg("OPTION_FANPAGE");
                    }
                }
            }
            else if (btns[i].name.Equals("TermsBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickTerms));
                UILabel[] labels = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < labels.Length; j++)
                {
                    if (labels[j].name.Equals("Label"))
                    {
                        labels[j].trueTypeFont = Config.GetPtr().FONT;
                        labels[j].text = Extern.GetMsg("OPTION_TERM");
                    }
                }
            }
            else if (btns[i].name.Equals("CouponBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickCoupon));
                UILabel[] labels = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < labels.Length; j++)
                {
                    if (labels[j].name.Equals("Label"))
                    {
                        labels[j].trueTypeFont = Config.GetPtr().FONT;
                        labels[j].text = Extern.GetMsg("OPTION_COUPON");
                    }
                }
            }
            else if (btns[i].name.Equals("PrivacyBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickPrivacy));
                UILabel[] labels = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < labels.Length; j++)
                {
                    if (labels[j].name.Equals("Label"))
                    {
                        labels[j].trueTypeFont = Config.GetPtr().FONT;
                        labels[j].text = Extern.GetMsg("OPTION_PRIVACY_POLICY");
                    }
                }
            }
            else if (btns[i].name.Equals("SupportBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickSupport));
                UILabel[] labels = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < labels.Length; j++)
                {
                    if (labels[j].name.Equals("Label"))
                    {
                        labels[j].trueTypeFont = Config.GetPtr().FONT;
                        labels[j].text = Extern.GetMsg("OPTION_SUPPORT");
                    }
                }
            }
            else if (btns[i].name.Equals("CreditsBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickCredits));
                UILabel[] labels = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < labels.Length; j++)
                {
                    if (labels[j].name.Equals("Label"))
                    {
                        labels[j].trueTypeFont = Config.GetPtr().FONT;
                        labels[j].text = Extern.GetMsg("OPTION_CREDITS");
                    }
                }
            }
            else if (btns[i].name.Equals("SynopsysBtn"))
            {
                btns[i].onClick.Add(new EventDelegate(ClickSynopsys));
                UILabel[] labels = btns[i].gameObject.GetComponentsInChildren<UILabel>();
                for (int j = 0; j < labels.Length; j++)
                {
                    if (labels[j].name.Equals("Label"))
                    {
                        labels[j].trueTypeFont = Config.GetPtr().FONT;
                        labels[j].text = Extern.GetMsg("OPTION_SYNOPSYS");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the state, swaps the button sprite and shows the Facebook display id when logged in
    /// or the game user id when not.
    /// </summary>
    private void SetFacebookImage(bool IsLogin)
    {
        isFacebookLogin = IsLogin;

        if (IsLogin)
        {
            btnFacebook.normalSprite = "setting_facebook_on";
            labelUserID.text = "FBID  " + Config.GetPtr().GetFacebookDisplayID();
        }
        else
        {
            btnFacebook.normalSprite = "setting_facebook_off";
            labelUserID.text = "ID  " + ModelManager.GetInstance().GetUserData().UserID;
        }
    }

    /// <summary>
    /// A value of 0 means music off. The pause or resume is sent with SendMessage to the
    /// WorldObjectManager object; with default options Unity reports an error if no component there
    /// has a method of that name.
    /// </summary>
    private void ChangeBGM(int BGM)
    {
        if (BGM == 0)
        {
            btnBGM.normalSprite = "setting_music_off";
            WorldObjectManager.GetPtr().gameObject.SendMessage("PauseSound", SOUND_TYPE.BGM);
        }
        else
        {
            btnBGM.normalSprite = "setting_music_on";
            WorldObjectManager.GetPtr().gameObject.SendMessage("ResumeSound", SOUND_TYPE.BGM);
        }
    }

    /// <summary>
    /// Only the button sprite changes here; no playback call is made.
    /// </summary>
    private void ChangeSoundEffect(int SoundEffect)
    {
        if (SoundEffect == 0)
        {
            btnSoundEffect.normalSprite = "setting_sound_off";
        }
        else
        {
            btnSoundEffect.normalSprite = "setting_sound_on";
        }
    }

    private void ClickBGM()
    {
        if (isOpenShowing)
            return;

        // XOR with 1 flips the flag between 0 and 1, so 1 becomes 0; the value is saved before the
        // button is redrawn from it.
        Config.GetPtr().MUSIC ^= 1;
        Config.GetPtr().SaveConfig();
        ChangeBGM(Config.GetPtr().MUSIC);

        Sound.Play(SND.SELECT_BT_SND);
    }

    private void ClickSoundEffect()
    {
        if (isOpenShowing)
            return;

        Config.GetPtr().SOUND ^= 1;
        Config.GetPtr().SaveConfig();
        ChangeSoundEffect(Config.GetPtr().SOUND);

        Sound.Play(SND.SELECT_BT_SND);
    }

    private void ClickCommunity()
    {
        Application.OpenURL("https://fanpage.example/");
    }

    private void ClickLanguage()
    {
        LanguagePopup.Instance.Init();
    }

    /// <summary>
    /// Korean opens one terms page and every other language opens another; ClickPrivacy follows the
    /// same rule.
    /// </summary>
    private void ClickTerms()
    {
        switch (Config.GetPtr().LANGUAGE)
        {
            case SystemLanguage.Korean:
                Application.OpenURL("http://maker.example/bingo/tos.html");
                break;
            default:
                Application.OpenURL("http://start.bingo.maker.example/facebook/tos.html");
                break;
        }
    }

    private void ClickPrivacy()
    {
        switch (Config.GetPtr().LANGUAGE)
        {
            case SystemLanguage.Korean:
                Application.OpenURL("http://maker.example/bingo/privacy.html");
                break;
            default:
                Application.OpenURL("http://start.bingo.maker.example/facebook/privacy.html");
                break;
        }
    }

    private void ClickSupport()
    {
        // The switch has only a default case, so every language opens the same support page.
        switch (Config.GetPtr().LANGUAGE)
        {
            default:
                Application.OpenURL("https://support.example/hc/en-us");
                break;
        }
    }

    private void ClickCredits()
    {
        CreditsPopup.Instance.Init();
    }

    private void ClickCoupon()
    {
        // Opens the coupon popup with an empty string argument.
        CouponPopup.Instance.Init(string.Empty);
    }

    private void ClickSynopsys()
    {
        // Switches to the intro scene directly, with no close effect or Release call first.
        Extern.GoScene(SCENE.INTRO);
    }


    /// <summary>
    /// When already logged in, logs out at once without asking and updates the button; when not,
    /// asks for confirmation and only then calls FacebookJoin.
    /// </summary>
    private void ClickFacebook()
    {
        if (isOpenShowing)
            return;

        Sound.Play(SND.SELECT_BT_SND);
        if (FacebookSDKManager.Instance.IsLogin())
        {
            FacebookSDKManager.Instance.Logout();
            SetFacebookImage(false);
            GameExtern.OkBox("Facebook Logout!");
        }
        else
        {
            GameExtern.ConfirmBox(Extern.GetMsg("FB_LOGIN"),  
                                  FacebookJoin, null);
        }
    }

    private void FacebookJoin()
    {
        FacebookSDKManager.Instance.Login(FacebookLoginCallback);
    }

    /// <summary>
    /// NONE when no id was stored at Init, MATCH when the stored id equals Config's FBID at
    /// callback time, NEW_ID otherwise; the profile request follows only a successful login.
    /// </summary>
    private void FacebookLoginCallback(bool isLogin)
    {
        if (isLogin)
        {
            if (facebookID == null)
                idState = FACEBOOK_ID_STATE.NONE;
            else if (facebookID.Equals(Config.GetPtr().FBID))
                idState = FACEBOOK_ID_STATE.MATCH;
            else
                idState = FACEBOOK_ID_STATE.NEW_ID;

            FacebookSDKManager.Instance.RequestMyInfo(RequestMyInfoCallback);
        }
        else
        {
            GameExtern.OkBox(Extern.GetMsg("FB_LOGIN_FAIL"));
        }
    }

    private void RestartGame()
    {
        Extern.GoTitleScene();
    }

    /// <summary>
    /// The isAutoLogin argument is ignored; the SDK's current Facebook id is always sent to the
    /// server.
    /// </summary>
    private void RequestMyInfoCallback(bool isAutoLogin)
    {
        SendFacebookPacket(FacebookSDKManager.Instance.FacebookID);
    }

    //패킷 보내고
    private void SendFacebookPacket(string fb_id)
    {
        // Builds a Request GameObject with the session key and Facebook id, sets
        // RecvFacebookPacket as its callback and queues it.
        ModelManager aLzyWrkModelMngr = ModelManager.GetInstance();

        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(aLzyWrkModelMngr.GetSessionKey(), "session_key");
        req.JsonInsertString(fb_id, "fb_id");
        req.DoneFun = RecvFacebookPacket;
        req.m_nCmd = Cmds.FACEBOOK;
        VirtualServer.GetPtr().PushPacket(req);
    }

    /// <summary>
    /// On success the button shows the logged-in state; NONE and NEW_ID show a message whose OK
    /// restarts at the title scene, while MATCH loads the user as a friend and requests the friends
    /// list. Any error logs out, reverts the button and shows the failure message.
    /// </summary>
    private void RecvFacebookPacket(JSONNode response, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                SetFacebookImage(true);
                switch (idState)
                {
                    case FACEBOOK_ID_STATE.NONE:
                        GameExtern.OkBox(Extern.GetMsg("FB_NEW_ACCOUNT"), RestartGame);
                        break;
                    case FACEBOOK_ID_STATE.NEW_ID:
                        GameExtern.OkBox(Extern.GetMsg("FB_ANOTHER_ACCOUNT"), RestartGame);
                        break;
                    default :
                        FacebookSDKManager.Instance.SetFriendFromMyInfo();
                        FacebookSDKManager.Instance.RequestMyFriendsList("?fields=id,name,picture");
                        break;
                }
                break;
            default:
                SetFacebookImage(false);
                FacebookSDKManager.Instance.Logout();
                GameExtern.OkBox(Extern.GetMsg("FB_LOGIN_FAIL"));
                break;
        }
    }

    private void ClickClose()
    {
        if (isOpenShowing)
            return;

        Sound.Play(SND.SELECT_BT_SND);
        // The bench in the world shows the waiting motion when logged in and the logged-off motion
        // otherwise.
        if (isFacebookLogin)
            WorldObjectManager.GetPtr().ChangeFacebookBenchMotion(BENCH_MOTION.WAIT);
        else
            WorldObjectManager.GetPtr().ChangeFacebookBenchMotion(BENCH_MOTION.LOG_OFF);
        // Unregisters the popup before the shrink effect, which calls "Release" by name when it
        // ends.
        PopupUIManager.Instance.RemoveObject(gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
    }

    /// <summary>
    /// Destroys the prefab instance and this popup object; the next Instance access then finds or
    /// creates a new one.
    /// </summary>
    void Release()
    {
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }

    private enum OptionLanguageKind
    {
        English,
        Korea,
        Japan,
        Chinese,
        Max
    }
}
