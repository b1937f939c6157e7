/*
 * Sends game requests one at a time from a singleton component, posting each as form field
 * "szData" to the request's URL. The base URLs are chosen by m_Compile. Push and PushFriend queue
 * requests. Each Update drives the head request through WAIT, SEND, RECV, ERROR and RE_SEND
 * states, with WWWSend starting a coroutine whose outcome is picked up on later frames. The
 * current request, the received text, the error code and the retry counter are single fields
 * shared by both queues. The component also holds an Android class handle and creates and removes
 * the loading indicators.
 */
using UnityEngine;
using System.Collections;
using Common;
using SimpleJSON;
using System.Collections.Generic;
using System;

public class Network : MonoBehaviour
{
#region New Logic
    /// <summary>
    /// This is the number of seconds a RE_SEND request waits after the recorded error time before
    /// it is set back to WAIT.
    /// </summary>
    private const int RE_SEND_TIME = 5;
    private static Network m_Ptr = null;
	/// <summary>
	/// An instance created here runs Init and InitActivity. An instance already found in the scene
	/// is returned without them.
	/// </summary>
	public static Network GetPtr()
    {
        if (m_Ptr == null)
        {
            m_Ptr = GameObject.FindObjectOfType(typeof(Network)) as Network;
        }

        if (m_Ptr == null)
        {
            GameObject network = new GameObject("Network");
            m_Ptr = network.AddComponent(typeof(Network)) as Network;
            DontDestroyOnLoad(network);
            m_Ptr.Init();
            m_Ptr.InitActivity();
        }
        return m_Ptr;
    }

    private AndroidJavaClass g_Activity;

    public COMPILE GetCompile()
    {
        return m_Compile;
    }

    /// <summary>
    /// With this initializer and no assignment in the class, SetIP always takes the PRODUCT case.
    /// </summary>
    private COMPILE m_Compile = COMPILE.PRODUCT;
    private string m_szHttp;
    private string m_szHttps;
    private string m_szAssetUrl;
    private string m_StaticUrl;
    private string m_NoticeUrl;
    /// <summary>
    /// This sets the five base URLs for the selected build. The http and https bases are kept
    /// separately.
    /// </summary>
    private void SetIP()
    {
        switch (m_Compile)
        {
            case COMPILE.AWS_TEST:
				m_szHttp = "http://dev.game-server.example:7000/";
				m_szHttps = "http://dev.game-server.example:7000/";
                m_szAssetUrl = "http://cdn-test.game-server.example";
                m_StaticUrl  = "http://cdn-test.game-server.example/staticfiles_160602";
                m_NoticeUrl = "http://cdn-test.game-server.example/setting";
                break;
            case COMPILE.AWS_DEV:
                m_szHttp = "http://dev.game-server.example:11000/";
                m_szHttps = "https://dev.game-server.example/";
                m_szAssetUrl = "http://cdn-test.game-server.example";
                m_StaticUrl  = "http://cdn-test.game-server.example/staticfiles_160602";
                m_NoticeUrl = "http://cdn-test.game-server.example/setting";
                break;
            case COMPILE.AWS_CANVAS_DEV:
                m_szHttp = "https://dev.game-server.example/";
                m_szHttps = "https://dev.game-server.example/";
                m_szAssetUrl = "https://cdn-test.game-server.example";
                m_StaticUrl  = "https://cdn-test.game-server.example/staticfiles_160602";
                m_NoticeUrl = "https://cdn-test.game-server.example/setting";
                break;
            case COMPILE.AWS_CANVAS_PRODUCT:
                m_szHttp = "https://game.game-server.example/";
                m_szHttps = "https://game.game-server.example/";
                m_szAssetUrl = "https://cdn.game-server.example";
                m_StaticUrl  = "https://cdn.game-server.example/staticfiles_160602";
                m_NoticeUrl = "https://cdn.game-server.example/setting";
                break;
            case COMPILE.PRODUCT:
                m_szHttp = "http://game.game-server.example:11000/";
                m_szHttps = "https://game.game-server.example/";
                m_szAssetUrl = "https://cdn.game-server.example";
                m_StaticUrl  = "https://cdn.game-server.example/staticfiles_160602";
                m_NoticeUrl = "https://cdn.game-server.example/setting";
                break;
        }
    }
    public string GetStaticUrl()
    {
        return m_StaticUrl;
    }
    public string GetHttp()
    {
        return m_szHttp;
    }
    public string GetNoticeUrl()
    {
        return m_NoticeUrl;
    }
    public string GetHttps()
    {
        return m_szHttps;
    }

