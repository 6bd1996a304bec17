/*
 * Plays the shipped dialogues through Play's helpers. Visit, Choose and Do drive the game and
 * return its output as text, and Options lists the current choices. Between choices the tests
 * change stats, quests, items and memory so that the next list shows which conditions took effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The shipped dialogues' conditions and actions, in play.</summary>
public class DialogueTests : Play
{
    [Fact]
    public void ConditionsShowTheOptionsTheyAllow()
    {
        NewGame();
        DataSaver ds = Find<DataSaver>();
        Unit p = U("player");
        Do("click Arena", "wait 15");
        Location cave = Find<JGlobal>().JMC.Locs.Find(l => l.Name == "Cave");
        Assert.Equal(new List<string> { "Fight me!", "Let's spar a little.", "Need anything?", "Teach me.", "Any secrets?", "Nod.", "Walk to the village.", "Leave." }, Options());

        p.HP = 2;
        ds.ModQuest("rope", 1);
        p.SpawItem("Rope", 1);
        cave.Activate(true);
        U("Gorm").OptionsMemory["rope"] = false;
        Choose("Nod.");
        Assert.Equal(new List<string> { "Fight me!", "Let's spar a little.", "I need rest.", "Here is your rope.", "What about the cave?", "Teach me.", "Any secrets?", "Nod.", "Walk to the village.", "Leave." }, Options());

        p.HP = 0;
        ds.ModQuest("rope", 2);
        Choose("Teach me.");
        // At 0 HP and rope status 2, "Fight me!" and "Here is your rope." go, the lessons open,
        // and "Crawl away." replaces both ways out.
        Assert.Equal(new List<string> { "Let's spar a little.", "I need rest.", "What about the cave?", "Teach me.", "Show me the high guard.", "Enough lessons.", "Any secrets?", "Nod.", "Crawl away." }, Options());

        p.HP = 2;
        ds.ModQuest("rope", 1);
        Choose("Nod.");
        p.HP = 0;
        cave.Activate(false);
        Choose("Nod.");
        Assert.Equal(9, Options().Count);
        // With the Cave inactive again, nine options remain, and the box opens with an empty line
        // and then the first option indented by two spaces.
        Assert.StartsWith("\n  Let's spar a little.", Find<JDialogClass>().TextOutBox.text);
    }

    [Fact]
    public void QuestStatesPickTheVillageOptions()
    {
        Visit("Village");
        U("player").SpawItem("Mask", 1);
        Choose("Any work for me?");
        Assert.Equal(new List<string> { "Show me your goods.", "Here is the bandit's mask.", "I give up on the bandit.", "Goodbye." }, Options());
        Choose("I give up on the bandit.");
        Assert.Equal(new List<string> { "Show me your goods.", "About the bandit...", "Goodbye." }, Options());

        // Setting the bandit quest back to 1 after giving up brings the mask handover back.
        Find<DataSaver>().ModQuest("bandit", 1);
        Choose("Show me your goods.");
        Do("click Close shop");
        Assert.Contains("They say: You did it!", Choose("Here is the bandit's mask."));
        Assert.Equal(new List<string> { "Show me your goods.", "How is business?", "Goodbye." }, Options());
        Assert.Equal(0, U("player").GetCount("Mask"));
        Assert.Equal(3, U("player").GetCount("Potion"));
    }

    [Fact]
    public void TakingTheJobSetsQuestMemoryAndOpensTheCave()
    {
        Visit("Village");
        string job = Choose("Any work for me?");
        Assert.Contains("Location Cave changed status", job);
        Assert.Equal(1, Find<DataSaver>().Quests.Find(q => q.name == "bandit").status);
        Assert.True(Find<DataSaver>().LocationSaver["Cave"]);
        Assert.True(U("player").OptionsMemory["job"]);
        Assert.DoesNotContain("Any work for me?", Options());

        string map = Choose("Goodbye.");
        Assert.Contains("Cave: Bandit cave", map);
        Assert.Contains("Quests: Quests:\n    Drive the bandit out of the cave", map);
    }

    [Fact]
    public void LessonsGroupsSecretsWoundsAndTheWalkToTheVillage()
    {
        // The host lists Gorm's Animator trigger this way, both on arrival and when the high-guard
        // lesson is chosen.
        Assert.Contains("* Gorm: ZornHau", Visit("Arena"));
        Choose("Teach me.");
        Assert.Contains("Show me the high guard.", Options());
        Assert.Contains("* Gorm: ZornHau", Choose("Show me the high guard."));
        Choose("Enough lessons.");
        Assert.DoesNotContain("Show me the high guard.", Options());

        Choose("Any secrets?");
        Choose("Tell me the trick.");
        Assert.True(U("player").OptionsMemory["trick"]);
        Choose("Need anything?");
        U("player").SpawItem("Rope", 1);
        Choose("Nod.");
        Choose("Here is your rope.");
        Assert.Equal(new[] { "Bread", "Potion", "Shield" }, U("player").GetItems());
        Choose("Let's spar a little.");
        Assert.Equal(3, U("player").HP);
        Choose("I need rest.");
        Assert.Equal(5, U("player").HP);

        Choose("Walk to the village.");
        Assert.Equal("village", Find<JDialogClass>().JDM.CurrentDialog.name);
        Assert.Equal("Village", Find<DataSaver>().LastLoc);
    }

    [Fact]
    public void OnAScrolledListTheSelectorStandsLevelWithTheSelectedRow()
    {
        Visit("Arena");
        Choose("Teach me.");
        for (int k = 0; k <= Options().IndexOf("Nod."); k++) Do("key DownArrow");
        JDialogClass jdc = Find<JDialogClass>();
        Assert.Equal("   Nod.", jdc.TextOutBox.text.Split('\n')[1 + 5]);
        // For row 5 the selector sits (3 − 5) × 0.342 = −0.684 from the box's y, compared to three
        // decimal places.
        Assert.Equal(jdc.TextOutBox.transform.position.y + (3 - 5) * 0.342f, Find<JGlobal>().Selector_diag.transform.position.y, 3);
    }
}
