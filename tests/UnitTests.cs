/*
 * Checks Unit's item rules on the player created by Sh.Start: stacking by name, refusing unknown
 * spawns, and removals that must not exceed what is held. A failed removal leaves the selection
 * and isChangedStats untouched, while a full one clears both.
 */
using UnityEngine;
using Xunit;

/// <summary>Unit's rules that trading, the inventory, the dialogues and the loot rest on.</summary>
public class UnitTests : Play
{
    [Fact]
    public void ItemsStackByNameAndRemoveNeedsEnough()
    {
        Sh.Start();
        Unit p = U("player");
        Assert.Equal(new[] { "Bread", "Potion" }, p.GetItems());
        Assert.Equal("Dagger", p.WearedSlots[0].iName);
        Assert.Equal(10, p.GetGold());

        p.SpawItem("Potion", 3);
        // Spawning adds to the existing potion stack, and AddItem adds one more bread. An unknown
        // name adds nothing.
        p.AddItem(p.BackPack[0], 1);
        p.SpawItem("Nothing", 1);
        Assert.Equal(new[] { "Bread", "Potion" }, p.GetItems());
        Assert.Equal(4, p.GetCount("Potion"));

        p.Selected = p.BackPack[0];
        p.isChangedStats = false;
        Assert.False(p.RemoveItem("Potion", 5));
        Assert.False(p.RemoveItem("Rope", 1));
        Assert.Equal(4, p.GetCount("Potion"));
        Assert.False(p.isChangedStats);
        // Two breads plus the one added make three, so removing three empties the stack, clears
        // the selection and sets isChangedStats.
        Assert.True(p.RemoveItem("Bread", 3));
        Assert.Null(p.Selected);
        Assert.Equal(new[] { "Potion" }, p.GetItems());
        Assert.True(p.isChangedStats);
    }
}
