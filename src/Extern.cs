/*
 * Static helpers shared across scenes: scene loading with current and previous scene tracking,
 * localized message lookup, version formatting, per-platform file paths with plain file I/O,
 * server-aligned time and countdown strings, and local push scheduling through an Android
 * activity. InitVariable must run before GetMsgFromLocal, because it loads m_Msg. GetCurTime only
 * gives server time once SetServerTime has set the gap; before that the gap is zero and device UTC
 * is returned.
 */
using System;
using System.IO;

using SimpleJSON;
using UnityEngine;
using UnityEngine.Advertisements;

public class Extern {

    public static JSONNode m_Msg;
    public static JsonParse m_JsonParse = null;
    /// <summary>
    /// Server time minus device UTC, set by SetServerTime and added in GetCurTime.
    /// </summary>
    static private TimeSpan m_GapTime; //서버의 시간과 기계의 시간 차를 갖는다
    // scene 전환 테스트
    public static int m_OldGrade;
    public static SCENE m_OldScene = SCENE.NONE;
    public static SCENE m_CurScene = SCENE.NONE;
    
    static public string SAVE_KEY  = "YOUR_SAVE_KEY_16";
    static public string SAVE_IV   = "YOUR_SAVE_IV_PLACEHOLDER_32CHARS";

    // 초기 셋팅.(Title에서 해준다.)
    static public void InitVariable()
    {
        Config.GetPtr().Init();
        InitMsg();
    }

    /// <summary>
    /// m_CurScene and m_OldScene are updated even for a scene with no case, in which case nothing
    /// loads. For GAME, the focus stage is stored before the load.
    /// </summary>
    static public void GoScene(SCENE scene, SCENE old_scene = SCENE.NONE)
    {
        switch (scene)
        {
            case SCENE.TITLE:
                Application.LoadLevel("Title");
                break;
            case SCENE.INTRO:
		        Application.LoadLevel("Intro");
		        break;
	        case SCENE.WORLD:
                Application.LoadLevel("World");
		        break;
	        case SCENE.CIRCLE_STAGE:
                Application.LoadLevel ("CircleStage");
		        break;
            case SCENE.RESUME:
             Application.LoadLevel ("Resume");
             break;
            case SCENE.GAME:
                Config.GetPtr().SetFocusStage( GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage );
                Application.LoadLevel("Game");
                break;
        }

        m_CurScene = scene;
        m_OldScene = old_scene;
    }

    static public void GoTitleScene()
    {
        // Destroys every GameObject found, so no object from the current scene carries over into
        // Title.
        GameObject[] objs = GameObject.FindObjectsOfType<GameObject>();

        foreach (GameObject obj in objs)
        {
            GameObject.Destroy(obj);
        }

        GoScene(SCENE.TITLE, SCENE.NONE);
    }

    static private void InitMsg()
    {
        TextAsset textAsset = Resources.Load("Data/msg", typeof(TextAsset)) as TextAsset;
        m_Msg =  JSON.Parse(textAsset.ToString());
    }

    static public string GetMsg(string key)
    {
        return JsonParse.GetInstance().GetMessage(key);
    }

    static public string GetMsgFromLocal(string key)
    {
        // Looks up the key first and then "ko" or "en" from GetLanguage; it needs InitMsg to have
        // run.
        return m_Msg[key][GetLanguage()].Value;
    }

    // 버전코드 얻기
    static public int GetVersion(){
        return ModelManager.VERSION;
    }
    
    // 버전코드 얻기
    static public string GetVersionFromString()
    {
        // For example, VERSION 10203 gives Major 1, minor 2 and patch 3, formatted as "1.02.03".
        int ver = ModelManager.VERSION;
        int Major = ver / 10000;
        int minor = (ver % 10000) / 100;
        int patch = ver % 100;
        return string.Format("{0}.{1:00}.{2:00}",Major,minor,patch);
    }

    // 현재 언어가저오기
    static public string GetLanguage()
    {
        string lang = string.Empty;
		switch(Config.GetPtr().LANGUAGE)
		{
			case SystemLanguage.Korean:
				lang = "ko";
				break;
            default:
                lang = "en";
                break;
        }
        return lang;
    }
    
    // 마켓 종류.
	static public MARKET GetMarket()
	{
		// The NONE assignment is overwritten, so the result is always ANDROID.
		MARKET market = MARKET.NONE;
		market = MARKET.ANDROID;
		return market;
	}

    // 해당 경로에 파일이 있는지.
    static public bool GetFileExists(string filePath)
    {
		return File.Exists(filePath);
    }
    
