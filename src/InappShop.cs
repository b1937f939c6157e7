/*
 * Holds one real-money store product read from a BSON node. It stores the product's list position
 * (seq, supplied by the caller), its localized name and description looked up by product_id, the
 * currency and amounts it grants, its prices and a product identifier for each store. Prices are
 * floats parsed from strings. ToString writes only the sequence, identity, name and price fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class InappShop
{
	private	int			m_Seq;
	private	string		m_ProductId;
	private	string		m_Version;
	
	private	string		m_Name;
	private	string		m_Description;
	/// <summary>
	/// Stays None when the node's item value is neither 0 nor 1.
	/// </summary>
	private MoneyTypes	m_Money				= MoneyTypes.None;
	private	int			m_BasicCount;
	private	int			m_BonusCount;
	private	float		m_BonusRate;
	
	private float		m_Price;
	private float		m_SpcialPrice;
	
	private string		m_PlayStore;
	private string		m_AppStore;
	private string		m_FacebookStore;

	private int			m_Badge;
	private int			m_Icon;
	
	public InappShop(Kernys.Bson.BSONObject node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		m_Seq				= seq;
		m_ProductId			= node["product_id"].stringValue;
		m_Version			= node["version"].stringValue;
		
		// There is no ContainsKey check, so a missing product_id throws. The description comes
		// from the description1 key.
		m_Name				= text[m_ProductId]["name"];
		m_Description		= text[m_ProductId]["description1"];
		
		if (node["item"].int32Value == 0)
			m_Money = MoneyTypes.Gem;
		if (node["item"].int32Value == 1)
			m_Money = MoneyTypes.Coin;

		m_BasicCount		= node["basic_count"].int32Value;
		m_BonusCount		= node["bonus_count"].int32Value;
		// Bonus as a percentage of the basic count: a basic count of 100 with a bonus of 20 gives
		// 20. A basic count of 0 gives Infinity or NaN, not an exception.
		m_BonusRate			= ((float)m_BonusCount/m_BasicCount) * 100;
		
		// float.Parse follows the current culture, so the expected decimal separator depends on
		// the device's locale.
		m_Price				= float.Parse(node["price"].stringValue);
		m_SpcialPrice		= float.Parse(node["spcial_price"].stringValue);
		
		// One identifier is kept for each store, as raw strings, with no check for empty values.
		m_PlayStore			= node["playstore"].stringValue;
		m_AppStore			= node["appstore"].stringValue;
		m_FacebookStore		= node["facebookstore"].stringValue;

		m_Badge				= node["badge"].int32Value;
		m_Icon				= node["icon"].int32Value;
	}

	public int 			Seq				{ get { return m_Seq;				} }
	public string 		ProductId		{ get { return m_ProductId;			} }
	public string		Version			{ get { return m_Version;			} }
	public string		Name			{ get { return m_Name;				} }
	public string		Description		{ get { return m_Description;		} }
	public MoneyTypes	Money			{ get { return m_Money				; } }
	public int			BasicCount		{ get { return m_BasicCount;		} }
	public int			BonusCount		{ get { return m_BonusCount;		} }
	public float		BonusRate		{ get { return m_BonusRate;			} }
	public float		Price			{ get { return m_Price;				} }
	public float		SpcialPrice		{ get { return m_SpcialPrice;		} }
	public string		PlayStore		{ get { return m_PlayStore;			; } }
	public string		AppStore		{ get { return m_AppStore;			; } }
	public string		FacebookStore	{ get { return m_FacebookStore;		; } }
	public int			Badge			{ get { return m_Badge;				} }
	public int			Icon			{ get { return m_Icon;				} }
	
	public override string ToString ()
	{
		JSONClass json = new JSONClass();
		json.Add("Seq", Seq.ToString());
		json.Add("ProductId", ProductId.ToString());
		json.Add("Version", Version.ToString());
		json.Add("Name", Name.ToString());
		json.Add("Price", Price.ToString());
		json.Add("SpcialPrice", SpcialPrice.ToString());
		
		return json.ToString();
	}
}
