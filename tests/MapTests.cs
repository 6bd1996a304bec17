/*
 * Covers the start menu, the world map's travel and encounters, and the flow of a dialogue's lines
 * and options. Each test begins from the start screen or a new game and drives it by clicks, keys
 * and waits. It checks the active scene, the map's MapControl state and the printed dialogue.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The start menu, the map and the dialogue's flow.</summary>
public class MapTests : Play
{
    [Fact]
    public void ContinueNeedsBothSavesAndNewGameOpensTheMap()
    {
        // Continue is offered neither with no saves nor with only save_data.json written.
        Assert.DoesNotContain("[Continue]", Sh.Start());
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "saves", "save_data.json"), "{}");
        Host.Reset();
        Assert.DoesNotContain("[Continue]", Sh.Start());

        string map = Do("click New Game");
        Assert.Equal("JTestMap1", SceneManager.GetActiveScene().name);
        Assert.Contains("Village: Oakford village", map);
        // A new game shows the village but not the cave.
        Assert.DoesNotContain("Cave", map);
    }

    [Fact]
    public void TravelMovesTheTravelerAndArrivalOpensTheDialogue()
    {
        NewGame();
        Transform traveler = Find<MapControl>().TravelerIco.transform;
        Assert.Equal("", Do("click Village"));
        // The click itself prints nothing, and the traveler is then partway along, with x between
        // -149 and -1.
        Assert.InRange(traveler.localPosition.x, -149, -1);

        // After 1.5 seconds the traveler has arrived, LastLoc is Village and the intro dialogue
        // has opened.
        string intro = Do("wait 1.5");
        Assert.Equal("Village", Find<DataSaver>().LastLoc);
        Assert.Contains("Dialogue: Oakford. Mira keeps a stall by the well.", intro);
        Assert.Contains("They say: Welcome, traveler! I have bread for the road, potions for your wounds, good hemp rope - and a ", intro);
        Assert.Equal(0.7f, Find<JDialogClass>().FoeText.color.g);
        // Each Space shows the next line: the rest of Mira's words, then the player's greeting,
        // then the three options.
        Assert.Contains("They say: you have the coin.", Do("key Space"));
        Assert.Contains("You say: Good day, Mira.", Do("key Space"));
        Assert.Contains("\n      Show me your goods.\n      Any work for me?\n      Goodbye.", Do("key Space"));

        string word = new string('a', 120);
        // The edit lands in the test's own copy of village.json under its working folder. It makes
        // the greeting a 120-letter word for the next visit.
        File.WriteAllText("Assets/Resources/village.json", File.ReadAllText("Assets/Resources/village.json").Replace("Good day, Mira.", word));
        Choose("Goodbye.");
        Do("click Village", "wait 1.5", "key Space");
        // The long line comes out in two parts: the first 110 letters, then the remaining 10 on
        // the next Space.
        Assert.Contains("You say: " + word.Substring(0, 110), Do("key Space"));
        Assert.Contains("You say: " + word.Substring(110) + "\n", Do("key Space"));
        Assert.Contains("\n      Show me your goods.\n      Any work for me?\n      Goodbye.", Do("key Space"));
    }

    [Fact]
    public void TheRoadStartsAFight()
    {
        Assert.Contains("[End turn]", Visit("REC", "wait 2"));
        Assert.True(Find<JBattle>().enabled);
        // The battle that REC starts is against the bandit.
        Assert.Equal(U("Bandit"), Find<JBattle>().Foe);
    }

    [Fact]
    public void AnEncounterStopsATravelBeforeArrivalAndStartsAFightWithTheLocationsFoe()
    {
        NewGame();
        MapControl map = Find<MapControl>();
        // With REprob at 100 on Arena, the trip is broken on the way. The fight is with Gorm, the
        // destination becomes REC, and the traveler stops short of x 150 without reaching Arena.
        map.Locs.Find(l => l.Name == "Arena").REprob = 100;
        Assert.Contains("[End turn]", Do("click Arena", "wait 3"));
        Assert.Equal(U("Gorm"), Find<JBattle>().Foe);
        Assert.Equal("REC", map.Destination.Name);
        Assert.NotEqual("Arena", map.LastLoc);
        Assert.True(map.TravelerIco.transform.localPosition.x < 150);
    }

    [Fact]
    public void SelectionWrapsAndReturnPlaysTheChosenOption()
    {
        Visit("Village");
        JDialogManager jdm = Find<JDialogClass>().JDM;
        // Return with nothing selected leaves the dialogue running.
        Do("key Return");
        Assert.False(jdm.isEnded);
        // UpArrow from no selection wraps to the last option. DownArrow then wraps to the first,
        // and one more selects "Any work for me?".
        Do("key UpArrow");
        Assert.Equal("Goodbye.", jdm.CurOption.selectionText);
        Do("key DownArrow");
        Assert.Equal("Show me your goods.", jdm.CurOption.selectionText);
        Assert.Contains("They say: A bandit hides in the cave", Do("key DownArrow", "key Return"));
    }

    [Fact]
    public void ATravelOfNoDistanceArrivesAtOnce()
    {
        NewGame();
        // After GoToInstant puts the traveler at Arena, clicking Arena again opens its dialogue
        // within a second.
        Find<MapControl>().GoToInstant("Arena", false);
        Assert.Contains("Dialogue: The arena.", Do("click Arena", "wait 1"));
        Do("wait 6");
        Choose("Leave.");
        Assert.Contains("Dialogue: Oakford.", Do("click Village", "wait 3"));
    }
}
