/*
 * Stores one tile's fixed world position and a changeable empty flag, both set when the tile is
 * constructed.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WorldTile {

    private Vector3 m_Pos   = Vector3.zero;
    private bool    m_Empty = false;

    public WorldTile(Vector3 pos, bool empty)
    {
        m_Pos = pos;
        m_Empty = empty;
    }

    public Vector3 GetPos()
    {
        return m_Pos;
    }

    public void SetEmpty(bool flag)
    {
        m_Empty = flag;
    }

    public bool GetEmpty()
    {
        return m_Empty;
    }
}
