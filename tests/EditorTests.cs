/*
 * Round trips of editor data through JSON and the pure helpers, each checked without a scene being
 * played. ItemCollection and DataSaver are saved, cleared or rebuilt, and loaded to show what
 * survives. JDialogManager fills the JDialog passed out, and the clone, dice and item helpers are
 * checked alone.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The calls the editor side makes.</summary>
public class EditorTests : Play
{
    [Fact]
    public void ItemCollectionSavesAndLoadsWearablesAfterPocketItems()
    {
        var ic = new ItemCollection();
        ic.Items.Add(new WearableItem("Spear", "long") { Cost = 4 });
        ic.Items.Add(new PocketItem("Apple"));
        ((WearableItem)ic.Items[0]).WD.ATT = 5;
        // Spear goes in before Apple, but the loaded list reads Apple then Spear, so pocket items
        // come back ahead of wearables.
        ic.SaveToJson("shop");

        var back = new ItemCollection();
        back.LoadFromJson("shop");
        Assert.Equal(new[] { "Apple", "Spear" }, back.Items.ConvertAll(x => x.iName));
        // The wearable's ATT of 5 survives the round trip, while FindItem gives null for a name
        // that is not held.
        Assert.Equal(5, ((WearableItem)back.FindItem("Spear")).GetData().ATT);
        Assert.Null(back.FindItem("Pear"));
    }

    [Fact]
    public void DataSaverQuestCalls()
    {
        DataSaver ds = new GameObject("ds").AddComponent<DataSaver>();
        // The bandit quest is already there at status 0 before any quest is added.
        Assert.Equal(0, ds.Quests.Find(q => q.name == "bandit").status);
        ds.AddQuest(new QuestMemo("well", "Clean the well"));
        ds.ModQuest("well", 2);
        ds.SaveQuestsTojson();

        // Clearing the list first proves the well quest's status 2 comes from the file and not
        // from memory.
        ds.Quests.Clear();
        ds.LoadQuestsFromjson();
        Assert.Equal(2, ds.Quests.Find(q => q.name == "well").status);
    }

    [Fact]
    public void JDialogManagerLoadsADialogueIntoTheGivenJDialog()
    {
        new JDialogManager(null).LoadFromJson("arena", out JDialog jd);
        Assert.Equal("Gorm", jd.IDspeaker);
        Assert.Equal(15, jd.Options.Count);
        Assert.Equal(CaseSub.NOTOR, jd.Options[2].Case.Subcases[0].SubCaseOperand);
        Assert.Equal(0.3f, jd.MyColor.b);
        jd.r = "red";
        Assert.Equal(0f, jd.MyColor.r);
        // A dialogue name with no file leaves the out JDialog without a speaker.
        new JDialogManager(null).LoadFromJson("missing", out jd);
        Assert.Null(jd.IDspeaker);
    }

    [Fact]
    public void JOptionCloneIsIndependent()
    {
        var jo = new JOption { selectionText = "Hi" };
        jo.Case.Subcases.Add(new JSubCase { IDcase = "key" });
        JOption copy = jo.Clone();
        // Changing the copy's subcase and text leaves the source as it was, so the subcase list is
        // copied, not shared.
        copy.Case.Subcases[0].IDcase = "other";
        copy.selectionText = "Bye";
        Assert.Equal("key", jo.Case.Subcases[0].IDcase);
        Assert.Equal("Hi", jo.selectionText);
        Assert.Equal("key", jo.Clone().Case.Subcases[0].IDcase);
    }

    [Fact]
    public void Nmaxd6IsZeroWithoutRollsAndADieOtherwise()
    {
        var at = new AddTools();
        // Zero or negative roll counts give 0, and every count from 1 to 29 gives a single die's
        // value from 1 to 6.
        Assert.Equal(0, at.Nmaxd6(0));
        Assert.Equal(0, at.Nmaxd6(-2));
        for (int n = 1; n < 30; n++) Assert.InRange(at.Nmaxd6(n), 1, 6);
    }

    [Fact]
    public void ItemCloneIsShallowAndGetDataHidden()
    {
        var w = new WearableItem("Bow");
        WearableItem c = w.Clone();
        c.Qnty = 3;
        Assert.Equal(1, w.Qnty);
        // Qnty is separate on the clone while its WD is the same object, and the base GetData
        // gives null.
        Assert.Same(w.WD, c.GetData());
        Assert.Null(((ItemBase)w).GetData());
    }
}
