// The host's scenes (the engine's part, not the game's): each builder creates the objects and
// components a scene holds, with the field values and button wiring the scene would set.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Panels that slide: what is inside shows only while the panel is near the middle.</summary>
    public static readonly HashSet<Transform> Slides = new HashSet<Transform>();

    /// <summary>
    /// Each name maps to the builder Host runs when SceneManager.LoadScene asks for it, at the end
    /// of that frame. Shell.Start loads "Start"; a name not registered here makes Host's dictionary
    /// lookup throw.
    /// </summary>
    public static void Register()
    {
        Host.AddScene("Start", BuildStart);
        Host.AddScene("JTestMap1", BuildMap);
        Host.AddScene("LooseWait", BuildLooseWait);
    }

    /// <summary>
    /// Creates an object with a RectTransform under parent, or at the root when parent is null, at
    /// the given local position. With active false it and everything under it are hidden from
    /// Shell, whose OnScreen needs activeInHierarchy.
    /// </summary>
    static GameObject Go(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent);
        g.transform.localPosition = new Vector3(x, y);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Shell.OnScreen hides whatever is under a slide whose world x or y is 6 or more away from 0.
    /// PlayerInv, made at x -8, starts hidden and shows once its x is brought inside -6..6.
    /// </summary>
    static Transform Slide(string name, Transform parent, float x, float y)
    {
        Transform t = Go(name, parent, x, y).transform;
        Slides.Add(t);
        return t;
    }

    /// <summary>
    /// Shell.Screen skips texts that are empty after trimming, so a label left at "" prints nothing
    /// until game code writes to it.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Go(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Shell prints an Image only when its name ends in "Bar", as its fill in percent (fillAmount
    /// 0.5 gives "50%"), so Background and the bubbles never print.
    /// </summary>
    static Image Img(string name, Transform parent) => Go(name, parent).AddComponent<Image>();

    /// <summary>
    /// The label goes on a child named "Text" because Shell prints a Text whose parent has a Button
    /// in brackets, and it finds buttons by that label. A null click gives a button with no
    /// listener.
    /// </summary>
    static GameObject Btn(string name, Transform parent, string label, Action click, bool active = true)
    {
        GameObject g = Go(name, parent, 0, 0, active);
        Button b = g.AddComponent<Button>();
        Label("Text", g.transform, label);
        if (click != null) b.onClick.AddListener(() => click());
        return g;
    }

    static void BuildStart()
    {
        // Keeps Slides to the panels of the scene being built rather than those of the scene just
        // destroyed.
        Slides.Clear();
        Transform menu = Go("Menu", null).transform;
        Label("Title", menu, "Main menu");
        // While a builder runs, Host holds back Awake until it returns. Fields set right after
        // AddComponent here, such as cont and JU, are therefore in place before the scripts' Awake
        // and Start.
        StartClick sc = new GameObject("StartClick").AddComponent<StartClick>();
        Btn("NewGame", menu, "New Game", () => sc.SelectStart(1));
        sc.cont = Btn("Continue", menu, "Continue", () => sc.SelectStart(2)).GetComponent<Button>();
        new GameObject("DataSaver").AddComponent<DataSaver>();

        // UnitManager gathers its child units in Awake, so each AddUnit parents its unit under it.
        // If a UnitManager already exists from an earlier load, this one destroys its own object
        // in Awake.
        Transform um = new GameObject("UnitManager").AddComponent<UnitManager>().transform;
        // Pocket items are "name#count" for Unit.Fill. "Bread#2" gives 2 Bread and "Potion#1"
        // gives 1 Potion, while a name missing from the item catalogue adds nothing.
        AddUnit(um, "player", 1, 4, 10, 1f, new[] { "Bread#2", "Potion#1" }, new[] { "Dagger" }, new string[0]);
        AddUnit(um, "Mira", 1, 3, 30, 1.5f, new[] { "Potion#3", "Rope#2", "Shield#1", "Sword#1" }, new string[0], new string[0]);
        AddUnit(um, "Gorm", 3, 4, 20, 1.2f, new[] { "Bread#1" }, new[] { "Axe" }, new[] { "rope" });
        AddUnit(um, "Bandit", 2, 2, 8, 1f, new[] { "Mask#1" }, new[] { "Dagger" }, new string[0]);
    }

    /// <summary>
    /// Unit.Awake fetches the Animator, and AnmPlay and SetAnimSpeed use it unchecked. JU.Name
    /// becomes Unit.Name in Start, the key for UnitManager.GetUnitByName, the saves and the Foe
    /// names used by the map's locations.
    /// </summary>
    static void AddUnit(Transform um, string name, int cr, int hp, int gold, float bonus, string[] pocket, string[] worn, string[] known)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(um);
        g.AddComponent<Animator>();
        g.AddComponent<Unit>().JU = new JUnitSO
        {
            name = name, Name = name, CR = cr, Health = hp, StartGold = gold, ShoppingBonus = bonus,
            PrePocketItems = new List<string>(pocket), PreWearedItems = new List<string>(worn), PreKnownOptions = new List<string>(known)
        };
    }

    static void BuildMap()
    {
        Slides.Clear();
        // Prefabs sits at x 100, far outside Shell's 6-unit middle, so ScrollButt under it is
        // never printed or found by "click".
        Transform prefabs = Slide("Prefabs", null, 100, 0);
        GameObject scrollButt = Btn("ScrollButt", prefabs, "", null);
        scrollButt.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 30);

        MapControl map = new GameObject("Map").AddComponent<MapControl>();
        map.MapName = "JTestMap1";
        map.TravelerIco = Go("Traveler", map.transform);
        AddLocation(map, "Village", "Oakford village", "Mira", "village", -150, 100, true);
        AddLocation(map, "Arena", "Gorm's arena", "Gorm", "arena", 150, 100, true);
        AddLocation(map, "Cave", "Bandit cave", "Bandit", "cave", 0, 250, false).REprob = 50;
        AddLocation(map, "REC", "The north road", "Bandit", "rec", 0, -150, true);

        JGlobal jg = new GameObject("Game").AddComponent<JGlobal>();
        JBattle jb = new GameObject("Battle").AddComponent<JBattle>();
        // Host runs Start and Update only for enabled scripts, so JBattle does nothing until
        // something enables it.
        jb.transform.SetParent(jg.transform);
        jb.enabled = false;
        jg.JMC = map;
        jg.ScrollButt = scrollButt;
        jg.UnitsRoot = new GameObject("UnitsRoot").transform;
        jg.UnitsRoot.gameObject.SetActive(false);

        Transform ui = Go("Canvas", null).transform;
        jg.BackLoc = Img("Background", ui);
        jg.Quests = Label("Quests", ui);
        jg.Selector_diag = Go("Selector", ui).GetComponent<RectTransform>();
        Btn("Inventory", ui, "Inventory", jg.flipInventory);

        Transform inv = Slide("PlayerInv", ui, -8, 0);
        jg.PlayerInv = inv.gameObject;
        jg.GoldsPlayer = Label("Gold", inv);
        jg.Weared = Go("Worn", inv);
        jg.ScrollContentPlayer = Go("Backpack", inv);
        // PlayerSubInv is a slide of its own, 7 below PlayerInv, so it stays hidden while
        // PlayerInv sits at y 0.
        Transform sub = Slide("PlayerSubInv", inv, 0, -7);
        jg.PlayerSubInv = sub.gameObject;
        jg.PlayerInvDesc = Label("ItemInfo", sub);
        // Wear, Take off, Sell and Buy start inactive. Buy calls SellFoeItem.
        jg.WearButton = Btn("Wear", sub, "Wear", jg.WearPlayer, false);
        jg.TakeOffButton = Btn("TakeOff", sub, "Take off", jg.UnWearPlayer, false);
        Btn("Drop", sub, "Drop", jg.DropPlayer);

        Transform trade = Slide("TradeInv", ui, 8, 0);
        jg.TradeInv = trade.gameObject;
        jg.GoldsTrade1 = Label("PlayerGold", trade);
        jg.ScrollContentTrade1 = Go("PlayerGoods", trade);
        jg.GoldsTrade2 = Label("TraderGold", trade);
        jg.ScrollContentTrade2 = Go("TraderGoods", trade);
        jg.TradeInvDesc = Label("TradeInfo", trade);
        jg.SellButton = Btn("Sell", trade, "Sell", jg.SellPlayerItem, false);
        jg.BuyButton = Btn("Buy", trade, "Buy", jg.SellFoeItem, false);
        Btn("CloseShop", trade, "Close shop", jg.CloseShop);

        JDialogClass jdc = new GameObject("Dialog").AddComponent<JDialogClass>();
        jg.JDC = jdc;
        // The dialogue panel starts inactive, hiding all its labels and buttons from Shell.
        Transform panel = Go("DialoguePanel", jdc.transform, 0, 0, false).transform;
        jdc.TextOutBox = Label("Dialogue", panel);
        jdc.FoeText = Label("They say", panel);
        jdc.PlayerText = Label("You say", panel);
        jdc.Messages = Label("Messages", panel);
        jdc.FBubl = Img("FoeBubble", panel);
        jdc.PBubl = Img("PlayerBubble", panel);
        jdc.Bubles = new List<Sprite> { new Sprite() };
        Btn("Up", panel, "Up", () => jg.DialogSelMove(-1));
        Btn("Down", panel, "Down", () => jg.DialogSelMove(1));
        Btn("Choose", panel, "Choose", jdc.SetSel);
        Btn("Skip", panel, "Skip", jdc.BigClick);

        // BattleScreen starts 15 above the middle, out of view. SidePanel and LootScreen are
        // slides inside it with offsets of 19 of their own.
        Transform bs = Slide("BattleScreen", ui, 0, 15);
        jg.BattleScr = bs.gameObject;
        jb.Msg = Label("BattleLog", bs);
        jb.MaxTime = 6;
        jb.MaxPauseDefault = 3;
        jb.TimeBar = Img("TimeBar", bs);
        jb.PHPBar = Img("PlayerHPBar", bs);
        jb.FHPBar = Img("FoeHPBar", bs);
        jb.LastHitBar = Img("LastHitBar", bs);
        jb.Aprtbar = Go("APRT", bs).AddComponent<APRTBars>();
        jb.Aprtbar.RageFoeBar = Img("FoeRageBar", jb.Aprtbar.transform);
        jb.Aprtbar.RagePlayerBar = Img("PlayerRageBar", jb.Aprtbar.transform);
        jb.Aprtbar.APFoeBar = Img("FoeAPBar", jb.Aprtbar.transform);
        jb.Aprtbar.APPlayerBar = Img("PlayerAPBar", jb.Aprtbar.transform);
        Transform marks = Go("Marks", bs).transform;
        jb.PlayerActionMark = Go("PlayerMark", marks, 0, 0, false);
        GameObject foeMark = Go("FoeMark", marks, 0, 0, false);
        TimeMarker tm = foeMark.AddComponent<TimeMarker>();
        tm.Bar = Go("Bar", foeMark.transform).transform;
        tm.Markers = new Image[5];
        // The five markers and FoeMark itself start inactive. The names Move0 to Move4 do not end
        // in "Bar", so Shell never prints them.
        for (int i = 0; i < 5; i++) tm.Markers[i] = Go("Move" + i, foeMark.transform, 0, 0, false).AddComponent<Image>();
        jb.FoeActionMark = foeMark;
        jb.WoundPS = Go("Wound", bs).AddComponent<ParticleSystem>();
        jb.WaistedPS = Go("Wasted", bs).AddComponent<ParticleSystem>();
        jb.WaistedPSFoe = Go("WastedFoe", bs).AddComponent<ParticleSystem>();
        jb.BlockPS = Go("Block", bs).AddComponent<ParticleSystem>();
        jb.BleedPS = Go("Bleed", bs).AddComponent<ParticleSystem>();
        jb.SpellPS = Go("Spell", bs).AddComponent<ParticleSystem>();
        // Each battle button passes JBattle.JoyButtons a code: 0, 1, 2, 3 and 99 here, and 5 for
        // Clash on the side panel.
        Btn("Raise", bs, "Raise", () => jb.JoyButtons(0));
        Btn("Mid", bs, "Mid", () => jb.JoyButtons(1));
        Btn("Low", bs, "Low", () => jb.JoyButtons(2));
        Btn("Defend", bs, "Defend", () => jb.JoyButtons(3));
        Btn("EndTurn", bs, "End turn", () => jb.JoyButtons(99));

        Transform side = Slide("SidePanel", bs, 0, 19);
        jb.SidePanel = side.gameObject;
        jb.PauseBar = Img("PauseBar", side);
        jb.RageBar = Img("RageBar", side);
        jb.RageCountText = Label("RageCount", side);
        Btn("Clash", side, "Clash", () => jb.JoyButtons(5));
        Btn("Rage", side, "Rage", jb.UseRage);

        Transform loot = Slide("LootScreen", bs, 19, 0);
        jb.LootScreen = loot.gameObject;
        jb.ResText = Label("Result", loot);
    }

    /// <summary>
    /// The open flag sets both the object's active state and isOpened. The Text on the location
    /// object prints as "Village: Oakford village". With no Button there, "click Village" finds the
    /// object by name, and Host.Click calls OnMouseDown of its scripts.
    /// </summary>
    static Location AddLocation(MapControl map, string name, string label, string foe, string dialog, float x, float y, bool open)
    {
        GameObject g = Go(name, map.transform, x, y, open);
        Location l = g.AddComponent<Location>();
        l.Name = name;
        l.Foe = foe;
        l.DialogFile = dialog;
        l.isOpened = open;
        l.Back = new Sprite();
        g.AddComponent<Text>().text = label;
        return l;
    }

    static void BuildLooseWait()
    {
        Slides.Clear();
        Transform ui = Go("Canvas", null).transform;
        LooseWait lw = new GameObject("LooseWait").AddComponent<LooseWait>();
        lw.TimeLeft = Label("TimeLeft", ui);
        Btn("SpeedUp", ui, "Speed up", () => lw.SpeedUp(60));
    }
}
