/*
 * Loads the result messages for one area and result state from a BSON record, copying the strings
 * of its "ment" array into a list. Each read of Ment returns one of them at random, so ToString
 * can show a different line on each call.
 */
using UnityEngine;
using Kernys.Bson;

public class GameResultMent
{
    private int m_Id;
    private AreaItems m_Area;
    private int m_Result;
    private System.Collections.Generic.List<string> m_Ment;

    public GameResultMent(BSONObject node)
    {
        m_Id = node["No"].int32Value;

        // The area string must be an AreaItems member name, or Enum.Parse throws.
        m_Area = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["area"].stringValue);
        m_Result = node["state"].int32Value;
        m_Ment = new System.Collections.Generic.List<string>();
        
        BSONArray ment = node["ment"] as BSONArray;
        for (int i = 0; i < ment.Count; i++)
        {
            m_Ment.Add(ment[i].stringValue);
        }
    }

    public int ID { get { return m_Id; } }
    public AreaItems Area { get { return m_Area; } }
    public int Result { get { return m_Result; } }
    public string Ment
    {
        get
        {
            if (m_Ment.Count == 0)
            {
                return string.Empty;
            }

            // Random.Range with int arguments excludes the upper bound, so r runs from 0 to Count
            // - 1; the empty check above keeps it from indexing an empty list.
            int r = Random.Range(0, m_Ment.Count);
            return m_Ment[r];

        }
    }

    
    public override string ToString() 
    {
    	SimpleJSON.JSONClass json = new SimpleJSON.JSONClass(); 

        json.Add("ID", ID.ToString());
        json.Add("Area", Area.ToString());
        json.Add("Result", Result.ToString());
        json.Add("Ment", Ment.ToString());

        return json.ToString(); 
    }
}
