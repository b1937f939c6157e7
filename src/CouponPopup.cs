/*
 * Shows a coupon-entry popup, sends the entered code to the server and reports the outcome. Init
 * registers the popup, builds the prefab under UI Root and starts the open animation, and clicks
 * are ignored until EndOpen clears isOpenShowing. ClickOK checks the code length and sends one
 * REWARD_CODE request at a time, guarded by isSending. RecvCouponPacket closes the popup on
 * success and shows a message box for each handled error. ClickClose starts the close animation,
 * whose Release callback destroys the prefab and this object.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class CouponPopup : MonoBehaviour {
	private GameObject objPrefab;
	private UIWidget widgetBg;
	private UILabel labelCouponNumber;
	private UIInput inputField;
	private bool isOpenShowing;
	private bool isSending;
	private string StartCode = string.Empty;

	static private CouponPopup _instance = null;
	/// <summary>
	/// Returns the cached instance, else one found in the scene, else a new GameObject carrying
	/// this component; the Unity null check also treats a destroyed instance as missing, so a fresh
	/// one is made after Release.
	/// </summary>
	static public CouponPopup Instance  {
		get {
			if(!_instance) {
				_instance = FindObjectOfType(typeof(CouponPopup)) as CouponPopup;
				
				if(!_instance) {
					_instance = new GameObject("CouponPopup").AddComponent(typeof(CouponPopup)) as CouponPopup;
				}
			} 
			
			return _instance;
		}
	}

	/// <summary>
	/// A code longer than one character locks the field by disabling its collider, while
	/// CreatePopup copies any non-empty code, so a one-character code is filled in but stays
	/// editable.
	/// </summary>
	public void Init(string Code = "") {
		isOpenShowing = true;
		isSending = false;
		StartCode = Code;
		PopupUIManager.Instance.AddPopup( gameObject);
		CreatePopup();
		if(Code.Length > 1) {
			inputField.GetComponent<BoxCollider>().enabled = false;
		}
		// Only the first widget named Container becomes widgetBg and runs the open show;
		// ClickClose later closes that same widget.
		UIWidget[] wdg = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget tempWdg in wdg) {
			if(tempWdg.name.Equals("Container")) {
				widgetBg = tempWdg;
				PopupUIManager.Instance.StartOpenShow_GrowEdge( widgetBg.gameObject, gameObject, "EndOpen");
				break;
			}
		}
	}

	void EndOpen() {
		isOpenShowing = false;
	}

	void CreatePopup() {
		objPrefab = Instantiate( Resources.Load("Over100/UI/CouponPopup") ) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3( 1f, 1f, 1f );
		
		UILabel[] label = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel tempLabel in label) {
			tempLabel.trueTypeFont = Config.GetPtr().FONT;
			if(tempLabel.name.Equals("MsgLabel")) {
				tempLabel.text = Extern.GetMsg("COUPON_INPUT_EXPLAIN");
			} else if(tempLabel.name.Equals("CouponNumber")) {
				labelCouponNumber = tempLabel;
			}
		}

		UIButton[] btn = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton tempBtn in btn) {
			if(tempBtn.name.Equals("CloseBtn")) {
				tempBtn.onClick.Add( new EventDelegate( new EventDelegate.Callback (ClickClose) ) );
			} else if(tempBtn.name.Equals("OkBtn")) {
				tempBtn.onClick.Add( new EventDelegate( new EventDelegate.Callback (ClickOK) ) );
			}
		}

		inputField = objPrefab.GetComponentInChildren<UIInput>();
		if(StartCode.Length > 0 ) {
			inputField.value = StartCode;
		}
		
	}

	/// <summary>
	/// The length check reads the CouponNumber label, not inputField.value; a text of four
	/// characters or fewer, such as "AB12", gets the invalid-code box and no request is sent.
	/// </summary>
	public void ClickOK() {
		if(isOpenShowing ) return;
		if(isSending) return;
		Sound.Play(SND.SELECT_BT_SND);
		if(labelCouponNumber.text.Length < 5) {
			GameExtern.OkBox(Extern.GetMsg("COUPON_INVALID_REWARD_CODE"));
			return;
		}
		SendCouponPacket();
	}

	private void SendCouponPacket() {
		// Set before the request is queued, so repeated OK taps send nothing until
		// RecvCouponPacket clears the flag.
		isSending = true;
		
		ModelManager model = ModelManager.GetInstance();
		Request req	= new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(model.GetSessionKey(), "session_key");
		req.JsonInsertString(labelCouponNumber.text, "code");
		req.DoneFun = RecvCouponPacket;
		req.m_nCmd = Cmds.REWARD_CODE;
		VirtualServer.GetPtr().PushPacket(req);
	}
	
	private void RecvCouponPacket(JSONNode response, Errors error) {
		// Cleared for every response, so a rejected code can be retried; an error outside the four
		// listed cases shows nothing.
		isSending = false;
		switch(error) {
		case Errors.NO_ERROR:
			// cheat_mode 1 skips the reward flow, closes the popup and shows a box whose OK
			// returns to the title scene through Restart.
			if(response["cheat_mode"].AsInt == 1) {
				ClickClose();
				GameExtern.OkBox("Cheat Enable!", Restart);
			} else {
				ClickClose();
				UserMoneyUI.Instance.UpdateUserMoney();
				// The message template receives the gem, coin and ticket amounts from the user
				// object of the response, in that order.
				string str = string.Format(Extern.GetMsg("COUPON_SUCCESS_REWARD_CODE_NEW"), response["user"]["add_gem"].Value.ToString(), response["user"]["add_coin"].Value.ToString(), response["user"]["add_ticket"].Value.ToString());
				GameExtern.OkBox(str);
				Dictionary<string, object> param	= new Dictionary<string, object>();
				param.Clear();
				param.Add("Code", labelCouponNumber.text);
				param.Add("Add Gem", response["add_gem"].Value.ToString());
				param.Add("Add Coin", response["add_coin"].Value.ToString());
				FacebookSDKManager.Instance.LogEvent("Coupon Receive", param);
			}
			break;
		case Errors.INVALID_REWARD_CODE:
			GameExtern.OkBox(Extern.GetMsg("COUPON_INVALID_REWARD_CODE"));
			break;
		case Errors.NOT_FOR_MY_CODE:
			GameExtern.OkBox(Extern.GetMsg("COUPON_NOT_FOR_MY_CODE"));
			break;
		case Errors.USED_REWARD_CODE:
			GameExtern.OkBox(Extern.GetMsg("COUPON_USED_REWARD_CODE"));
			break;
		}
	}

	void Restart() {
		Extern.GoTitleScene();
	}

	void ClickClose() {
		// Ignored while the open animation is still running; otherwise the popup leaves the
		// manager's list first, then the close show calls Release by name when it ends.
		if(isOpenShowing ) return;
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge( widgetBg.gameObject, gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND);
	}

	void Release() {
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
