/*
 * Shows a credits popup whose only control is a close button. Init registers it with
 * PopupUIManager, builds the prefab under UI Root and starts the open animation on the widget
 * named Bg. ClickClose is ignored until EndOpen clears isOpenShowing, then starts the close
 * animation, which calls Release to destroy the prefab and this object.
 */
using UnityEngine;
using SimpleJSON;

public class CreditsPopup : MonoBehaviour {
	private GameObject objPrefab;
	private UIWidget widgetBg;
	private bool isOpenShowing;
	static private CreditsPopup _instance = null;
	/// <summary>
	/// Found in the scene or created on first use, and created again after Release destroys the
	/// previous one.
	/// </summary>
	static public CreditsPopup Instance  {
		get {
			if(!_instance) {
				_instance = FindObjectOfType(typeof(CreditsPopup)) as CreditsPopup;
				
				if(!_instance) {
					_instance = new GameObject("CreditsPopup").AddComponent(typeof(CreditsPopup)) as CreditsPopup;
				}
			} 
			
			return _instance;
		}
	}
	
	public void Init() {
		isOpenShowing = true;
		PopupUIManager.Instance.AddPopup( gameObject);
		CreatePopup();
		UIWidget[] wdg = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget tempWdg in wdg) {
			if(tempWdg.name.Equals("Bg")) {
				widgetBg = tempWdg;
				PopupUIManager.Instance.StartOpenShow_GrowEdge( widgetBg.gameObject, gameObject, "EndOpen");
				break;
			}
		}
	}
	
	void EndOpen() {
		isOpenShowing = false;
	}
	
	/// <summary>
	/// Only a button named CloseBtn gets a listener; any other button in the prefab stays unwired.
	/// </summary>
	void CreatePopup() {
		objPrefab = Instantiate( Resources.Load("Over100/UI/CreditsPopup") ) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3( 1f, 1f, 1f );
		
		UIButton[] btn = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton tempBtn in btn) {
			if(tempBtn.name.Equals("CloseBtn")) {
				tempBtn.onClick.Add( new EventDelegate( new EventDelegate.Callback (ClickClose) ) );
			}
		}	
	}
	
	void ClickClose() {
		// Release runs only through the close show, so both destroys wait for the close animation
		// to finish.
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
