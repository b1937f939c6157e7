/*
 * Follows the same open, build and close path as the invite popup, with cells read from
 * FacebookSDKManager.recvGiftList. OK sums the gifts and sends a single FACEBOOK_SOCIAL request
 * through VirtualServer. On success, the gifts are zeroed, the requests are deleted and the money
 * display is refreshed. isSending keeps OK and close inert while the request is out.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The gifts received from Facebook friends, opened from the town's bench.
/// </summary>
public class FriendsReceivePopup : MonoBehaviour
{
	private GameObject objPrefab;
	private UIWidget widgetBg;
	private bool isOpenShowing;
	private bool isSending;
	private GameObject objFriendsCell;
	private UIScrollView friendsScrollView;
	private UIGrid scrollViewGrid;
	private UIPanel scrollViewPanel;
	private int curCellCount;

	static private FriendsReceivePopup _instance = null;
	static public FriendsReceivePopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(FriendsReceivePopup)) as FriendsReceivePopup;
				if (!_instance)
					_instance = new GameObject("FriendsReceivePopup").AddComponent(typeof(FriendsReceivePopup)) as FriendsReceivePopup;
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

	// One cell per friend in FacebookSDKManager.recvGiftList (filled by RecvGift), built one per frame.
	void EndOpen()
	{
		isOpenShowing = false;
		curCellCount = 0;
		// With no gifts the grid stays empty, and OK then closes at once because the sum is 0.
		if (FacebookSDKManager.Instance.recvGiftList.Count > 0)
			StartCoroutine("CreateScroll");
	}

	IEnumerator CreateScroll()
	{
		bool bLoad = CreateCell(curCellCount);
		yield return bLoad;
		// The chain stops at Count - 1; two friends give cells 0 and 1.
		if (curCellCount < FacebookSDKManager.Instance.recvGiftList.Count - 1)
		{
			curCellCount += 1;
			StartCoroutine("CreateScroll");
		}
	}

	bool CreateCell(int Index)
	{
		FacebookFriend aFriend = FacebookSDKManager.Instance.recvGiftList[Index];
		GameObject curItem = Instantiate(objFriendsCell) as GameObject;
		curItem.name = "cell_" + Index;
		curItem.transform.parent = scrollViewGrid.gameObject.transform;
		curItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		UITexture uiTex = curItem.GetComponentInChildren<UITexture>();
		Photo photoComp = curItem.AddComponent(typeof(Photo)) as Photo;
		photoComp.SetInfoFromUrl(aFriend.PictureUrl, uiTex, LayerMask.NameToLayer("NGUI"));
		foreach (UILabel label in curItem.GetComponentsInChildren<UILabel>())
		{
			if (label.name.Equals("Name"))
			{
				label.trueTypeFont = Config.GetPtr().FONT;
				// A friend with Gift 3 shows their name followed by " x3".
				label.text = aFriend.UserName + " x" + aFriend.Gift;
			}
		}
		scrollViewGrid.Reposition();
		scrollViewPanel.Refresh();
		friendsScrollView.disableDragIfFits = true;
		return true;
	}

	// Accepts every received ticket: FACEBOOK_SOCIAL action 1 with the number of gifts, then the
	// requests are deleted from Facebook.
	void ClickOk()
	{
		if (isOpenShowing || isSending)
			return;
		int count = 0;
		// Friends with 2 and 1 gifts give a count of 3.
		foreach (FacebookFriend aFriend in FacebookSDKManager.Instance.recvGiftList)
			count += aFriend.Gift;
		// With nothing to claim, the popup closes without a request.
		if (count == 0)
		{
			ClickClose();
			return;
		}
		// Set before the push, so a second OK or a close during the request is ignored.
		isSending = true;
		Request toServer = new GameObject("Request").AddComponent<Request>();
		toServer.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		toServer.JsonInsertInt(1, "action");
		toServer.JsonInsertInt(count, "count");
		toServer.DoneFun = RecvGiftPacket;
		toServer.m_nCmd = Cmds.FACEBOOK_SOCIAL;
		VirtualServer.GetPtr().PushPacket(toServer);
		Sound.Play(SND.SELECT_BT_SND);
	}

	void RecvGiftPacket(JSONNode response, Errors error)
	{
		// Cleared before ClickClose, which would otherwise return early and leave the popup open.
		isSending = false;
		// On an error the gifts are left as they were, and the popup still closes.
		if (error == Errors.NO_ERROR)
		{
			// Zeroed, so a later OK on the same list sums to 0 and sends nothing.
			foreach (FacebookFriend aFriend in FacebookSDKManager.Instance.recvGiftList)
				aFriend.Gift = 0;
			FacebookSDKManager.Instance.DeleteGift();
			UserMoneyUI.Instance.UpdateUserMoney();
		}
		ClickClose();
	}

	void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/FriendsReceivePopup")) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		// Reuses the invite cell prefab, but without wiring its tick button.
		objFriendsCell = Resources.Load("Over100/UI/FriendsInviteCell") as GameObject;
		friendsScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		scrollViewGrid = friendsScrollView.GetComponentInChildren<UIGrid>();
		scrollViewPanel = friendsScrollView.GetComponent<UIPanel>();

		foreach (UIButton btn in objPrefab.GetComponentsInChildren<UIButton>())
		{
			if (btn.name.Equals("CloseBtn"))
				btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickClose)));
			else if (btn.name.Equals("OkBtn"))
				btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickOk)));
		}
	}

	void ClickClose()
	{
		if (isOpenShowing || isSending)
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
