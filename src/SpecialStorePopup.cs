/*
 * Shows a purchase popup for one in-game shop item and sends the buy request to the server. Init
 * stores the item, decides whether the sale price applies, builds the UI from a prefab and starts
 * an opening animation. That animation's callback, EndOpen, unlocks the buttons. While a sale
 * runs, Update keeps the countdown current and switches back to the regular price when the end
 * date passes. ClickBuy checks gems locally and SendBuyPacket sends one request at a time. On
 * success RecvBuyItemPacket refreshes the stage menu and closes the popup, and Release destroys
 * both objects after the closing animation.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class SpecialStorePopup : MonoBehaviour
{
	/// <summary>
	/// Instance of the popup prefab parented under the UI Root; it is a separate object from this
	/// component's own, so Release destroys both.
	/// </summary>
	private GameObject objPrefab;
	private UIWidget widgetBg;
	private UILabel labelBuyPrice;
	private UILabel labelRemainTime;
	/// <summary>
	/// True while the sale price applies; SetItemPrice reads it to pick the price, button sprite
	/// and event mark, and ClickBuy reads it to pick the cost.
	/// </summary>
	private bool isEvent;

	private InGameItemShop curInGameItemShop;

	/// <summary>
	/// isOpenShowing is true from Init until the opening animation calls EndOpen, and makes
	/// ClickBuy and ClickClose return early meanwhile; isSending is true while a buy request awaits
	/// its reply.
	/// </summary>
	bool isOpenShowing;
	bool isSending;

	private UISprite sprEventMark;
	private UIButton btnBuy;


	private static SpecialStorePopup _instance = null;
	/// <summary>
	/// Returns the popup component found in the scene, or creates a new GameObject carrying one
	/// when none exists, for example after Release has destroyed the previous one.
	/// </summary>
	public static SpecialStorePopup Instance
	{
		get
		{
			if( !_instance )
			{
				_instance = FindObjectOfType( typeof( SpecialStorePopup ) ) as SpecialStorePopup;
				if( !_instance )
				{
					GameObject obj = new GameObject();
					obj.name = "SpecialStorePopup";
					_instance = obj.AddComponent( typeof( SpecialStorePopup ) ) as SpecialStorePopup;
				}
			}
			return _instance;
		}
	}


	/// <summary>
	/// Runs only during a sale; on the frame the remaining time reaches zero it clears the
	/// countdown and reverts to the regular price, otherwise it refreshes the label.
	/// </summary>
	void Update()
	{
		if( isEvent )
		{
			if( Extern.GetRemainderTimeFromSecond( curInGameItemShop.EndDate ) <= 0 )
			{
				isEvent = false;
				labelRemainTime.text = string.Empty;
				SetItemPrice();
			}
			else
			{
				SetRemainTime();
			}
		}
	}


	public void Init( InGameItemShop InGameItemShopInfo )
	{
		isOpenShowing = true;
		isSending = false;

		PopupUIManager.Instance.AddPopup( gameObject );

		curInGameItemShop = InGameItemShopInfo;

		isEvent = false;
		// The sale price applies only when the item is marked as on sale and its end date is still
		// ahead; a Sale item with an expired date shows the regular price.
		if( curInGameItemShop.IsSale == SaleState.Sale && Extern.GetRemainderTimeFromSecond( curInGameItemShop.EndDate ) > 0 )
		{
			isEvent = true;
		}

		// isEvent has to be decided before this call, because SetItemPrice reads it while the
		// popup is built.
		CreatePopup();

		UIWidget[] aWidget = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach( UIWidget wiget in aWidget )
		{
			if( wiget.name.Equals( "Bg" ) )
			{
				widgetBg = wiget;
				// The background widget grows open, and the animation calls EndOpen by name on
				// this object when it finishes.
				PopupUIManager.Instance.StartOpenShow_GrowEdge( widgetBg.gameObject, gameObject, "EndOpen" );
				break;
			}
		}
	}

	void EndOpen()
	{
		isOpenShowing = false;

		UIPanel ptr = objPrefab.GetComponent<UIPanel>();
		// Raises the money display five depth steps above the popup panel so it draws on top;
		// ClickClose undoes this with ResetDepth.
		UserMoneyUI.Instance.ChangeDepth( ptr.depth + 5 );
	}


	void CreatePopup()
	{
		// Children are found by exact name, so renaming one in the prefab leaves it unset.
		objPrefab = Instantiate( Resources.Load( "Over100/UI/SpecialStorePopup" ) ) as GameObject;

		GameObject objUIRoot = GameObject.Find( "UI Root" );
		objPrefab.transform.parent = objUIRoot.transform;
		objPrefab.transform.localScale = new Vector3( 1f, 1f, 1f );

		UILabel[] aUILabel = objPrefab.GetComponentsInChildren<UILabel>();
		foreach( UILabel uiLabel in aUILabel )
		{
			if( uiLabel.name.Equals( "SaleTitle" ) )
			{
				uiLabel.trueTypeFont = Config.GetPtr().FONT;
				uiLabel.text = curInGameItemShop.Name;
			}
			else if( uiLabel.name.Equals( "RemainTime" ) )
			{
				uiLabel.trueTypeFont = Config.GetPtr().FONT;
				labelRemainTime = uiLabel;
			}
			else if( uiLabel.name.Equals( "Explain1" ) )
			{
				uiLabel.trueTypeFont = Config.GetPtr().FONT;
				uiLabel.text = curInGameItemShop.Description1;
			}
			else if( uiLabel.name.Equals( "Explain2" ) )
			{
				uiLabel.trueTypeFont = Config.GetPtr().FONT;
				uiLabel.text = curInGameItemShop.Description2;
			}
		}

		UISprite[] aSprite = objPrefab.GetComponentsInChildren<UISprite>();
		foreach( UISprite uiSprite in aSprite )
		{
			if( uiSprite.name.Equals( "SaleIcon" ) )
			{
				// Pads the icon number to four digits, e.g. Icon 7 gives the sprite name
				// IT_0007_on.
				uiSprite.spriteName = string.Format( "IT_{0:D4}_on", curInGameItemShop.Icon );
			}
		}

		UIButton[] aButton = objPrefab.GetComponentsInChildren<UIButton>();
		foreach( UIButton uiButten in aButton )
		{
			if( uiButten.name.Equals( "CloseBtn" ) )
			{
				uiButten.onClick.Add( new EventDelegate( this, "ClickClose" ) );
			}
			else if( uiButten.name.Equals( "BuyBtn" ) )
			{
				// The buy button, its EventMark sprite and its BuyPrice label are kept because
				// SetItemPrice changes all three.
				btnBuy = uiButten;
				uiButten.onClick.Add( new EventDelegate( this, "ClickBuy" ) );

				UISprite[] aBuySprite = uiButten.gameObject.GetComponentsInChildren<UISprite>();
				foreach( UISprite sprite in aBuySprite )
				{
					if( sprite.name.Equals( "EventMark" ) )
					{
						sprEventMark = sprite;
					}
				}

				UILabel[] aBuyLabel = uiButten.GetComponentsInChildren<UILabel>();
				foreach( UILabel uiLabel in aBuyLabel )
				{
					if( uiLabel.name.Equals( "BuyPrice" ) )
					{
						labelBuyPrice = uiLabel;
					}
				}
			}

			SetRemainTime();
			SetItemPrice();
		}
	}


	/// <summary>
	/// Shows the remaining sale time; if the end date has already passed it ends the sale state and
	/// switches to the regular price instead.
	/// </summary>
	void SetRemainTime()
	{
		if( Extern.GetRemainderTimeFromSecond( curInGameItemShop.EndDate ) <= 0 )
		{
			isEvent = false;
			labelRemainTime.text = string.Empty;
			SetItemPrice();
		}
		else
		{
			labelRemainTime.text = Extern.GetRemainderTimeFromString( curInGameItemShop.EndDate, true );
		}
	}

	/// <summary>
	/// Sale uses sprite btn05 and SpcialPrice with the event mark shown; otherwise btn01 and Price
	/// with the mark hidden.
	/// </summary>
	void SetItemPrice()
	{
		if( isEvent )
		{
			btnBuy.normalSprite = "btn05";
			labelBuyPrice.text = curInGameItemShop.SpcialPrice.ToString();
			sprEventMark.gameObject.SetActive( true );
		}
		else
		{
			btnBuy.normalSprite = "btn01";
			labelBuyPrice.text = curInGameItemShop.Price.ToString();
			sprEventMark.gameObject.SetActive( false );
		}
	}


	/// <summary>
	/// The cost follows the same isEvent choice as the shown price; this gem check only spares a
	/// request, as the server reply can still report too few gems.
	/// </summary>
	void ClickBuy()
	{
		if( isOpenShowing )
		{
			return;
		}

		int nCost;
		if( isEvent )
		{
			nCost = curInGameItemShop.SpcialPrice;
		}
		else
		{
			nCost = curInGameItemShop.Price;
		}

		if( ModelManager.GetInstance().GetUserData().Gem < nCost )
		{
			GameExtern.OkBox( Extern.GetMsg( "NOT_ENOUGH_GEM" ), null );
			return;
		}


		SendBuyPacket();
	}


	/// <summary>
	/// isSending stays true until RecvBuyItemPacket runs, so repeated taps send only one request.
	/// </summary>
	void SendBuyPacket()
	{
		if( isSending )
		{
			return;
		}
		isSending = true;

		Sound.Play( SND.SELECT_BT_SND, false );

		var ModelFunction = ModelManager.GetInstance();


		// The request carries the session key, product id and the item's version string, and its
		// reply goes to RecvBuyItemPacket through DoneFun.
		var req = new GameObject( "Request" ).AddComponent<Request>();
		req.JsonInsertString( ModelFunction.GetSessionKey(), "session_key" );
		req.JsonInsertString( curInGameItemShop.ProductId.ToString(), "item" );

		req.JsonInsertString( curInGameItemShop.Version, "version" );


		req.DoneFun = RecvBuyItemPacket;
		req.m_nCmd = Cmds.SHOP_ITEM;
		VirtualServer.GetPtr().PushPacket( req );
	}


	/// <summary>
	/// Clears isSending first so any outcome allows another try. Success refreshes the menu item
	/// buttons and gem count, closes the popup and logs the product id with whether the sale price
	/// applied; on errors the popup stays open.
	/// </summary>
	void RecvBuyItemPacket( JSONNode response, Errors error )
	{
		isSending = false;

		switch( error )
		{
			case Errors.NO_ERROR: //아이템을 구매했다
				StageMenuUI.Instance.UpdateItemBtn();
				UserMoneyUI.Instance.UpdateUserMoney();

				ClickClose();

				Dictionary<string, object> dic = new Dictionary<string, object>();
				dic.Clear();
				dic.Add( "Item ID", curInGameItemShop.ProductId );
				dic.Add( "Sale", isEvent );
				FacebookSDKManager.Instance.LogEvent( "Special Store Buy", dic );
				break;
			case Errors.NOT_ENOUGHT_GEM: //젬이 부족하다 
				Sound.Play( SND.LACK_SND, false );
				GameExtern.OkBox( Extern.GetMsg( "NOT_ENOUGH_GEM" ), null );
				break;
			default:
				GameExtern.OkBox( error.ToString(), null );
				break;
		}
	}


	/// <summary>
	/// Removes the popup from the manager's list, then runs the closing animation, which calls
	/// Release by name when done.
	/// </summary>
	void ClickClose()
	{
		if( isOpenShowing )
		{
			return;
		}

		UserMoneyUI.Instance.ResetDepth();

		Sound.Play( SND.SELECT_BT_SND, false );

		PopupUIManager.Instance.RemoveObject( gameObject );
		PopupUIManager.Instance.StartCloseShow_GrowEdge( widgetBg.gameObject, gameObject, "Release" );
	}

	/// <summary>
	/// After this, the next Instance access finds no popup and creates a new one.
	/// </summary>
	void Release()
	{
		Destroy( objPrefab );
		Destroy( gameObject );
	}
}
