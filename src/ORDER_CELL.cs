/*
 * Pairs a scene object with a stored scale vector.
 */
using UnityEngine;

public class ORDER_CELL
{
    public GameObject m_Obj;
    public Vector3 m_Scale = Vector3.zero;

    public ORDER_CELL(GameObject obj, Vector3 scale)
    {
        m_Obj = obj;
        m_Scale = scale;
    }
}
