/*
 * Holds the item catalogue as a lazily created shared collection that is saved to and loaded from
 * a JSON resource. JsonUtility serializes a list by its declared element type, so wearables are
 * moved into their own list before writing and merged back into Items afterwards, both on save and
 * on load.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public interface ItemInterface
{
    ItemBase Clone();
    AdditionItemData GetData();
}

[System.Serializable]
public class ItemCollection
{
    public static ItemCollection instance = null;
    public List<PocketItem> Items;
    public List<WearableItem> Wearables;

    public ItemCollection()
    {
        Items = new List<PocketItem>();
        Wearables = new List<WearableItem>();
    }

    public static ItemCollection Instance
    {
        get
        {
            // Created on first access; the setter can swap in another collection.
            if (instance == null) { instance = new ItemCollection();}
            return instance;
        }

        set => instance = value;
    }

    public PocketItem FindItem(string N)
    {
        // Returns the first item whose name matches exactly, or null if none does.
        return Items.Find(x => x.iName.Equals(N));
    }

    public void SaveToJson(string name)
    {
        Wearables.Clear();
        // Only items whose exact type is WearableItem are moved and marked; subclasses of
        // WearableItem are not matched.
        Items.ForEach(x => { if (x.GetType() == typeof(WearableItem)) { Wearables.Add((WearableItem) x); x.isDeleteMe = true; } });
        Items.RemoveAll(x => x.isDeleteMe);
        // Resets the flag so the moved items return to Items with isDeleteMe false.
        Wearables.ForEach(x => x.isDeleteMe = false);
        
        string j = JsonUtility.ToJson(this, true);
        File.WriteAllText("Assets//Resources//" + name +".json", j);

        // After writing, wearables rejoin the end of Items, so their order relative to pocket
        // items may change.
        Wearables.ForEach(x => Items.Add(x));
        Wearables.Clear();
    }

    public void LoadFromJson(string name)
    {
        TextAsset js = (TextAsset)Resources.Load(name, typeof(TextAsset));
        if (!js) { Debug.Log("Could not load text asset "); return; }
        Items = new List<PocketItem>();
        Wearables = new List<WearableItem>();
        JsonUtility.FromJsonOverwrite(js.ToString(), this);
        Wearables.ForEach(x => Items.Add(x));
        Wearables.Clear();
    }
}

[System.Serializable]
public class WearableItem : PocketItem
{
    /// <summary>
    /// Weapon stats object, created in every constructor.
    /// </summary>
    public WeaponData WD;

    public WearableItem()
    {
       WD = new WeaponData();
       if (BaseCollection == null) { BaseCollection = ItemCollection.Instance; }
    }

    public WearableItem(string N, string D)
    {
        WD = new WeaponData();
        Cost = 0;
        Qnty = 1;
        iName = N;
        iDesc = D;
        
    }

    public WearableItem(string N)
    {
        WD = new WeaponData();
        Cost = 0;
        Qnty = 1;
        iName = N;
        iDesc = N;
    }

    /// <summary>
    /// Declared with new, so only a call through a WearableItem-typed reference returns WD.
    /// </summary>
    public new WeaponData GetData()
    {
        return WD;
    }

    public new WearableItem Clone()
    {
        return (WearableItem) this.MemberwiseClone();
    }
}
