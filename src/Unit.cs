using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character of the world: health, gold, backpack and worn items, and what it remembers. Its
/// starting values come from JU when the scene starts; every change of items, gold or HP raises
/// isChangedStats so the inventory is redrawn.
/// </summary>
public class Unit : MonoBehaviour
{
    public JUnitSO JU;
    public string Name;
    public int HP;

    /// <summary>
    /// Qnty is the gold and iDesc the unit shown after it.
    /// </summary>
    public PocketItem Coins;
    public List<PocketItem> BackPack;
    public List<PocketItem> WearedSlots;
    public PocketItem Selected;
    public bool isChangedStats;
    public Dictionary<string, bool> OptionsMemory;

    private Transform StartParent;
    private Animator Anm;

    void Awake()
    {
        StartParent = transform.parent;
        Anm = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start()
    {
        Name = JU.Name;
        Fill(JU.Health, JU.StartGold, JU.PrePocketItems, JU.PreWearedItems, JU.PreKnownOptions);
    }

    /// <summary>
    /// Replaces health, gold, items and memories. Pocket items are "name#count", worn items names
    /// from the item catalogue, and each known option a memory set to true.
    /// </summary>
    public void Fill(int hp, int gold, List<string> pocket, List<string> weared, List<string> known)
    {
        HP = hp;
        Coins = new PocketItem("gold", "gp");
        Coins.Qnty = gold;
        BackPack = new List<PocketItem>();
        WearedSlots = new List<PocketItem>();
        OptionsMemory = new Dictionary<string, bool>();
        Selected = null;

        foreach (string s in pocket)
        {
            string[] nc = s.Split('#');
            SpawItem(nc[0], nc.Length > 1 ? int.Parse(nc[1]) : 1);
        }

        foreach (string s in weared)
        {
            PocketItem pi = ItemCollection.Instance.FindItem(s);
            if (pi != null)
            {
                WearedSlots.Add(pi.Clone());
            }
        }

        foreach (string s in known)
        {
            OptionsMemory[s] = true;
        }

        isChangedStats = true;
    }

    /// <summary>
    /// Items stack by name; an item not held yet is added as a copy.
    /// </summary>
    public void AddItem(PocketItem item, int n)
    {
        PocketItem held = BackPack.Find(x => x.iName.Equals(item.iName));
        if (held != null)
        {
            held.Qnty += n;
        }
        else
        {
            held = item.Clone();
            held.Qnty = n;
            BackPack.Add(held);
        }
        isChangedStats = true;
    }

    /// <summary>
    /// Returns false and changes nothing when fewer than n are held. An emptied stack leaves the
    /// backpack, and the selection with it.
    /// </summary>
    public bool RemoveItem(string name, int n)
    {
        PocketItem held = BackPack.Find(x => x.iName.Equals(name));
        if (held == null || held.Qnty < n)
        {
            return false;
        }

        held.Qnty -= n;
        if (held.Qnty <= 0)
        {
            BackPack.Remove(held);
            if (Selected == held)
            {
                Selected = null;
            }
        }
        isChangedStats = true;
        return true;
    }

    /// <summary>
    /// The names in the backpack, as a new list, so items can be removed while it is read.
    /// </summary>
    public List<string> GetItems()
    {
        return BackPack.ConvertAll(x => x.iName);
    }

    public int GetCount(string name)
    {
        int cnt = 0;
        foreach (PocketItem pi in BackPack)
        {
            if (pi.iName.Equals(name))
            {
                cnt += pi.Qnty;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Adds n of the catalogue item with that name; an unknown name adds nothing.
    /// </summary>
    public void SpawItem(string name, int n)
    {
        PocketItem pi = ItemCollection.Instance.FindItem(name);
        if (pi != null)
        {
            AddItem(pi, n);
        }
    }

    public int GetGold()
    {
        return Coins.Qnty;
    }

    public void AddGold(int n)
    {
        Coins.Qnty += n;
        isChangedStats = true;
    }

    public void RemoveGold(int n)
    {
        Coins.Qnty -= n;
        isChangedStats = true;
    }

    /// <summary>
    /// The cost of the selected item, 0 when nothing is selected.
    /// </summary>
    public int GetPrice()
    {
        return Selected != null ? Selected.Cost : 0;
    }

    public string GetItemSel()
    {
        return Selected != null ? Selected.iName : string.Empty;
    }

    /// <summary>
    /// Gives up the selected worn item, or n of the selected backpack item, for the price; nothing
    /// is paid when they are not held.
    /// </summary>
    public void SellItem(int price, int n, ItemCollection IW)
    {
        if (WearedSlots.Remove(Selected))
        {
            Selected = null;
            AddGold(price);
        }
        else if (RemoveItem(GetItemSel(), n))
        {
            AddGold(price);
        }
    }

    /// <summary>
    /// Pays the price and takes n of the catalogue item with that name.
    /// </summary>
    public void BuyItem(string name, ItemCollection IW, int n, int price)
    {
        PocketItem pi = IW.FindItem(name);
        if (pi != null)
        {
            RemoveGold(price);
            AddItem(pi, n);
        }
    }

    /// <summary>
    /// Puts one of the selected backpack item on.
    /// </summary>
    public void Wear()
    {
        if (Selected != null && BackPack.Contains(Selected))
        {
            PocketItem one = Selected.Clone();
            one.Qnty = 1;
            RemoveItem(Selected.iName, 1);
            WearedSlots.Add(one);
        }
    }

    /// <summary>
    /// Puts the selected worn item back into the backpack.
    /// </summary>
    public void TakeOff()
    {
        if (Selected != null && WearedSlots.Remove(Selected))
        {
            AddItem(Selected, Selected.Qnty);
            Selected = null;
        }
    }

    /// <summary>
    /// Throws away n of the selected backpack item.
    /// </summary>
    public void DropItem(int n)
    {
        if (Selected != null && BackPack.Contains(Selected))
        {
            RemoveItem(Selected.iName, n);
        }
    }

    /// <summary>
    /// Takes n HP; a negative n heals.
    /// </summary>
    public void WoundMe(int n)
    {
        HP -= n;
        isChangedStats = true;
    }

    public void AnmPlay(string trigger)
    {
        Anm.SetTrigger(trigger);
    }

    public void SetAnimSpeed(float s)
    {
        Anm.speed = s;
    }

    /// <summary>
    /// Returns the unit under the parent it had at the start.
    /// </summary>
    public void ParentBack()
    {
        transform.parent = StartParent;
    }
}
