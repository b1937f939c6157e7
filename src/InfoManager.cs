/*
 * Builds the lookup tables for one stage and answers queries on them. FindStage reads the stage
 * setting and fills bowl, ingredient, machine-output and product entries in that order, because
 * products price themselves from the ingredient table. It then loads prefab layout data, which
 * looks up products and bowls. Every table is created only in FindStage, so it must run before any
 * GetInfo or GetPrefabInfo call, and each call replaces all earlier tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;


public class InfoManager {



    JsonParse m_Parser;

    ModelManager m_Model;

    /// <summary>
    /// ボウル
    /// </summary>
    Dictionary<BowlItems, BowlInfo> m_BowlDict;

    /// <summary>
    /// 具材
    /// </summary>
    Dictionary<StuffItems, StuffInfo> m_StuffDict;
	
	/// <summary>
    /// 商品
    /// </summary>
    Dictionary<GoodsItems, GoodsInfo> m_GoodsDict;

    /// <summary>
    /// 完成品プレハブ情報
    /// </summary>
    Dictionary<GoodsItems, PrefabInfo> m_PrefabGoodsDict;

    /// <summary>
    /// 調理中プレハブ情報
    /// </summary>
    Dictionary<BowlItems, PrefabBowlInfo> m_PrefabBowlDict;

    public InfoManager(){
        m_Parser = JsonParse.GetInstance ();
        m_Model = ModelManager.GetInstance ();
    }

    /// <summary>
    /// 探索開始時にエリアアイテム情報を取得
    /// </summary>
    /// <param name="area">Area.</param>
    /// <param name="stage">Stage.</param>
    public void FindStage(AreaItems area, int stage)
	{
        StageStruct obj = m_Parser.GetStageSetting(area, stage);
		
	    // New dictionaries are created rather than cleared, so GoodsInfo and PrefabBowlInfo
	    // objects built for an earlier stage keep their references to the old tables.
	    m_BowlDict 		 = new Dictionary<BowlItems, BowlInfo> ();
        m_StuffDict      = new Dictionary<StuffItems, StuffInfo> ();
        m_GoodsDict      = new Dictionary<GoodsItems, GoodsInfo> ();
        m_PrefabGoodsDict= new Dictionary<GoodsItems, PrefabInfo> ();
        m_PrefabBowlDict = new Dictionary<BowlItems, PrefabBowlInfo> ();
		

        // 有効になったアイテムを作成
        foreach (BowlItems item in Enum.GetValues(typeof(BowlItems))) {
            if (!obj.OpenedBowl.Contains (item)) {
                continue;
            }

            // Each opened item is built at the price level saved for it in the model, looked up by
            // its enum name.
            int priceLv = m_Model.GetItemData ().GetPriceLv (item.ToString ());
            BowlInfo bowl_info = new BowlInfo (m_Parser.GetItemInfo (item, priceLv));
            
            m_BowlDict.Add (item, bowl_info);
        }

		// StuffInfo
        foreach (StuffItems item in Enum.GetValues(typeof(StuffItems))) {
            if (!obj.OpenedStuff.Contains (item)) {
                continue;
            }
                                              
            int priceLv = m_Model.GetItemData ().GetPriceLv (item.ToString ());
            StuffInfo  stuff_info = new StuffInfo (m_Parser.GetItemInfo (item, priceLv ));
            
            m_StuffDict.Add (item, stuff_info);
        }

        // 設備情報レベル
        foreach (MachineItems item in Enum.GetValues(typeof(MachineItems))) {
            if (!obj.OpenedMachine.Contains (item)) {
                continue;
            }

            int operationLv = m_Model.GetItemData ().GetOperationLv (item.ToString ());
            int slotLv      = m_Model.GetItemData ().GetSlotLv (item.ToString ());

            MachineStruct mStruct = m_Parser.GetItemInfo (item, operationLv, slotLv);
            List<MachineTable> func;
            // Machines without recipe data (DataNotFoundException) are skipped, and their outputs
            // never enter the ingredient table.
            try {
                func = m_Parser.GetMachineFunc (item);
            } 
            catch (DataNotFoundException) {
                continue;
            }
            
            foreach(MachineTable t in func){
                int price = 0;
                // Gathers the ingredient levels that a recipe's outputs carry. For example, inputs
                // A at level 2 and a combined C with sub-levels {B: 1} give {A: 2, B: 1}. Inputs
                // not opened in this stage are left out, and Add throws if two inputs bring the
                // same key.
                Dictionary<StuffItems, int> lv = new Dictionary<StuffItems, int>();

                foreach(StuffItems inStuff in t.Input1){
                    if (!m_StuffDict.ContainsKey (inStuff)) {
                        continue;
                    }
                    if(m_StuffDict[inStuff].Lv < 0){                       
                        foreach(KeyValuePair<StuffItems, int> kvp in m_StuffDict[inStuff].SubLevel){
                            lv.Add(kvp.Key, kvp.Value);
                        }
                    }
                    else{
                        lv.Add(inStuff, m_StuffDict[inStuff].Lv);
                    }
                    price += m_StuffDict[inStuff].Price;
                }
                
                StuffInfo outStuff;
                
                // Outputs are created with price 0 and level -1 and share this recipe's level
                // dictionary. They go into m_StuffDict right away, so recipes processed later can
                // use them as inputs. Add throws if an output is already in the table.
                foreach(StuffItems outItem in t.Output){
                    outStuff = new StuffInfo(outItem, 0, lv, mStruct.Rule );
                    m_StuffDict.Add(outItem, outStuff);
                }

                // A recipe's waste item, if any, is registered the same way as its outputs.
                if(t.Waste != StuffItems.None){
                    outStuff = new StuffInfo(t.Waste, 0, lv, mStruct.Rule );
                    m_StuffDict.Add(t.Waste, outStuff);
                }
            }

        }

        // Goodsの生成
        foreach (GoodsItems item in Enum.GetValues(typeof(GoodsItems))) {
            if (!obj.OpenedGoods.Contains (item)) {
                continue;
            }

            // None is skipped even when the stage lists it as opened.
            if (item == GoodsItems.None) {
                continue;
            }
            
            // Info
            m_GoodsDict.Add (item, new GoodsInfo (item, m_BowlDict, m_StuffDict));
        }


        // ボウル生成
        LoadBowlPrefabs ();
	}

    /// <summary>
    /// ボウルの情報を取得
    /// </summary>
    /// <returns>The info.</returns>
    /// <param name="item">Item.</param>
    public BowlInfo GetInfo(BowlItems item){

        // Unlike the other overloads, a missing bowl gives null instead of an exception, and
        // LoadBowlPrefabs can pass that null into PrefabBowlInfo.
        if (m_BowlDict.ContainsKey (item)) {
            return m_BowlDict [item];
        }

        return null;
    }
    
    /// <summary>
    /// 具材とタレの情報を取得
    /// </summary>
    /// <returns>The info.</returns>
    /// <param name="item">Item.</param>
    public StuffInfo GetInfo(StuffItems item){
        if (m_StuffDict.ContainsKey (item)) {
            return m_StuffDict[item];
        }

        throw new DataNotFoundException();
    }
    
    /// <summary>
    /// 商品情報を取得
    /// </summary>
    /// <returns>The info.</returns>
    /// <param name="item">Item.</param>
    public GoodsInfo GetInfo(GoodsItems item){
        if (m_GoodsDict.ContainsKey (item)) {
            return m_GoodsDict [item];
        }

        throw new DataNotFoundException();
    }

    /// <summary>
    /// Converts a JSON array of names to ingredient values; Enum.Parse throws on any name not in
    /// StuffItems.
    /// </summary>
    List<StuffItems> JSONArray2List(JSONArray array){

        List<StuffItems> list = new List<StuffItems> ();
        for(int i = 0; i < array.Count; i++){
            StuffItems item = (StuffItems)Enum.Parse (typeof(StuffItems), (string)array [i]);
            list.Add (item);
        }

        return list;
    }

    
    void LoadBowlPrefabs(){
        // Layout data is read from the current area's asset bundle. It has a Completion section
        // keyed by product name and a Combine section keyed by bowl name, and each entry gives
        // Scale and Top.
        string text = MyAssetBundle.LoadText (GameExtern.GetPtr ().GetAreaString (), "GoodsLayerInfo");
        JSONNode node = JSONNode.Parse (text);


        // 完成品のPrefabInfo    
        foreach (string key in node ["Completion"].Keys) {
            // Any exception here just skips the entry, for example a name that is not a product or
            // a product not opened in this stage.
            try {
            GoodsItems item = (GoodsItems)Enum.Parse (typeof(GoodsItems), key);
                PrefabInfo info = new PrefabInfo (
                                      GetInfo (item),
                                      node ["Completion"] [key] ["Scale"].AsFloat,
                                      node ["Completion"] [key] ["Top"].AsFloat);
            m_PrefabGoodsDict.Add (item, info);
            }
            catch (Exception) {
            }
        }

        // 作成中のPrefabBowlInfo
        foreach (string key in node ["Combine"].Keys) {
            // Unlike in Completion, a bad bowl name here throws out of FindStage.
            BowlItems item = (BowlItems)Enum.Parse (typeof(BowlItems), key);

            PrefabBowlInfo info = new PrefabBowlInfo (
                                 GetInfo (item),
                                 node ["Combine"] [key] ["Scale"].AsFloat,
                                 node ["Combine"] [key] ["Top"].AsFloat,
                                 m_StuffDict);
            // Each named layer maps to the list of ingredients drawn on it.
            foreach(string key2 in node ["Combine"] [key] ["Layers"].Keys){
                info.AddLayer(key2, JSONArray2List(node ["Combine"] [key] ["Layers"] [key2] as JSONArray));
            }

            m_PrefabBowlDict.Add (item,info);
        }
    }

    public PrefabInfo GetPrefabInfo(GoodsItems item){
        if (m_PrefabGoodsDict.ContainsKey (item)) {
            return m_PrefabGoodsDict [item];
        }
        
        throw new DataNotFoundException ();
    }

    public PrefabBowlInfo GetPrefabInfo(BowlItems item){
        if (m_PrefabBowlDict.ContainsKey (item)) {
            // Callers get a copy, so removing ingredients from its layers leaves the stored layout
            // intact for the next call. The product overload above returns the shared instance.
            return m_PrefabBowlDict [item].Clone () as PrefabBowlInfo;
        }
        
        throw new DataNotFoundException ();
    }


    void Test(){
    }
}