    // 파일경로 얻기
	static public string GetFilePath(string filename)
	{
		string Path = null;
		// Mobile uses persistentDataPath, WebGL uses the bare name, and every other platform uses
		// the Resources folder under dataPath.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			Path =  Application.persistentDataPath + "/" + filename;
		}
		else if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			Path = filename;
		}
		else
		{
			Path =  Application.dataPath + "/Resources/" + filename;
		}
		return Path;
	}

	static public string GetAssetFilePath()
	{
		return Network.GetPtr().GetAssetUrl();
	}
    
	// 파일경로 얻기
	static public string GetBsonDataFilePath(string filename)
	{
		string Path = null;
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			Path =  Application.persistentDataPath + "/" + filename;
		}
		else if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			Path = filename;
		}
		else
		{
			Path =  Application.dataPath + "/Resources/" + filename;
		}
		return Path;
	}
    
	// 파일 내용읽기
    static public string LoadFile(string filePath)
    {
        string _data = null;
		_data = File.ReadAllText(filePath);
        return _data;
    }
    
	// 파일저장
    static public void SaveFile(string filePath, String data)
    {
        File.WriteAllText(filePath, data);
    }
    
    // 숫자 세 자리씩 콤마 찍기.
	static public String GetByTheThousands(int Number)
	{
		return string.Format("{0:#,0}", Number);
	}
    
    static public void UIRootChange_WebGl()
    {
    }
    
    // 서버에서 받은 시간 설정
    static public void SetServerTime(string time)
    {
        DateTime LocalTime = DateTime.UtcNow;
        // Parsed with the current culture. If the server is at 12:00:30 and the device at 12:00:00
        // UTC, the gap is +30 seconds.
        DateTime ServerTime = DateTime.Parse(time);
        
        m_GapTime = ServerTime - LocalTime; 
    }
    
    // 서버 시간 얻기
    static public DateTime GetCurTime()
    {
        // Device UTC ticks are truncated to whole seconds and rebuilt from the zero DateTime, then
        // the gap is added as whole seconds, so the result never has fractional seconds.
        TimeSpan CurTime = new TimeSpan(DateTime.UtcNow.Ticks);
        // 2016 . 4. 12 일 마지막 초가 소수점이 길어서 문제생김
        DateTime m_dateTime = new DateTime();
        m_dateTime = m_dateTime.AddSeconds(Math.Floor(CurTime.TotalSeconds));
        return m_dateTime.AddSeconds((int)m_GapTime.TotalSeconds);
    }

    // 다음 할 일까지 남은 시간 얻기 (초단위로)
    static public int GetRemainderTimeFromSecond(DateTime time)
    {
        // A default DateTime (zero ticks) means no time is set and gives -1; a time already past
        // gives a negative number.
        if (time.Ticks <= 0) return -1;

        return (int)(time - GetCurTime()).TotalSeconds;
    }
    
    // 다음 할 일까지 남은 시간 얻기 ( 00:00 시간, 분, 초 포맷 )
    static public string GetRemainderTimeFromString(DateTime time, bool show_second = false)
    {
        if (time.Ticks <= 0) return "0";
        
        return GetStringTime((int)(time - GetCurTime()).TotalSeconds, show_second);
    }
    
    //해당하는 값으로 시간계산.
    static public string GetStringTime(int sec, bool show_second = false)
    {
        // Examples: 90061 gives 1 day and 1 hour, written as "01:01"; 3725 gives "01:02:05" with
        // seconds and "01:02" without; 125 gives "02:05" as minutes and seconds. Zero or a
        // negative value gives "0".
        string time = "0";
        int iDay = 0;
        if (0 < sec)
        {
            int s = sec % 60;
            int m = sec / 60;
            int h = (m / 60);
            iDay = (h / 24);
            if (0 < iDay)
            {
                time = string.Format("{0:00}:{1:00}", iDay, (h - (iDay * 24)));
            }
            else if (show_second)
            {
                time = string.Format("{0:00}:{1:00}:{2:00}", h, (m % 60), (sec % 60));
            }
            else if (0 < h)
            {
                time = string.Format("{0:00}:{1:00}", h, (m % 60));
            }
            else
            {
                time = string.Format("{0:00}:{1:00}", (m % 60), s);
            }
        }
        return time;
    }

	// 342 Local Push
	static public void LocalPush(int sec, LOCAL_PUSH type)
	{
		string message = string.Empty;
		// Any other type leaves the message empty.
		if(type == LOCAL_PUSH.FREE_TICKET)
		{
			message = Extern.GetMsg("LOCAL_PUSH_FREE_TICKET");
		} else if(type == LOCAL_PUSH.TAX) {
			message = Extern.GetMsg("LOCAL_PUSH_TAX");
		}
		// Skipped when no activity is available. Otherwise the message is passed as both title and
		// body, along with a fixed app name, the delay in seconds and the type as an int.
		if(Network.GetPtr().GetActivity() != null) Network.GetPtr().GetActivity().CallStatic("SetLocalPush", message, "Cooking Adventure™", message, sec, (int)type);
	}
}
