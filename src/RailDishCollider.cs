/*
 * Reports trigger contacts with objects whose names contain "B_" to the GameManager, except while
 * this object itself is dragged. Any exit clears the contact, and stay re-reports it until it is
 * registered.
 */
using UnityEngine;

public class RailDishCollider : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.GetPtr().m_SelectObj == gameObject) return;

        if(col.gameObject.name.Contains("B_"))
        {
            GameManager.GetPtr().TriggerEnter(col.gameObject, this.gameObject);
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.GetPtr().TriggerExit(this.gameObject);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.GetPtr().m_CollisionObj == gameObject) return;

        OnTriggerEnter2D(col);
    }

    void Selected()
    {
    }

    void UnSelected()
    {
    }
}
