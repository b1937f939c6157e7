/*
 * Configures a scene item from a StuffInfo record, either as a Spine object or as a tk2d sprite
 * with on and off frame names. The sprite initializers build or take the two names and show the
 * off frame, falling back to the on frame if setting the off frame throws. They also name the
 * object after the item ID. The variant without a position argument places the object at a fixed
 * world spot from GetSaucePos; the others set a local position supplied by the caller.
 */
using UnityEngine;

public class Stuff : MonoBehaviour
{
    tk2dSprite m_Spr = null;

    public StuffInfo m_StuffInfo = null;

    public string m_On;
    public string m_Off;
    public STUFF_TYPE m_Type;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void InitStuffWithSpine(StuffInfo info, string name)
    {
        m_StuffInfo = info;
        // The Spine variant only records the info and type; it neither builds frame names nor
        // moves the object.
        m_Type = STUFF_TYPE.SPINE;

        this.name = name;
    }

    public void InitStuff(StuffInfo info)
    {
        m_StuffInfo = info;
        m_Type = STUFF_TYPE.TK2DSPRITE;
        // Frame names join the ID's text and the image with a suffix, so for ID text X and image Y
        // the off frame is "XY_off".
        m_On = m_StuffInfo.ID + m_StuffInfo.Image + "_" + "on";
        m_Off = m_StuffInfo.ID + m_StuffInfo.Image + "_" + "off";

        m_Spr = this.gameObject.GetComponent<tk2dSprite>();
        try
        {
            m_Spr.SetSprite(m_Off);
        }
        catch
        {
            m_Spr.SetSprite(m_On);
        }

        this.name = m_StuffInfo.ID.ToString();
        // Sets position rather than localPosition, so the spot is in world space.
        this.gameObject.transform.position = GetSaucePos();
    }

    public void InitStuff(StuffInfo info, Vector3 pos, string on, string off)
    {
        m_StuffInfo = info;
        m_Type = STUFF_TYPE.TK2DSPRITE;
        m_On = m_StuffInfo.ID + m_StuffInfo.Image + "_" + on;
        m_Off = m_StuffInfo.ID + m_StuffInfo.Image + "_" + off;

        m_Spr = this.gameObject.GetComponent<tk2dSprite>();
        try
        {
            m_Spr.SetSprite(m_Off);
        }
        catch
        {
            m_Spr.SetSprite(m_On);
        }

        this.name = m_StuffInfo.ID.ToString();
        this.gameObject.transform.localPosition = pos;

    }

    public void InitStuffWithImageName(StuffInfo info, Vector3 pos, string on, string off)
    {
        m_StuffInfo = info;
        m_Type = STUFF_TYPE.TK2DSPRITE;
        // Unlike the other overloads, the names are used as given, without the ID and image
        // prefix.
        m_On = on;
        m_Off = off;

        m_Spr = this.gameObject.GetComponent<tk2dSprite>();
        try
        {
            m_Spr.SetSprite(m_Off);
        }
        catch
        {
            m_Spr.SetSprite(m_On);
        }

        this.name = m_StuffInfo.ID.ToString();
        this.gameObject.transform.localPosition = pos;

    }

    public void SetStuffInfo(StuffInfo info)
    {
        if (info == null)
            return;

        m_StuffInfo = info;
        this.name = m_StuffInfo.ID.ToString();
    }

    public Vector3 GetSaucePos()
    {
        Vector3 pos = Vector3.zero;
        // IDs without a case keep Vector3.zero.
        switch (m_StuffInfo.ID)
        {
            case StuffItems.S_1003:
                pos = new Vector3(212f, -238f, -160f);
                break;
            case StuffItems.S_1004:
                pos = new Vector3(-196f, -260f, -160f);
                break;
            case StuffItems.S_1007:
                pos = new Vector3(188f, -115f, -150f);
                break;
            case StuffItems.S_1008:
                pos = new Vector3(-176f, -114f, -150f);
                break;
            case StuffItems.S_2009:
                pos = new Vector3(-507f, -72f, -150f);
                break;
            case StuffItems.S_2010:
                pos = new Vector3(-657f, -88f, -150f);
                break;
            case StuffItems.S_3006:
                pos = new Vector3(451f, -202f, -160f);
                break;
            case StuffItems.S_3007:
                pos = new Vector3(397f, -72f, -150f);
                break;
            default: break;
        }

        return pos;
    }
}
