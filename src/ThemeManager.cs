/*
 * Builds the shop for the current area on this GameObject at start and exposes it through a single
 * instance. A_0001 to A_0004 select the coffee, pasta, grill or sushi shop; the chosen shop is
 * added, initialized and recorded in m_ObjShop, while any other area creates no shop.
 * CheckImageShot forwards only to the grill shop.
 */
using UnityEngine;

public class ThemeManager : MonoBehaviour {
    private static ThemeManager m_Ptr = null;
	
	public GameObject m_ObjShop = null;
	public CoffeeShop m_CoffeeShop = null;
    public PastaShop m_PastaShop = null;
	public GrillShop m_GrillShop = null;
    public SushiShop m_SushiShop = null;

    /// <summary>
    /// Returns the cached instance, else one in the scene, else a new GameObject with a fresh
    /// component, which then builds its shop in Start.
    /// </summary>
    public static ThemeManager GetPtr()
    {
        if (m_Ptr == null)
        {
            m_Ptr = FindObjectOfType(typeof(ThemeManager)) as ThemeManager;
            if (m_Ptr == null)
            {
                GameObject obj = new GameObject("ThemeManager");
                m_Ptr = obj.AddComponent(typeof(ThemeManager)) as ThemeManager;
            }
        }
        return m_Ptr;
    }

    // Use this for initialization
    void Start()
    {
        switch (GameExtern.GetPtr().AreaItem)
        {
            case AreaItems.A_0001:
                m_CoffeeShop = gameObject.AddComponent(typeof(CoffeeShop)) as CoffeeShop;
                m_CoffeeShop.InitCoffeeShop();
                m_ObjShop = m_CoffeeShop.gameObject;
                break;
            case AreaItems.A_0002:
                m_PastaShop = gameObject.AddComponent(typeof(PastaShop)) as PastaShop;
                m_PastaShop.InitPastaShop();
                m_ObjShop = m_PastaShop.gameObject;
                break;
            case AreaItems.A_0003:
                m_GrillShop = gameObject.AddComponent(typeof(GrillShop)) as GrillShop;
                m_GrillShop.InitGrillShop();
                m_ObjShop = m_GrillShop.gameObject;
                break;
            case AreaItems.A_0004:
                m_SushiShop = gameObject.AddComponent(typeof(SushiShop)) as SushiShop;
                m_SushiShop.InitSushiShop();
                m_ObjShop = m_SushiShop.gameObject;
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    // image shot 확인
    public void CheckImageShot()
    {
        // Does nothing unless the current area created a grill shop.
        if (m_GrillShop)
        {
            m_GrillShop.ShowImageShot();
        }
    }
}
