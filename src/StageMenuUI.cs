/*
 * Builds the stage menu: the money display, upgrade, recipe and visitor buttons on the left, and
 * exit, info and a collapsible special-shop panel on the right. Init loads both side prefabs under
 * the UI Root and wires each button by its child name. The special panel holds three item buttons,
 * each tied by the number in its name to the same index of the area's shop item list. InitItemBtn
 * sets each button's look from that item's sale state. Update counts down running sales while the
 * panel is open, and SpecialStorePopup calls UpdateItemBtn after a purchase.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageMenuUI : MonoBehaviour
{
	GameObject objLeftPrefab;
	GameObject objRightPrefab;
	UIWidget widgetSpecialDefault;
	UIWidget widgetSpecialOpen;

	UIButton btnShowArrow;
	List<InGameItemShop> listInGameItemShop;

	UIButton btnSpecial;
	UISprite sprSpecialEvent;

	/// <summary>
	/// True when at least one listed item is on sale with time left; it decides whether the event
	/// icon on the collapsed special button is shown.
	/// </summary>
	bool isSaleInfo;
	/// <summary>
	/// These arrays share the index parsed from an ItemBtn_ child name, so that number must lie in
	/// 0 to 2 and the shop list must hold an entry at it.
	/// </summary>
	UIButton[] btnItem = new UIButton[3];
	UILabel[] labelItemSaleTime = new UILabel[3];
	bool[] isItemShowEventTime = new bool[3];
	UISprite[] sprEeventIcon = new UISprite[3];
	UISprite[] sprTimeBack = new UISprite[3];
	UISprite[] sprButtonImage = new UISprite[3];


	private static StageMenuUI _instance = null;
	public static StageMenuUI Instance
	{
		get
		{
			if( !_instance )
			{
				_instance = FindObjectOfType( typeof( StageMenuUI ) ) as StageMenuUI;
				if( !_instance )
				{
					GameObject obj = new GameObject();
					obj.name = "StageMenuUI";
					_instance = obj.AddComponent( typeof( StageMenuUI ) ) as StageMenuUI;
				}
			}
			return _instance;
		}
	}



	// Update is called once per frame
	void Update()
	{
		// Runs only when a sale was found at init and the panel is open; when a sale ends,
		// InitItemBtn clears that button's flag so later frames skip it.
		if( isSaleInfo && widgetSpecialOpen.gameObject.activeSelf )
		{
			for( int i = 0; i < 3; i++ )
			{
				if( isItemShowEventTime[i] )
				{
					SetItemSaleTime( i );
					if( Extern.GetRemainderTimeFromSecond( listInGameItemShop[i].EndDate ) <= 0 )
					{
						InitItemBtn( i );
					}
				}
			}
		}
	}


	public void Init()
	{
		InitCenterUI();
		InitLeftUI();
		InitRightUI();
	}



	void InitCenterUI()
	{
		UserMoneyUI.Instance.Init();
	}


	void InitLeftUI()
	{
		objLeftPrefab = Instantiate( Resources.Load( "Over100/UI/StageMenuLeft" ) ) as GameObject;

		GameObject objUIRoot = GameObject.Find( "UI Root" );
		objLeftPrefab.transform.parent = objUIRoot.transform;
		objLeftPrefab.transform.localScale = new Vector3( 1f, 1f, 1f );

		UIButton[] uiButtons = objLeftPrefab.GetComponentsInChildren<UIButton>();
		foreach( UIButton uiBtn in uiButtons )
		{
			if( uiBtn.name.Equals( "UpgradeBtn" ) )
			{
				uiBtn.onClick.Add( new EventDelegate( this, "ClickUpgrade" ) );
			}
			else if( uiBtn.name.Equals( "RecipeBtn" ) )
			{
				uiBtn.onClick.Add( new EventDelegate( this, "ClickRecipe" ) );
			}
			else if( uiBtn.name.Equals( "VisitorBtn" ) )
			{
				uiBtn.onClick.Add( new EventDelegate( this, "ClickVisitor" ) );
			}
		}

		UISprite[] uiSprite = objLeftPrefab.GetComponentsInChildren<UISprite>();
		foreach( UISprite sprite in uiSprite )
		{
			if( sprite.name.Equals( "UpgradeBtn" ) )
			{
				// The upgrade sprite follows the current area, the name being thema_ followed by
				// the area string; the loop stops at the first match.
				sprite.spriteName = "thema_" + GameExtern.GetPtr().GetAreaString();
				break;
			}
		}
	}



	void InitRightUI()
	{
		objRightPrefab = Instantiate( Resources.Load( "Over100/UI/StageMenuRight" ) ) as GameObject;

		GameObject objUIRoot = GameObject.Find( "UI Root" );
		objRightPrefab.transform.parent = objUIRoot.transform;
		objRightPrefab.transform.localScale = new Vector3( 1f, 1f, 1f );

		isSaleInfo = false;

		// The list and isSaleInfo must be set before the buttons are wired, since InitSpecialBtn
		// reads both; the scan stops at the first item on sale with time left.
		listInGameItemShop = JsonParse.GetInstance().GetInGameItemShopDisplay( GameExtern.GetPtr().AreaItem );
		for( int i = 0; i < listInGameItemShop.Count; i++ )
		{
			if( listInGameItemShop[i].IsSale == SaleState.Sale && Extern.GetRemainderTimeFromSecond( listInGameItemShop[i].EndDate ) > 0 )
			{
				isSaleInfo = true;
				break;
			}
		}


		UIButton[] uiButtons = objRightPrefab.GetComponentsInChildren<UIButton>();
		foreach( UIButton uiBtn in uiButtons )
		{
			if( uiBtn.name.Equals( "ExitBtn" ) )
			{
				uiBtn.onClick.Add( new EventDelegate( this, "ClickExit" ) );
			}
			else if( uiBtn.name.Equals( "InfoBtn" ) )
			{
				uiBtn.onClick.Add( new EventDelegate( this, "ClickInfo" ) );
			}
			else if( uiBtn.name.Equals( "SpecialBtn" ) )
			{
				btnSpecial = uiBtn;
				uiBtn.onClick.Add( new EventDelegate( this, "ClickSpecial" ) );

				InitSpecialBtn();
			}
		}
	}


	void InitSpecialBtn()
	{
		UIWidget[] aSpecialUIWiget = btnSpecial.gameObject.GetComponentsInChildren<UIWidget>();
		foreach( UIWidget specialUIWidget in aSpecialUIWiget )
		{
			if( specialUIWidget.name.Equals( "DefaultWidget" ) )
			{
				widgetSpecialDefault = specialUIWidget;

				btnShowArrow = widgetSpecialDefault.gameObject.GetComponentInChildren<UIButton>();
				// The special button, this arrow in the collapsed view and the HideArrow button in
				// the open view all toggle the panel through ClickSpecial.
				btnShowArrow.onClick.Add( new EventDelegate( this, "ClickSpecial" ) );

				UISprite[] aUISprite = widgetSpecialDefault.gameObject.GetComponentsInChildren<UISprite>();
				foreach( UISprite sprite in aUISprite )
				{
					if( sprite.name.Equals( "EventIcon" ) )
					{
						sprSpecialEvent = sprite;
						if( !isSaleInfo )
						{
							sprSpecialEvent.gameObject.SetActive( false );
						}
					}
				}
			}
			else if( specialUIWidget.name.Equals( "OpenWidget" ) )
			{
				widgetSpecialOpen = specialUIWidget;

				UIButton[] aSpecialUIButton = widgetSpecialOpen.gameObject.GetComponentsInChildren<UIButton>();
				foreach( UIButton btn in aSpecialUIButton )
				{
					if( btn.name.Contains( "ItemBtn_" ) )
					{
						// Parses the index from the name, e.g. ItemBtn_2 gives 2; a remainder that
						// is not an integer makes Convert.ToInt32 throw.
						int nNumber = System.Convert.ToInt32( btn.name.Replace( "ItemBtn_", string.Empty ) );
						btnItem[nNumber] = btn;

						// The delegate passes the button's own GameObject to ClickItem, which
						// parses the same name again to find the item.
						EventDelegate eventDele = new EventDelegate( this, "ClickItem" );
						eventDele.parameters[0] = new EventDelegate.Parameter();
						eventDele.parameters[0].obj = btnItem[nNumber].gameObject;
						eventDele.parameters[0].expectedType = typeof( GameObject );
						EventDelegate.Add( btnItem[nNumber].onClick, eventDele );

						btnItem[nNumber].normalSprite = string.Format( "IT_{0:D4}_on", listInGameItemShop[nNumber].Icon );

						labelItemSaleTime[nNumber] = btnItem[nNumber].gameObject.GetComponentInChildren<UILabel>();

						UISprite[] aSpecialItemSprite = btnItem[nNumber].gameObject.GetComponentsInChildren<UISprite>();
						foreach( UISprite itemSprite in aSpecialItemSprite )
						{
							if( itemSprite.name.Equals( "EventIcon" ) )
							{
								sprEeventIcon[nNumber] = itemSprite;
							}
							else if( itemSprite.name.Equals( "TimeBack" ) )
							{
								sprTimeBack[nNumber] = itemSprite;
							}
							else if( itemSprite.name.Contains( "ItemBtn" ) )
							{
								// Checked after the exact names, so any other child sprite whose
								// name contains ItemBtn becomes the button image.
								sprButtonImage[nNumber] = itemSprite;
							}
						}

						// Runs after this button's sprites and label are collected, since
						// InitItemBtn uses them.
						InitItemBtn( nNumber );
					}
					else if( btn.name.Equals( "HideArrow" ) )
					{
						btn.onClick.Add( new EventDelegate( this, "ClickSpecial" ) );
					}
				}
			}
		}

		// The panel starts collapsed, whatever state the prefab was saved in.
		widgetSpecialDefault.gameObject.SetActive( true );
		widgetSpecialOpen.gameObject.SetActive( false );
	}


	/// <summary>
	/// NotReady fades the image to half alpha and disables the button and its scale effect; Sale
	/// shows the icon and countdown only while time remains; SoldOut shows the time backdrop with
	/// the free sprite and disables the button. Other states change nothing.
	/// </summary>
	void InitItemBtn( int Index )
	{
		switch( listInGameItemShop[Index].IsSale )
		{
			case SaleState.NotReady: //아직팔아보지않음.
				sprButtonImage[Index].color = new Color( 1f, 1f, 1f, 0.5f );
				btnItem[Index].enabled = false;
				btnItem[Index].gameObject.GetComponent<UIButtonScale>().enabled = false;
				sprEeventIcon[Index].gameObject.SetActive( false );
				sprTimeBack[Index].gameObject.SetActive( false );
				labelItemSaleTime[Index].gameObject.SetActive( false );
				break;
			case SaleState.Sale: //이벤트중
				// An expired sale hides the timer parts but leaves the button enabled, and
				// clearing the flag stops Update from counting it.
				if( Extern.GetRemainderTimeFromSecond( listInGameItemShop[Index].EndDate ) <= 0 ) //이벤트가 끝났다
				{
					sprEeventIcon[Index].gameObject.SetActive( false );
					sprTimeBack[Index].gameObject.SetActive( false );
					labelItemSaleTime[Index].gameObject.SetActive( false );
					isItemShowEventTime[Index] = false;
				}
				else //이벤트가 진행중이다.
				{
					sprEeventIcon[Index].gameObject.SetActive( true );
					sprTimeBack[Index].gameObject.SetActive( true );
					labelItemSaleTime[Index].gameObject.SetActive( true );
					isItemShowEventTime[Index] = true;
					SetItemSaleTime( Index );
				}
				break;
			case SaleState.SoldOut: //소진됨
				sprEeventIcon[Index].gameObject.SetActive( false );
				sprTimeBack[Index].gameObject.SetActive( true );
				sprTimeBack[Index].spriteName = "free";
				// Resizes the backdrop to the new sprite's atlas size so it keeps that sprite's
				// own dimensions.
				sprTimeBack[Index].width = sprTimeBack[Index].GetAtlasSprite().width;
				sprTimeBack[Index].height = sprTimeBack[Index].GetAtlasSprite().height;

				labelItemSaleTime[Index].gameObject.SetActive( false );
				btnItem[Index].enabled = false;
				break;
		}
	}


	void SetItemSaleTime( int Index )
	{
		labelItemSaleTime[Index].text = Extern.GetRemainderTimeFromString( listInGameItemShop[Index].EndDate, false );
	}


	/// <summary>
	/// Re-evaluates all three buttons, for example after a purchase changes an item's state.
	/// </summary>
	public void UpdateItemBtn()
	{
		for( int i = 0; i < 3; i++ )
		{
			InitItemBtn( i );
		}
	}


	void ClickUpgrade()
	{
		// Goes ahead only when the tutorial manager allows the UpgradeBtn press; the popup gets
		// the tutorial flag and the focused stage.
		if( !UITutorialManager.GetPtr().IsButtonDown( "UpgradeBtn" ) )
		{
			return;
		}

		UpgradePopup.Instance.Init( UITutorialManager.GetPtr().m_IsTutorial, CircleManager.GetPtr().m_FoucsStage );
	}


	void ClickRecipe()
	{
		// Returns early while the popup manager blocks clicks; ClickVisitor and ClickExit use the
		// same guard.
		if( PopupUIManager.Instance.CanNotClickButton() )
		{
			return;
		}
		RecipesPopup.Instance.Init();
	}

	void ClickVisitor()
	{
		if( PopupUIManager.Instance.CanNotClickButton() )
		{
			return;
		}
		VisitorPopup.Instance.Init();
	}

	void ClickExit()
	{
		if( PopupUIManager.Instance.CanNotClickButton() )
		{
			return;
		}
		Sound.Play( SND.SELECT_BT_SND, false );
		Extern.GoScene( SCENE.WORLD, SCENE.NONE );
	}


	void ClickInfo()
	{
		LevelUpPopup.Instance.Init( true );
	}



	/// <summary>
	/// Opening hides the arrow and event icon; closing restores the arrow and shows the icon again
	/// only when a sale was found at init.
	/// </summary>
	void ClickSpecial()
	{
		if( !widgetSpecialOpen.gameObject.activeSelf )
		{
			widgetSpecialOpen.gameObject.SetActive( true );
			btnShowArrow.gameObject.SetActive( false );
			sprSpecialEvent.gameObject.SetActive( false );
		}
		else
		{
			widgetSpecialOpen.gameObject.SetActive( false );
			btnShowArrow.gameObject.SetActive( true );
			if( isSaleInfo )
			{
				sprSpecialEvent.gameObject.SetActive( true );
			}
		}
	}


	void ClickItem( GameObject objItem )
	{
		// Same name parse as in InitSpecialBtn, e.g. ItemBtn_1 opens the popup for the second
		// listed item.
		int nNumber = System.Convert.ToInt32( objItem.name.Replace( "ItemBtn_", string.Empty ) );

		SpecialStorePopup.Instance.Init( listInGameItemShop[nNumber] );
	}
}
