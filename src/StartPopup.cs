/*
 * Builds and runs the pre-stage popup: it loads a UI prefab under the UI Root, fills in stage
 * number, score, star or gem marks and three item buttons, and lists up to 20 friend scores. Init
 * runs CreatePopup and CreateRankScroll first; a grow-edge open animation then calls CreateHelper
 * by name, which slides in a character and calls HelperAct to end the opening. Item toggles charge
 * or refund coins through UserMoneyUI and are tracked in isItemEnabled. ClickStart either loads
 * the game scene at once or first sends the chosen items to the server, and ClickClose ends in
 * Release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class StartPopup : MonoBehaviour 
{	
	/// <summary>
	/// Root of the instantiated popup; every lookup by child name searches under it, so CreatePopup
	/// must run before the other builders.
	/// </summary>
	private GameObject objPrefab;
	private GameObject objPrefab_Visitor;
	private GameObject objNorma;
	private GameObject objVisitor;
	/// <summary>
	/// Spine animation on the slide-in character, set in CreateHelper and switched between "refer"
	/// and "idle" while an item description is shown.
	/// </summary>
	private SkeletonAnimation saNorma;
	
	private	UILabel			labelStageNumber;
	private	UILabel[]		labelItemPrice = new UILabel[3];
	private	UILabel			labelMyScore;
	private	UILabel			labelExplain;
	
	private	UISprite		sprNomaPopup;
	private	UILabel			labelItemExplain;
	
	private	UISprite[] 		sprStar = new UISprite[3];
	private	UISprite[] 		sprGem = new UISprite[3];
	private	UISprite		sprLeftArrow;
	private	UISprite		sprRightArrow;
	
	private	UILabel			labelVisitorName;
	private	UILabel			labelVisitorMent;
	private	UISprite		sprVisitorShadow;
	
	/// <summary>
	/// One flag per item button, indexed by the number after "ItemBtn_"; true means the item was
	/// switched on in this popup and its price taken from the coin display.
	/// </summary>
	private	bool[]			isItemEnabled = new bool[3];
	
	/// <summary>
	/// Product ids of items whose shop entry is sold out; they are shown as free and copied into
	/// the use list on start with no coin charge.
	/// </summary>
	private List<InGameItems> freeItemList = new List<InGameItems>();
	
	private UIWidget widgetBg;
	
	/// <summary>
	/// True from Init until HelperAct; while set, the click handlers return at once, so taps during
	/// the open animation do nothing.
	/// </summary>
	private bool isOpenShowing;
	
	/// <summary>
	/// Set while the item request is in flight so a second start tap cannot send another; cleared
	/// when any reply arrives.
	/// </summary>
	private bool isRequesting;
	
	static StartPopup _instance = null;
	/// <summary>
	/// Returns the scene's existing StartPopup, or creates a new GameObject carrying one if none is
	/// found.
	/// </summary>
	public static StartPopup Instance
	{
		get
		{
	        if( !_instance )
		    {
		     	_instance= FindObjectOfType(typeof(StartPopup)) as StartPopup;
		      	if (!_instance)
		       	{
		        	_instance = new GameObject("StartPopup").AddComponent(typeof(StartPopup)) as StartPopup;
				}
			}

			return _instance;
		}
	}
	
	/// <summary>
	/// Registers with the popup manager, clears the game's use-item list and all item flags, then
	/// builds the UI. The open animation starts only if a child named "Bg" exists, and it calls
	/// CreateHelper on this object when done.
	/// </summary>
	public void Init()
	{
		isOpenShowing = true;
		
		PopupUIManager.Instance.AddPopup(gameObject);
		GameExtern.GetPtr().m_UseItemList.Clear();
		for(int i=0; i<isItemEnabled.Length; i++)
			isItemEnabled[i] = false;
		
		UserMoneyUI.Instance.EnableUseNumberAni();

		//Main----
		CreatePopup();
		
		//UserRank
		CreateRankScroll();
		
		//GrowEdgeOpen
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget obj in widgets)
		{
			if(obj.name.Equals("Bg"))
			{
				widgetBg = obj;
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "CreateHelper");
				
				break;
			}
		}
	}
	
	void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/UI/StartPopup")) as GameObject;
		GameObject defaultUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = defaultUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// Local y works out to 35 - 105 = -70.
		objPrefab.transform.localPosition = new Vector3(0.0f, 35-105.0f, 0.0f);
		
		//UILabel
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel obj in labels)
		{
			if(obj.name.Equals("StageNumber"))
				labelStageNumber = obj;
			else if(obj.name.Equals("MyScore"))
				labelMyScore = obj;
			else if(obj.name.Equals("ItemPrice_0"))
				labelItemPrice[0] = obj;
			else if(obj.name.Equals("ItemPrice_1"))
				labelItemPrice[1] = obj;
			else if(obj.name.Equals("ItemPrice_2"))
				labelItemPrice[2] = obj;
			else if(obj.name.Equals("ItemExplain"))
			{
				obj.trueTypeFont = Config.GetPtr().FONT;
				labelItemExplain = obj;
				labelItemExplain.text = string.Empty;
			}
			else if(obj.name.Equals("Explain"))
			{
				obj.trueTypeFont = Config.GetPtr().FONT;
				labelExplain = obj;
				labelExplain.text = string.Empty;
			}
		}
		
		//Set UILabel
		labelStageNumber.text = GameExtern.GetPtr().Stage.ToString();
		labelMyScore.text = Extern.GetByTheThousands(ModelManager.GetInstance().GetStageModel().GetStage(GameExtern.GetPtr().Stage).SCORE);

		// Prices for the three slots come from the item table of the current area.
		for(int i=0; i<3; i++)
		{
			InGameItemsStruct inGameItemStruct = Extern.m_JsonParse.GetGameItem(GameExtern.GetPtr().AreaItem, i);
			labelItemPrice[i].text = Extern.GetByTheThousands(inGameItemStruct.Price);
		}

		//UISprite
		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite obj in sprites)
		{
			if(obj.name.Equals("Star_0"))
				sprStar[0] = obj;
			else if(obj.name.Equals("Star_1"))
				sprStar[1] = obj;
			else if(obj.name.Equals("Star_2"))
				sprStar[2] = obj;
			else if(obj.name.Equals("LeftArrow"))
				sprLeftArrow = obj;
			else if(obj.name.Equals("RightArrow"))
				sprRightArrow = obj;
			else if(obj.name.Equals("Gem_0"))
				sprGem[0] = obj;
			else if(obj.name.Equals("Gem_1"))
				sprGem[1] = obj;
			else if(obj.name.Equals("Gem_2"))
				sprGem[2] = obj;
			else if(obj.name.Equals("NomaMentBack"))
			{
				sprNomaPopup = obj;
				sprNomaPopup.gameObject.SetActive(false);
			}
		}
		
		//Set UISprite
		for(int i=0; i<3; i++)
		{
			// A slot shows a star when its index is below the stage's STAR count and a gem
			// otherwise; with STAR = 2, slots 0 and 1 show stars and slot 2 a gem.
			if(i < ModelManager.GetInstance().GetStageModel().GetStage(GameExtern.GetPtr().Stage).STAR)
			{
				sprStar[i].enabled = true;
				sprGem[i].enabled = false;
			}
			else
			{
				sprStar[i].enabled = false;				
				sprGem[i].enabled = true;
			}
		}
		
		//UIButton
		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton obj in buttons)
		{
			if(obj.name.Equals("CloseBtn"))
				obj.onClick.Add(new EventDelegate(ClickClose));
			else if(obj.name.Equals("StartBtn"))
				obj.onClick.Add(new EventDelegate(ClickStart));
			else if(obj.name.Contains("ItemBtn_"))
			{
				// The slot is parsed from the button name, so "ItemBtn_2" maps to slot 2 and
				// isItemEnabled[2].
				int idx = Convert.ToInt32(obj.name.Replace("ItemBtn_", string.Empty));
				InGameItemsStruct gameItem = Extern.m_JsonParse.GetGameItem(GameExtern.GetPtr().AreaItem, idx);
				obj.normalSprite = gameItem.ItemID + "_off";
				// Items unlocked at a later stage get a lock sprite and no click handler.
				if(gameItem.Stage > GameExtern.GetPtr().Stage)
				{
					obj.normalSprite = "lock";
					continue;
				}

				//Item Free Count
				{
					UISprite[] objSpriteList = obj.GetComponentsInChildren<UISprite>();
					foreach(UISprite obj2 in objSpriteList)
					{
						if(obj2.name.Equals("Icon") == false)
							continue;
						
						InGameItemShop shopItemGame = JsonParse.GetInstance().GetInGameItemShopDisplay(GameExtern.GetPtr().AreaItem, gameItem.SpcialItemId);
						// A sold-out shop entry makes the item free: its icon turns to the on
						// state and "item_free", its price label is hidden and no handler is
						// attached, so it cannot be toggled.
						if(shopItemGame.IsSale == SaleState.SoldOut)
						{
							//Icon Change
							obj.normalSprite = gameItem.ItemID + "_on";
							obj2.spriteName = "item_free";
							int idx2 = Convert.ToInt32(obj.gameObject.name.Replace("ItemBtn_", string.Empty));
							labelItemPrice[idx2].enabled = false;
							freeItemList.Add(shopItemGame.ProductId);
						}
						else
						{
							// The handler is bound by method name with the button GameObject as
							// its one parameter, which ClickItem uses to find its slot.
							EventDelegate ed = new EventDelegate(this, "ClickItem");
							ed.parameters[0] = new EventDelegate.Parameter();
							ed.parameters[0].obj = obj.gameObject;
							ed.parameters[0].expectedType = typeof(GameObject);
							EventDelegate.Add(obj.onClick, ed);
						}
					}
				}
				
			}
		}
	}
	
	void CreateRankScroll()
	{
		// Without friend data the arrows are hidden and a login message is shown instead of rank
		// cells.
		if(GameExtern.GetPtr().m_FaceBookFriend == null)
		{
			sprLeftArrow.enabled = false;
			sprRightArrow.enabled = false;
			labelExplain.text = Extern.GetMsg("LET_IS_LOGIN");
			return;
		}
		
		UIScrollView scrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		UIGrid grid = objPrefab.GetComponentInChildren<UIGrid>();
		UIPanel panel = scrollView.gameObject.GetComponent<UIPanel>();
		
		List<FacebookFriend> friendList = GameExtern.GetPtr().m_FaceBookFriend.GetFriendScore(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage);
		FacebookFriend tempFaceBookFriend;
		int friendCount = friendList.Count;

		// Caps the list at 20 cells; ranks are 1-based, so the last cell reads 20.
		if(friendCount > 20)
			friendCount = 20;
		
		for(int i=0; i<friendCount; i++)
		{
			tempFaceBookFriend = friendList[i];
			
			GameObject objCell = Instantiate(Resources.Load("Over100/UI/UserRankCell")) as GameObject;
			objCell.name = "cell_" + i;
			objCell.transform.parent = grid.gameObject.transform;
			objCell.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			// The player's own entry gets a different background sprite.
			if(tempFaceBookFriend.ME == true)
			{
				UISprite sprItemBg = objCell.GetComponentInChildren<UISprite>();
				sprItemBg.spriteName = "photo_user";
			}
			
			UILabel[] labels = objCell.GetComponentsInChildren<UILabel>();
			foreach(UILabel obj in labels)
			{
				if(obj.name.Equals("ranking"))
					obj.text = (i+1).ToString();
				else if(obj.name.Equals("name"))
				{
					obj.trueTypeFont = Config.GetPtr().FONT;
					obj.text = tempFaceBookFriend.UserName;
				}
				else if(obj.name.Equals("score"))
				{
					obj.trueTypeFont = Config.GetPtr().FONT;
					obj.text = Extern.GetByTheThousands(tempFaceBookFriend.GetScore(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage));
				}
			}
			
			UITexture texFriend = objCell.GetComponentInChildren<UITexture>();
			Photo photo = objCell.AddComponent(typeof(Photo)) as Photo;
			// Loads the friend's picture from its URL into the cell's texture on the NGUI layer.
			photo.SetInfoFromUrl(tempFaceBookFriend.PictureUrl, texFriend, LayerMask.NameToLayer("NGUI"));
		}
		
		// Cells are laid out and the panel refreshed before the first arrow check, so it measures
		// the real content bounds.
		grid.Reposition();
		panel.Refresh();
		scrollView.disableDragIfFits = true;
		scrollView.onDragFinished = OnDragFinished;
		OnDragFinished();
	}
	
	/// <summary>
	/// Shows both arrows, then hides one from the x offset needed to pull the scroll content back
	/// inside the panel: positive hides the right arrow, negative the left, zero keeps both.
	/// </summary>
	void OnDragFinished()
	{
		sprLeftArrow.enabled = true;
		sprRightArrow.enabled = true;
		
		UIScrollView scrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		UIPanel panel = scrollView.gameObject.GetComponent<UIPanel>();
		
		Vector3 contrainOffset = panel.CalculateConstrainOffset(scrollView.bounds.min, scrollView.bounds.max);
		if(contrainOffset.x > 0.0f)
			sprRightArrow.enabled = false;
		else if(contrainOffset.x < 0.0f)
			sprLeftArrow.enabled = false;
	}
	
	void CreateHelper()
	{
		//Helper - Visitor
		UIPanel panel = objPrefab.GetComponent<UIPanel>();
		// Puts the money UI five depth levels above the popup panel so it draws on top.
		UserMoneyUI.Instance.ChangeDepth(panel.depth + 5);
		// A visitor panel appears only past stage 1 and when the stage setting lists at least one
		// guest.
		if(GameExtern.GetPtr().Stage > 1 && Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage).OpenGuest.Count > 0)
			CreateVisitorPopup();

		//Norma - Character
		objNorma = Instantiate(Resources.Load("Prefabs/Char/PopupNorma")) as GameObject;
		saNorma = objNorma.GetComponent<SkeletonAnimation>();
		// The prefab's own position is read before reparenting and reused as the local position,
		// so it becomes the offset inside the popup.
		Vector3 _posNorma = objNorma.transform.position;
		objNorma.transform.parent = objPrefab.transform;
		objNorma.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objNorma.transform.localPosition = _posNorma;
		
		Vector3 destPos = _posNorma;
		Vector3 srcPos = _posNorma;
		// The character slides in from 400 units left of its final spot, then HelperAct is called
		// by name.
		srcPos.x -= 400.0f;
		
		PopupUIManager.Instance.HelperOpen_Move(objNorma, srcPos, destPos, gameObject, "HelperAct", UITweener.Method.EaseInOut, 0.15f);
	}

	void HelperAct()
	{
		SkeletonAnimation obj_SkeletonAnim = objNorma.GetComponentInChildren<SkeletonAnimation>();
		obj_SkeletonAnim.state.SetAnimation(0, "idle", true);
		
		// Ends the opening phase, letting the click handlers act.
		isOpenShowing = false;
	}
	
	/// <summary>
	/// Builds the guest panel under the popup from the first entry of OpenGuest; the character
	/// prefab is loaded by that guest value's name under Prefabs/Char.
	/// </summary>
	void CreateVisitorPopup()
	{
		//UIPopup
		objPrefab_Visitor = Instantiate(Resources.Load("Over100/UI/StartPopup_Visitor")) as GameObject;
		objPrefab_Visitor.transform.parent = objPrefab.transform;
		objPrefab_Visitor.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UILabel[] labels = objPrefab_Visitor.GetComponentsInChildren<UILabel>();
		foreach(UILabel obj in labels)
		{
			if(obj.name.Equals("Name"))
			{
				obj.trueTypeFont = Config.GetPtr().FONT;
				labelVisitorName = obj;
			}
			else if(obj.name.Equals("Ment"))
			{
				obj.trueTypeFont = Config.GetPtr().FONT;
				labelVisitorMent = obj;
			}
		}
		
		UISprite[] sprites = objPrefab_Visitor.GetComponentsInChildren<UISprite>();
		foreach(UISprite obj in sprites)
		{
			if(obj.name.Equals("Shadow"))
				sprVisitorShadow = obj;
		}
		
		
		GuestItems guestItem = Extern.m_JsonParse.GetStageSetting(GameExtern.GetPtr().AreaItem, GameExtern.GetPtr().Stage).OpenGuest[0];
		GuestStruct guestStruct = Extern.m_JsonParse.GetItemInfo(guestItem);
		
		labelVisitorName.text = guestStruct.Name;
		labelVisitorMent.text = guestStruct.Description2;

		
		//Character
		objVisitor = Instantiate(Resources.Load("Prefabs/Char/" + guestItem.ToString())) as GameObject;
		objVisitor.transform.parent = objPrefab_Visitor.transform;
		objVisitor.gameObject.layer = objPrefab_Visitor.layer;
		objVisitor.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// Stands the guest 30 units above its shadow sprite.
		objVisitor.transform.localPosition = new Vector3(sprVisitorShadow.transform.localPosition.x, sprVisitorShadow.transform.localPosition.y + 30.0f, sprVisitorShadow.transform.localPosition.z);

		SkeletonAnimation[] skeletonAnimations = objVisitor.GetComponentsInChildren<SkeletonAnimation>();
		foreach(SkeletonAnimation obj in skeletonAnimations)
		{
			obj.gameObject.layer = objPrefab.layer;
			
			MeshRenderer mRender = obj.gameObject.GetComponent<MeshRenderer>();
			// Sorting order 1 draws the Spine mesh above renderers left at order 0.
			mRender.sortingOrder = 1;
			
			obj.skeleton.SetToSetupPose();
			obj.state.SetAnimation(0, "wait_0", true);
		}
	}

	/// <summary>
	/// Turning an item off replays the coin animation with +price; turning it on needs CanBuyCoin,
	/// animates -price and shows the description for two seconds, otherwise a not-enough-coin popup
	/// opens.
	/// </summary>
	void ClickItem(GameObject btnObj)
	{
		if(isOpenShowing == true)
			return;
		
		int itemIndex = Convert.ToInt32(btnObj.name.Replace("ItemBtn_", string.Empty));
		UIButton itemButton = btnObj.GetComponentInChildren<UIButton>();
		
		InGameItemsStruct gameItem = Extern.m_JsonParse.GetGameItem(GameExtern.GetPtr().AreaItem, itemIndex);
		
		int itemPrice = Extern.m_JsonParse.GetGameItem(GameExtern.GetPtr().AreaItem, itemIndex).Price;
		
		if( isItemEnabled[itemIndex] )
		{
			UserMoneyUI.Instance.SetCoinNumberAni(itemPrice);
			
			isItemEnabled[itemIndex] = false;
			itemButton.normalSprite = gameItem.ItemID + "_off";
		}
		else //not yet
		{
			if( UserMoneyUI.Instance.CanBuyCoin(itemPrice) )
			{
				bool b = UserMoneyUI.Instance.SetCoinNumberAni(-itemPrice);
				
				isItemEnabled[itemIndex] = true;
				itemButton.normalSprite = gameItem.ItemID + "_on";
				
				Sound.Play(SND.ITEM_ON_OFF_SND);
				ShowItemExplain(gameItem.Description1);
			}
			else
			{
				Sound.Play(SND.LACK_SND);
				
				DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
				popup.ShowCloseBox(Extern.GetMsg("NOT_ENOUGH_COIN"));
			}
		}
	}

	void ShowItemExplain(string Explain)
	{
		sprNomaPopup.gameObject.SetActive(true);
		
		saNorma.skeleton.SetToSetupPose();
		saNorma.state.SetAnimation(0, "refer", true);
		
		labelItemExplain.text = Explain;
		
		// Cancelling first restarts the two-second timer, so repeated taps keep the note up until
		// two seconds after the last.
		CancelInvoke("HideItemExplain");
		Invoke("HideItemExplain", 2.0f);
	}
	
	void HideItemExplain()
	{
		sprNomaPopup.gameObject.SetActive(false);
		
		saNorma.skeleton.SetToSetupPose();
		saNorma.state.SetAnimation(0, "idle", true);
	}
	
	/// <summary>
	/// Joins the BuyID of each enabled slot with "|" and drops the last one: slots 0 and 2 with
	/// BuyIDs 5 and 9 give "5|9|" and then "5|9". On the start path it runs only after UseItem
	/// found an enabled slot.
	/// </summary>
	public string GetUseItemIDs()
	{
		string s = "";
		
		for (int i=0; i<isItemEnabled.Length; i++)
		{
			if( isItemEnabled[i] )
			{
				InGameItemsStruct gameItem = Extern.m_JsonParse.GetGameItem(GameExtern.GetPtr().AreaItem, i);
				s += gameItem.BuyID.ToString() + "|"; 
			}
		}
		
		s = s.Substring(0, s.Length-1);
		
		return s;
	}
	
	private void SendInGameItemPackect()
	{
		//Request
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.GetPtr().AreaItem.ToString(), "area_id");
		request.JsonInsertString(GetUseItemIDs(), "item_id");
		// The reply comes back through RecvInGameItemPackect.
		request.DoneFun = RecvInGameItemPackect;
		request.m_nCmd = Cmds.INGAME_ITEM;
		VirtualServer.GetPtr().PushPacket(request); 
	}
	
	/// <summary>
	/// Only NO_ERROR is handled: each "use_item" string is parsed as an InGameItems name and
	/// appended after the free items, then the game scene loads. On any other error the popup stays
	/// and start can be tapped again.
	/// </summary>
	private void RecvInGameItemPackect(JSONNode response, Errors error)
	{
		isRequesting = false;
		
		switch (error) 
		{
			case Errors.NO_ERROR:
			{
				JSONNode node = response["use_item"];
				int count = node.Count;
				
				for(int i=0; i<count; i++)
				{
					InGameItems item = (InGameItems)Enum.Parse(typeof(InGameItems), node[i].Value);
					GameExtern.GetPtr().m_UseItemList.Add(item);
				}
				
				Extern.GoScene(SCENE.GAME);
			}
			break;
		}
	}

	/// <summary>
	/// Rebuilds the use list from the free items, then sends the item request if a slot is enabled,
	/// or loads the game scene directly if none is.
	/// </summary>
	void ClickStart()
	{
		if(isOpenShowing == true)
			return;
		
		if(isRequesting == true)
			return;
		
		Sound.Play(SND.SELECT_BT_SND);
		
		UserMoneyUI.Instance.DisableNumberAni();
		
		//Add Free Package
		GameExtern.GetPtr().m_UseItemList.Clear();
		for(int i=0; i<freeItemList.Count; i++)
		{
			GameExtern.GetPtr().m_UseItemList.Add(freeItemList[i]);
		}
		
		if(UseItem())
		{
			isRequesting = true;
			SendInGameItemPackect();
		}
		else
			Extern.GoScene(SCENE.GAME);
	}
	
	private bool UseItem()
	{
		for(int i=0; i<isItemEnabled.Length; i++)
		{
			if(isItemEnabled[i])
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Destroys the characters, restores the money UI and starts the closing animation, which calls
	/// Release by name.
	/// </summary>
	void ClickClose()
	{
		if(isOpenShowing == true)
			return;
		
		if(objPrefab_Visitor != null)
		{
			DestroyObject(objPrefab_Visitor);
			DestroyObject(objVisitor);
		}
		
		DestroyObject(objNorma);
		
		UserMoneyUI.Instance.DisableNumberAni();
		UserMoneyUI.Instance.UpdateUserMoney();
		UserMoneyUI.Instance.ResetDepth();
		
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
		
		Sound.Play (SND.SELECT_BT_SND);
	}
	
	void Release()
	{
		DestroyObject(objPrefab);
		DestroyObject(gameObject);
	}
}
