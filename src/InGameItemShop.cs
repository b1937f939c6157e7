/*
 * Holds one in-game item sale offer, parsed from a BSON node plus localized text keyed by
 * product_id, and tracks its sale state and time window. The expire field becomes a whole-day
 * TimeSpan that sets the window length. The window is opened in one of two ways.
 * SetSaleState(start, state) parses a given start date. OnSale starts the window at the current
 * UTC time once the player's stage reaches the offer's stage. SetSaleState(state) changes only the
 * state and leaves both dates as they were.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class InGameItemShop
{
	private AreaItems	m_Area;
	private int			m_Stage;
	private	InGameItems	m_ProductId;
	private	string	    m_Version;
	private	string		m_Name;
	private	string		m_description1;
	private	string		m_description2;
	private TimeSpan	m_Exprie;
	private	int			m_Price;
	private	int			m_SpcialPrice;
	private	float		m_Rate;
	private	int			m_Badge;
	private	int			m_Icon;
	private	SaleState   m_IsSale;
	private	DateTime    m_StartDate;
	private	DateTime    m_EndDate;

	public InGameItemShop(Kernys.Bson.BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ProductId			= (InGameItems)Enum.Parse (typeof(InGameItems), node["product_id"].stringValue);
		m_Version			= node["version"].stringValue;

		// There is no ContainsKey check here, so a product_id missing from the text table throws
		// KeyNotFoundException.
		m_Name				= text[node["product_id"].stringValue]["name"];
		m_description1		= text[node["product_id"].stringValue]["description1"];
		m_description2		= text[node["product_id"].stringValue]["description2"];
		
		// Both prices arrive as strings, and int.Parse throws FormatException on non-numeric text.
		m_Price				= int.Parse(node["price"].stringValue);
		m_SpcialPrice		= int.Parse(node["spcial_price"].stringValue);
		// Gives the special price as a percentage of the price: 300 over 500 gives 60. Because the
		// division is done in float, a price of 0 yields Infinity, or NaN if both are 0, rather
		// than an exception.
		m_Rate				= ((float)m_SpcialPrice/m_Price) * 100;
		
		m_Badge				= node["badge"].int32Value;
		m_Icon				= node["icon"].int32Value;
		
		m_Area				= (AreaItems)Enum.Parse (typeof(AreaItems), node["area_id"].stringValue);
		m_Stage				= node["stage"].int32Value;
		// Expire is a day count: 3 becomes a three-day TimeSpan.
		m_Exprie			= new TimeSpan(node["expire"].int32Value, 0, 0, 0);
	}
	
	public void SetSaleState(string start, int state)
	{
		// Casting an int to an enum does not validate it, so any number is accepted as a state.
		m_IsSale		= (SaleState)state;
		// DateTime.Parse follows the current culture's format rules. The end is the start plus the
		// expiry span: a start of noon with expire 7 ends at noon seven days later.
		m_StartDate		= DateTime.Parse(start);
		m_EndDate		= m_StartDate + m_Exprie;
	}

	public void SetSaleState(int state)
	{
		// The start and end dates keep their earlier values, which is default(DateTime) if they
		// were never set.
		m_IsSale		= (SaleState)state;
	}

	/// <summary>
	/// Starts the sale once, only from the NotReady state and only when the given stage has reached the
	/// offer's stage. Returns true only on the call that starts it.
	/// </summary>
	public bool OnSale(int stage)
	{
		// Once the state has left NotReady by any route, this method does nothing, so a sale
		// starts at most once.
		if (m_IsSale != SaleState.NotReady)
			return false;

		// With an offer stage of 5, stage 5 or higher starts the sale. Stage 4 returns false and
		// leaves the state at NotReady, so a later call can try again.
		if (m_Stage <= stage) {
			m_IsSale		= SaleState.Sale;
			m_StartDate		= DateTime.UtcNow;
			m_EndDate		= m_StartDate + m_Exprie;
			return true;
		}
		return false;
	}

	public AreaItems	Area				{ get { return m_Area;				} }
	public int 			Stage				{ get { return m_Stage;				} }
	public InGameItems	ProductId			{ get { return m_ProductId;			} }
	public string		Version				{ get { return m_Version;			} }
	public string		Name				{ get { return m_Name;				} }
	public string		Description1		{ get { return m_description1;		} }
	public string		Description2		{ get { return m_description2;		} }
	public TimeSpan 	Exprie				{ get { return m_Exprie;			} }
	public int			Price				{ get { return m_Price;				} }
	public int			SpcialPrice			{ get { return m_SpcialPrice;		} }
	public float		Rate				{ get { return m_Rate;				} }
	public int			Badge				{ get { return m_Badge;				} }
	public int			Icon				{ get { return m_Icon;				} }
	public SaleState	IsSale				{ get { return m_IsSale;			} }
	public DateTime     StartDate       	{ get { return m_StartDate;			} }
	public DateTime     EndDate         	{ get { return m_EndDate;			} }
	
	public override string ToString ()
	{
		JSONClass json = new JSONClass();
		json.Add("ProductId", ProductId.ToString());
		json.Add("Version", Version.ToString());
		json.Add("Name", Name.ToString());
		json.Add("Price", Price.ToString());
		json.Add("SpcialPrice", SpcialPrice.ToString());
		json.Add("Area", Area.ToString());
		json.Add("Stage", Stage.ToString());
		json.Add("IsSale", IsSale.ToString());
		// Both dates are formatted with DateTime.ToString, so the text depends on the current
		// culture.
		json.Add("StartDate", StartDate.ToString());
		json.Add("EndDate", EndDate.ToString());
		
		return json.ToString();
	}
}
