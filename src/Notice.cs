/*
 * Shows a startup notice or an update prompt, driven by a JSON file fetched from the notice URL,
 * and reports completion through a stored callback. InitNotice saves the callback and starts
 * CheckNoticeFile, which hands the text to AnalysisData. AnalysisData either asks for an app
 * update, skips the notice, or starts LoadPopupImage to fetch the image and build the popup.
 * Skipping paths call CompleteNotice directly. With a popup, the callback runs from ClickExit once
 * the user closes it, and the update prompt leads to UpdateApplication instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class Notice : MonoBehaviour {

	#region Public variables

	#endregion

	#region Private variables
	CallbackNotice m_Func;
	string m_ImageUrl = string.Empty;
	string m_LinkUrl = string.Empty;
	string m_StoreUrl = string.Empty;

	DateTime m_StartDate;
	DateTime m_EndDate;
	string m_ID;

	GameObject m_Box;
	UIButton m_NotShowBtn;
	List<string> m_LanguageList = new List<string>();
	#endregion

	#region MonoBehaviour methods
	void Start () {
	
	}

	void Update () {
	
	}
	#endregion

	#region Public methods
	public void InitNotice(CallbackNotice func)
	{
		m_Func = func;
		// The coroutine is started by its name as a string, so renaming the method requires
		// changing this string too.
		StartCoroutine("CheckNoticeFile");
	}

	#endregion

	IEnumerator CheckNoticeFile()
	{
		string path = Network.GetPtr().GetNoticeUrl()+"/notice.txt";
		WWW w = new WWW(path);
		yield return w;

		// A failed download is not passed on as an error: the notice is skipped and the callback
		// runs.
		if(w.error == null)
		{
			AnalysisData(w.text);
		}
		else
		{
			CompleteNotice();
		}
	}

	void AnalysisData(string data)
	{
		JSONNode N = JSONNode.Parse(data);
		
		if (N.Count<=0)
		{
			CompleteNotice();
		}
		else
		{
			int version = 0;

			// Only the android entries are read. A version of 0 never triggers the update prompt.
			version = N["lastest_version"]["android"].AsInt;
			m_StoreUrl = N["store"]["android"].Value;
			GameExtern.GetPtr().m_LastAppVersion = version;
			// Prompts only when the published version is greater than the running one. Published
			// 12 over running 11 prompts, while 11 over 11 does not.
			if(version != 0 && version > Extern.GetVersion())
			{
				GameExtern.ConfirmBox(Extern.GetMsg("UPDATE_VERSION"),new PopupCallBackFunc(UpdateApplication),null);
			}
			else
			{
				JSONNode noticeNode = N["notice"];
				if (noticeNode.Count<=0)
				{
					CompleteNotice();
				}
				else
				{
					m_ID = noticeNode["id"].Value;
					// The user's "do not show" choice applies only to the same notice id, and only
					// on the same UTC calendar day stored in Config.
					if (m_ID.Equals(Config.GetPtr().m_NoticeID))
					{
						string date = DateTime.UtcNow.ToString("yyyy-MM-dd");
						if(date.Equals(Config.GetPtr().m_NotShowNoticeTime))
						{
							CompleteNotice();
							return;
						}
					}

					m_StartDate = DateTime.Parse(noticeNode["start_date"].Value);
					m_EndDate = DateTime.Parse(noticeNode["end_date"].Value);

					// The window includes the start moment and excludes the end moment, both
					// compared against UTC now.
					if (m_StartDate <= DateTime.UtcNow && DateTime.UtcNow < m_EndDate)
					{
						m_ImageUrl = noticeNode["image"].Value;

						string language = "english";
						var languageNode = noticeNode["language"] as JSONArray;
						// Falls back to "english" unless the language array contains the current
						// Config language name. In that case the lowercased name is used.
						for(int i=0;languageNode != null && i<languageNode.Count;i++)
						{
							string langStr = Config.GetPtr().LANGUAGE.ToString();
							
							if(languageNode[i].Value.Equals(langStr))
							{
								language = langStr.ToLower();
								break;
							}
							
						}

						// The image URL is a format string, and its {0} placeholder receives the
						// chosen language.
						m_ImageUrl = string.Format(m_ImageUrl,language);
						m_LinkUrl = noticeNode["link"].Value;
						
						StartCoroutine("LoadPopupImage");
					}
					else
					{
						CompleteNotice();
					}
				}		
			}
	
		}
	}

	void CompleteNotice()
	{
		if(m_Func != null)
			m_Func();
	}

	void UpdateApplication()
	{
		Application.OpenURL(m_StoreUrl);
	}
	
	IEnumerator LoadPopupImage()
	{
		WWW w = new WWW(m_ImageUrl);
		yield return w;
		
		if(w.error == null)
		{
			CreateNoticePopup(w.texture,m_LinkUrl);
		}
		else
		{
			CompleteNotice();
		}
	}
	
	void CreateNoticePopup(Texture2D txt,string link)
	{
		GameObject uiRoot = GameObject.Find("UI Root");
		m_Box = Instantiate(Resources.Load("Prefabs/Box/NoticePopup")) as GameObject;
		m_Box.transform.parent = uiRoot.transform;
		m_Box.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		
		UITexture texture = m_Box.GetComponentInChildren<UITexture>();
		texture.mainTexture = txt;

		
		UIButton[] buttons = m_Box.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons)
		{
			if(button.name.Equals("CloseBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickExit));
			}
			
			if(button.name.Equals("Bg"))
			{
				button.onClick.Add(new EventDelegate(ClickBg));
			}

			// The button named "NetShowBtn" is kept so its sprite can be changed when it is
			// clicked.
			if(button.name.Equals("NetShowBtn"))
			{
				m_NotShowBtn = button;
				button.onClick.Add(new EventDelegate(ClickNotShow));
			}
		}
		
	}
	

	void ClickBg()
	{
		// An empty link makes a background click do nothing.
		if(m_LinkUrl.Length <= 0 )
			return;
		
		Application.OpenURL(m_LinkUrl);
	}

	void ClickNotShow()
	{
		Config.GetPtr().NotShowNoticeTime(m_ID);
		m_NotShowBtn.normalSprite = "notice_check_1";
		// The half-second delay lets the changed sprite show before the popup closes.
		Invoke("ClickExit",0.5f);
	}
	
	void ClickExit()
	{
		// Removes both the popup and this notice object, then reports completion to the stored
		// callback.
		Destroy(m_Box);
		Destroy(gameObject);
		CompleteNotice();
	}
}
