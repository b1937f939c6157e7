/*
 * Shows a popup of the player's Facebook friends, lets the player tick up to a configured number
 * of them, and sends each ticked friend a gift. Init registers the popup and builds its UI through
 * CreatePopup. It then starts the open animation, whose callback EndOpen fills giftFriendsList and
 * starts a coroutine that adds one friend cell per frame. A cell's index links three things: its
 * name "cell_N", entry N of checkFriendsList and entry N of giftFriendsList, which is how ClickOk
 * turns ticked icons into user IDs. ClickOk fires the SDK gift and a server packet, RecvGiftPacket
 * applies the result and closes the popup, and Release destroys both the prefab instance and this
 * host object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendsSendPopup : MonoBehaviour
{
	private GameObject objPrefab;
	private GameObject objFriendsCell;
	/// <summary>
	/// True from Init until EndOpen runs; ClickOk ignores clicks while it is set.
	/// </summary>
	private bool isOpenShowing = false;
	/// <summary>
	/// Set when the server packet goes out and cleared in RecvGiftPacket, so a second OK click
	/// cannot send twice.
	/// </summary>
	private bool isSending = false;

	private UIScrollView friendsScrollView;
	private UIGrid scrollViewGrid;
	private UIPanel scrollViewPanel;
	private UILabel labelMoneyCount;
	private UIButton btnSelect;
	private UIButton btnOk;
	private UISprite sprNomaAsk;

	private List<FacebookFriend> giftFriendsList = new List<FacebookFriend>();
	/// <summary>
	/// One check icon per cell, in creation order; a sprite's enabled flag is that friend's
	/// selection state.
	/// </summary>
	private List<UISprite> checkFriendsList = new List<UISprite>();
	private UIWidget widgetBg;

	private int curCellCount = 0;
	private int maxCellCount = 0;

	private UILabel labelLimitCount;

	private static FriendsSendPopup _instance = null;
	public static FriendsSendPopup Instance {
		get {
			// Unity's overloaded bool test also treats a destroyed instance as missing, so after
			// Release the next access finds or creates a fresh host object.
			if(!_instance) {
				_instance = FindObjectOfType(typeof(FriendsSendPopup)) as FriendsSendPopup;
				if(!_instance) {
					GameObject obj = new GameObject();
					obj.name = "FriendsSendPopup";
					_instance = obj.AddComponent(typeof(FriendsSendPopup)) as FriendsSendPopup;
				}
			}
			return _instance;
		}
	}

	private float m_Time = 0.0f;
	/// <summary>
	/// Refreshes the cooldown display once per accumulated second, e.g. frames of 0.4, 0.4 and 0.3
	/// reach 1.1, fire once, and reset to 0.
	/// </summary>
	void Update()
	{
		m_Time += Time.deltaTime;

		if (m_Time >= 1.0f) {
			m_Time = 0.0f;
			UpdateGiftTime();
		}
	}

	public void Init()
	{
		isOpenShowing = true;
		isSending = false;
		PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup();
		// Loaded before the open animation ends, so the cell prefab is ready when EndOpen starts
		// building cells.
		objFriendsCell = Resources.Load("Over100/UI/FriendsInviteCell") as GameObject;
		
		UIWidget[] widgetTemp = objPrefab.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgetTemp.Length; ++i) {
			if (widgetTemp[i].name.Equals("Bg")) {
				widgetBg = widgetTemp[i];
				
				// EndOpen is named here as a string, so renaming that method means changing this
				// string too.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}
	}
	
	private void EndOpen()
	{
		isOpenShowing = false;
		
		// The friend list is read only after the animation; the entry flagged ME is the player and
		// is skipped.
		foreach(KeyValuePair<string, FacebookFriend> info in FacebookSDKManager.Instance.myFriendDic) {
			FacebookFriend fbItem = info.Value as FacebookFriend;
			if(fbItem.ME)
				continue;

			giftFriendsList.Add(fbItem);
		}

		curCellCount = 0;
		maxCellCount = giftFriendsList.Count;
		// With no friends, no cells are built and the NomaAsk hint is shown instead.
		if(maxCellCount > 0)
			StartCoroutine("CreateScroll");
		else 
			sprNomaAsk.gameObject.SetActive(true);
	}
	
	private void CreatePopup() 
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/FriendsSendPopup")) as GameObject;
		GameObject root = GameObject.Find("UI Root");
		// Reparenting keeps world scale, so the local scale is reset to one afterwards.
		objPrefab.transform.parent = root.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		friendsScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		scrollViewGrid = friendsScrollView.GetComponentInChildren<UIGrid>();
		scrollViewPanel = friendsScrollView.GetComponent<UIPanel>();

		UIButton[] btnTemp = objPrefab.GetComponentsInChildren<UIButton>();
		for(int i = 0; i < btnTemp.Length; ++i) {
			if(btnTemp[i].name.Equals("OkBtn")) {
				btnOk = btnTemp[i];
				btnOk.onClick.Add(new EventDelegate(ClickOk));
				// This label inside the OK button shows either the total reward coins or the
				// remaining cooldown time.
				labelMoneyCount = btnTemp[i].gameObject.GetComponentInChildren<UILabel>();
			}else if(btnTemp[i].name.Equals("InviteBtn")) {
				btnTemp[i].onClick.Add(new EventDelegate(ClickInvite));
			}else if(btnTemp[i].name.Equals("CloseBtn")) {
				btnTemp[i].onClick.Add(new EventDelegate(ClickClose));
			}else if(btnTemp[i].name.Equals("SelectBtn")) {
				btnTemp[i].onClick.Add(new EventDelegate(ClickSelect));
				btnSelect = btnTemp[i];

				UILabel[] labelTemp = btnTemp[i].gameObject.GetComponentsInChildren<UILabel>();
				for(int j = 0; j < labelTemp.Length; ++j) {
					if(labelTemp[j].name.Contains("Name")) {
						labelTemp[j].trueTypeFont = Config.GetPtr().FONT;
						labelTemp[j].text = Extern.GetMsg("FRIEND_INVITE_SELECT");
					}
				}
			}
		}

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		for (int i = 0; i < labels.Length; ++i) {
			if(labels[i].name.Equals("Explain")) {
				labels[i].trueTypeFont = Config.GetPtr().FONT;
				labels[i].text = Extern.GetMsg("FRIEND_TICKET_SEND_MENT");
			}else if(labels[i].name.Equals("LimitCount")) {
				labels[i].trueTypeFont = Config.GetPtr().FONT;
				labelLimitCount = labels[i];
				// SetLimitCount writes labelMoneyCount, which the button loop above has already
				// found.
				SetLimitCount();
			}
		}

		UISprite[] sprTemp = objPrefab.GetComponentsInChildren<UISprite>();
		for(int i = 0; i < sprTemp.Length; ++i) {
			if(sprTemp[i].name.Equals("NomaAsk")) {
				sprNomaAsk = sprTemp[i];

				UILabel uiLabel = sprNomaAsk.gameObject.GetComponentInChildren<UILabel>();
				uiLabel.trueTypeFont = Config.GetPtr().FONT;
				uiLabel.text = Extern.GetMsg("FRIEND_INVITE_MENT");
					
				// Stays hidden unless EndOpen finds no friends.
				sprNomaAsk.gameObject.SetActive(false);
			}
		}

		// Runs once here so a running cooldown shows on the button before the first Update tick.
		UpdateGiftTime();
	}

	void SetLimitCount()
	{
		// Counts ticked icons, e.g. 3 ticked with a send limit of 10 and a reward of 50 gives
		// "3/10" and the formatted 150.
		int limitCount = checkFriendsList.FindAll(item => item.enabled == true).Count;
		labelLimitCount.text = limitCount + "/" + JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendCount);
		
		int rewardCount = JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendRewardCoin) * limitCount;
		labelMoneyCount.text = Extern.GetByTheThousands(rewardCount);
	}

	void UpdateGiftTime()
	{
		// During cooldown the button uses btn03 and shows the time left. When the cooldown ends,
		// the check below switches to btn05 just once and restores the reward text, instead of
		// rewriting it every second.
		if (Extern.GetRemainderTimeFromSecond (Config.GetPtr ().m_SendGiftTime) > 0) {
			btnOk.normalSprite = "btn03";
			labelMoneyCount.text = Extern.GetRemainderTimeFromString(Config.GetPtr().m_SendGiftTime, true);
		} else {
			if(btnOk.normalSprite.Equals("btn05") == false) {
				btnOk.normalSprite = "btn05";
				SetLimitCount();
			}
		}
	}
	
	/// <summary>
	/// Builds one cell, waits a frame, then starts a new coroutine for the next index. With 3
	/// friends it builds cells 0, 1 and 2, and stops when 2 &lt; 2 fails.
	/// </summary>
	private IEnumerator CreateScroll()
	{
		bool bLoad = CreateCell(curCellCount);
		yield return bLoad;
		
		if(curCellCount < ( maxCellCount - 1)) {
			curCellCount += 1;
			StartCoroutine("CreateScroll");
		}
	}
	
	private bool CreateCell(int Index)
	{
		if(Index >= giftFriendsList.Count)
			return true;

		FacebookFriend aFriend = giftFriendsList[Index] as FacebookFriend;

		GameObject curItem = Instantiate(objFriendsCell) as GameObject;
		// The index in the name is parsed back by ClickCheck.
		curItem.name = "cell_" + Index;
		curItem.transform.parent = scrollViewGrid.gameObject.transform;
		curItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UITexture uiTex = curItem.GetComponentInChildren<UITexture>();
		Photo photoComp = curItem.AddComponent(typeof(Photo)) as Photo;
		photoComp.SetInfoFromUrl(aFriend.PictureUrl, uiTex, LayerMask.NameToLayer("NGUI"));
		
		UILabel[] labelTemp = curItem.GetComponentsInChildren<UILabel>();
		for(int i = 0; i < labelTemp.Length; ++i) {
			if(labelTemp[i].name.Equals("Name")) {
				labelTemp[i].trueTypeFont = Config.GetPtr().FONT;
				labelTemp[i].text = aFriend.UserName;
			}
		}
		
		UIButton uiBtn = curItem.GetComponentInChildren<UIButton>();
		// ClickCheck is bound by name and receives this cell's GameObject as its parameter.
		EventDelegate ev = new EventDelegate(this, "ClickCheck");
		ev.parameters[0] = new EventDelegate.Parameter();
		ev.parameters[0].obj = curItem;
		ev.parameters[0].expectedType = typeof(GameObject);
		EventDelegate.Add(uiBtn.onClick, ev);
		
		UISprite[] sprTemp = uiBtn.gameObject.GetComponentsInChildren<UISprite>();
		for(int i = 0; i < sprTemp.Length; ++i) {
			if(sprTemp[i].name.Equals("CheckIcon")) {
				// New cells start unticked and are appended in creation order, keeping
				// checkFriendsList aligned with giftFriendsList.
				sprTemp[i].enabled = false;
				checkFriendsList.Add(sprTemp[i]);
				break;
			}
		}
		
		// The layout is refreshed after every cell so the list grows visibly while loading.
		scrollViewGrid.Reposition();
		scrollViewPanel.Refresh();
		friendsScrollView.disableDragIfFits = true;
		return true;
	}
	
	private void ClickCheck(GameObject objBtn)
	{
		// Unticking is always allowed. Ticking is refused once the count reaches
		// FaceBookSendCount, e.g. with a limit of 5 and 5 ticked, a sixth click does nothing.
		int idx = System.Convert.ToInt32(objBtn.name.Replace("cell_", string.Empty));
		UISprite uiSpr = checkFriendsList[idx] as UISprite;
		
		if(uiSpr.enabled) {
			uiSpr.enabled = false;
		}else {
			int limitCount = checkFriendsList.FindAll(item => item.enabled == true).Count;
			if(limitCount >= JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendCount) )
				return;
			
			uiSpr.enabled = true;
		}
		
		SetLimitCount();
	}
	
	private void ClickInvite()
	{
		// The popup is destroyed at once, without the close animation, before the invite popup
		// opens.
		PopupUIManager.Instance.RemoveObject(gameObject);

		Release ();

		FriendsInvitePopup.Instance.Init();
	}
	
	private void ClickSelect()
	{
		// box_2 means nothing is ticked. Clicking it ticks the first FaceBookSendCount cells and
		// clears the rest, e.g. 8 friends and a limit of 5 tick cells 0–4. Clicking again clears
		// every cell.
		if(btnSelect.normalSprite.Equals("box_2")) {
			btnSelect.normalSprite = "box_3";
			
			for (int i = 0; i < checkFriendsList.Count; ++i) {
				UISprite uiSpr = checkFriendsList[i] as UISprite;
				if(i < JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendCount)) {
					uiSpr.enabled = true;
				}else {
					uiSpr.enabled = false;
				}
			}
		}else {
			btnSelect.normalSprite = "box_2";
			for (int i = 0; i < checkFriendsList.Count; ++i) {
				UISprite uiSpr = checkFriendsList[i] as UISprite;
				uiSpr.enabled = false;
			}
		}

		SetLimitCount();
	}
	
	private void ClickOk()
	{
		// Clicks are ignored during the opening animation, while a send is pending, during the
		// gift cooldown, or when nothing is ticked.
		if(isOpenShowing)
			return;
		
		if(isSending)
			return;
		
		if (Extern.GetRemainderTimeFromSecond (Config.GetPtr ().m_SendGiftTime) > 0) 
			return;
		
		int limitCount = checkFriendsList.FindAll(item => item.enabled == true).Count;
		if(limitCount < 1)
			return;
		
		List<string> listIDs = new List<string>();
		// Uses the shared index to pick the user IDs of ticked friends.
		for(int i = 0; i < checkFriendsList.Count; ++i) {
			UISprite uiSpr = checkFriendsList[i] as UISprite;
			if(uiSpr.enabled) {
				listIDs.Add(giftFriendsList[i].UserID);
			}
		}
		FacebookSDKManager.Instance.completeCallFunc = null;
		FacebookSDKManager.Instance.SendGift(listIDs);

		// The server request goes out right after SendGift, without waiting for the SDK.
		SendGiftPacket(true);
		
		Sound.Play(SND.SELECT_BT_SND, false);
	}
	
	private void SendGiftPacket(bool isSuccess)
	{
		// Reports the number of ticked friends with action 0 under the session key, with
		// RecvGiftPacket as the reply handler, then logs an analytics event with the send and
		// friend counts.
		isSending = true;

		int limitCount = checkFriendsList.FindAll(item => item.enabled == true).Count;
		
		ModelManager model = ModelManager.GetInstance();
		Request toServer = new GameObject("Request").AddComponent<Request>();
		toServer.JsonInsertString(model.GetSessionKey(), "session_key");
		toServer.JsonInsertInt(0, "action");
		toServer.JsonInsertInt(limitCount, "count");
		toServer.DoneFun = RecvGiftPacket;
		toServer.m_nCmd = Cmds.FACEBOOK_SOCIAL;
		VirtualServer.GetPtr().PushPacket(toServer);

		Dictionary<string, object> logDic = new Dictionary<string, object>();
		logDic.Add("Send Count", limitCount);
		logDic.Add("Friend Count", giftFriendsList.Count);
		
		FacebookSDKManager.Instance.LogEvent("Friends Gift Send", logDic);
	}
	
	private void RecvGiftPacket(SimpleJSON.JSONNode response, Errors error)
	{
		isSending = false;

		if (error == Errors.NO_ERROR) {
			Config.GetPtr ().GiftTicket();
			UserMoneyUI.Instance.UpdateUserMoney ();

			// The send count is recovered from the coins by integer division, e.g. 150 / 50 = 3
			// progress for quest GQ_1001.
			int nSendRewardCount = response["user"]["add_coin"].AsInt / JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendRewardCoin);
			ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1001, nSendRewardCount);
			WorldManager.GetPtr().SendQuestPacket();
		} else {
			GameExtern.OkBox(error.ToString(), null);
		}

		// The popup closes whether the request succeeded or failed.
		ClickClose();	
	}
	
	private void ClickClose()
	{
		PopupUIManager.Instance.RemoveObject(gameObject);
		// Release is named as the end-of-animation callback, so destruction waits for the close
		// animation.
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
	}
	
	private void Release()
	{
		// Both the prefab instance and the host object are destroyed, so Instance builds a new one
		// next time.
		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}