    /// <summary>
    /// The result is the asset base, then "/AssetBundles/", then the platform folder, then a slash.
    /// For a folder name F it is base + "/AssetBundles/F/".
    /// </summary>
    public string GetAssetUrl()
    {
        string platformFoldername = BaseLoader.GetPlatformFolderForAssetBundles(Application.platform);

        return m_szAssetUrl + "/AssetBundles/" + platformFoldername + "/";
    }

    private void Init()
    {
        SetIP();
    }
    /// <summary>
    /// This empties both queues only; m_Req and any pending m_szRecvData are left alone, so a
    /// response still in flight is delivered to m_Req.
    /// </summary>
    public void Clear()
    {
        m_SendList.Clear();
        m_FriendSendList.Clear();
    }

    /// <summary>
    /// The thread is attached to the JVM before any Java call. The using blocks dispose the
    /// temporary Java objects, and the class handle kept for GetActivity is created separately.
    /// </summary>
    private void InitActivity()
    {
		AndroidJNI.AttachCurrentThread();

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activitiy = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                g_Activity = new AndroidJavaClass("com.evdalin.cookingadventure.Main");
            }
        }
    }
    public AndroidJavaClass GetActivity()
    {
        return g_Activity;
    }
    #endregion
    
    List<Request> m_SendList = new List<Request>();
    List<Request> m_FriendSendList = new List<Request>();

    private Request m_Req;
    private string m_szRecvData;

    public enum NETWORK_STATE
    {
        WAIT,
        SEND,
        RECV,
        RE_SEND,
        ERROR
    }
    private Errors m_ErrorCode;
    private int m_ErrorCnt;
    private DateTime m_ErrorTime;


	void Start () 
    {
        
	}
	/// <summary>
	/// Received text is handled after CheckSendList, so the state change RecvData causes is acted
	/// on in the next frame. Clearing m_szRecvData ensures each response is handled once.
	/// </summary>
	void Update () 
    {
        CheckSendList();

		
		if(m_szRecvData != null)
		{
            // An empty response body counts as an error, not as data.
            if(m_szRecvData.Length <= 0)
            {
                m_Req.SetState((int)NETWORK_STATE.ERROR);
            }
            else
            {
			    m_Req.RecvData(m_szRecvData);
            }
			m_szRecvData = null;
		}
	}
    /// <summary>
    /// For the listed codes, the request receives a synthetic response: base64 of {"result": code
    /// number}. For any other code nothing is delivered, and the request is still dropped by the
    /// caller.
    /// </summary>
    private void SetError(Request req)
    {
        switch (m_ErrorCode)
        {
            case Errors.BAD_REQUEST:
	        case Errors.UNAUTHORIZED:
	        case Errors.FORBIDDEN:
	        case Errors.NOT_FOUND:
	        case Errors.METHOD_NOT_ALLOWED:
	        case Errors.NOT_ACCEPTABLE:
	        case Errors.INTERNAL_SERVER_ERROR:
	        case Errors.NOT_IMPLEMENTED:
	        case Errors.BAD_GATEWAY:
	        case Errors.SERVICE_UNAVAILABLE:
	        case Errors.GATEWAY_TIMEOUT:
	        case Errors.UNSTABLE_NETWORK:
            case Errors.DUPLECATION_CMD:
                {
                    JSONClass json = new JSONClass();
                    json["result"] = ((int)m_ErrorCode).ToString();

                    m_szRecvData = Crypt.EncodeTo64(json.ToString());
                    req.RecvData(m_szRecvData);
                    m_szRecvData = null;
                    break;

                }
            default:
                m_szRecvData = null;
                break;
        }
    }
	/// <summary>
	/// force skips the duplicate check. A non-forced request whose command is already queued is
	/// still queued, but it is pre-marked ERROR with DUPLECATION_CMD. When it reaches the head, it
	/// is never sent and receives that error result instead.
	/// </summary>
	public void Push(Request request, bool force = false)
	{
        if (force)
        {
            m_SendList.Add(request);
        }
        else if (IsEmptyCmd(request.m_nCmd))
        {
            m_SendList.Add(request);
        }
        else
        {
            request.SetState((int)NETWORK_STATE.ERROR);            
            m_ErrorCode = Errors.DUPLECATION_CMD;
            m_SendList.Add(request);
        }
	}
    public void PushFriend(Request request)
    {        
        m_FriendSendList.Add(request);
    }
    /// <summary>
    /// This scans only the main queue; the friend queue is not checked for duplicates.
    /// </summary>
    private bool IsEmptyCmd(Cmds cmd)
    {        
        foreach (Request temp in m_SendList)
        {
            if (temp.m_nCmd == cmd)
                return false;
        }
        return true;
    }
    private void CheckSendList()
    {
        // The friend queue is served when the main queue is empty, and also while the current
        // request is a friend request. In that case a started friend request finishes before main
        // requests resume.
        if (m_SendList.Count <= 0 || (m_Req != null && m_FriendSendList.Contains(m_Req)))
        {
            CheckFriendSendList();
            return;
        }

        if (m_Req == null)
        {
            m_Req = m_SendList[0];
        }

        if (m_Req != null)
        {
            switch ((NETWORK_STATE)m_Req.GetState())
            {
                case NETWORK_STATE.WAIT:
                    m_Req.SetState((int)NETWORK_STATE.SEND);
                    WWWSend(m_Req);
                    break;
                case NETWORK_STATE.SEND:
                    break;
                case NETWORK_STATE.RECV:
                    // Removing the request and clearing m_Req lets the next frame pick the new
                    // head.
                    m_SendList.Remove(m_Req);
                    m_Req.RemoveRequest();
                    m_Req = null;
                    break;
                case NETWORK_STATE.ERROR:
                    SetError(m_Req);
                    m_SendList.Remove(m_Req);
                    m_Req.RemoveRequest();
                    m_Req = null;
                    break;
                // Example: an error recorded at time t returns the request to WAIT on the first
                // frame at or after t+5s, and the frame after that resends it.
                case NETWORK_STATE.RE_SEND:
                    if ((DateTime.UtcNow - m_ErrorTime).TotalSeconds >= RE_SEND_TIME)
                    {
                        m_Req.SetState((int)NETWORK_STATE.WAIT);
                    }
                    break;
            }
        }
    }
    private void CheckFriendSendList()
    {
        if (m_FriendSendList.Count <= 0)
        {            
            return;
        }
        // The head is taken again on every call, so m_Req always points at the front of the friend
        // queue.
        m_Req = m_FriendSendList[0];
        
        switch ((NETWORK_STATE)m_Req.GetState())
        {
            case NETWORK_STATE.WAIT:
                m_Req.SetState((int)NETWORK_STATE.SEND);
                WWWSend(m_Req);
                break;
            case NETWORK_STATE.SEND:
                break;
            case NETWORK_STATE.RECV:
                m_FriendSendList.Remove(m_Req);
                m_Req.RemoveRequest();
                m_Req = null;
                break;
            case NETWORK_STATE.ERROR:
                SetError(m_Req);
                m_FriendSendList.Remove(m_Req);
                m_Req.RemoveRequest();
                m_Req = null;
                break;
            case NETWORK_STATE.RE_SEND:
                if ((DateTime.UtcNow - m_ErrorTime).TotalSeconds >= RE_SEND_TIME)
                {
                    m_Req.SetState((int)NETWORK_STATE.WAIT);
                }
                break;
        }
    	

    }

    /// <summary>
    /// yield return www suspends until the download finishes. Success stores the text for Update;
    /// failure sets the state directly.
    /// </summary>
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            m_szRecvData = www.text;
        }
        else
        {
            m_Req.SetState((int)NETWORK_STATE.ERROR);
            string[] list = www.error.Split(' ');
            try
            {

                // The first space-separated token of the error text is read as an HTTP status, for
                // example "404 Not Found" gives 404, which is cast to Errors while the request
                // stays ERROR.
                int code = Convert.ToInt32(list[0]);
                m_ErrorCode = (Errors)code;
            }
            catch
            {
                // A non-numeric error allows one retry through RE_SEND. The next non-numeric error
                // gives UNSTABLE_NETWORK and resets the counter. The counter is shared across
                // requests and is not reset on success.
                if (m_ErrorCnt++ < 1)
                {
                    m_ErrorTime = DateTime.UtcNow;
                    m_Req.SetState((int)NETWORK_STATE.RE_SEND);
                }
                else
                {
                    m_ErrorCnt = 0;
                    m_ErrorCode = Errors.UNSTABLE_NETWORK;

                }                
            }
        }
    }

	/// <summary>
	/// A missing URL or an unknown encoding marks the request ERROR with NOT_FOUND and sends
	/// nothing.
	/// </summary>
	private void WWWSend(Request request)
	{        
        string temp = null;
        string text = request.GetSendBuf();
        string url = request.URL;
        if (request.URL == null)
        {
            m_ErrorCode = Errors.NOT_FOUND;
            request.SetState((int)NETWORK_STATE.ERROR);
            return;
        }
        switch (request.Encoding)
        {            
            case EncodingType.Base64:
                temp = Crypt.EncodeTo64(text);
                break;
            case EncodingType.Rijndael:
                {
                    ModelManager model = ModelManager.GetInstance();
                    // The session key is prepended to the ciphertext, which uses Crypt's static
                    // key and IV, so SetKey and SetIv must already have been called.
                    temp = model.GetSessionKey() + Crypt.EncryptRJ256(text);
                    break;
                }
            default:
                m_ErrorCode = Errors.NOT_FOUND;
                request.SetState((int)NETWORK_STATE.ERROR);
                return;
        }
		
		WWWForm form = new WWWForm();
		form.AddField("szData", temp);

        // Passing a form makes WWW send a POST. The coroutine records the outcome for later Update
        // calls.
        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequest(www));
	}
    #region Loading Action
    private GameObject m_Loading;

    /// <summary>
    /// This creates at most one indicator under "UI Root" at 1.5× scale. After DeleteLoading's
    /// destroy takes effect, m_Loading compares equal to null and a new indicator can be created.
    /// </summary>
    public void Loading()
    {
        if (m_Loading == null)
        {
            GameObject parent = GameObject.Find("UI Root");
            m_Loading = Instantiate(Resources.Load("Prefabs/Indicate/Indicate")) as GameObject;
            m_Loading.transform.parent = parent.transform;
            m_Loading.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        }
    }
    public void DeleteLoading()
    {
        Destroy(m_Loading);
    }
    #endregion

    #region AssetLoading Action
    private GameObject m_AssetLoading;

    /// <summary>
    /// This uses the same prefab as Loading but a separate field, so the two indicators can be
    /// shown and removed independently.
    /// </summary>
    public void AssetLoading()
    {
        if (m_AssetLoading == null)
        {

            GameObject parent = GameObject.Find("UI Root");
            m_AssetLoading = Instantiate(Resources.Load("Prefabs/Indicate/Indicate")) as GameObject;
            m_AssetLoading.transform.parent = parent.transform;
            m_AssetLoading.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        }
    }

    public void DeleteAssetLoading()
    {
        Destroy(m_AssetLoading);
    }

	
    #endregion

}
