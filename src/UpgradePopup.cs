/*
 * Builds and runs a two-tab upgrade popup: item data is gathered into a kitchen list and an
 * interior list, each entry becomes one cell in a scroll view, and clicking a cell's button sends
 * an upgrade request whose reply redraws that cell. Init gathers data and creates the prefab, then
 * hands the method name "AddScroll" to the popup's open animation. AddScroll starts CreateScroll,
 * which adds one cell per frame through CreateCell. An upgrade flows from ClickUpgrade through a
 * Send method, RecvItemUpgradePacket, UpdateCell and SetUpdateEffect, with EndUpdateEffect and
 * DeleteUpdateEffect finishing it. The flags isOpenShowing and isUpgradeSending gate clicks across
 * all these steps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using System.Linq;

public class UpgradePopup : MonoBehaviour {

	//----------------------------------------------------------------------------------------
	#region 선언부

	#region Static_Function
	private static UpgradePopup _instance = null;	
	/// <summary>
	/// Lazily resolves the popup: it first looks for an existing component in the scene, otherwise
	/// it creates a bare GameObject named "UpgradePopup" with the component added. The getter does
	/// not call Init, so a new instance has no prefab or lists until Init runs.
	/// </summary>
	public static UpgradePopup Instance	{
		get
		{
			// UnityEngine.Object's bool conversion is false for a destroyed component too, so
			// after Release has destroyed the popup, the next access finds or creates a fresh one.
			if(!_instance)	{
				// check if an UpgradePopup is already available in the scene graph
				_instance = FindObjectOfType(typeof(UpgradePopup)) as UpgradePopup;
				
				// nope, create a new one
				if(!_instance)	{
					GameObject obj = new GameObject();
					obj.name = "UpgradePopup";
					_instance = obj.AddComponent(typeof(UpgradePopup)) as UpgradePopup;
				}
			}
			return _instance;
		}
	}
	#endregion

	#region Var
	//Main
	GameObject objPrefab = null;

	//Tap
	UIButton btnKitchenTap = null;
	UIButton btnInteriorTap = null;

	//Tap Arrow
	UISprite sprLeftArrow = null;
	UISprite sprRightArrow = null;

	//Cell
	UISprite sprTypeIcon = null;
	UISprite sprGrade = null;
	UISprite sprCoinIcon = null;
	UISprite sprGemIcon = null;
	UILabel labelExplain = null;

	//Scroll
	UIPanel KitchenScrollViewPanel = null;
	UIScrollView KitchenScrollView = null;
	UIGrid KitchenGrid = null;
	UIPanel InteriorScrollViewPanel = null;
	UIScrollView InteriorScrollView = null;
	UIGrid InteriorGrid = null;

	//Scroll List
	List<UPGRADE_CELL_INFOMATION> m_KitchenCellList = null;
	List<UPGRADE_CELL_INFOMATION> m_InteriorCellList = null;

	//Upgrade list
	Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellSlotDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellTimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellPriceDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellPlaytimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellWaittimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellBonusDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();

	//Upgrade Widget
	UIWidget widgetBg = null;

	/// <summary>
	/// Set by ClickUpgrade from the tab active at click time, and read by UpdateCell to choose the
	/// grid that holds the upgraded cell.
	/// </summary>
	bool isKitchenUpgrade = true;					//주방 어피치 업그레이드
	/// <summary>
	/// True from a Send method until DeleteUpdateEffect, or until the error branch of
	/// RecvItemUpgradePacket. While it is true, tab clicks and further upgrade clicks return early.
	/// </summary>
	bool isUpgradeSending = false;					//업그레이드 프로토콜 전송 중
	/// <summary>
	/// True from Init until AddScroll runs after the open animation; ClickUpgrade and ClickClose
	/// ignore clicks while it is set.
	/// </summary>
	bool isOpenShowing = false;						//팝업창 전환 중

	/// <summary>
	/// CreateScroll's next index and the active list's length. Both are set by AddScroll before
	/// each build.
	/// </summary>
	int curCellCount = 0;
	int maxCellCount = 0;

	/// <summary>
	/// Saved by UpdateCell and read by EndUpdateEffect, which runs later through Invoke and cannot
	/// take arguments.
	/// </summary>
	UPGRADE_CELL_INFOMATION curUpgradeCellInfo = null;
	GameObject curUpgradeCellObject = null;

	/// <summary>
	/// Only one effect exists at a time, since isUpgradeSending blocks a second upgrade until
	/// DeleteUpdateEffect destroys this object.
	/// </summary>
	SkeletonAnimation upgradeAni = null;		//Upgrade Effect
	/// <summary>
	/// Cell prefabs are loaded in Init; the four button prefabs are loaded in AddScroll. All six
	/// must be loaded before CreateCell instantiates from them.
	/// </summary>
	GameObject objUpgradeCell_Close_Resource = null;
	GameObject objUpgradeCell_Open_Resource = null;
	GameObject objUpgradeBtn_Max_Resource = null;
	GameObject objUpgradeBtn_CoinGem_Resource = null;
	GameObject objUpgradeBtn_Gem_Resource = null;
	GameObject objUpgradeBtn_Coin_Resource = null;

	/// <summary>
	/// Reused for every upgrade log event and cleared before each fill.
	/// </summary>
	Dictionary<string, object> logParams = new Dictionary<string, object>();

	/// <summary>
	/// Tutorial target: 2 and 4 choose the kitchen scroll position in CreateScroll, and 2 also
	/// chooses the tutorial id in CheckTutorial. The default is -1.
	/// </summary>
	int focusStage = -1;
	bool isTutorial = false;

	#endregion
	#endregion
	//----------------------------------------------------------------------------------------

	public void Init(bool tutorial, int stage = -1)
	{
		// Set before anything else, so clicks that arrive during the opening animation are ignored
		// until AddScroll clears it.
		isOpenShowing = true;

		isTutorial = tutorial;
		focusStage = stage;

		// Registers the popup with the manager; ClickClose removes it again.
		PopupUIManager.Instance.AddPopup(this.gameObject);

		// Both lists must exist before AddScroll reads their counts.
		SetKitchenData();
		SetInteriorData();

		//팝업
		CreatePopup();

		//스크롤 초기화
		KitchenScrollViewPanel.gameObject.SetActive(true);
		InteriorScrollViewPanel.gameObject.SetActive(false);

		objUpgradeCell_Close_Resource = Resources.Load("Obnonex/UI/UpgradeCell_Close") as GameObject;
		objUpgradeCell_Open_Resource = Resources.Load("Obnonex/UI/UpgradeCell_Open") as GameObject;
		
		// Only the first widget named "Bg" is used. It is kept for the closing animation in
		// ClickClose and drives the opening animation, which is given "AddScroll" as the method
		// name to follow it.
		UIWidget[] uiWidget = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget wiget in uiWidget) {
			if(wiget.name.Equals("Bg")) {
				widgetBg = wiget;
				PopupUIManager.Instance.StartOpenShow_GrowEdge(wiget.gameObject, this.gameObject, "AddScroll");
				break;
			}
		}

		FacebookSDKManager.Instance.LogScene("Scene", "Upgrade");
		Sound.Play(SND.UPGRADE_BT_SND);

		if (isTutorial) {
			// Invoke calls CheckTutorial by name 0.3 seconds later.
			Invoke("CheckTutorial", 0.3f);
		}
	}

	//----------------------------------------------------------------------------------------

	private void CheckTutorial()
	{
		// Stage 2 gets one tutorial script; any other stage, including -1, gets the other.
		if (focusStage == 2) {
			UITutorialManager.GetPtr().InitUITutorialManager("Upgrade_T_3001", true);
		}
		else {
			UITutorialManager.GetPtr().InitUITutorialManager("Upgrade_S_3007", true);
		}
	}

	//----------------------------------------------------------------------------------------

	private void AddScroll()
	{
		UIPanel uiPanel = objPrefab.GetComponent<UIPanel>();
		// Lifts the money display 5 depth steps above the popup panel; ClickClose restores it with
		// ResetDepth.
		UserMoneyUI.Instance.ChangeDepth(uiPanel.depth + 5);

		objUpgradeBtn_Max_Resource = Resources.Load("Obnonex/UI/UpgradeBtn_Max") as GameObject;
		objUpgradeBtn_CoinGem_Resource = Resources.Load("Obnonex/UI/UpgradeBtn_CoinGem") as GameObject;
		objUpgradeBtn_Gem_Resource = Resources.Load("Obnonex/UI/UpgradeBtn_Gem") as GameObject;
		objUpgradeBtn_Coin_Resource = Resources.Load("Obnonex/UI/UpgradeBtn_Coin") as GameObject;

		// The count comes from whichever tab is active, so the same method builds the interior
		// list when ClickInteriorTap calls it for the first time.
		if(KitchenScrollViewPanel.gameObject.activeSelf) {
			curCellCount = 0;
			maxCellCount = m_KitchenCellList.Count;
		} else {
			curCellCount = 0;
			maxCellCount = m_InteriorCellList.Count;
		}
		// The coroutine is started by name. isOpenShowing is cleared right after, so upgrade
		// buttons on already-built cells respond while later cells are still being added.
		StartCoroutine("CreateScroll");
		isOpenShowing = false;
	}

	//----------------------------------------------------------------------------------------

	#region Create_Popup

	//팝업
	private void CreatePopup()
	{
		// Setting transform.parent keeps the world scale, so the local scale is reset to 1
		// afterwards to match the UI Root's space.
		objPrefab = Instantiate(Resources.Load("Obnonex/UI/UpgradePopup")) as GameObject;
		GameObject uiRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = uiRoot.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		//Scroll Setting
		UIScrollView[] uiScrollView = objPrefab.GetComponentsInChildren<UIScrollView>();
		// Scroll views are matched by object name; each one's grid and panel are taken from the
		// same object.
		foreach(UIScrollView scrollView in uiScrollView) {
			if(scrollView.name.Equals("KitchenScrollView")) {
				KitchenScrollView = scrollView;
				KitchenGrid = scrollView.GetComponentInChildren<UIGrid>();
				KitchenScrollViewPanel = scrollView.GetComponent<UIPanel>();
			} else if(scrollView.name.Equals("InteriorScrollView")) {
				InteriorScrollView = scrollView;
				InteriorGrid = scrollView.GetComponentInChildren<UIGrid>();
				InteriorScrollViewPanel = scrollView.GetComponent<UIPanel>();
			}
		}

		//Button Setting
		UIButton[] uiButtons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in uiButtons) {
			if(button.name.Equals("CloseBtn")) {
				button.onClick.Add( new EventDelegate(ClickClose) );
			} else if(button.name.Equals("KitchenTapBtn")) {
				btnKitchenTap = button;
			} else if(button.name.Equals("InteriorTapBtn")) {
				btnInteriorTap = button;
			}
		}
		btnKitchenTap.onClick.Add( new EventDelegate(ClickKitchenTap) );
		btnInteriorTap.onClick.Add( new EventDelegate(ClickInteriorTap) );
		// The tabs stay disabled until CreateScroll finishes, so the active panel cannot switch
		// while cells are being added to it.
		btnKitchenTap.enabled = false;
		btnInteriorTap.enabled = false;


		UISprite[] uiSprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in uiSprites) {
			if(sprite.name.Equals("LeftArrow")) {
				sprLeftArrow = sprite;
			} else if(sprite.name.Equals("RightArrow")) {
				sprRightArrow = sprite;
			}
		}
	}

	/// <summary>
	/// Builds one cell per frame. Yielding a plain bool makes Unity resume on the next frame, and
	/// then a new coroutine is started for the next index. For 3 entries it builds indices 0, 1 and
	/// 2, and at 2 the test 2 &lt; 2 fails. For an empty list CreateCell(0) returns at once and 0
	/// &lt; -1 fails, so the tabs are still re-enabled.
	/// </summary>
	private IEnumerator CreateScroll()
	{
		bool load = CreateCell(curCellCount);
		
		yield return load;
		
		if(curCellCount < maxCellCount-1) {
			curCellCount += 1;
			StartCoroutine("CreateScroll");
		} else {
			btnKitchenTap.enabled = true;
			btnInteriorTap.enabled = true;

			if(KitchenScrollViewPanel.gameObject.activeSelf) {
				// Arrow visibility is refreshed after every drag, and once now for the starting
				// position.
				KitchenScrollView.onDragFinished = OnDragFinished_Kitchen;
				OnDragFinished_Kitchen();

				if (isTutorial) {
					if (focusStage == 2) {
						// Tutorial only: jumps to a quarter or three quarters of the horizontal
						// range, then disables dragging. ClickUpgrade re-enables it when the
						// tutorial button is pressed.
						KitchenScrollView.SetDragAmount(0.25f, 0, false);
					}
					else if (focusStage == 4) {
						KitchenScrollView.SetDragAmount(0.75f, 0, false);
					}
					KitchenScrollView.enabled = false;
				}
			} else {
				InteriorScrollView.onDragFinished = OnDragFinished_Interior;
				OnDragFinished_Interior();
			}
		}
	}

	//스크롤 쌓기
	private bool CreateCell(int Index)
	{
		List<UPGRADE_CELL_INFOMATION> m_CellList;
		UIScrollView scrollView;
		UIGrid grid;
		UIPanel panel;
		if(KitchenScrollViewPanel.gameObject.activeSelf) {
			scrollView = KitchenScrollView;
			grid = KitchenGrid;
			m_CellList = m_KitchenCellList;
			panel = KitchenScrollViewPanel;
		} else {
			scrollView = InteriorScrollView;
			grid = InteriorGrid;
			m_CellList = m_InteriorCellList;
			panel = InteriorScrollViewPanel;
		}
		
		if(Index >= m_CellList.Count) {
			return true;
		}
		
		UPGRADE_CELL_INFOMATION Info = m_CellList[Index];
		GameObject cell;
		if(Info.Lv == 0) {
			cell = (GameObject)Instantiate(objUpgradeCell_Close_Resource);
		} else {
			cell = (GameObject)Instantiate(objUpgradeCell_Open_Resource);
		}

		// The "cell_" + KEY name is how ClickUpgrade, UpdateCell and EndUpdateEffect map a cell
		// back to its entry, so the prefix and key format must stay in step with those lookups.
		cell.name = "cell_" + Info.KEY;
		cell.transform.parent = grid.gameObject.transform;
		cell.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UILabel[] uiLabels = cell.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in uiLabels) {
			if(label.name.Equals("Name")) {
				label.trueTypeFont = Config.GetPtr().FONT;
				label.text = Info.Name;
			} else if(label.name.Equals("Explain")) {
				label.trueTypeFont = Config.GetPtr().FONT;
				// These fields keep pointing at the parts of the cell created last;
				// SetTypeAndValue looks up sprTypeIcon again in the cell it is given.
				labelExplain = label;
			}
		}
	
		UISprite[] uiSprites = cell.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in uiSprites) {
			if(sprite.name.Equals("TypeIcon")) {
				sprTypeIcon = sprite;
			} else if(sprite.name.Equals("Grade")) {
				sprGrade = sprite;
			} else if(sprite.name.Equals("coin_icon")) {
				sprCoinIcon = sprite;
			} else if(sprite.name.Equals("gem_icon")) {
				sprGemIcon = sprite;
			}
		}


		SetGrade(cell, Info);
		if(Info.Lv == 0) {
			SetIconImage(cell, Info, 1f, 0.4f);
			
			// labelExplain was just set from this cell's "Explain" label in the loop above.
			labelExplain.text = string.Format(Extern.GetMsg("OPEN_STAGE"), Info.OpenStage);
		} else {
			SetIconImage(cell, Info, 1f);
			SetTypeAndValue(cell, Info);
			SetUpgradeBtn(cell, Info);
		}

		// Repositioning and refreshing after each added cell keeps the grid layout and the scroll
		// bounds current while cells arrive frame by frame.
		grid.Reposition();
		panel.Refresh();
		scrollView.disableDragIfFits = true;
		return true;
	}

	/// <summary>
	/// Shows both arrows, then uses the sign of the panel's constrain offset on x to hide one of
	/// them. An offset of exactly zero leaves both visible.
	/// </summary>
	void OnDragFinished_Kitchen()
	{
		sprLeftArrow.enabled = true;
		sprRightArrow.enabled = true;
		
		Vector3 v3 = KitchenScrollViewPanel.CalculateConstrainOffset( KitchenScrollView.bounds.min, KitchenScrollView.bounds.max );
		if(v3.x > 0f) {
			sprRightArrow.enabled = false;
		} else if(v3.x < 0f) {
			sprLeftArrow.enabled = false;
		}
	}
	/// <summary>
	/// Same as the kitchen version, but measured on the interior view. Both tabs share the same two
	/// arrow sprites.
	/// </summary>
	void OnDragFinished_Interior()
	{
		sprLeftArrow.enabled = true;
		sprRightArrow.enabled = true;
		
		Vector3 v3 = InteriorScrollViewPanel.CalculateConstrainOffset( InteriorScrollView.bounds.min, InteriorScrollView.bounds.max );
		if(v3.x > 0f) {
			sprRightArrow.enabled = false;
		} else if(v3.x < 0f) {
			sprLeftArrow.enabled = false;
		}
	}

	//등급
	private void SetGrade(GameObject cellObejct, UPGRADE_CELL_INFOMATION Info)
	{
		UISprite[] uiSprites = cellObejct.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in uiSprites) {
			if(sprite.name.Equals("Grade")) {
				sprite.spriteName = string.Format("{0}_{1}", Info.MaxLv, Info.Lv);
				
				sprite.width = sprite.GetAtlasSprite().width;
				sprite.height = sprite.GetAtlasSprite().height;
				return;
			}
		}
		return;
	}

	//이미지
	private void SetIconImage(GameObject cellObject, UPGRADE_CELL_INFOMATION Info, float Percent, float Alpha = 1f)
	{
		UITexture uiTexture = cellObject.GetComponentInChildren<UITexture>();

		Texture texture = MyAssetBundle.LoadTexture(GameExtern.GetPtr().GetAreaString(), Info.ImageIcon);
		GameExtern.ChangeUITextures(uiTexture, texture, Percent, Alpha);
	}
	
	//타입, 가격
	private void SetTypeAndValue(GameObject cellObject, UPGRADE_CELL_INFOMATION Info)
	{
		string Typestr = string.Empty;
		foreach(UISprite sprite in cellObject.GetComponentsInChildren<UISprite>()) {
			if(sprite.name.Equals("TypeIcon")) {
				sprTypeIcon = sprite;
			}
		}
		switch(Info.m_ItemAttribute.Attr)
		{
		case UpgradeAttribute.OperationTime:
			sprTypeIcon.spriteName = "time";
			Typestr = Extern.GetMsg("OPERATION_LV");
			break;
		case UpgradeAttribute.PlayTime:
			sprTypeIcon.spriteName = "playtime";
			Typestr = Extern.GetMsg("PLAY_TIME_LV");
			break;
		case UpgradeAttribute.WaitTime:
			sprTypeIcon.spriteName = "guesttime";
			Typestr = Extern.GetMsg("WAIT_TIME_LV");
			break;
		case UpgradeAttribute.Bonus:
			sprTypeIcon.spriteName = "tip";
			Typestr = Extern.GetMsg("BONUS_LV");
			break;
		case UpgradeAttribute.Price:
			sprTypeIcon.spriteName = "price";
			Typestr = Extern.GetMsg("PRICE_LV");
			break;
		case UpgradeAttribute.Slot:
			sprTypeIcon.spriteName = "slot";
			Typestr = Extern.GetMsg("SLOT_LV");
			break;
		}

		UILabel[] uiLabels = cellObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in uiLabels) {
			if(label.name.Equals("CurValue")) {
				label.text = Info.m_ItemAttribute.Now.ToString();
			} else if(label.name.Equals("NextValue")) {
				label.text = Info.m_ItemAttribute.Next.ToString();
			} else if(label.name.Equals("TypeName")) {
				label.trueTypeFont = Config.GetPtr().FONT;
				label.text = Typestr;
			}
		}
	}
	
	//업그레이드 버튼
	private void SetUpgradeBtn(GameObject objCell, UPGRADE_CELL_INFOMATION Info)
	{
		UIButton[] uiButtons = objCell.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in uiButtons) {
			if(button.name.Contains("UpgradeBtn")) {
				Destroy(button.gameObject);
				break;
			}
		}

		GameObject objUpgradeBtn = null;
		// At max level the Max button is used. Otherwise the price decides: Coin 500 with Gem 0
		// selects the Coin button. Unless the entry is at max, at least one of Coin or Gem must be
		// above zero, or no button is created.
		if(Info.Lv == Info.MaxLv) {
			objUpgradeBtn = Instantiate(objUpgradeBtn_Max_Resource) as GameObject;
		} else {
			if(Info.Coin > 0 && Info.Gem > 0) {
				objUpgradeBtn = Instantiate(objUpgradeBtn_CoinGem_Resource) as GameObject;
			} else if(Info.Coin == 0 && Info.Gem > 0) {
				objUpgradeBtn = Instantiate(objUpgradeBtn_Gem_Resource) as GameObject;
			} else if(Info.Coin > 0 && Info.Gem == 0) {
				objUpgradeBtn = Instantiate(objUpgradeBtn_Coin_Resource) as GameObject;
			}
		}
		objUpgradeBtn.name = "UpgradeBtn_" + Info.ID;
		objUpgradeBtn.transform.parent = objCell.transform;
		// Placed 230 units below the cell's origin and one unit in front of it on z.
		objUpgradeBtn.transform.localPosition = new Vector3(0.0f, -230, -1.0f);
		objUpgradeBtn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UILabel[] uiLabels = objUpgradeBtn.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in uiLabels) {
			if(label.name.Equals("coin_count")) {
				label.text = Extern.GetByTheThousands(Info.Coin);
			} else if(label.name.Equals("gem_count")) {
				label.text = Extern.GetByTheThousands(Info.Gem);
			}
		}

		UIButton[] btn = objUpgradeBtn.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in btn) {
			if(button.name.Contains("UpgradeBtn")) {
				// Binds ClickUpgrade by name, with the owning cell as its single GameObject
				// argument, so the handler knows which cell was clicked.
				EventDelegate eventDelegate = new EventDelegate(this, "ClickUpgrade");
				eventDelegate.parameters[0] = new EventDelegate.Parameter();
				eventDelegate.parameters[0].obj = objCell;
				eventDelegate.parameters[0].expectedType = typeof(GameObject);

				EventDelegate.Add(button.onClick, eventDelegate);
			}
		}

		UpgradeBtnPriceColor(objCell, Info);
	}

	//코인, 젬 색
	private void UpgradeBtnPriceColor(GameObject objCell, UPGRADE_CELL_INFOMATION Info)
	{
		UILabel[] uiLabels = objCell.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in uiLabels) {
			if(label.name.Equals("coin_count")) {
				if(ModelManager.GetInstance().GetUserData().Coin < Info.Coin) {
					label.color = Color.red;
				} else {
					label.color = Color.white;
				}
			} else if(label.name.Equals("gem_count")) {
				if(ModelManager.GetInstance().GetUserData().Gem < Info.Gem) {
					label.color = Color.red;
				} else {
					label.color = Color.white;
				}
			}
		}
	}
	#endregion
	#region Create_Cell

	//주방 업그레이드 정보 담기
	private void SetKitchenData()
	{
		List<ItemStruct> KitchenItemList = Extern.m_JsonParse.GetItemList(GameExtern.GetPtr().AreaItem, "M");
		foreach(ItemStruct structure in KitchenItemList) {
			int Level = ModelManager.GetInstance().GetItemData().GetSlotLv(structure.ID);
			
			if(structure.MaxSlotLevel > 1) {
				m_CellSlotDic.Add(structure.ID.ToString(),
				                  new UPGRADE_CELL_INFOMATION(structure.ID, structure.Name, Level, structure.MaxSlotLevel, UpgradeAttribute.Slot));
			}
			
			Level = ModelManager.GetInstance().GetItemData().GetOperationLv(structure.ID);
			if(structure.MaxOperationLevel > 1) {
				m_CellTimeDic.Add(structure.ID.ToString(),
				                   new UPGRADE_CELL_INFOMATION(structure.ID, structure.Name, Level, structure.MaxOperationLevel, UpgradeAttribute.OperationTime));
			}
		}
		
		List<ItemStruct> ToiletItemList = Extern.m_JsonParse.GetItemList(GameExtern.GetPtr().AreaItem, "T");
		foreach(ItemStruct structure in ToiletItemList) {
			int Level = ModelManager.GetInstance().GetItemData().GetSlotLv(structure.ID);
			
			if(structure.MaxSlotLevel > 1) {
				m_CellSlotDic.Add(structure.ID.ToString(),
				                   new UPGRADE_CELL_INFOMATION(structure.ID, structure.Name, Level, structure.MaxSlotLevel, UpgradeAttribute.Slot));
			}
		}
		
		List<ItemStruct> BarItemList = Extern.m_JsonParse.GetItemList(GameExtern.GetPtr().AreaItem, "B");
		foreach(ItemStruct structure in BarItemList) {
			int Level = ModelManager.GetInstance().GetItemData().GetPriceLv (structure.ID);
			
			if(structure.MaxPriceLevel > 1) {
				m_CellPriceDic.Add(structure.ID.ToString(),
				                   new UPGRADE_CELL_INFOMATION(structure.ID, structure.Name, Level, structure.MaxPriceLevel, UpgradeAttribute.Price));
			}
		}
		
		List<ItemStruct> CleanerItemList = Extern.m_JsonParse.GetItemList(GameExtern.GetPtr().AreaItem, "S");
		foreach(ItemStruct structure in CleanerItemList) {
			int Level = ModelManager.GetInstance().GetItemData().GetPriceLv (structure.ID);
			
			if(structure.MaxPriceLevel > 1) {
				m_CellPriceDic.Add(structure.ID.ToString(),
				                    new UPGRADE_CELL_INFOMATION(structure.ID, structure.Name, Level, structure.MaxPriceLevel, UpgradeAttribute.Price));
			}
		}


		List<UPGRADE_CELL_INFOMATION> m_CellList_Slot = m_CellSlotDic.Values.ToList<UPGRADE_CELL_INFOMATION>();
		List<UPGRADE_CELL_INFOMATION> m_CellList_Time = m_CellTimeDic.Values.ToList<UPGRADE_CELL_INFOMATION>();
		List<UPGRADE_CELL_INFOMATION> m_CellList_Price = m_CellPriceDic.Values.ToList<UPGRADE_CELL_INFOMATION>();
		
		m_KitchenCellList = m_CellList_Slot.Concat(m_CellList_Time).Concat(m_CellList_Price).ToList<UPGRADE_CELL_INFOMATION>();
	}

	//실내장식 업그레이드 정보 담기
	private void SetInteriorData()
	{
		List<ItemStruct> interior_itemlist = Extern.m_JsonParse.GetItemList(GameExtern.GetPtr().AreaItem, "I");
		foreach(ItemStruct structure in interior_itemlist)
		{
			int Level = ModelManager.GetInstance().GetItemData().GetPlaytimeLv(structure.ID);
			if(Level > 0)
			{
				m_CellPlaytimeDic.Add(structure.ID.ToString(),
				                       new UPGRADE_CELL_INFOMATION(structure.ID, structure.Name, Level, structure.MaxPlaytimeLevel, UpgradeAttribute.PlayTime));
			}
			
			Level = ModelManager.GetInstance().GetItemData().GetWaittimeLv(structure.ID);
			if(Level > 0)	
			{
				m_CellWaittimeDic.Add(structure.ID.ToString(),
				                       new UPGRADE_CELL_INFOMATION(structure.ID, structure.Name, Level, structure.MaxWaittimeLevel, UpgradeAttribute.WaitTime));
			}
			
			Level = ModelManager.GetInstance().GetItemData().GetBonusLv(structure.ID);
			if(Level > 0)	
			{
				m_CellBonusDic.Add(structure.ID.ToString(),
				                   new UPGRADE_CELL_INFOMATION(structure.ID, structure.Name, Level, structure.MaxBonusLevel, UpgradeAttribute.Bonus));
			}
		}

		List<UPGRADE_CELL_INFOMATION> m_CellList_Play = m_CellPlaytimeDic.Values.ToList<UPGRADE_CELL_INFOMATION>();
		List<UPGRADE_CELL_INFOMATION> m_CellList_Wait = m_CellWaittimeDic.Values.ToList<UPGRADE_CELL_INFOMATION>();
		List<UPGRADE_CELL_INFOMATION> m_CellList_Bonus = m_CellBonusDic.Values.ToList<UPGRADE_CELL_INFOMATION>();
		m_InteriorCellList = m_CellList_Play.Concat(m_CellList_Wait).Concat(m_CellList_Bonus).ToList<UPGRADE_CELL_INFOMATION>();
	}
	#endregion
	//----------------------------------------------------------------------------------------

	#region Click_Button

	//주방 (스크롤 확인)
	private void ClickKitchenTap()
	{
		if(PopupUIManager.Instance.CanNotClickButton()) {
			return;
		}
		
		if(isUpgradeSending) {
			return;
		}
		
		KitchenScrollViewPanel.gameObject.SetActive(true);
		InteriorScrollViewPanel.gameObject.SetActive(false);

		btnKitchenTap.normalSprite = "upgrade_tab1_1";
		btnInteriorTap.normalSprite = "upgrade_tab2_2";
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	//실내장식 (스크롤 확인)
	private void ClickInteriorTap()
	{
		if(PopupUIManager.Instance.CanNotClickButton()) {
			return;
		}
		
		if(isUpgradeSending) {
			return;
		}
		
		KitchenScrollViewPanel.gameObject.SetActive(false);
		InteriorScrollViewPanel.gameObject.SetActive(true);

		btnKitchenTap.normalSprite = "upgrade_tab1_2";
		btnInteriorTap.normalSprite = "upgrade_tab2_1";

		// An empty interior grid means it was never built. The tabs are locked and AddScroll
		// builds it, now that the interior panel is active.
		if(InteriorGrid.GetChildList().Count == 0) {
			btnKitchenTap.enabled = false;
			btnInteriorTap.enabled = false;
			AddScroll();
		}
		
		Sound.Play(SND.SELECT_BT_SND);
	}

	//업그레이드 버튼 클릭
	private void ClickUpgrade(GameObject cellObj)
	{
		if(isOpenShowing) {
			return;
		}

		if(isUpgradeSending) {
			return;
		}

		// Recovers the entry key from the cell name, then searches only the list of the active
		// tab.
		string key = cellObj.name.Replace("cell_", string.Empty);
		UPGRADE_CELL_INFOMATION[] arrCellList = null;
		if(KitchenScrollViewPanel.gameObject.activeSelf) {
			arrCellList = m_KitchenCellList.ToArray();
			isKitchenUpgrade = true;
		} else {
			arrCellList = m_InteriorCellList.ToArray();
			isKitchenUpgrade = false;
		}
		
		foreach(UPGRADE_CELL_INFOMATION Info in arrCellList) {
			if (key.Equals(Info.KEY)) {
				// In the tutorial, the click proceeds only when the tutorial manager reports this
				// button pressed. It then uses the free command and gives back dragging, which
				// CreateScroll had disabled.
				if (UITutorialManager.GetPtr().m_IsTutorial) {
					if (UITutorialManager.GetPtr().IsButtonDown("UpgradeBtn_" + Info.ID) == false)
						return;

					KitchenScrollView.enabled = true;
					SendItemUpgradePacketFromFree(Info);
				}
				else {
					// This local balance check only stops requests that are clearly too expensive;
					// a rejection from the server is handled in RecvItemUpgradePacket.
					if(ModelManager.GetInstance().GetUserData().Coin < Info.Coin || 
					   ModelManager.GetInstance().GetUserData().Gem < Info.Gem) {
						GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"));
						return;
					}
					SendItemUpgradePacket(Info);
				}
				break;
			}
		}
	}
	
	//업그레이드 성공 후
	private void UpdateCell(UPGRADE_CELL_INFOMATION info)
	{
		Transform[] arr = null;
		if(isKitchenUpgrade) {
			arr = KitchenGrid.GetChildList().ToArray();
		} else {
			arr = InteriorGrid.GetChildList().ToArray();
		}
		foreach(Transform tf in arr) {
			string key = tf.gameObject.name.Replace("cell_", string.Empty);
			if(key.Equals(info.KEY)) {
				curUpgradeCellInfo = info;
				curUpgradeCellObject = tf.gameObject;
				SetUpdateEffect(tf.gameObject, info);
				return;
			}
		}
	}
	#endregion		
	//----------------------------------------------------------------------------------------
	
	#region Effect
	private void SetUpdateEffect(GameObject obj, UPGRADE_CELL_INFOMATION info)
	{
		//업그레이드 이펙트
		GameObject upgradeEffect = Instantiate(Resources.Load("Prefabs/Effect/Upgrade")) as GameObject;
		UITexture selectedTexture = obj.GetComponentInChildren<UITexture>();
		upgradeEffect.transform.parent = selectedTexture.transform;
		upgradeEffect.transform.localPosition = new Vector3(0.0f, -85.0f, 0.0f);
		upgradeEffect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		upgradeAni = upgradeEffect.GetComponent<SkeletonAnimation>();
		upgradeAni.state.Complete += DeleteUpdateEffect;
		upgradeAni.skeleton.SetToSetupPose();
		
		Spine.Animation animation;
		if(info.MaxLv == info.Lv) {
			upgradeAni.state.SetAnimation(0, "maxlevel", false);
			animation = upgradeAni.Skeleton.Data.FindAnimation("maxlevel");	
		} else {
			upgradeAni.state.SetAnimation(0, "upgrade", false);
			animation = upgradeAni.Skeleton.Data.FindAnimation("upgrade");
		}
		
		// The cell is redrawn halfway through the animation, e.g. at 0.6 s for a 1.2 s clip, so
		// the new state appears under the effect.
		Invoke("EndUpdateEffect", animation.duration * 0.5f);

		AnimationCurve curve = new AnimationCurve(
			new Keyframe(0f, 0f),
			new Keyframe(0.5f, 2.0f),
			new Keyframe(1f, 1.0f)
			);
	}
	
	// 팝업 CELL 이펙트 종료
	private void EndUpdateEffect()
	{
		SetGrade(curUpgradeCellObject, curUpgradeCellInfo);
		SetIconImage(curUpgradeCellObject, curUpgradeCellInfo, 1f);
		SetTypeAndValue(curUpgradeCellObject, curUpgradeCellInfo);
		SetUpgradeBtn(curUpgradeCellObject, curUpgradeCellInfo);

		for (int i = 0; i < KitchenGrid.GetChildList().Count ; i++) {
			GameObject obj = KitchenGrid.GetChildList()[i].gameObject;
			string key = obj.name.Replace("cell_", string.Empty);
			UPGRADE_CELL_INFOMATION info = m_KitchenCellList.Find(item => { return item.KEY.Equals(key); });
			UpgradeBtnPriceColor(KitchenGrid.GetChildList()[i].gameObject, info);
		}

		for (int i = 0; i < InteriorGrid.GetChildList().Count ; i++) {
			GameObject obj = InteriorGrid.GetChildList()[i].gameObject;
			string key = obj.name.Replace("cell_", string.Empty);
			UPGRADE_CELL_INFOMATION info = m_InteriorCellList.Find(item => { return item.KEY.Equals(key); });
			UpgradeBtnPriceColor(InteriorGrid.GetChildList()[i].gameObject, info);
		}
	}

	//이펙트 삭제 콜백
	private void DeleteUpdateEffect(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		Destroy(upgradeAni.gameObject);
		SetScroll(true);
		isUpgradeSending = false;
	}

	//스크롤 켜기/끄기
	private void SetScroll(bool scroll)
	{
		KitchenScrollView.enabled = scroll;
		InteriorScrollView.enabled = scroll;
	}

	#endregion
	//----------------------------------------------------------------------------------------

	#region Send_Packet

	private void SendItemUpgradePacket(UPGRADE_CELL_INFOMATION info)
	{
		Sound.Play(SND.SELECT_BT_SND);

		isUpgradeSending = true;
		SetScroll(false);
		
		ModelManager model = ModelManager.GetInstance();
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(model.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.GetPtr().AreaItem.ToString(), "area_id");
		request.JsonInsertString(info.ID, "item_id");
		request.JsonInsertInt((int)info.UpgradeAttr, "func_id");
		request.DoneFun = RecvItemUpgradePacket;
		request.m_nCmd = Cmds.ITEM_UPGRADE;
		VirtualServer.GetPtr().PushPacket(request);
	}

	private void SendItemUpgradePacketFromFree(UPGRADE_CELL_INFOMATION info)
	{
		Sound.Play(SND.SELECT_BT_SND);
		
		isUpgradeSending = true;
		SetScroll(false);
		
		ModelManager model = ModelManager.GetInstance();
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(model.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.GetPtr().AreaItem.ToString(), "area_id");
		request.JsonInsertString(info.ID, "item_id");
		request.JsonInsertInt((int)info.UpgradeAttr, "func_id");
		request.DoneFun = RecvItemUpgradePacket;
		request.m_nCmd = Cmds.ITEM_UPGRADE_FREE;
		VirtualServer.GetPtr().PushPacket(request);
	}

	private void RecvItemUpgradePacket(SimpleJSON.JSONNode response, Errors error)
	{
		if(error == Errors.NO_ERROR) {
			Sound.Play(SND.UPGRADE_SND);

			// The reply's func_id selects the dictionary and item_id is its key. An id missing
			// from that dictionary makes the indexer throw KeyNotFoundException.
			string id = response["upgrade"]["item_id"].Value;
			int level = response["upgrade"]["item_lv"].AsInt;
			UpgradeAttribute attr = (UpgradeAttribute)response["upgrade"]["func_id"].AsInt;
			
			UPGRADE_CELL_INFOMATION updateInfo = null;
			switch(attr)
			{
			case UpgradeAttribute.Slot:
				updateInfo = m_CellSlotDic[id];
				break;
			case UpgradeAttribute.OperationTime:
				updateInfo = m_CellTimeDic[id];
				break;
			case UpgradeAttribute.Price:
				updateInfo = m_CellPriceDic[id];
				break;
				
			case UpgradeAttribute.PlayTime:
				updateInfo = m_CellPlaytimeDic[id];
				break;
			case UpgradeAttribute.WaitTime:
				updateInfo = m_CellWaittimeDic[id];
				break;
			case UpgradeAttribute.Bonus:
				updateInfo = m_CellBonusDic[id];
				break;
			}
			
			// The new level comes from the server, not from a local increment. isUpgradeSending
			// stays true here and is cleared when the effect completes.
			updateInfo.SetLevel(level);
			UpdateCell(updateInfo);
			UserMoneyUI.Instance.UpdateUserMoney();


			// Each successful upgrade adds 1 to the C_1002 guest quest trigger.
			ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_1002, 1);

			logParams.Clear();
			logParams.Add("Item ID", id);
			logParams.Add("Item Level", level);
			FacebookSDKManager.Instance.LogEvent("Item Upgrade", logParams);
		}
		else {
			// Any error unlocks the popup and shows the not-enough-money message, whatever the
			// error was.
			SetScroll(true);
			isUpgradeSending = false;
			Sound.Play(SND.LACK_SND);
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"));
		}
	}
	#endregion
	//----------------------------------------------------------------------------------------
	
	#region Closebox

	//닫기 버튼 클릭
	private void ClickClose()
	{
		if (UITutorialManager.GetPtr().m_IsTutorial)
			return;

		if(isOpenShowing) {
			return;
		}
		
		UserMoneyUI.Instance.ResetDepth();
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");

		CircleManager.GetPtr().SendTriggerPacket();

		Sound.Play(SND.SELECT_BT_SND);
	}

	//이 클래스 및 위 프리팹 제거
	private void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}
#endregion
