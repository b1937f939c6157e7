/*
 * Holds requests until a server session exists, then sends them. GetPtr finds or creates one
 * persistent instance. PushPacket sends at once when connected. Otherwise it queues the request
 * and sends an ACCOUNT_SESSION request. A successful reply marks the connection and drains the
 * queue through DoWork. A failed reply shows a message and leaves the queue as it is.
 */
using UnityEngine;
using System.Collections.Generic;

public class VirtualServer : MonoBehaviour {
	
	#region Public variables
	#endregion
	
	#region Private variables
	ModelManager m_Model;
	bool m_IsConnected = false;
	List<Request> m_ReqList = new List<Request>();
	#endregion
	
	#region Constructors
	private static VirtualServer m_Ptr;
	public static VirtualServer GetPtr()
	{
		if( m_Ptr == null)
		{
			// Reuses an instance already in the scene. Init and DontDestroyOnLoad run only on an
			// instance created here.
			m_Ptr = FindObjectOfType(typeof(VirtualServer)) as VirtualServer;
			if(m_Ptr == null)
			{
				GameObject go = new GameObject("VirtualServer");
				m_Ptr = go.AddComponent(typeof(VirtualServer)) as VirtualServer;
				DontDestroyOnLoad(go);//유지
				m_Ptr.Init();
			}
		}
		return m_Ptr;
	}
	
	#endregion
	
	public void Init()
	{
		m_Model = ModelManager.GetInstance();
	}
	
	#region MonoBehaviour methods
	void Start () {
	
	}
	
	void Update () {
	
	}
	#endregion
	
	#region Public methods
	
	private void CreateSessionPacket()
	{
		// Once connected, no further session request is built here.
		if(m_IsConnected)
			return;

		Request request = new GameObject("Request").AddComponent<Request>();

		// Fields are inserted in this order, which also sets the order of the values joined for
		// the request hash.
		request.JsonInsertInt(Config.GetPtr().PLATFORM,"platform");
		request.JsonInsertString(Config.GetPtr().GUID,"guid");
		request.JsonInsertString(Config.GetPtr().LANGUAGE.ToString(),"lang");
		request.JsonInsertString(Extern.GetVersion().ToString(),"version");
		request.JsonInsertString(JsonParse.GetInstance().GetSettingValue(SettingType.Database).ToString(),"database");
	
		request.DoneFun = new DoneFunc(RecvSessionPacket);

		request.JsonAsk(Cmds.ACCOUNT_SESSION);
	}
	
	private void RecvSessionPacket(SimpleJSON.JSONNode response, Errors error)
	{
		switch(error)
		{
		case Errors.NO_ERROR:
			m_IsConnected = true;
			DoWork();
			
			break;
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
		// Every listed server-side status shows the same check-server message. The queued requests
		// stay in m_ReqList.
		case Errors.DUPLECATION_CMD:
			
			GameExtern.OkBox(Extern.GetMsg("CHECK_SERVER"), null);
			break;
		case Errors.UNSTABLE_NETWORK:
			// Network instability gets its own message. The queue is kept here too.
			GameExtern.OkBox(Extern.GetMsg("UNSTABLE_NETWORK"), null);
			break;
		default:
			break;
		}
	}
	
	public void PushPacket(Request request)
	{
		if(m_IsConnected)
		{
			request.JsonAsk();	
		}
		else
		{
			// The request waits in arrival order until a session reply succeeds.
			m_ReqList.Add(request);
			CreateSessionPacket();
		}
		
	}
	
	public void SetConnectStatus(bool connected)
	{
		// Setting this to false makes the next PushPacket queue its request and start a new
		// session request.
		m_IsConnected = connected;
	}
	
	public bool GetConnectStatus()
	{
		return m_IsConnected;
	}
	#endregion
	
	#region Private methods
	
	/// <summary>
	/// Every queued request is sent, oldest first, on a successful session reply; the session key is put
	/// into each first when one exists.
	/// </summary>
	private void DoWork()
	{
		while(m_ReqList.Count > 0)
		{
			// session key
			if(!m_Model.GetSessionKey().Equals(string.Empty))
			{
				m_ReqList[0].ChangeKey(m_Model.GetSessionKey());
			}
			
			m_ReqList[0].JsonAsk();
			m_ReqList.RemoveAt(0);
		}
	}
	#endregion
}
