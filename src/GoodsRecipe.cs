/*
 * Coordinates one bowl being filled. It keeps a GoodsMaking for every candidate goods, advances
 * each one with every accepted ingredient, and drops those that refuse it. A candidate that
 * finishes becomes the completed goods and sets the bowl image and effect. After each addition
 * FindBowl narrows a separate list of product images, looking for one whose ingredients match
 * exactly the items added so far. CompleteGoods prices the finished goods as the bowl price plus
 * the price of every ingredient it took.
 */
using UnityEngine;
using System.Collections.Generic;
using Kernys;
using Kernys.Bson;

public class GoodsRecipe
{
    private List<GoodsMaking> m_AllGoods;
    private List<ProductStruct> m_Bowlimages;

    private FX_Effect m_effect;
    private List<StuffItems> m_AddedItem = new List<StuffItems>();
    private BowlInfo m_bowlinfo;

    private string m_BowlImage;
    private GoodsMaking m_ComplateGoods;

    public GoodsRecipe(BowlInfo bowl, List<GoodsStruct> goods, List<ProductStruct> bowlimages)
    {
        m_bowlinfo = bowl;
        // Copied because FindBowl removes entries, and the caller's list must not shrink.
        m_Bowlimages = new List<ProductStruct>(bowlimages);
        m_ComplateGoods = null;
        // The bowl id's name stays as the image until a completed goods or a product match
        // replaces it.
        m_BowlImage = bowl.ID.ToString();
        m_effect = FX_Effect.None;

        m_AllGoods = new List<GoodsMaking>();
        foreach (GoodsStruct g in goods)
        {
            m_AllGoods.Add(new GoodsMaking(g));
        }
    }

    public GoodsStruct CompleteGoods
    {
        get
        {
            if (m_ComplateGoods != null)
            {
                // Recomputed on every read: a bowl price of 100 with ingredients at 20 and 30
                // gives 150. SetPrice writes it into the GoodsStruct object itself, which is
                // shared with the list given to the constructor.
                int price = m_bowlinfo.Price;
                foreach (StuffInfo stuff in m_ComplateGoods.AddedStuff)
                {
                    price += stuff.Price;
                }

                m_ComplateGoods.Goods.SetPrice(price);

                return m_ComplateGoods.Goods;
            }

            return null;
        }
    }

    public GoodsItems CompleteGoodsID
    {
        get 
        {
            if (m_ComplateGoods != null)
            {
                return m_ComplateGoods.Goods.ID;
            }

            return GoodsItems.None; 
        }
    }

    public string BowlImage { get { return m_BowlImage; } }

    public FX_Effect Effect { get { return m_effect; } }

    public bool IsAdd(StuffInfo stuff)
    {
        foreach (GoodsMaking g in m_AllGoods)
        {
            if (g.IsAdding(stuff) == true)
            {
                return true;
            }
        }
        return false;
    }

    public bool AddStuff(StuffInfo stuff)
    {
        if (IsAdd(stuff) == false)
        {
            return false;
        }

        // Collects the candidates that accept this ingredient; the rest are marked failed and,
        // once m_AllGoods is replaced below, no longer considered.
        List<GoodsMaking> tmpGoods = new List<GoodsMaking>();

        // Cleared on every accepted ingredient, so a goods counts as complete only for the
        // addition that finished it. A COMPLATE candidate refuses the next ingredient and is
        // dropped.
        m_ComplateGoods = null;

        foreach(GoodsMaking goods in m_AllGoods)
        {
            if (goods.AddStuff(stuff) == true)
            {
                tmpGoods.Add(goods);
            }
            else
            {
                goods.SetFail();
            }

            // If several candidates finish on the same ingredient, the last one in list order
            // wins. FindBowl runs afterwards and can still replace the image and effect.
            if (goods.IsComplate == true)
            {
                m_ComplateGoods = goods;
                m_BowlImage = m_ComplateGoods.Goods.ID.ToString();
                m_effect = m_ComplateGoods.Goods.Effect;
            }
        }

        // Recorded here only after at least one candidate accepted the ingredient, since FindBowl
        // compares products against this list.
        m_AddedItem.Add(stuff.ID);

        m_AllGoods = tmpGoods;

        FindBowl();

        return true;
    }

    /// <summary>
    /// Bowl images whose ingredient list does not contain everything added are dropped permanently.
    /// The first image whose list matches the added items exactly sets the picture and effect.
    /// </summary>
    private void FindBowl()
    {
        List<ProductStruct> tmp = new List<ProductStruct>();
        foreach(ProductStruct product in m_Bowlimages)
        {
            bool valid = true;
            // Each product gets a fresh copy, and every group entry consumes one matching item.
            // With added [A, B], a product with groups [A] and [B] empties the copy and matches
            // exactly.
            List<StuffItems> added = new List<StuffItems>(m_AddedItem);

            for (int i = 0; i < product.Group1.Count && valid; i++)
            {
                StuffItems item = product.Group1[i];
                if (added.Contains(item) == true)
                {
                    added.Remove(item);
                }
                else
                {
                    valid = false;
                    break;
                }
            }

            for (int i = 0; i < product.Group2.Count && valid; i++)
            {
                StuffItems item = product.Group2[i];
                if (added.Contains(item) == true)
                {
                    added.Remove(item);
                }
                else
                {
                    valid = false;
                    break;
                }
            }

            for (int i = 0; i < product.Group3.Count && valid; i++)
            {
                StuffItems item = product.Group3[i];
                if (added.Contains(item) == true)
                {
                    added.Remove(item);
                }
                else
                {
                    valid = false;
                    break;
                }
            }

            for (int i = 0; i < product.Group4.Count && valid; i++)
            {
                StuffItems item = product.Group4[i];
                if (added.Contains(item) == true)
                {
                    added.Remove(item);
                }
                else
                {
                    valid = false;
                    break;
                }
            }

            for (int i = 0; i < product.Group5.Count && valid; i++)
            {
                StuffItems item = product.Group5[i];
                if (added.Contains(item) == true)
                {
                    added.Remove(item);
                }
                else
                {
                    valid = false;
                    break;
                }
            }

            if (valid == false)
            {
                // A product short of an ingredient is kept only if its Stuff list still holds
                // every added item. A product whose groups are all present but which leaves added
                // items over is neither chosen nor removed.
                if (ContainsAdded(product) == false)
                {
                    tmp.Add(product);
                }
                continue;
            }

            if (added.Count == 0)
            {
                if (valid == true)
                {
                    m_BowlImage = product.ID.ToString();
                    m_effect = product.Effect;
                    // Stops at the first exact match in list order, so the products after it are
                    // not checked for removal on this call.
                    break;
                }
            }
        }

        // Removal happens after the loop, because changing m_Bowlimages inside its foreach would
        // throw InvalidOperationException.
        foreach(ProductStruct product in tmp)
        {
            m_Bowlimages.Remove(product);
        }
    }

    /// <summary>
    /// Tests multiset containment: each added item removes one copy from the product's Stuff list.
    /// Stuff [A, B] with added [A, A] fails at the second A.
    /// </summary>
    private bool ContainsAdded(ProductStruct product)
    {
        List<StuffItems> items = new List<StuffItems>(product.Stuff);
        foreach (StuffItems item in m_AddedItem)
        {
            if (items.Remove(item) == false)
            {
                return false;
            }
        }
        return true;
    }
}
