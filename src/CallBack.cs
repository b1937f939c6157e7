using UnityEngine;

/// <summary>
/// Holds a single SelectActionFunc that ActionCallBack forwards its string to.
/// </summary>
public class CallBack : MonoBehaviour
{
    private SelectActionFunc m_Func;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetCallBack(SelectActionFunc func)
    {
        m_Func = func;
    }

    public SelectActionFunc GetCallBack()
    {
        return m_Func;
    }

    /// <summary>
    /// Calls the stored function directly, so SetCallBack must run first.
    /// </summary>
    public void ActionCallBack(string str)
    {
        m_Func(str);
    }
}
