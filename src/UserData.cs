/*
 * Keeps the player's currencies, user ID, free power-ball time and the next time for each area's
 * restaurant. The constructor restores ID, gem, coin and ticket from local data. Both Update
 * overloads change the values, then UpdateHash writes ID, gem, coin and ticket back in the same
 * array order the constructor reads. The property setters do not save, and the power-ball and
 * restaurant times are never written to local data.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class UserData {

    int m_Coin;

    int m_Gem;

    int m_Ticket;

    DateTime m_PowerBallSpinTime;

    string m_UserID;

    Dictionary<AreaItems, DateTime> m_RestaurantTime = new Dictionary<AreaItems, DateTime>();

    public UserData(){
        // m_LocalData is set by its field initializer, which runs before this constructor body.
        JSONNode node = m_LocalData.Load (HashItems.USER);

        m_UserID = node [0].Value;
        m_Gem = node [1].AsInt;
        m_Coin = node [2].AsInt;
        m_Ticket = node [3].AsInt;

        foreach (AreaItems area_id in Enum.GetValues(typeof(AreaItems))) {
            // Every area starts with a default DateTime, so GetNextRestaurantTime does not throw
            // for any defined area.
            m_RestaurantTime [area_id] = new DateTime ();
        }
    }

    /// <summary>
    ///  コイン
    /// </summary>
    /// <value>The coin.</value>
    public int Coin{
        get{
            return m_Coin;
        }

        set{
            m_Coin = value;
        }
    }

    /// <summary>
    ///  GEM
    /// </summary>
    /// <value>The gem.</value>
    public int Gem{
        get{
            return m_Gem;
        }

        set{
            m_Gem = value;
        }
    }

	/// <summary>
    ///  チケット
    /// </summary>
	/// <value>The ticket.</value>
	public int Ticket{
		get{
			return m_Ticket;
		}

		set{
			m_Ticket = value;
		}
	}

    /// <summary>
    /// パワーボール無料ガチャ時刻
    /// </summary>
    /// <value>The power ball spin time.</value>
    public DateTime PowerBallSpinTime{
        get{
            return m_PowerBallSpinTime;
        }
    }


    public string UserID{
        get {
            return m_UserID;
        }
    }

    /// <summary>
    /// ユーザーデータ更新
    ///  引数のユーザデータで上書き
    /// </summary>
    /// <param name="json">Json.</param>
    public void Update(JSONNode json){

	    // A field is applied only when its node is a plain value (type name JSONData); otherwise
	    // the current value stays.
	    if( json["coin"].GetType().Name == "JSONData"){
			m_Coin = json ["coin"].AsInt;
		}

	    if( json["gem"].GetType().Name == "JSONData"){
			m_Gem = json ["gem"].AsInt;
		}

	    if( json["ticket"].GetType().Name == "JSONData"){
			m_Ticket = json ["ticket"].AsInt;
		}

		if(json["free_power_ball_time"].GetType().Name == "JSONData"){
			m_PowerBallSpinTime = DateTime.Parse (json ["free_power_ball_time"].Value);
		}

		if (json ["user_id"].GetType ().Name == "JSONData") {
            // Hyphens in the ID become zeros, so ab-cd becomes ab0cd.
            m_UserID = json ["user_id"].Value.Replace ('-', '0');
		}

		// restauanrt情報
		if (json ["restaurant_time"].GetType ().Name == "JSONArray") {
			for (int i = 0; i < json ["restaurant_time"].Count; i++) {
				AreaItems id;
				try {
					id = (AreaItems)Enum.Parse (typeof(AreaItems), json ["restaurant_time"] [i] ["area_id"].Value);
				} catch (ArgumentException) {
					continue;
				}
				// DateTime.Parse throws on an unreadable next_time, which ends Update before
				// UpdateHash runs.
				DateTime time = DateTime.Parse (json ["restaurant_time"] [i] ["next_time"].Value);
                // Area names unknown to the enum are skipped above; the
                // check only skips enum values missing from the dictionary.
                if (m_RestaurantTime.ContainsKey (id)) {
					m_RestaurantTime [id] = time;
				}
			}
        }

        UpdateHash ();
    }

    public void Update(int gem, int coin){
		// Values are deltas, so negative amounts spend.
		m_Coin += coin;
		m_Gem += gem;
        
        UpdateHash ();
    }

    public DateTime GetNextRestaurantTime(AreaItems area_id){
        return m_RestaurantTime[area_id];
    }

    public override string ToString()
	{
		var js = new JSONClass();
		// Only gem and coin are included.
		js["gem"] = Gem.ToString();
		js["coin"] = Coin.ToString();

		return js.ToString();
	}

    LocalData m_LocalData = LocalData.GetInstance();

    void UpdateHash(){
        
        JSONArray arr = new JSONArray ();
        
        arr.Add(m_UserID.ToString());
        arr.Add(Gem.ToString());
        arr.Add(Coin.ToString());
		arr.Add(Ticket.ToString());
        
        // Every space is removed from the serialized array before it is saved.
        string str = arr.ToString().Replace(" ", string.Empty);
        
        m_LocalData.Save(HashItems.USER, str);
    }
    
    public string GetHash(){
       return m_LocalData.GetHash(HashItems.USER);
    }
}
