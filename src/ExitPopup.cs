/*
 * Shows a quit-confirmation popup. Init registers it with PopupUIManager, loads the prefab under
 * "UI Root", fills the message label, wires four buttons by name and plays a grow-in effect on the
 * "Container" widget. Yes quits the application, No and Close remove and destroy the popup, and
 * Connect opens a store page chosen by language without closing.
 */
using UnityEngine;

public class ExitPopup : MonoBehaviour {
	
	private static ExitPopup _instance = null;
	public static ExitPopup Instance
	{
		get
		{
			if( false == _instance)
			{
				_instance = FindObjectOfType(typeof(ExitPopup)) as ExitPopup;
				if( false == _instance )
				{
					_instance = new GameObject() {name="ExitPopup"}.AddComponent(typeof(ExitPopup)) as ExitPopup;
				}
			}
			
			return _instance;
		}
	}
	
	GameObject objPrefab;
	UILabel labelMsg;
	UIWidget widgetBg;
	
	public void Init()
	{
		PopupUIManager.Instance.AddPopup(gameObject);
		
		CreatePopup();
		
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		
		foreach(UIWidget widget in widgets)
		{
			if( widget.name.Equals("Container") )
			{
				widgetBg = widget;
				// EndOpen is passed by name as a string, so it must keep that name even though it
				// is empty.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "EndOpen");
				break;
			}
		}
	}
	
	void EndOpen()
	{
		
	}
	
	void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/ExitPopup")) as GameObject;
		GameObject UIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = UIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UILabel[] lbls = objPrefab.GetComponentsInChildren<UILabel>();
		
		foreach(UILabel lbl in lbls)
		{
			if( lbl.name.Equals("MsgLabel"))
			{
				lbl.trueTypeFont = Config.GetPtr().FONT;
				labelMsg = lbl;
			}
		}
		
		// A label named "MsgLabel" must exist in the prefab, or labelMsg is still null here.
		labelMsg.text = Extern.GetMsg("EXIT_QUESTION");
		
		
		UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
		
		foreach(UIButton btn in btns)
		{
			if( btn.name.Equals("CloseBtn") )
			{
				btn.onClick.Add(new EventDelegate(ClickClose));
			}
			else if( btn.name.Equals("NoBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickNo));
			}
			else if( btn.name.Equals("YesBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickYes));
			}
			else if( btn.name.Equals("ConnectBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickConnect));
			}
		}
	}
	
	void ClickConnect()
	{
		Sound.Play(SND.SELECT_BT_SND);
		
		// Korean selects one store listing; every other language selects the other.
		if(Config.GetPtr().LANGUAGE == SystemLanguage.Korean)
		{
			Application.OpenURL("market://details?id=com.samplestudio.project.B");		
		}
		else
		{
			Application.OpenURL("market://details?id=com.samplestudio.project.FB");
		}
	}
	
	void ClickYes()
	{
		Sound.Play(SND.SELECT_BT_SND);
		
		Application.Quit();
	}
	
	void ClickNo()
	{
		Sound.Play(SND.SELECT_BT_SND);
		
		ClickClose();
	}
	
	void ClickClose()
	{
		Sound.Play(SND.SELECT_BT_SND);
		
		PopupUIManager.Instance.RemoveObject(gameObject);
		
		Release();
	}
	
	/// <summary>
	/// Destroys immediately, with no closing effect.
	/// </summary>
	void Release()
	{
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
