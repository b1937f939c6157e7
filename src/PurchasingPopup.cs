/*
 * Holds purchase request data in a plain class and shows a popup that animates a PURCHASING label.
 * Init must run first, because Update does nothing until Init has found the child label. After
 * that, Update rewrites the label every 0.2 seconds with zero to three trailing dots.
 */
using UnityEngine;

public class InAppPurchaseInfo
{
    public string       m_PayLoad = null;
    public string       m_Code = null;
    public MoneyTypes   m_Type;
}


public class PurchasingPopup : MonoBehaviour
{
    private UILabel m_Label         = null;
    private float m_UpdateTime      = 0;
    private int m_UpdateCnt         = 0;
	// Use this for initialization
	void Start ()
    {
	    
	}
    void Update()
    {
        if (m_Label == null)
        {
            return;
        }

        m_UpdateTime += Time.deltaTime;
        if (m_UpdateTime >=0.2f)
        {
            m_Label.text = GetTitleText();
            m_UpdateTime = 0;
        }
    }
    public void Init()
    {
        GameObject uiRoot = GameObject.Find("UI Root");
        base.gameObject.transform.parent = uiRoot.transform;
        base.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        m_Label = base.gameObject.GetComponentInChildren<UILabel>();
    }

    public void Release()
    {
        Destroy(base.gameObject);
    }

    private string GetTitleText()
    {
        string text = "PURCHASING";
        for (int i = 0; i < m_UpdateCnt; ++i)
        {
            text += ".";
        }
        // The dot count is read before it advances, so it cycles 0, 1, 2, 3 and then wraps back to
        // 0.
        ++m_UpdateCnt;
        if (m_UpdateCnt > 3)
        {
            m_UpdateCnt = 0;
        }

        return text;
    }
}
