/*
 * Immutable record of what buying an area costs: the stars required plus gem and coin amounts, set
 * once in the constructor.
 */
using UnityEngine;
using SimpleJSON;

public class AreaBuyPrice{
	int m_StarRequire;

	int m_GemRequire;

	int m_CoinRequire;


	
	public AreaBuyPrice (int star, int gem, int coin)
	{
		m_StarRequire 		= star;
		m_GemRequire 		= gem;
		m_CoinRequire 	= coin;
	} 

	public int RequireStar{
		get{
			return m_StarRequire;
		}
	}

	public int RequireGem{
		get{
			return m_GemRequire;
		}
	}

	public int RequireCoin{
		get{
			return m_CoinRequire;
		}
	}

}
