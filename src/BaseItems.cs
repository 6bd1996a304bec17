/*
 * Defines serializable extra-data types for spells and weapons, and an abstract item base with
 * name, description, cost and quantity that pocket items extend. Copies are shallow member copies.
 */
using UnityEngine;

[System.Serializable]
public class AdditionItemData { }

[System.Serializable]
public class SpellData : AdditionItemData
{
    public int DMG;
    public int USES;
    public int MANA;
}

[System.Serializable]
public class WeaponData : AdditionItemData
{
    public int ATT;
    public int DEF;
    public int DEX;
}

public abstract class ItemBase : ItemInterface
{
    public int Cost;
    public int Qnty;
    public string iName;
    public string iDesc;
    public bool isDeleteMe;

    public ItemBase()
    {
        isDeleteMe = false;
        Cost = 0;
        Qnty = 1;
        iName = string.Empty;
        iDesc = string.Empty;
    }

    public ItemBase(string N, string D)
    {
        Cost = 0;
        Qnty = 1;
        iName = N;
        iDesc = D;
    }

    /// <summary>
    /// With only a name given, the name also serves as the description.
    /// </summary>
    public ItemBase(string N)
    {
        Cost = 0;
        Qnty = 1;
        iName = N;
        iDesc = N;
    }

    /// <summary>
    /// The base item carries no extra data, so this returns null.
    /// </summary>
    public AdditionItemData GetData()
    {
        return null;
    }

    /// <summary>
    /// MemberwiseClone copies fields shallowly, so reference fields such as a subclass's data
    /// object are shared with the copy.
    /// </summary>
    public ItemBase Clone()
    {
        return (ItemBase)this.MemberwiseClone();
    }
}


[System.Serializable]
public class PocketItem : ItemBase
{
    protected ItemCollection BaseCollection;

    /// <summary>
    /// Only the parameterless constructor links the item to the shared collection singleton; the
    /// named constructors leave BaseCollection unset.
    /// </summary>
    public PocketItem()
    {
        if (BaseCollection == null)
        {
            BaseCollection = ItemCollection.Instance;
        }
    }

    public PocketItem(string N, string D)
    {
        Cost = 0;
        Qnty = 1;
        iName = N;
        iDesc = D;
    }

    public PocketItem(string N)
    {
        Cost = 0;
        Qnty = 1;
        iName = N;
        iDesc = N;
    }

 
    /// <summary>
    /// Declared with new, so this PocketItem-typed Clone is reached only through a PocketItem-typed
    /// reference.
    /// </summary>
    public new PocketItem Clone()
    {
        return (PocketItem)this.MemberwiseClone();
    }
}
