/*
 * Checks save-and-quit followed by Continue, and the countdown scene reached after a lost fight.
 * The first test changes HP, options memory and quests, saves with Escape, then resets the host
 * and reloads to read them back. The second lets the LooseWait timer run out and checks the return
 * to the map and the healed HP.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Save and quit, Continue, and the defeat countdown.</summary>
public class SaveTests : Play
{
    [Fact]
    public void EscapeSavesAndQuitsAndContinueRestoresTheGame()
    {
        Visit("Village");
        Choose("Any work for me?");
        Choose("Goodbye.");
        U("player").HP = 2;
        U("Gorm").OptionsMemory["rope"] = false;
        // After F12, Escape requests a quit and leaves save_units.json in the saves folder.
        Do("key F12", "key Escape");
        Assert.True(Host.QuitRequested);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "saves", "save_units.json")));

        Host.Reset();
        // With save_units.json written, Continue is now offered on the start screen.
        Assert.Contains("[Continue]", Sh.Start());
        string map = Do("click Continue");
        Assert.Contains("Cave: Bandit cave", map);
        // Taking the job shows the cave and the bandit quest after loading, and the traveler sits
        // at the village.
        Assert.Contains("Quests: Quests:\n    Drive the bandit out of the cave", map);
        Assert.Equal(Find<JGlobal>().JMC.Locs.Find(l => l.Name == "Village").transform.localPosition, Find<MapControl>().TravelerIco.transform.localPosition);
        Assert.Equal(2, U("player").HP);
        Assert.Equal(12, U("player").GetCount("Bread"));
        Assert.Equal("Dagger", U("player").WearedSlots[0].iName);
        Assert.True(U("player").OptionsMemory["job"]);
        // The player's job entry comes back true, but Gorm's rope entry, set to false, is absent
        // after loading.
        Assert.False(U("Gorm").OptionsMemory.ContainsKey("rope"));
        Assert.Equal(30, U("Mira").GetGold());
    }

    [Fact]
    public void TheCountdownHealsTheWeakAndReturnsToTheMap()
    {
        Visit("Arena");
        U("player").HP = 0;
        Choose("Nod.");
        Choose("Crawl away.");
        Assert.Equal("LooseWait", SceneManager.GetActiveScene().name);
        // The timer starts at 10 minutes. Ten Speed up clicks bring it to 0 within 10 seconds.
        Assert.Contains("TimeLeft: Time Left\n     10:0:", Do("wait 2"));
        for (int i = 0; i < 10; i++) Do("click Speed up");
        Assert.Contains("TimeLeft: Time Left\n     0:0:", Do("wait 10"));
        // After 50 more seconds the map is back, with the player at 1 HP and Mira and Gorm at 4.
        Assert.Contains("Arena: Gorm's arena", Do("wait 50"));
        Assert.Equal("JTestMap1", SceneManager.GetActiveScene().name);
        Assert.Equal(1, U("player").HP);
        Assert.Equal(4, U("Mira").HP);
        Assert.Equal(4, U("Gorm").HP);
    }
}
