/// <summary>
/// Holds what an upgrade cell shows for one item and one upgrade attribute: levels, image names,
/// open stage, next-level coin and gem values and the current and next attribute values. The
/// constructor and SetLevel both set the level and then call Update, which derives every computed
/// field from the JSON tables.
/// </summary>
public class UPGRADE_CELL_INFOMATION
{
    public UPGRADE_ITEM_ATTR m_ItemAttribute = null;
    
    public UPGRADE_CELL_INFOMATION(string id, string name, int lv, int max, UpgradeAttribute attr)
	{
        ID = id;
        Lv = lv;
        MaxLv = max;
        Name = name;
        ItemType = GameExtern.GetItemType(id);
        UpgradeAttr = attr;
        // KEY joins the id and the attribute's enum name with "_".
        KEY = id + "_" + UpgradeAttr;
        Update();
	}

    public string KEY
    {
        get;
        set;
    }

    public string ID
    {
        get;
        set;
    }
    
    public int Lv
    {
        get;
        set;
    }
    
    public int MaxLv
    {
        get;
        set;
    }
    
    public string ImageLv
    {
        get;
        set;
    }
    
    public string ImageIcon
    {
        get;
        set;
    }
    
    public string Name
    {
        get;
        set;
    }
    
    public int Gem
    {
        get;
        set;
    }
    
    public int Coin
    {
        get;
        set;
    }
    
    public int OpenStage
    {
        get;
        set;
    }
    
    public ItemTypes ItemType
    {
        get;
        set;
    }
        
    public UpgradeAttribute UpgradeAttr
    {
        get;
        set;
    }
    
    public void SetLevel(int lv)
    {
        Lv = lv;
        Update();
    }

    private void Update()
    {
        string tempAttr = string.Empty;
        // Maps the attribute to a short tag for the icon name; the icon level is clamped to at
        // least 1, so Lv 0 with PlayTime gives "{ID}_GT_1", and ImageLv puts max before current,
        // so MaxLv 5 at Lv 3 gives "5_3".
        switch (UpgradeAttr)
        {
            case UpgradeAttribute.OperationTime:
                tempAttr = "T";
                break;
            case UpgradeAttribute.Price:
                tempAttr = "P";
                break;
            case UpgradeAttribute.Slot:
                tempAttr = "S";
                break;
            case UpgradeAttribute.PlayTime:
                tempAttr = "GT";
                break;
            case UpgradeAttribute.WaitTime:
                tempAttr = "WT";
                break;
            case UpgradeAttribute.Bonus:
                tempAttr = "MT";
                break;
        }
        
        int img = Lv;
        
        if( img <= 0 )
            img = 1;
        
        ImageIcon = string.Format ("{0}_{1}_{2}", ID, tempAttr, img);
        ImageLv = MaxLv + "_" + Lv;

        // Interior items are open from stage 1; others take their open stage from the current
        // area's data.
        if (ItemType == ItemTypes.Interior)
        {
            OpenStage = 1;
        }
        else
        {
            OpenStage = Extern.m_JsonParse.GetItemOpenStage( GameExtern.GetPtr().AreaItem, ID );
        }

        // At level 0 the method stops here, so Coin, Gem and m_ItemAttribute keep their earlier
        // values, which after construction are 0, 0 and null.
        if( Lv == 0 )
            return;
        
        int currLevel = Lv;
        // The next level is clamped to MaxLv: at Lv 5 of 5 both rows are level 5, so Now equals
        // Next.
        int nextLevel = ( currLevel + 1 ) > MaxLv ? currLevel : currLevel + 1;
        
        UpgradeStruct UpgradeTableNow = null, UpgradeTableNext = null;

        switch (UpgradeAttr)
        {
            case UpgradeAttribute.Slot:
                UpgradeTableNow = Extern.m_JsonParse.GetUpgradeSlot(ID, currLevel);
                UpgradeTableNext = Extern.m_JsonParse.GetUpgradeSlot(ID, nextLevel);
                break;
            case UpgradeAttribute.OperationTime:
                UpgradeTableNow = Extern.m_JsonParse.GetUpgradeOperationTime(ID, currLevel);
                UpgradeTableNext = Extern.m_JsonParse.GetUpgradeOperationTime(ID, nextLevel);
                break;
            case UpgradeAttribute.Price:
                UpgradeTableNow = Extern.m_JsonParse.GetUpgradePrice(ID, currLevel);
                UpgradeTableNext = Extern.m_JsonParse.GetUpgradePrice(ID, nextLevel);
                break;
            case UpgradeAttribute.PlayTime:
                UpgradeTableNow = Extern.m_JsonParse.GetUpgradePlaytime(ID, currLevel);
                UpgradeTableNext = Extern.m_JsonParse.GetUpgradePlaytime(ID, nextLevel);
                break;
            case UpgradeAttribute.WaitTime:
                UpgradeTableNow = Extern.m_JsonParse.GetUpgradeWaittime(ID, currLevel);
                UpgradeTableNext = Extern.m_JsonParse.GetUpgradeWaittime(ID, nextLevel);
                break;
            case UpgradeAttribute.Bonus:
                UpgradeTableNow = Extern.m_JsonParse.GetUpgradeBonus(ID, currLevel);
                UpgradeTableNext = Extern.m_JsonParse.GetUpgradeBonus(ID, nextLevel);
                break;
        }
        
		// Coin and Gem come from the next level's row, while the attribute pair takes Value from
		// the current and next rows.
		Coin = UpgradeTableNext.Coin;
        Gem =  UpgradeTableNext.Gem;
        m_ItemAttribute = new UPGRADE_ITEM_ATTR(UpgradeAttr, UpgradeTableNow.Value,  UpgradeTableNext.Value); 
    }
}
