using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Unit's item and gold rules, as JGlobal and the dialogues use them.</summary>
public class UnitTests : Play
{
    static Unit NewUnit(string name, params string[] pocket)
    {
        var go = new GameObject(name);
        go.AddComponent<Animator>();
        go.transform.SetParent(UnitManager.UMRef.transform);
        Unit u = go.AddComponent<Unit>();
        u.JU = new JUnitSO { Name = name, Health = 3, PrePocketItems = new List<string>(pocket), PreWearedItems = new List<string> { "Dagger" }, PreKnownOptions = new List<string> { "met" } };
        return u;
    }

    [Fact]
    public void ItemsStackByNameAndRemoveNeedsEnough()
    {
        new GameObject("units").AddComponent<UnitManager>();
        Unit u = NewUnit("u", "Potion#2", "Rope");
        Host.Frame(0.01f);
        Assert.Equal(new[] { "Potion", "Rope" }, u.GetItems());
        Assert.Equal("Dagger", u.WearedSlots[0].iName);
        Assert.True(u.OptionsMemory["met"]);

        u.SpawItem("Potion", 3);
        u.AddItem(u.BackPack[1], 1);
        Assert.Equal(5, u.GetCount("Potion"));
        Assert.Equal(2, u.GetCount("Rope"));
        Assert.False(u.RemoveItem("Potion", 6));
        Assert.False(u.RemoveItem("Sword", 1));
        Assert.Equal(5, u.GetCount("Potion"));
        Assert.True(u.RemoveItem("Rope", 2));
        Assert.Equal(new[] { "Potion" }, u.GetItems());
    }

    [Fact]
    public void SellAndBuyMoveTheSelectedItemAndTheGold()
    {
        UnitManager um = new GameObject("units").AddComponent<UnitManager>();
        Unit seller = NewUnit("seller", "Rope");
        Unit buyer = NewUnit("buyer");
        Host.Frame(0.01f);
        seller.Selected = seller.BackPack[0];
        seller.isChangedStats = false;

        string item = seller.GetItemSel();
        seller.SellItem(seller.GetPrice(), 1, um.IW);
        buyer.BuyItem(item, um.IW, 1, 3);
        Assert.Empty(seller.BackPack);
        Assert.Null(seller.Selected);
        Assert.Equal(0, seller.GetPrice());
        Assert.Equal(13, seller.GetGold());
        Assert.Equal(7, buyer.GetGold());
        Assert.Equal(1, buyer.GetCount("Rope"));
        Assert.True(seller.isChangedStats);
    }
}
