using UnityEngine;
using SimpleJSON;

public class AreaAutoSales{
	int m_Grade;

	/// <summary>
	/// The m_ require star.
	/// </summary>
	int m_RequireStar;

	/// <summary>
	/// The m_earn coin.
	/// </summary>
	int m_EarnCoin;
	
	/// <summary>
	/// Arguments go grade, star, coin; all are ints, so a wrong order is not caught.
	/// </summary>
	public AreaAutoSales (int grade, int star, int coin)
	{
		m_Grade = grade;
		m_RequireStar 		= star;
		m_EarnCoin 		= coin;
	} 

	public int Grade{
		get{
			return m_Grade;
		}
	}

	public int RequireStar{
		get{
			return m_RequireStar;
		}
	}

	public int EarnCoin{
		get{
			return m_EarnCoin;
		}
	}
}
