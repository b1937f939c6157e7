using UnityEngine;

/// <summary>
/// Inviting Facebook friends, opened from the gift-sending popup.
/// </summary>
public class FriendsInvitePopup : MonoBehaviour
{
	private GameObject objPrefab;
	private UIWidget widgetBg;
	private bool isOpenShowing;

	static private FriendsInvitePopup _instance = null;
	static public FriendsInvitePopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(FriendsInvitePopup)) as FriendsInvitePopup;
				if (!_instance)
					_instance = new GameObject("FriendsInvitePopup").AddComponent(typeof(FriendsInvitePopup)) as FriendsInvitePopup;
			}
			return _instance;
		}
	}

	public void Init()
	{
		isOpenShowing = true;
		PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup();
		foreach (UIWidget wdg in objPrefab.GetComponentsInChildren<UIWidget>())
		{
			if (wdg.name.Equals("Bg"))
			{
				widgetBg = wdg;
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
				break;
			}
		}
		Sound.Play(SND.SELECT_BT_SND);
	}

	void EndOpen()
	{
		isOpenShowing = false;
	}

	void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/FriendsInvitePopup")) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		foreach (UIButton btn in objPrefab.GetComponentsInChildren<UIButton>())
		{
			if (btn.name.Equals("CloseBtn"))
				btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickClose)));
		}
	}

	void ClickClose()
	{
		if (isOpenShowing)
			return;
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND);
	}

	void Release()
	{
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
