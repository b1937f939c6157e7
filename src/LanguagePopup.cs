/*
 * Shows the supported languages as a list of flag cells. Choosing a language other than the
 * current one asks for confirmation, then changes the language and returns to the title scene. The
 * flow matches the friend popup: Init builds the UI and starts the open animation, EndOpen loads
 * the language list, and a coroutine adds one cell per frame. Each cell name holds the
 * SystemLanguage enum value rather than a list index. Release destroys both the prefab instance
 * and the host object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LanguagePopup : MonoBehaviour
{
	private GameObject objPrefab;
	private UIWidget widgetBg;

	private int curCellCount = 0;
	private int maxCellCount = 0;
	private GameObject objLanguageCell;
	/// <summary>
	/// Blocks ClickClose until the open animation has finished.
	/// </summary>
	private bool isOpenShowing = false;
	
	private UIPanel curScrollViewPanel;
	private UIScrollView curScrollView;
	private UIGrid curGrid;
	private Font curFont;

	private SystemLanguage selectedLanguage;
	private List<SystemLanguage> languageList;

	private static LanguagePopup _instance = null;
	public static LanguagePopup Instance {
		get {
			if(!_instance) {
				_instance = FindObjectOfType(typeof(LanguagePopup)) as LanguagePopup;
				if(!_instance) {
					GameObject obj = new GameObject();
					obj.name = "LanguagePopup";
					_instance = obj.AddComponent(typeof(LanguagePopup)) as LanguagePopup;
				}
			}
			return _instance;
		}
	}

	public void Init()
	{
		isOpenShowing = true;
		PopupUIManager.Instance.AddPopup(gameObject);
		
		objLanguageCell = Resources.Load("Over100/UI/LanguageCell") as GameObject;
		// If the configured font type is not NANUMGOTHICBOLD, that font is loaded from
		// Resources/Fonts by its enum name; otherwise the current configured font is used.
		if (Config.GetPtr().m_FontType != FONT_TYPE.NANUMGOTHICBOLD)
			curFont = Resources.Load ("Fonts/" + FONT_TYPE.NANUMGOTHICBOLD.ToString ()) as Font;
		else
			curFont = Config.GetPtr ().FONT;

		CreatePopup();
		UIWidget[] widgetTemp = objPrefab.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgetTemp.Length; ++i) {
			if (widgetTemp[i].name.Equals("Bg")) {
				widgetBg = widgetTemp[i];
				
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}
	}
	
	private void EndOpen()
	{
		isOpenShowing = false;
		
		languageList = JsonParse.GetInstance().GetSupportLanguages();
		
		curCellCount = 0;
		maxCellCount = languageList.Count;
		StartCoroutine("CreateScroll");
	}
	
	private void CreatePopup() 
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/LanguagePopup")) as GameObject;
		GameObject root = GameObject.Find("UI Root");
		objPrefab.transform.parent = root.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		curScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		curGrid = curScrollView.GetComponentInChildren<UIGrid>();
		curScrollViewPanel = curScrollView.GetComponent<UIPanel>();
		
		UIButton[] btnTemp = objPrefab.GetComponentsInChildren<UIButton>();
		for(int i = 0; i < btnTemp.Length; ++i) {
			if(btnTemp[i].name.Equals("CloseBtn")) {
				btnTemp[i].onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}
	
	private IEnumerator CreateScroll()
	{
		bool bLoad = CreateCell(curCellCount);
		yield return bLoad;
		
		// Stops after index maxCellCount - 1, the last language in the list.
		if(curCellCount < ( maxCellCount - 1)) {
			curCellCount += 1;
			StartCoroutine("CreateScroll");
		}
	}
	
	private bool CreateCell(int Index)
	{
		GameObject curItem = Instantiate(objLanguageCell) as GameObject;
		// The name stores the integer enum value, which ClickSelect parses and casts back to
		// SystemLanguage.
		curItem.name = "cell_" + (int) languageList[Index];
		curItem.transform.parent = curGrid.gameObject.transform;
		curItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UISprite uiSprBg = null;
		UISprite[] sprTemp = curItem.GetComponentsInChildren<UISprite>();
		for (int i = 0; i < sprTemp.Length; ++i)
		{
			if(sprTemp[i].name.Equals("Icon")) {
				uiSprBg = sprTemp[i];
				break;
			}
		}
		
		// Chinese and ChineseTraditional share country_4, and any unlisted language falls back to
		// country_1, the English flag.
		switch(languageList[Index])
		{
		case SystemLanguage.Korean:
			uiSprBg.spriteName = "country_0";
			break;
		case SystemLanguage.English:
			uiSprBg.spriteName = "country_1";
			break;
		case SystemLanguage.Japanese:
			uiSprBg.spriteName = "country_2";
			break;
		case SystemLanguage.ChineseSimplified:
			uiSprBg.spriteName = "country_3";
			break;
		case SystemLanguage.ChineseTraditional:
		case SystemLanguage.Chinese:
			uiSprBg.spriteName = "country_4";
			break;
		case SystemLanguage.Spanish:
			uiSprBg.spriteName = "country_5";
			break;
		case SystemLanguage.French:
			uiSprBg.spriteName = "country_6";
			break;
		case SystemLanguage.German:
			uiSprBg.spriteName = "country_7";
			break;
		case SystemLanguage.Thai:
			uiSprBg.spriteName = "country_8";
			break;
		case SystemLanguage.Russian:
			uiSprBg.spriteName = "country_9";
			break;
		default:
			uiSprBg.spriteName = "country_1";
			break;
		}
		
		UILabel[] labelTemp = curItem.GetComponentsInChildren<UILabel>();
		for(int i = 0; i < labelTemp.Length; ++i) {
			if(labelTemp[i].name.Equals("Label")) {
				labelTemp[i].trueTypeFont = curFont;
				// The sprite name also serves as the message key for the cell's caption.
				labelTemp[i].text = Extern.GetMsg(uiSprBg.spriteName);
			}
		}
		
		// The button sits on the cell root itself, not on a child.
		UIButton uiBtn = curItem.GetComponent<UIButton>();
		EventDelegate ev = new EventDelegate (this, "ClickSelect");
		ev.parameters [0] = new EventDelegate.Parameter ();
		ev.parameters [0].obj = curItem;
		ev.parameters [0].expectedType = typeof(GameObject);
		EventDelegate.Add(uiBtn.onClick, ev);
		
		curGrid.Reposition();
		curScrollViewPanel.Refresh();
		curScrollView.disableDragIfFits = true;
		return true;
	}

	private void ClickSelect(GameObject objSelect)
	{
		// Choosing the current language does nothing. Any other choice is stored for
		// OkChangeLanguage and a confirmation box is shown.
		int langIdx = System.Convert.ToInt32(objSelect.name.Replace("cell_", string.Empty));

		if ((int)Config.GetPtr().LANGUAGE != langIdx) {
			selectedLanguage = (SystemLanguage) langIdx;
			GameExtern.ConfirmBox(Extern.GetMsg("CHANGE_LANGUAGE"), new PopupCallBackFunc(OkChangeLanguage), new PopupCallBackFunc(NoChangeLanguage));
		}
	}

	private void OkChangeLanguage() {
		// Applies the stored language and reloads the title scene.
		Config.GetPtr().ChangeLanguge(selectedLanguage);
		Extern.GoTitleScene();
	}

	/// <summary>
	/// Declining changes nothing and leaves the popup open.
	/// </summary>
	private void NoChangeLanguage() {
	}
	
	private void ClickClose()
	{
		// Ignored during the open animation; otherwise the close animation runs and calls Release
		// by name.
		if(isOpenShowing)
			return;
		
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND, false);
	}
	
	private void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}
