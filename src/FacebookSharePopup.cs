/*
 * Shows a share prompt for an image ID. Init loads the prefab, fills the explanation from a
 * message key built from the ID and plays a grow-in effect. OK posts a feed share through
 * FacebookSDKManager; on success it reports the share in a FACEBOOK_SOCIAL request, saves the ID
 * and refreshes money, then closes. isOpenShowing blocks OK until the open effect ends, and
 * isSending blocks OK and Close while the request is pending. Closing plays an effect whose end
 * calls Release, which sends a trigger packet and destroys the objects.
 */
using UnityEngine;
using SimpleJSON;

public class FacebookSharePopup : MonoBehaviour {
	
	private static FacebookSharePopup _instance = null;
	public static FacebookSharePopup Instance
	{
		get
		{
			if( false == _instance)
			{
				_instance = FindObjectOfType(typeof(FacebookSharePopup)) as FacebookSharePopup;
				if( false == _instance )
				{
					_instance = new GameObject() {name="FacebookSharePopup"}.AddComponent(typeof(FacebookSharePopup)) as FacebookSharePopup;
				}
			}
			
			return _instance;
		}
	}
	
	GameObject objPrefab;
	
	bool isOpenShowing;
	bool isSending;
	
	UILabel labelExplain;
	UIWidget widgetBg;
	string imgID = string.Empty;
	
	public void Init(string ID)
	{
		isOpenShowing = true;
		isSending = false;
		
		PopupUIManager.Instance.AddPopup(gameObject);
		
		CreatePopup();
		
		imgID = ID;
		
		// Example: ID "3" reads message key FB_SHARE_MENT_3; labelExplain exists only after
		// CreatePopup.
		labelExplain.text = Extern.GetMsg(string.Format("FB_SHARE_MENT_{0}", ID));
		
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		
		foreach(UIWidget widget in widgets)
		{
			if( widget.name.Equals("Bg") )
			{
				widgetBg = widget;
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "EndOpen");
				break;
			}
		}
	}
	
	void EndOpen()
	{
		isOpenShowing = false;
	}
	
	void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/FacebookSharePopup")) as GameObject;
		GameObject UIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = UIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		
		UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in btns)
		{
			if( btn.name.Equals("OkBtn") )
			{
				btn.onClick.Add(new EventDelegate(ClickOk));
			}
			else if( btn.name.Equals("CloseBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickClose));
			}
		}
		
		UILabel[] txtlbls = objPrefab.GetComponentsInChildren<UILabel>();
		
		foreach(UILabel txtlbl in txtlbls)
		{
			if( txtlbl.name.Equals("Explain") == true )
			{
				txtlbl.trueTypeFont = Config.GetPtr().FONT;
				txtlbl.text = string.Empty;
				labelExplain = txtlbl;
			}
		}
	}
	
	void ClickOk()
	{
		if( isOpenShowing == true )
		{
			return;
		}
		
		if( isSending == true )
		{
			return;
		}
		
		// The callback is set before the share starts; CompleteShare clears it so later shares do
		// not call back into this popup.
		FacebookSDKManager.Instance.completeCallFunc = CompleteShare;
		FacebookSDKManager.Instance.FeedShare(imgID, labelExplain.text);
	}
	
	void CompleteShare(bool Success)
	{
		FacebookSDKManager.Instance.completeCallFunc = null;
		
		if( Success == true )
		{
			SendSharePacket();
		}
		else
		{
			// A failed share closes without contacting the server.
			ClickClose();
		}
	}
	
	/****************************************
	 * SERVER CONNECTION
	 ****************************************/
	void SendSharePacket()
	{
		isSending = true;
		
		ModelManager modelMgr = ModelManager.GetInstance();
		
		Request rt = new GameObject("Request").AddComponent<Request>();
		rt.JsonInsertString(modelMgr.GetSessionKey(), "session_key");
		rt.JsonInsertInt(2, "action");	//2:Feed
		rt.JsonInsertInt(0, "count");
		
		rt.DoneFun = RecvSharePacket;
		rt.m_nCmd = Cmds.FACEBOOK_SOCIAL;
		VirtualServer.GetPtr().PushPacket(rt);
		
		
		System.Collections.Generic.Dictionary<string, object> logParams = new System.Collections.Generic.Dictionary<string, object>();
		logParams.Add("ID", imgID);
		FacebookSDKManager.Instance.LogEvent("Friends Share", logParams);
	}
	
	void RecvSharePacket(JSONNode response, Errors error)
	{
		// Cleared first so the ClickClose below is not ignored; the popup closes on success and on
		// error alike.
		isSending = false;
		
		switch(error)
		{
		case Errors.NO_ERROR:
			Config.GetPtr().SaveShareID(imgID);
			UserMoneyUI.Instance.UpdateUserMoney();
			break;
			
		default:
			GameExtern.OkBox(error.ToString(), null);
			break;
		}
		
		ClickClose();
	}
	
	void ClickClose()
	{
		// Close taps are ignored while the server report is pending; the reply closes the popup.
		if( isSending == true )
		{
			return;
		}
		
		PopupUIManager.Instance.RemoveObject(gameObject);
		// Removed from the manager at once; objects are destroyed only when the close effect calls
		// Release.
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
		//효과음
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	void Release()
	{
		// Runs on every close, whether or not a share happened.
		CircleManager.GetPtr().SendTriggerPacket();
		
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
