/*
 * Plays fights on the north road, where clicking REC and waiting starts a battle with the bandit.
 * Road and StrikeAgainst start a fight and script one exchange. The tests then read the battle
 * log, HP bars, time bar and rage bar to check hits, misses, blocks, clashes, loot and the return
 * to the dialogue.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A fight on the north road against the bandit (CR 2, so the AP and rage bars show).</summary>
public class FightTests : Play
{
    JBattle Road()
    {
        Visit("REC", "wait 2");
        Do("key F1");
        return Find<JBattle>();
    }

    /// <summary>The player strikes mid and, a frame later, the foe takes the given move.</summary>
    string StrikeAgainst(JBattle jb, int foeMove)
    {
        Host.Press(KeyCode.RightArrow);
        // One frame after the key press, FoeMachine sets the foe's move. The 0.6 second wait then
        // lets the exchange finish and returns what it printed.
        Host.Frame(Shell.Step);
        jb.FoeMachine(foeMove);
        return Do("wait 0.6");
    }

    [Fact]
    public void AWonFightMovesTheLootAndReturnsToTheDialogue()
    {
        Visit("REC", "wait 2");
        string fight = string.Empty;
        // RightArrow is pressed up to 60 times, stopping once the output shows the result. The
        // winner's gold is the starting 10 plus the 8gp loot, giving 18.
        for (int i = 0; i < 60 && !fight.Contains("Result"); i++) fight += Do("key RightArrow");
        Assert.Contains("Result: Player wins!\n    +8gp\n     Mask", fight);
        Assert.Equal(18, U("player").GetGold());
        Assert.Equal(0, U("Bandit").GetGold());
        Assert.Equal(1, U("player").GetCount("Mask"));
        Assert.Empty(U("Bandit").BackPack);
        // The foe's action marker shares its parent with more than one TimeMarker, counting
        // inactive ones too.
        Assert.True(Find<JBattle>().FoeActionMark.transform.parent.GetComponentsInChildren<TimeMarker>(true).Length > 1);

        JBattle jb = Find<JBattle>();
        // After 111 seconds the loot screen gives way to the road dialogue and the battle
        // component is off. Six seconds later only "Go on." is offered.
        Assert.Contains("Dialogue: The north road.", Do("wait 111"));
        Assert.False(jb.enabled);
        Assert.Equal(0, U("Bandit").HP);
        Do("wait 6");
        Assert.Equal(new List<string> { "Go on." }, Options());
    }

    [Fact]
    public void ThePlayersStrikeHitsAnotherGuardMissesABashAndIsBlockedByItsTwin()
    {
        JBattle jb = Road();
        // Foe move 0 takes the strike, cutting the bandit's bar to 0.75. Move 5 makes it miss, so
        // the bar stays put.
        Assert.Contains("BattleLog: Bandit Wounded", StrikeAgainst(jb, 0));
        Assert.Equal(0.75f, jb.FHPBar.fillAmount);
        Assert.DoesNotContain("Wounded", StrikeAgainst(jb, 5));
        Assert.Equal(0.75f, jb.FHPBar.fillAmount);

        StrikeAgainst(jb, 1);
        float before = jb.TimeBar.fillAmount;
        Do("wait 0.5");
        // Against move 1 the strike is blocked: the time bar falls and the bandit's HP bar stays
        // at 0.75.
        Assert.True(jb.TimeBar.fillAmount < before);
        Assert.Equal(0.75f, jb.FHPBar.fillAmount);
    }

    [Fact]
    public void TheFoesStrikeIsVoidedByDefenceHitsAnOpenGuardAndATimelyBlockEarnsRage()
    {
        JBattle jb = Road();
        Do("wait 2", "key Space");
        jb.FoeMachine(1);
        // Pressing Space, then LeftArrow 0.25 seconds into foe move 1, voids that strike. Move 2
        // meets an open guard and wounds the player.
        Assert.DoesNotContain("Wounded", Do("wait 0.25", "key LeftArrow"));
        jb.FoeMachine(2);
        Assert.Contains("BattleLog: Player Wounded", Do("wait 0.6"));
        jb.FoeMachine(1);
        // RightArrow in time against move 1 blocks and fills the rage bar to 83%. The player's bar
        // stays at 0.75, and the time bar then rises.
        Assert.Contains("PlayerRageBar: 83%", Do("wait 0.25", "key RightArrow"));
        Assert.Equal(0.75f, jb.PHPBar.fillAmount);
        float before = jb.TimeBar.fillAmount;
        Do("wait 0.5");
        Assert.True(jb.TimeBar.fillAmount > before);
    }

    [Fact]
    public void TheClashMeterDecidesThePause()
    {
        JBattle jb = Road();
        // Z opens a clash. Leaving it unanswered for 3 seconds wounds the player, while Z then X
        // tramples the bandit.
        Assert.Contains("[Clash]", Do("key Z"));
        Assert.Contains("Player Wounded", Do("wait 3"));
        Assert.Contains("Trampled!\n    Bandit Wounded", Do("key Z", "key X", "wait 3"));
        Do("key Z");
        // Twelve presses of C, 0.1 seconds apart, win this clash as a block.
        for (int i = 0; i < 12; i++)
        {
            Host.Press(KeyCode.C);
            Do("wait 0.1");
        }
        Assert.Contains("Blocked!", Do("wait 2"));

        // F5 ends the battle with the player on 3 HP.
        Do("key F5");
        Assert.False(jb.enabled);
        Assert.Equal(3, U("player").HP);
    }

    [Fact]
    public void APausesEndThatTakesTheLastHPLeavesTheFightStoppedOnTheLootScreen()
    {
        NewGame();
        // At 1 HP the unanswered clash from Z ends the fight as the bandit's win. No further wound
        // follows in 20 seconds, and the HP stays 0 after 100 more.
        U("player").HP = 1;
        Do("click REC", "wait 2");
        JBattle jb = Find<JBattle>();
        Assert.Contains("Result: Bandit wins.", Do("key Z", "wait 3"));
        Assert.DoesNotContain("Wounded", Do("wait 20"));
        Assert.Equal(0f, jb.PHPBar.fillAmount);
        Do("wait 100");
        Assert.Equal(0, U("player").HP);
    }
}
