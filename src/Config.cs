/*
 * Keeps the player's settings in a singleton component and persists them as encrypted JSON in
 * "config.dat": the GUID, sound and music levels, language and font, per-area focus stages, ad and
 * gift cooldown times, the dismissed notice, and the list of completed shares. Init must run
 * first. It loads the file, or creates defaults when the file is absent or cannot be parsed, and
 * then loads the font that matches the chosen font type. Each mutator that changes persisted state
 * ends by calling SaveConfig, which rewrites the whole file. The saved area is handed to and read
 * from GameExtern.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;


public class Config : MonoBehaviour
{
    private static Config m_Ptr = null;
	
	/// <summary>
	/// Returns the single instance, first searching the scene and then creating a GameObject kept
	/// across scene loads. Unlike Network.GetPtr, it never calls Init, so callers must call Init
	/// once before reading settings.
	/// </summary>
	public static Config GetPtr()
	{
		if(m_Ptr == null) {
			m_Ptr = GameObject.FindObjectOfType(typeof(Config)) as Config;
			
		}
		
		if(m_Ptr == null) {
			GameObject config = new GameObject("Config");
            m_Ptr = config.AddComponent(typeof(Config)) as Config;
			DontDestroyOnLoad(config);
		}
		return m_Ptr;
	}
	
	private string m_GUID;
	private bool m_IsNew;
	
	/// <summary>
	/// The order matters: LoadConfig or NewFile sets m_FontType, and LoadFont needs that value to
	/// pick the resource.
	/// </summary>
	public void Init()
	{
		m_Platform = Platforms.GOOGLE;
		LoadConfig();
		LoadFont();
	}
    /// <summary>
    /// Only changes the in-memory language. It neither reruns SetFontType nor saves, so the font
    /// type and the file keep their earlier values until something else saves.
    /// </summary>
    public void ApplySupportLanguage(List<SystemLanguage> supported)
    {
        if( !supported.Contains(m_Language) ) //지원하지 않는 언어이면
        {
            m_Language = SystemLanguage.English;
        }
    }
    
	
    #region Property 
	private Platforms m_Platform;
	private string m_FacebookID;
    public FONT_TYPE m_FontType;
    private SystemLanguage m_Language;
    private Font m_Font;


    public Font FONT
    {
        get { return m_Font; }
    }
    public SystemLanguage LANGUAGE
    {
        get { return m_Language; }
        set
        {
            m_Language = value;
        }
    }
    public bool IsNew
    {
        get { return m_IsNew; }
    }
    
    public string GUID
    {
        get { return m_GUID; }
    }
    
    /// <summary>
    /// Exposes the enum's underlying integer value rather than the enum itself.
    /// </summary>
    public int PLATFORM
    {
        get { return (int)m_Platform; }
    }
    
    public string FBID
    {
        get { return m_FacebookID; }
        set
        {
            m_FacebookID = value;
        }
    }
    /// <summary>
    /// When Facebook is logged in this returns the stored Facebook ID; otherwise it returns the
    /// user ID from the model's user data.
    /// </summary>
    public string GetFacebookDisplayID()
    {
        if(FacebookSDKManager.Instance.IsLogin())
            return FBID;
        else
            return ModelManager.GetInstance().GetUserData().UserID;
    }    
    public int SOUND { get; set;}
    public int MUSIC { get; set; }
    #endregion
	
	private void LoadConfig()
	{
        string text = null;

		string path = Extern.GetFilePath("config.dat");
		// A missing file is treated as a first run: NewFile fills defaults, saves, and marks
		// IsNew.
		if(!Extern.GetFileExists(path))
		{
            NewFile();
		}
		else
		{
			m_IsNew = false;

            // The file holds base64 ciphertext encrypted with the save key and IV, which
            // SaveConfig writes through EncryptRJ256FromKey.
            text = Crypt.DecryptRJ256FromKey(Extern.LoadFile(path), Extern.SAVE_KEY, Extern.SAVE_IV);

            JSONNode json = null;
            try
            {
                json = JSONNode.Parse(text);
            }
            catch
            {
                // Unparseable content is replaced with a fresh default file, so a corrupted save
                // resets every setting.
                NewFile();
                return;
            }
		    
			// If there is no parse result, nothing is loaded and SetAreaInfo is not called either.
			if(json == null) return;

			string area = json["area"].Value;
			m_GUID = json["guid"].Value;
			SOUND = json["sound"].AsInt;
			MUSIC = json["music"].AsInt;

			// The stored stage object replaces m_FocusStage as a whole. Any other node type resets
			// every AreaItems member except None to "0".
			if(json["stage"].GetType().Name.Equals("JSONClass"))
			{
                m_FocusStage = json["stage"] as JSONClass;
			}
			else
			{
                foreach (AreaItems item in System.Enum.GetValues(typeof(AreaItems)))
				{
					if (item == AreaItems.None) continue;
                    m_FocusStage[item.ToString()] = "0";
				}
			}
            // Each optional key is used only when its node's runtime type is JSONData, which is a
            // plain value; anything else takes the default in the else branch.
            if (json["language"].GetType().Name.Equals("JSONData"))
            {
                // Enum.Parse throws for a name that is not a SystemLanguage member, and nothing
                // here catches that.
                LANGUAGE = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), json["language"].Value);
            }
            else
            {
                LANGUAGE = SystemLanguage.English;
            }

            if (json["font"].GetType().Name.Equals("JSONData"))
            {
                m_FontType = (FONT_TYPE)System.Enum.Parse(typeof(FONT_TYPE), json["font"].Value);
            }
            else
            {
                SetFontType();
            }
            if (json["ads_time"].GetType().Name.Equals("JSONData"))
            {
                // This parses the "yyyy-MM-dd HH:mm:ss" text that SaveConfig writes.
                m_AdsWatchTime = DateTime.Parse(json["ads_time"].Value);            
            }
            else
            {
                // new DateTime() is DateTime.MinValue, the earliest representable time.
                m_AdsWatchTime = new DateTime();
            }
            if (json["gift_time"].GetType().Name.Equals("JSONData"))
            {
                m_SendGiftTime = DateTime.Parse(json["gift_time"].Value);                
            }
            else
            {
                m_SendGiftTime = new DateTime();
            }
            if (json["notice_time"].GetType().Name.Equals("JSONData"))
            {
                m_NotShowNoticeTime = json["notice_time"].Value;
            }
            else
            {
                m_NotShowNoticeTime = string.Empty;
            }
            if (json["notice_id"].GetType().Name.Equals("JSONData"))
            {
                m_NoticeID = json["notice_id"].Value;
            }
            else
            {
                m_NoticeID = string.Empty;
            }           
            // Stored share keys are appended to m_ShareList, which starts empty for a new
            // instance.
            if (json["facebook_share"].GetType().Name.Equals("JSONArray"))
            {
                JSONArray sharelist = json["facebook_share"].AsArray;
                if (sharelist.Count > 0)
                {                    
                    for (int i = 0; i < sharelist.Count; i++)
                    {
                        m_ShareList.Add(sharelist[i].Value);
                    }
                }
            }
            
            GameExtern.GetPtr().SetAreaInfo(area, 0);
		}
	}
    private void LoadFont()
	{
        
        // The resource path is "Fonts/" followed by the enum name, for example
        // "Fonts/NANUMGOTHICBOLD". The result is null when no Font exists at that path.
        m_Font = Resources.Load("Fonts/" + m_FontType.ToString()) as Font;
	}
	
	private void NewFile()
	{
        m_IsNew = true;
        // A new file starts in the first entry of ThemaSeq.
        string area = GameExtern.GetPtr().ThemaSeq[0].ToString();

        // Plain Chinese is mapped to ChineseTraditional; every other system language is kept as it
        // is.
        if (Application.systemLanguage != SystemLanguage.Chinese)
        {
            LANGUAGE = Application.systemLanguage;
        }
        else
        {
            LANGUAGE = SystemLanguage.ChineseTraditional;
        }

        // This must follow the language assignment because SetFontType reads LANGUAGE.
        SetFontType();
		
		m_GUID = Guid.NewGuid().ToString();
		SOUND = 1;
		MUSIC = 1;

        foreach (AreaItems item in System.Enum.GetValues(typeof(AreaItems)))
		{
			if (item == AreaItems.None) continue;
            m_FocusStage[item.ToString()] = "0";
		}
        m_AdsWatchTime = new DateTime();
        m_SendGiftTime = new DateTime();
        m_NotShowNoticeTime = string.Empty;
        m_NoticeID = string.Empty;

		// SaveConfig runs before SetAreaInfo, so the saved "area" is whatever GameExtern reports
		// at that moment.
		SaveConfig();
        GameExtern.GetPtr().SetAreaInfo(area, 0);
	}

    /// <summary>
    /// This resets the stages only in memory; nothing is saved until the next SaveConfig.
    /// </summary>
    public void ClearFocusStage()
    {
        foreach (AreaItems item in System.Enum.GetValues(typeof(AreaItems)))
		{
			if (item == AreaItems.None) continue;
            m_FocusStage[item.ToString()] = "0";
		}
    }
    private void SetFontType()
    {
        // English and Korean use CHILDREN_DAY_M; every other language, including
        // ChineseTraditional, uses NANUMGOTHICBOLD.
        switch (GetPtr().LANGUAGE)
        {
            case SystemLanguage.English:
            case SystemLanguage.Korean:
                m_FontType = FONT_TYPE.CHILDREN_DAY_M;
                break;
            default:
                m_FontType = FONT_TYPE.NANUMGOTHICBOLD;
                break;
        }
    }
    /// <summary>
    /// This updates the font type and saves it, but m_Font is only reloaded by LoadFont, which runs
    /// in Init.
    /// </summary>
    public void ChangeLanguge(SystemLanguage lang)
    {
        GetPtr().LANGUAGE = lang;
        SetFontType();
        SaveConfig();       
    }
    #region save
    /// <summary>
    /// Every field is written on each call. Integers and enums are stored as strings, and
    /// LoadConfig reads them back with AsInt and Enum.Parse.
    /// </summary>
    public void SaveConfig()
	{
		string path = Extern.GetFilePath("config.dat");
		JSONClass save = new JSONClass();
		save["guid"] = m_GUID;
		save["area"] = GameExtern.GetPtr().GetAreaString();
		save["sound"] = SOUND.ToString();
		save["music"] = MUSIC.ToString();
        save["font"] = m_FontType.ToString();
        save["language"] = LANGUAGE.ToString();
        save["stage"] = m_FocusStage;
        // This fixed format matches the DateTime.Parse calls in LoadConfig.
        save["ads_time"] = m_AdsWatchTime.ToString("yyyy-MM-dd HH:mm:ss");
        save["gift_time"] = m_SendGiftTime.ToString("yyyy-MM-dd HH:mm:ss");
        save["notice_time"] = m_NotShowNoticeTime;
        save["notice_id"] = m_NoticeID;
        JSONArray list = new JSONArray();

        foreach(string str in m_ShareList)
        {
            list.Add(str);
        }
        save["facebook_share"] = list;

        Extern.SaveFile(path, Crypt.EncryptRJ256FromKey(save.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
	}
	#endregion
    #region stage focus
    public int GetFocusStage(AreaItems item)
    {
        // The stored value is the string "0" or a stage number, converted back to int with AsInt.
        return m_FocusStage[item.ToString()].AsInt;
    }
    public void SetFocusStage(AreaItems item, int stage)
    {
        m_FocusStage[item.ToString()] = stage.ToString();
        SaveConfig();
    }
    #endregion

    #region advertise
    public DateTime m_AdsWatchTime;
    public void ShowAds()
    {
        m_AdsWatchTime = Extern.GetCurTime();
        // This stores the time when the next ad becomes allowed: the current time plus the setting
        // in minutes. For example, a cooldown of 30 gives 30*60 = 1800 seconds later.
        m_AdsWatchTime = m_AdsWatchTime.AddSeconds(JsonParse.GetInstance().GetSettingValue(SettingType.AdWatchCoolTime)*60);

        SaveConfig();
    }
    #endregion

    #region facebook gift ticket
    public DateTime m_SendGiftTime;

    public void GiftTicket()
    {        
        m_SendGiftTime = Extern.GetCurTime();

        // This uses the same rule as ShowAds, but with the Facebook send cooldown minutes.
        m_SendGiftTime = m_SendGiftTime.AddSeconds(JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendCoolTime)*60);

        SaveConfig();
    }
    #endregion

    private JSONClass m_FocusStage = new JSONClass();   
    #region notice popup
    public string m_NotShowNoticeTime;
    public string m_NoticeID;
    public void NotShowNoticeTime(string id)
    {
        m_NoticeID=id;
        // Only the UTC calendar date is kept, so the value changes at most once per day.
        m_NotShowNoticeTime=DateTime.UtcNow.ToString("yyyy-MM-dd");
        SaveConfig();
    }
    #endregion


    public List<string> m_ShareList = new List<string>();
    public bool IsDoneShare(string key)
    {        
        if (m_ShareList.Contains(key))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Duplicates are not checked here; IsDoneShare reports true as soon as any copy of the key is
    /// present.
    /// </summary>
    public void SaveShareID(string key)
    {
        m_ShareList.Add(key);
        SaveConfig();
    }
}
