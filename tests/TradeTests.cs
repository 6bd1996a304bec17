/*
 * Drives trading with Mira and the player's inventory through scene clicks and keys. It checks the
 * printed gold, goods lists and selection marks, and reads the units' counts and gold directly.
 * Selecting goods enables Buy or Sell, and the last item clicked is the one the button acts on.
 */
using UnityEngine;
using Xunit;

/// <summary>Trading with Mira and the player's inventory, through the scene's buttons and keys.</summary>
public class TradeTests : Play
{
    [Fact]
    public void BuyAndSellAtTheSellersPriceRoundedUp()
    {
        Visit("Village");
        string shop = Choose("Show me your goods.");
        Assert.Contains("PlayerGold: 10gp", shop);
        Assert.Contains("TraderGold: 30gp", shop);
        Assert.Contains("[Bread     x2 [2]gp]", shop);
        Assert.Contains("[Potion     x3 [8]gp]", shop);
        Assert.DoesNotContain("[Buy]", shop);
        Assert.DoesNotContain("\nGold:", "\n" + Do("key I"));

        string pick = Do("click TraderGoods/Potion");
        Assert.Contains("TradeInfo: Closes small wounds.", pick);
        Assert.Contains("[*Potion     x3 [8]gp*]", pick);
        Assert.Contains("[Buy]", pick);
        // The potion costs 8gp, so the player's gold goes from 10 to 2 and Mira's from 30 to 38.
        string bought = Do("click Buy");
        Assert.Contains("PlayerGold: 2gp", bought);
        Assert.Contains("TraderGold: 38gp", bought);
        Assert.Equal(2, U("player").GetCount("Potion"));
        Assert.Equal(2, U("Mira").GetCount("Potion"));

        // The sword cannot be bought with 2gp: Mira keeps it and the player's gold does not
        // change.
        Do("click TraderGoods/Sword", "click Buy");
        Assert.Equal(1, U("Mira").GetCount("Sword"));
        Assert.Equal(2, U("player").GetGold());

        // Sell is clicked three times, but only two breads are held, so the third click sells
        // nothing. Two breads at 2gp move 4gp, taking the player from 2 to 6 and Mira from 38 to
        // 34.
        Do("click PlayerGoods/Bread", "click Sell", "click Sell", "click Sell");
        Assert.Equal(0, U("player").GetCount("Bread"));
        Assert.Equal(2, U("Mira").GetCount("Bread"));
        Assert.Equal(6, U("player").GetGold());
        Assert.Equal(34, U("Mira").GetGold());

        // Close shop hides the trade panel and returns to the options.
        Assert.DoesNotContain("TraderGold", Do("click Close shop", "look"));
        Assert.Contains("Show me your goods.", Options());

        Do("key I");
        Choose("Show me your goods.");
        // The worn dagger, clicked last, is what gets sold, not the bread. The 6gp takes the
        // player from 6 to 12 and Mira from 34 to 28.
        Do("click PlayerGoods/Bread", "click Worn/Dagger", "click Sell");
        Assert.Empty(U("player").WearedSlots);
        Assert.Equal(12, U("player").GetGold());
        Assert.Equal(1, U("Mira").GetCount("Dagger"));
        Assert.Equal(28, U("Mira").GetGold());

        Choose("Goodbye.");
        Assert.DoesNotContain("TraderGold", Do("look"));
        // Once the shop has closed, the inventory shows the gold again.
        Assert.Contains("Gold: 12gp", Do("key I", "key I"));
    }

    [Fact]
    public void InventoryShowsSelectsWearsTakesOffAndDrops()
    {
        NewGame();
        string inv = Do("key I");
        Assert.Contains("Gold: 10gp", inv);
        Assert.Contains("[Dagger AT:1 DEF:0 DX:2]", inv);
        Assert.Contains("[Bread     x2]", inv);

        Assert.Contains("ItemInfo: Short and quick.", Do("click Dagger"));
        // Take off moves the worn dagger into the backpack as a stack of one.
        Assert.Contains("[Dagger     x1]", Do("click Take off"));
        // Two clicks on the dagger in the backpack wear it, and two clicks on the worn one take it
        // off, just as the Wear and Take off buttons do.
        Do("click Backpack/Dagger", "click Backpack/Dagger");
        Assert.Equal("Dagger", U("player").WearedSlots[0].iName);
        Do("click Worn/Dagger", "click Worn/Dagger");
        Assert.Empty(U("player").WearedSlots);
        Do("click Backpack/Dagger", "click Wear");
        Assert.Equal("Dagger", U("player").WearedSlots[0].iName);
        // Both breads are dropped, leaving only Potion in the backpack.
        Do("click Bread", "click Drop", "click Drop");
        Assert.DoesNotContain("Bread", Do("look"));
        Assert.Equal(new[] { "Potion" }, U("player").GetItems());

        Assert.Contains("[Shield     x10]", Do("key F12"));
        // Clicking Inventory closes the open inventory, and clicking it again reopens it.
        Assert.DoesNotContain("Gold:", Do("click Inventory", "look"));
        Assert.Contains("Gold: 10gp", Do("click Inventory"));
    }
}
