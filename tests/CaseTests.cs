/*
 * Tests the dialogue manager's option filtering, condition checks and actions on the manager of
 * the Arena visit. Conditions and actions are built directly, and the asserts read units, saved
 * state and messages.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules CollectOptions, CheckCase and DoActions rest on, on the arena's own manager.</summary>
public class CaseTests : Play
{
    JDialogManager Arena()
    {
        Visit("Arena");
        return Find<JDialogClass>().JDM;
    }

    /// <summary>
    /// Relies on NONE passing and on QST for the quest id "no quest" failing, which gives a subcase
    /// that passes or fails on demand.
    /// </summary>
    static JSubCase Is(bool pass, CaseSub op = CaseSub.OR) =>
        new JSubCase { CType = pass ? CaseType.NONE : CaseType.QST, IDrecipient = "no quest", SubCaseOperand = op };

    /// <summary>
    /// Relies on a new JOption already holding a Case with a Subcases list. The main case takes its
    /// result from Is, and each (operand, pass) pair is appended in order.
    /// </summary>
    static JOption Opt(int id, bool main, bool overEnabled = true, bool enabled = false, params (CaseSub, bool)[] subs)
    {
        var jo = new JOption { ID = id, isCaseOverEnabled = overEnabled, isEnabled = enabled };
        jo.Case.CType = Is(main).CType;
        jo.Case.IDrecipient = "no quest";
        foreach ((CaseSub op, bool pass) in subs) jo.Case.Subcases.Add(Is(pass, op));
        return jo;
    }

    [Fact]
    public void SubcasesFoldLeftToRightAndTheFlagsGate()
    {
        JDialogManager jdm = Arena();
        jdm.CurrentDialog.Options = new List<JOption>
        {
            Opt(1, true, subs: new[] { (CaseSub.AND, false), (CaseSub.OR, true) }),
            Opt(2, false, subs: new[] { (CaseSub.OR, true), (CaseSub.AND, false) }),
            Opt(3, true, subs: new[] { (CaseSub.NOTAND, true), (CaseSub.NOTOR, true) }),
            Opt(4, false, subs: new[] { (CaseSub.NOTOR, false), (CaseSub.NOTAND, false) }),
            Opt(5, true, false, false),
            Opt(6, true, false, true),
            Opt(7, false, false, true),
        };
        jdm.ActionStack.Clear();
        jdm.DoActions();
        // Left to right from the main case: 1 is (T AND F) OR T = T, 2 is (F OR T) AND F = F, 3 is
        // (T AND NOT T) OR NOT T = F, and 4 is (F OR NOT F) AND NOT F = T. With isCaseOverEnabled
        // off, 5 (not enabled) and 7 (case fails) drop while 6 stays, so both conditions are
        // needed.
        Assert.Equal(new List<int> { 1, 4, 6 }, jdm.ActiveOptions.ConvertAll(o => o.ID));
    }

    [Fact]
    public void CheckCaseFindsItsUnitAndFailsForUnknownOnes()
    {
        JDialogManager jdm = Arena();
        bool Check(CaseType t, string who, string key = "none", int n = 1) =>
            jdm.CheckCase(new JSubCase { CType = t, IDrecipient = who, IDcase = key, Qnty = n });

        Assert.True(Check(CaseType.CHECK, "player", "Bread", 2));
        Assert.False(Check(CaseType.CHECK, "player", "Bread", 3));
        Assert.True(Check(CaseType.CHECK, "foe", "Bread"));
        Assert.True(Check(CaseType.CHECK, "Mira", "Rope", 2));
        Assert.False(Check(CaseType.CHECK, "Nobody", "Bread", 0));

        Assert.True(Check(CaseType.BPRM, "player", "Health", 3));
        Assert.False(Check(CaseType.BPRM, "player", "health", 4));
        // An unknown unit or an unknown parameter fails even when zero is asked for.
        Assert.False(Check(CaseType.BPRM, "player", "mana", 0));

        Assert.True(Check(CaseType.MEM, "foe", "rope"));
        U("Gorm").OptionsMemory["rope"] = false;
        Assert.False(Check(CaseType.MEM, "Gorm", "rope"));
        // Gorm's memory entry set to false makes MEM fail, and so does the player's "rope", which
        // this test never sets.
        Assert.False(Check(CaseType.MEM, "player", "rope"));

        Assert.True(Check(CaseType.LOK, "player", "Village"));
        Assert.False(Check(CaseType.LOK, "player", "Cave"));
        Assert.False(Check(CaseType.LOK, "Nobody", "Village"));

        DataSaver ds = Find<DataSaver>();
        ds.ModQuest("rope", 2);
        // Quest cases take the quest id from IDrecipient: status 2 passes QST_OK and fails QST,
        // and status 3 passes QST_NOK.
        Assert.True(Check(CaseType.QST_OK, "rope"));
        Assert.False(Check(CaseType.QST, "rope"));
        ds.ModQuest("rope", 3);
        Assert.True(Check(CaseType.QST_NOK, "rope"));
        Assert.False(Check(CaseType.QST_NOK, "no quest"));
        Assert.True(Check(CaseType.NONE, "Nobody"));
    }

    [Fact]
    public void ActionsReachTheirUnitAndSkipUnknownOnesAndShortGives()
    {
        JDialogManager jdm = Arena();
        void Act(ActionType t, string who, string what, int n, bool it)
        {
            jdm.ActionStack.Clear();
            jdm.ActionStack.Add(new JAction { AType = t, IDrecipient = who, IDdonor = what, Qnty = n, isIt = it });
            jdm.DoActions();
        }

        Act(ActionType.GIVE, "Mira", "Sword", 1, true);
        Assert.Equal(2, U("Mira").GetCount("Sword"));
        Act(ActionType.GIVE, "foe", "Bread", 5, false);
        Act(ActionType.GIVE, "Nobody", "Bread", 1, true);
        Act(ActionType.ANM, "Nobody", "ZornHau", 0, true);
        // The five-Bread give with isIt off, the give to an unknown unit and the animation for one
        // leave Gorm's single Bread alone and add no "lost" message.
        Assert.Equal(1, U("Gorm").GetCount("Bread"));
        Assert.DoesNotContain("lost", jdm.Msgs.text);

        Act(ActionType.WND, "foe", "none", 1, true);
        Act(ActionType.WND, "foe", "-1", 1, true);
        Assert.Equal(3, U("Gorm").HP);
        Act(ActionType.MEM, "Bandit", "seen", 0, true);
        Assert.True(U("Bandit").OptionsMemory["seen"]);

        Act(ActionType.ULOK, "Cave", "none", 0, true);
        Assert.True(Find<JGlobal>().JMC.Locs.Find(l => l.Name == "Cave").gameObject.activeSelf);
        // With isIt off, the same action closes the Cave both in the saved location states and on
        // the Location itself.
        Act(ActionType.ULOK, "Cave", "none", 0, false);
        Assert.False(Find<DataSaver>().LocationSaver["Cave"]);
        Assert.False(Find<JGlobal>().JMC.Locs.Find(l => l.Name == "Cave").isOpened);
    }
}
