/*
 * Holds a pool of guest lines and a balloon type. Set appends the strings of a BSON array and
 * replaces the balloon type, and Ment returns a random line, or an empty string when there are
 * none.
 */
using UnityEngine;
using Kernys.Bson;
using System.Collections.Generic;


public class GuestMentStruct
{
    private List<string> m_ment;
    private MentType m_balloon;

    public GuestMentStruct()
    {
        m_ment = new List<string>();
        m_balloon = MentType.None;
    }

    /// <summary>
    /// Calling Set again adds to the lines already held instead of replacing them; the int is cast
    /// to MentType without a check.
    /// </summary>
    public void Set(BSONArray ment, int balloon)
    {
        for (int i = 0; i < ment.Count; i++)
        {
            m_ment.Add(ment[i].stringValue);
        }

        m_balloon = (MentType)balloon;
    }

    public string Ment
    {
        get
        {
            if (m_ment.Count == 0)
            {
                return string.Empty;
            }

            // The int overload excludes the upper bound, so r is always a valid index here.
            int r = UnityEngine.Random.Range(0, m_ment.Count);
            return m_ment[r];
        }
    }
    public MentType Balloon { get { return m_balloon; } }

    public override string ToString() 
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        json.Add("Ment", Ment.ToString());
        json.Add("Balloon", Balloon.ToString());
        return json.ToString(); 
    }
}
