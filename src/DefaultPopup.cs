/*
 * Builds a generic message box in one of three layouts: OK only, close only, or Yes and No. Each
 * Show method calls Init, which registers the popup, instantiates the prefab under UI Root and
 * starts the open animation. The Show method then hides the buttons its layout does not use and
 * stores its callbacks. Every button plays the select sound, runs its callback if one is set and
 * closes the popup, and the close show then calls Release. No callback is stored for the
 * close-only layout.
 */
using UnityEngine;

public class DefaultPopup : MonoBehaviour {
	private GameObject objPrefab;
	private UILabel labelMessage;
	private UIButton btnClose;
	private UIButton btnOk;
	private UIButton btnYes;
	private UIButton btnNo;
	private PopupCallBackFunc OkCallBack;
	private PopupCallBackFunc YesCallBack;
	private PopupCallBackFunc NoCallBack;
	private UIWidget widgetBg;

	public void ShowOkBox(string Message = "", PopupCallBackFunc OkFunc = null) {
		Init();
		btnYes.gameObject.SetActive( false );
		btnNo.gameObject.SetActive( false );
		btnClose.gameObject.SetActive( false );
		OkCallBack = OkFunc;
		labelMessage.text = Message;

	}

	public void ShowCloseBox(string Message = "") {
		Init();
		btnOk.gameObject.SetActive( false );
		btnYes.gameObject.SetActive( false );
		btnNo.gameObject.SetActive( false );
		labelMessage.text = Message;
	}

	public void ShowYesNoBox(string Message = "", PopupCallBackFunc YesFunc = null, PopupCallBackFunc NoFunc = null) {
		Init();
		btnOk.gameObject.SetActive( false );
		btnClose.gameObject.SetActive( false );
		YesCallBack = YesFunc;
		NoCallBack = NoFunc;
		labelMessage.text = Message;
	}

	private void Init() {
		PopupUIManager.Instance.AddPopup( gameObject );
		CreatePopup();
		UIWidget[] wdg = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget tempWdg in wdg) {
			if(tempWdg.name.Equals("Container")) {
				widgetBg = tempWdg;
				PopupUIManager.Instance.StartOpenShow_GrowEdge( tempWdg.gameObject, gameObject, "EndOpen");
				break;
			}
		}
	}
	
	void EndOpen() {
	
	}
	
	private void CreatePopup() {
		objPrefab = Instantiate( Resources.Load("Over100/UI/DefaultPopup") ) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3( 1f, 1f, 1f );
		
		UILabel[] label = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel tempLabel in label) {
			if(tempLabel.name.Equals("MsgLabel")) {
				labelMessage = tempLabel;				
				labelMessage.trueTypeFont = Config.GetPtr().FONT;
			}
		}
		
		UIButton[] btn = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton tempBtn in btn) {
			if(tempBtn.name.Equals("CloseBtn")) {
				btnClose = tempBtn;
			} else if(tempBtn.name.Equals("YesBtn")) {
				btnYes = tempBtn;
			} else if(tempBtn.name.Equals("NoBtn")) {
				btnNo = tempBtn;
			} else if(tempBtn.name.Equals("OkBtn")) {
				btnOk = tempBtn;
			}
		}

		// All four buttons are wired here and the Show methods hide the unused ones, so the prefab
		// must contain each name or these calls fail with a null reference.
		btnClose.onClick.Add( new EventDelegate( new EventDelegate.Callback (ClickClose) ) );
		btnYes.onClick.Add( new EventDelegate( new EventDelegate.Callback (ClickYes) ) );
		btnNo.onClick.Add( new EventDelegate( new EventDelegate.Callback (ClickNo) ) );
		btnOk.onClick.Add( new EventDelegate( new EventDelegate.Callback (ClickOk) ) );
	}

	/// <summary>
	/// Valid only after a Show method has built the label.
	/// </summary>
	public void SetMessage(string Message) {
		labelMessage.text = Message;
	}

	private void ClickOk() {
		Sound.Play(SND.SELECT_BT_SND);
		if(OkCallBack != null) {
			// The callback runs before the close animation starts, while the popup is still
			// registered with the manager.
			OkCallBack();
		}
		ClosePopup();
	}

	private void ClickYes() {
		Sound.Play(SND.SELECT_BT_SND);
		if(YesCallBack != null) {
			YesCallBack();
		}
		ClosePopup();
	}

	private void ClickNo() {
		Sound.Play(SND.SELECT_BT_SND);
		if(NoCallBack != null) {
			NoCallBack();
		}
		ClosePopup();
	}

	private void ClickClose() {
		Sound.Play(SND.SELECT_BT_SND);
		// The close button reuses NoCallBack instead of a callback of its own.
		if(NoCallBack != null) {
			NoCallBack();
		}
		ClosePopup();
	}	

	private void ClosePopup() {
		PopupUIManager.Instance.RemoveObject(gameObject);
		// Removal from the manager comes first; Release is passed by name to run once the close
		// show finishes.
		PopupUIManager.Instance.StartCloseShow_GrowEdge( widgetBg.gameObject, gameObject, "Release");
	}

	private void Release() {
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
