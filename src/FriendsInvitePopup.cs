/*
 * Init registers the popup with PopupUIManager, builds the prefab and wires its buttons, then
 * starts the grow-open animation on Bg. EndOpen and the paging buttons ask FacebookSDKManager for
 * a page of friends. CompleteList clears the grid and rebuilds it one cell per frame. Cells are
 * named by their index, and checkFriendsList holds their tick icons at the same indices as
 * inviteFriendsList, so a tick maps back to its friend. isOpenShowing blocks OK, close and paging
 * until the open animation has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inviting Facebook friends, opened from the gift-sending popup.
/// </summary>
public class FriendsInvitePopup : MonoBehaviour
{
	private GameObject objPrefab;
	private UIWidget widgetBg;
	private bool isOpenShowing;
	private GameObject objFriendsCell;
	private UIScrollView friendsScrollView;
	private UIGrid scrollViewGrid;
	private UIPanel scrollViewPanel;
	private List<FacebookFriend> inviteFriendsList = new List<FacebookFriend>();
	private List<UISprite> checkFriendsList = new List<UISprite>();
	private int curCellCount;

	static private FriendsInvitePopup _instance = null;
	/// <summary>
	/// Reuses a popup already in the scene, or else makes one. A destroyed instance tests as null
	/// here, so the next access after Release makes a fresh one.
	/// </summary>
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
		// Only the first widget named Bg is animated and kept for the close.
		foreach (UIWidget wdg in objPrefab.GetComponentsInChildren<UIWidget>())
		{
			if (wdg.name.Equals("Bg"))
			{
				widgetBg = wdg;
				// EndOpen, named here as a string, is where isOpenShowing is cleared and the first
				// page is requested.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
				break;
			}
		}
		Sound.Play(SND.SELECT_BT_SND);
	}

	// Asks Facebook for a page of invitable friends; FacebookSDKManager fills invitableFriendsList,
	// NextPage and PreviousPage, then calls back.
	void EndOpen()
	{
		isOpenShowing = false;
		RequestPage(string.Empty);
	}

	void RequestPage(string query)
	{
		// The callback is set before each request and cleared when the answer arrives in
		// CompleteList.
		FacebookSDKManager.Instance.completeCallFunc = CompleteList;
		FacebookSDKManager.Instance.RequestInvitableFriendsList(query);
	}

	void CompleteList(bool isSuccess)
	{
		FacebookSDKManager.Instance.completeCallFunc = null;
		// Stops a cell chain still running from the previous page, before its cells are destroyed
		// and curCellCount is reset.
		StopCoroutine("CreateScroll");
		foreach (Transform cell in scrollViewGrid.GetChildList())
			Destroy(cell.gameObject);
		// Copies the dictionary's values into a list; the cell indices refer to this list's order.
		inviteFriendsList = new List<FacebookFriend>(FacebookSDKManager.Instance.invitableFriendsList.Values);
		checkFriendsList.Clear();
		curCellCount = 0;
		// An empty page leaves the grid empty.
		if (inviteFriendsList.Count > 0)
			StartCoroutine("CreateScroll");
	}

	IEnumerator CreateScroll()
	{
		// One cell per pass. Yielding a plain value waits one frame, and then a new coroutine
		// builds the next index. With 3 friends, cells 0, 1 and 2 appear over three frames.
		bool bLoad = CreateCell(curCellCount);
		yield return bLoad;
		if (curCellCount < inviteFriendsList.Count - 1)
		{
			curCellCount += 1;
			StartCoroutine("CreateScroll");
		}
	}

	bool CreateCell(int Index)
	{
		FacebookFriend aFriend = inviteFriendsList[Index];
		GameObject curItem = Instantiate(objFriendsCell) as GameObject;
		// ClickCheck reads the index back from this name.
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
				label.text = aFriend.UserName;
			}
		}
		UIButton uiBtn = curItem.GetComponentInChildren<UIButton>();
		// The click passes the cell object itself to ClickCheck, as the delegate's first
		// parameter.
		EventDelegate ev = new EventDelegate(this, "ClickCheck");
		ev.parameters[0] = new EventDelegate.Parameter();
		ev.parameters[0].obj = curItem;
		ev.parameters[0].expectedType = typeof(GameObject);
		EventDelegate.Add(uiBtn.onClick, ev);
		foreach (UISprite spr in uiBtn.gameObject.GetComponentsInChildren<UISprite>())
		{
			if (spr.name.Equals("CheckIcon"))
			{
				// The tick starts hidden, meaning unticked. Its position in checkFriendsList
				// matches Index when each cell has a CheckIcon.
				spr.enabled = false;
				checkFriendsList.Add(spr);
				break;
			}
		}
		// Re-lays the grid after each added cell; disableDragIfFits stops dragging while the list
		// fits the panel.
		scrollViewGrid.Reposition();
		scrollViewPanel.Refresh();
		friendsScrollView.disableDragIfFits = true;
		return true;
	}

	void ClickCheck(GameObject objBtn)
	{
		// "cell_12" becomes 12.
		int idx = System.Convert.ToInt32(objBtn.name.Replace("cell_", string.Empty));
		checkFriendsList[idx].enabled = !checkFriendsList[idx].enabled;
		Sound.Play(SND.SELECT_BT_SND);
	}

	// Sends the Facebook invitation to the ticked friends, then closes.
	void ClickOk()
	{
		if (isOpenShowing)
			return;
		List<string> inviteList = new List<string>();
		// A tick's enabled state is the selection; entry i belongs to inviteFriendsList[i].
		for (int i = 0; i < checkFriendsList.Count; i++)
		{
			if (checkFriendsList[i].enabled)
				inviteList.Add(inviteFriendsList[i].UserID);
		}
		// No request is sent when nothing is ticked; the popup closes either way.
		if (inviteList.Count > 0)
			FacebookSDKManager.Instance.IniviteFriend(inviteList);
		ClickClose();
	}

	// The paging links are whole Graph URLs; their query part asks for the next or previous page.
	void ClickNext()
	{
		if (!isOpenShowing && FacebookSDKManager.Instance.NextPage.Length > 0)
			RequestPage(PageQuery(FacebookSDKManager.Instance.NextPage));
	}

	void ClickPrevious()
	{
		if (!isOpenShowing && FacebookSDKManager.Instance.PreviousPage.Length > 0)
			RequestPage(PageQuery(FacebookSDKManager.Instance.PreviousPage));
	}

	/// <summary>
	/// A link ending in "?after=X" gives "?after=X". A link without '?' gives the empty query, the
	/// same one EndOpen uses for the first page.
	/// </summary>
	static string PageQuery(string url)
	{
		int q = url.IndexOf('?');
		return q < 0 ? string.Empty : url.Substring(q);
	}

	void CreatePopup()
	{
		// The popup goes under UI Root at unit scale, so its NGUI sizes apply unchanged.
		objPrefab = Instantiate(Resources.Load("Over100/UI/FriendsInvitePopup")) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		// The cell prefab is only loaded here; CreateCell clones it for each friend.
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
			else if (btn.name.Equals("NextBtn"))
				btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickNext)));
			else if (btn.name.Equals("PreviousBtn"))
				btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickPrevious)));
		}
	}

	void ClickClose()
	{
		if (isOpenShowing)
			return;
		// Unregisters first, then plays the close animation. That animation names Release, which
		// destroys both the prefab copy and this object.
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
