/*
 * Tracks one machine's current batch: the ingredients put in, the recipes still possible, and what
 * the last completed combination produced. Clear loads every recipe for the machine. AddStuff
 * admits an ingredient only if a remaining recipe still needs it, then drops recipes that do not
 * use it. RemoveStuff takes one out and rebuilds the candidate list from scratch. Making picks the
 * first recipe whose inputs are all present and fills the output and waste entries.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;

public class MachineInfo {

    JsonParse m_Parser;

    MachineItems m_ID;

    UpgradeStruct m_operation;

    UpgradeStruct m_slot;

    NamingRule m_rule;

    /// <summary>
    /// Candidate recipes; the list narrows as ingredients are added and is reset from the parser by
    /// Clear and RemoveStuff.
    /// </summary>
    List<MachineTable> m_machines;

    /// <summary>
    /// Ingredients put in so far, in insertion order.
    /// </summary>
    List<StuffInfo> m_input1;

    List<StuffInfo> m_output;

    StuffInfo m_waste;

    public MachineInfo(MachineStruct obj){
        m_ID = obj.ID;
        m_operation = obj.Operation;
        m_slot = obj.Slot;
        m_rule = obj.Rule;

        m_Parser = JsonParse.GetInstance ();
        // Clear also loads the recipe list, so m_Parser must be set first.
        Clear ();
    }


    public MachineItems ID{
        get{
            return m_ID;
        }
    }

    public int OperationLv{
        get{
            return m_operation.Lv;
        }
    }

    public int OperationTime{
        get{
            return m_operation.Value;
        }
    }
    
    public int OperationCoin{
        get{
            return m_operation.Coin;
        }
    }
    
    public int OperationGem{
        get{
            return m_operation.Gem;
        }
    }


    public int SlotLv{
        get{
            return m_slot.Lv;
        }
    }
    public int SlotCount{
        get{
            return m_slot.Value;
        }
    }
    
    public int SlotCoin{
        get{
            return m_slot.Coin;
        }
    }
    
    public int SlotGem{
        get{
            return m_slot.Gem;
        }
    }

    public List<StuffInfo> Input1{
        get{
            return m_input1;
        }
    }

    public List<StuffInfo> Output{
        get{
            return m_output;
        }
    }

    public StuffInfo Waste{
        get{
            return m_waste;
        }
    }

    /// <summary>
    /// True if some remaining recipe still lacks this ingredient. obj.Input1 hands out a copy, so
    /// removing the inputs already in leaves the recipe data as it is.
    /// </summary>
    public bool IsAddStuff(StuffInfo stuff){
        bool ret = false;
        
        foreach (MachineTable obj in m_machines) {
            
            List<StuffItems> list = obj.Input1;
            foreach (StuffInfo i in m_input1) {
                if (list.Contains (i.ID)) {
                    list.Remove (i.ID);
                }
            }
            
            // 全ての具材が投入されていたら終了
            if (list.Count == 0) {
                ret = false;
            }
            
            if (list.Contains (stuff.ID)) {
                ret = true;
                break;
            }
        }
        
        return ret;
    }
    
    public bool IsAddStuff(StuffItems stuff){
        bool ret = true;
        
        foreach (MachineTable obj in m_machines) {
            ret = true;
            // For each recipe, the inputs already added are taken out. The result is true when
            // some recipe's leftover inputs include this ingredient, and a recipe with nothing
            // left counts as unable to take it.
            List<StuffItems> list = obj.Input1;
            
            foreach (StuffInfo i in m_input1) {
                list.Remove (i.ID);
            }
            
            // 全ての具材が投入されていたら追加具材はfalse.
            if (list.Count == 0) {
                ret = false;
            }
            
            if (ret) {
                if (list.Contains (stuff)) {
                    ret = true;
                    break;
                } else {
                    ret = false;
                }
            }
        }
        
        return ret;
    }

    /// <summary>
    /// Returns the first recipe whose inputs are all present, or null. Matched entries are removed
    /// from a copy of the recipe's list.
    /// </summary>
    public MachineTable IsCompleteStuff(){

        foreach (MachineTable obj in m_machines){
            List<StuffItems> list = obj.Input1;
                // Each added ingredient removes at most one occurrence, so a recipe needing an
                // ingredient twice needs it added twice.
                foreach ( StuffInfo sInfo in m_input1){
                if (list.Contains ( sInfo.ID)) {
                    list.Remove (sInfo.ID);
                }
            }

            if (list.Count == 0){
                return obj;
            }
        }

        return null;
    }

    public bool AddStuff(StuffInfo stuff){
        // IsAddStuff decides from the inputs present before this one is appended.
        bool ok = IsAddStuff (stuff);
        if (!ok) {
            return ok;
        }

        m_input1.Add (stuff);
        List<MachineTable> rmList = new List<MachineTable>();

        // Recipes that do not use the new ingredient are dropped. Removal happens after the scan,
        // so the list is not changed while it is indexed.
        for (int i = 0; i < m_machines.Count; i++) {
           MachineTable obj = m_machines [i];
            List<StuffItems> list = obj.Input1;
            if (!list.Contains (stuff.ID)) {
                rmList.Add (obj);
            }
        }
        
        foreach(MachineTable obj in rmList){
            m_machines.Remove (obj);
        }
        rmList.Clear ();
        
        // The rule is given the current input list after each change; the returned name is not
        // used here.
        if (m_rule != null) {
            m_rule.GetImageName(m_input1);
        }

        return true;
    }
    
    public bool RemoveStuff(StuffItems item){
        
        // 具材リストから削除
        bool ret = false;
        // Only the first entry with this ID is removed. When none matches, nothing changes and
        // false is returned.
        for (int i = 0; i < m_input1.Count; i++){
            if (m_input1 [i].ID == item) {
                m_input1.RemoveAt (i);
                ret = true;
                break;
            }
        }
        
        // 絞込
        if (ret) {
            // The full recipe list is reloaded and filtered again by every remaining input, so
            // recipes dropped for the removed ingredient come back.
            m_machines = new List<MachineTable> (m_Parser.GetMachineFunc (m_ID));
            
            // 絞り込む
            List<MachineTable> rmList = new List<MachineTable>();
            
            
            foreach (StuffInfo sInfo in m_input1) {
                // A recipe lacking several inputs is listed more than once, and the extra Remove
                // calls find nothing.
                for (int i = 0; i < m_machines.Count; i++) {
                    MachineTable obj = m_machines [i];
                    List<StuffItems> list = obj.Input1;
                    if (!list.Contains (sInfo.ID)) {
                        rmList.Add (obj);
                    }
                }
            }
            
            foreach(MachineTable obj in rmList){
                m_machines.Remove (obj);
            }
            rmList.Clear ();
            
            if (m_rule != null) {
                m_rule.GetImageName(m_input1);
            }
        }


        return ret;
    }


    public string GetImage(){
        // Empty when the machine has no naming rule.
        if (m_rule == null) {
            return string.Empty;
        }

        return m_rule.GetImageName(m_input1);
    }

    /// <summary>
    /// Returns false with expire 0 when no recipe is complete. Otherwise every output and the waste
    /// carry the summed input price (inputs priced 10 and 15 give 25), and expire is the recipe's
    /// Expire value.
    /// </summary>
    public bool Making(out int expire){
        expire = 0;
        
        // 合体条件が満たされているかを確認
        MachineTable table = IsCompleteStuff ();
        
        if (table != null) {
            int price = 0;
            Dictionary<StuffItems, int> lv = new Dictionary<StuffItems, int>();

            foreach (StuffInfo sInfo in m_input1) {
                price += sInfo.Price;

                // Base ingredients keep their own level; combined ones pass on their sub-levels,
                // and a repeated key keeps the last level.
                if(sInfo.Lv > 0){
                    lv[sInfo.ID] = sInfo.Lv;
                }
                else{
                    foreach(KeyValuePair<StuffItems, int> kvp in sInfo.SubLevel){
                        lv[kvp.Key] = kvp.Value;
                    }
                }
            }

            // Outputs are appended, so they pile up across calls until Clear empties m_output.
            foreach(StuffItems item in table.Output){
                m_output.Add( new StuffInfo(item, price, lv, m_rule));
            }
            if (table.Waste != StuffItems.None) {
                m_waste = new StuffInfo (table.Waste, price, lv, m_rule);
            } else {
                // m_waste is set to null when the recipe has no waste, so a waste item from an
                // earlier batch is not kept.
                m_waste = null;
            }
            
            expire = table.Expire;

            return true;
        } 
        else {
            return false;
        }
    }
    
    public void Clear(){
        m_input1 = null;
        m_output = null;
        m_waste = null;
        
        m_input1    = new List<StuffInfo>();
        m_output    = new List<StuffInfo>();

        // Recipes are copied into a new list, so narrowing them does not change the list the
        // parser returned.
        m_machines = new List<MachineTable>(m_Parser.GetMachineFunc (m_ID));
    }

    /// <summary>
    /// Linear search of the added ingredients by ID.
    /// </summary>
    public bool FindStuffItem(StuffItems item){
        
        for (int i = 0; i < m_input1.Count; i ++) {
            if (item == m_input1 [i].ID) {
                return true;
            }
        }

        return false;
    }
}
