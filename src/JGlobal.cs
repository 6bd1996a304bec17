/*
 * Drives the game loop as a three-state machine over map, dialog and fight, and owns the inventory
 * and trade panels. Update polls flags set elsewhere (MapControl's Destination, the dialog's
 * isShop, isEnded and isFight, and JBattle's isOver), then switches gmNewSTATE and starts the
 * StartDialog or StartBrawl coroutine on each change. Both coroutines reparent the foe and the
 * player under UnitsRoot and show the matching panel. The inventory and trade lists are rebuilt
 * from scratch by UpdateInvText and UpdateTradeText after every click, selection change or sale,
 * with the selected item marked by asterisks.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// Update only switches on this value, and each branch waits for a flag before moving to the next
/// state.
/// </summary>
public enum GAME_STATE { MAP, DIALOG, FIGHT };

public class JGlobal : MonoBehaviour
{
    public static JGlobal JGref = null;

    public JDialogClass JDC;
    public MapControl JMC;
    public JBattle JBC;
    public Unit Player, Foe;
    public DataSaver DS;

    public RectTransform Selector, Selector_foe, Selector_diag;

    public GameObject ScrollContentPlayer;
    public GameObject ScrollContentTrade1;
    public GameObject ScrollContentTrade2;
    public GameObject ScrollButt;
    public GameObject Weared;
    private Stack<GameObject> InvButtons;
    public GameObject WearButton, TakeOffButton, SellButton, BuyButton;

    public Transform UnitsRoot;  
    /// <summary>
    /// These flags sit beside gmNewSTATE: isDialog and isFight stop the MAP branch from starting a
    /// second encounter, and isTrading and isFight block the inventory toggles.
    /// </summary>
    private bool isReady = false;
    private bool isMap = false;
    private bool isDialog = false;
    private bool isFight = false;
    private bool isInvManagment = false;
    private bool isInvSubmanagment = false;
    private bool isTrading = false;

    public Text GoldsPlayer;
    public Text GoldsTrade1;
    public Text GoldsTrade2;
    public GameObject PlayerInv;
    public GameObject PlayerSubInv;

    public GameObject BattleScr;
    public GameObject TradeInv;

    public Text TradeInvDesc;
    public Text PlayerInvDesc;
    public Text Quests;

    public UnitManager UM;
    
    public Image BackLoc;

    private GAME_STATE gmNewSTATE;

    void Awake()
    {
        // Sets a windowed 400 by 666 resolution before any Start runs.
        Screen.SetResolution(400, 666, false);  
    }

    // Use this for initialization
    void Start ()
    {
        // Every run starts on the map, with the flags reset so that no panel counts as open.
        gmNewSTATE = GAME_STATE.MAP;
        DOTween.Init();
        InvButtons = new Stack<GameObject>();
        isInvManagment = false;
        isInvSubmanagment = false;

        isMap = false;
        isTrading = false;
        isDialog = false;

        isReady = false;

        isFight = false;
       
        // Player is looked up by the name "player" only on this path, so when UM is set in the
        // inspector, Player must be set there too.
        if (UM == null)
        {
            Debug.Log("unit manager lost");
            UM = (UnitManager) FindObjectOfType(typeof(UnitManager));
            Player = UM.GetUnitByName("player");
            Debug.Log(UM);
        }

        // The battle component stays disabled until FightShow(true) fills in both units and
        // enables it.
        JBC = GetComponentInChildren<JBattle>();
        JBC.enabled = false;

        if (DS == null)
        {
            // Takes the first DataSaver found; indexing throws if there is none.
            DS = DataSaver.FindObjectsOfType<DataSaver>()[0];
        }

        Foe = null;

        // Location open states are restored before the icon is moved. Passing false only places
        // the icon at DS.LastLoc without setting Destination, so loading does not start a dialog.
        JMC.UpdateLocsFromDS(DS);
        JMC.GoToInstant(DS.LastLoc, false);

        MapShow(true);
    }

    public void ShowSubInv()
    {
        // Toggles the sub-panel: it slides to y -2 over one second when opened and back to -7 when
        // closed, and closing also hides the wear and take-off buttons.
        if (!isInvSubmanagment)
        {
            isInvSubmanagment = true;
            PlayerSubInv.transform.DOMoveY(-2, 1);
        }
        else
        {
            WearButton.SetActive(false);
            TakeOffButton.SetActive(false);
            isInvSubmanagment = false;
            PlayerSubInv.transform.DOMoveY(-7, 1);
        }

        UpdateInvText();
    }

    public void flipInventory()
    {
        // The inventory cannot be toggled while trading or fighting; the panel slides to x 0 when
        // shown and to -8 when hidden.
        if ((!isTrading) && (!isFight))
        {
            if (!isInvManagment)
            {
                isInvManagment = true;
                PlayerInv.transform.DOMoveX(0f, 0.5f);
            }
            else
            {
                isInvManagment = false;
                PlayerInv.transform.DOMoveX(-8, 0.5f);
            }

            UpdateInvText();
        }
    }

    /// <summary>
    /// Unlike flipInventory, this only moves the panel and leaves isInvManagment unchanged; the
    /// list is rebuilt only when showing.
    /// </summary>
    public void ShowPlayerInv(bool isIt)
    {
        if (isIt)
        {
            PlayerInv.transform.DOMoveX(0f, 0.5f);
            UpdateInvText();
        }
        else
        {
            PlayerInv.transform.DOMoveX(-8, 0.5f);
        }
    }

    /// <summary>
    /// The trade panel enters from the right at x 8, while the player panel leaves to the left at x
    /// -8.
    /// </summary>
    public void ShowTradingInv(bool isIt)
    {
        if (isIt)
        {
            TradeInv.transform.DOMoveX(0f, 0.5f);
            UpdateTradeText();
        }
        else
        {
            TradeInv.transform.DOMoveX(8f, 0.5f);
        }
    }

    public void SellPlayerItem()
    {
        // The price is the seller's GetPrice times its ShoppingBonus, rounded up: 7 with a bonus
        // of 1.2 gives 8.4, so 9, and the foe needs at least 9 gold. A price of 0 or too little
        // gold skips the sale but still refreshes the lists.
        int price = Mathf.CeilToInt(Player.GetPrice() * Player.JU.ShoppingBonus);

        if ((price > 0) && (Foe.GetGold() >= price))
        {
            // The item name is taken before SellItem runs and is then passed to the buyer's
            // BuyItem.
            string ResItem = Player.GetItemSel();

            Player.SellItem(price, 1, UM.IW);
            Foe.BuyItem(ResItem, UM.IW, 1, price);
        }

        UpdateTradeText();
    }

    public void SellFoeItem()
    {
        // Mirror of SellPlayerItem, with the foe selling to the player and the foe's bonus
        // applied.
        int price = Mathf.CeilToInt(Foe.GetPrice() * Foe.JU.ShoppingBonus);

        if ((price > 0) && (Player.GetGold() >= price))
        {
            string resitem = Foe.GetItemSel();

            Foe.SellItem(price, 1, UM.IW);
            Player.BuyItem(resitem, UM.IW, 1, price);
        }

        UpdateTradeText();
    }

    /// <summary>
    /// Same steps for any pair of units, so the rounding and the gold check match both fixed
    /// directions.
    /// </summary>
    public void TransferItem(Unit Seller, Unit Buyer)
    {
        int price = Mathf.CeilToInt(Seller.GetPrice() * Seller.JU.ShoppingBonus);

        if ((price > 0) && (Buyer.GetGold() >= price))
        {
            string resitem = Seller.GetItemSel();

            Seller.SellItem(price, 1, UM.IW);
            Buyer.BuyItem(resitem, UM.IW, 1, price);
        }

        UpdateTradeText();
    }

    public void CloseShop()
    {
        if (isTrading)
        {
            // Clearing isShop on the dialog side keeps the DIALOG branch of Update from reopening
            // the panel on the next frame.
            JDC.JDM.isShop = false;
            isTrading = false;
            ShowTradingInv(isTrading);
        }
    }

    IEnumerator StartDialog()
    {
        // UnitsRoot is hidden again when a dialog ends, so it is reactivated first.
        UnitsRoot.gameObject.SetActive(true);

        Debug.Log("===========Start Dialog=========");

        MapShow(false);
        FightShow(false);

        // Backdrop, foe and dialog file all come from the destination the map reported; the foe is
        // looked up by JMC.SelectedFoe, which a location or an encounter sets.
        BackLoc.sprite = JMC.Destination.Back;
        Foe = UM.GetUnitByName(JMC.SelectedFoe);
        JDC.LoadDiag(JMC.Destination.DialogFile, Foe, Player, UM.Units, UM.IW.Items, DS, JMC.Locs);
        JDC.JDM.BindLocs(JMC);
        JDC.Selector = Selector_diag;

        Foe.transform.parent = UnitsRoot;
        Player.transform.parent = UnitsRoot;

        // The sequence holds no tweens: its start callback shows the dialog panel and its
        // completion callback starts the dialog, in that order.
        var mySequence = DOTween.Sequence().OnStart(() =>{ DialogShow(true); }).OnComplete(() =>{JDC.StartDialog();});
        mySequence.PlayForward();

        yield return null;
    }

    IEnumerator StartBrawl()
    {
        UnitsRoot.gameObject.SetActive(true);
        Debug.Log("===========Start BRAWL=========");

        // A fight started from a dialog reuses that dialog's Foe; only a map encounter, where Foe
        // is still null, looks the foe up by name.
        if (Foe == null)
        {
            Foe = UM.GetUnitByName(JMC.SelectedFoe);
        }

        Foe.transform.parent = UnitsRoot;
        Player.transform.parent = UnitsRoot;

        DialogShow(false);
        MapShow(false);
        FightShow(true);
        // Setting isFight blocks the MAP branch and the inventory toggles until the battle is
        // over.
        isFight = true;

        yield return null;
    }

    // Update is called once per frame
    void Update ()
    {
        switch (gmNewSTATE)
        {
            case GAME_STATE.MAP:
                // MapControl sets Destination on arrival or on an encounter; the DIALOG exit
                // clears it again, so each arrival triggers this once.
                if ((JMC.Destination != null)  && (!isDialog) && (!isFight))
                {
                    DS.LastLoc = JMC.LastLoc;
                    // A destination named "REC" goes straight to a fight with no dialog first.
                    if (JMC.Destination.Name.Equals("REC"))
                    {
                        gmNewSTATE = GAME_STATE.FIGHT;
                        StartCoroutine(StartBrawl());
                    }
                    else
                    {
                        gmNewSTATE = GAME_STATE.DIALOG;
                        isDialog = true;
                        StartCoroutine(StartDialog());  
                    }
                }
            break;

            case GAME_STATE.DIALOG:
                // The dialog raises isShop; isTrading makes the panel open once rather than every
                // frame.
                if (JDC.JDM.isShop && !isTrading)
                {
                    isTrading = true;
                    ShowTradingInv(isTrading);
                }

                // Ending the dialog closes any open shop, drops the foe and returns to the map.
                if (JDC.isEnded)
                {
                    CloseShop();
                    isDialog = false;
                    Foe = null;
                    
                    gmNewSTATE = GAME_STATE.MAP;

                    JDC.JDM.isEnded = false;
                    JDC.JDM.CurrentDialog = null;
                    // Without clearing Destination, the MAP branch would start the same location
                    // again on the next frame.
                    JMC.Destination = null;

                    DialogShow(false);
                    MapShow(true);
                   
                    UnitsRoot.gameObject.SetActive(false);
                }

                // The dialog's fight request is consumed here so that it fires only once.
                if (JDC.JDM.isFight)
                {
                    JDC.JDM.isFight = false;
                    gmNewSTATE = GAME_STATE.FIGHT;
                    StartCoroutine(StartBrawl());
                }
            break;

            case GAME_STATE.FIGHT:
                // After a battle, control goes back to the dialog, which StartDialog reloads from
                // the current destination and JMC.SelectedFoe.
                if (JBC.isOver)
                {
                    isFight = false;
                    FightShow(false);
                  
                    JBC.enabled = false;
                   
                    gmNewSTATE = GAME_STATE.DIALOG;
                    isDialog = true;
                    StartCoroutine(StartDialog());
                }
            break;
        }

        if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.F12))
        {
            // Menu or F12 adds ten of every item listed in UM.IW.Items to the player.
            foreach (PocketItem PI in UM.IW.Items)
            {
                Player.AddItem(PI, 10);
            }
        }

        if (Input.GetKeyDown(KeyCode.I))
        {
            if ((!isTrading) && (!isFight))
            {
                isInvManagment = !isInvManagment;
                ShowPlayerInv(isInvManagment);
                UpdateInvText();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Units and game data are written before quitting; StartClick only offers Continue
            // when files with both names exist.
            UM.SaveToJson("save_units");
            DS.SaveToJson("save_data");

            Application.Quit();
        }

        // Stat changes are polled here, and the flag is cleared so the lists are rebuilt once per
        // change.
        if (Player.isChangedStats)
        {
            Player.isChangedStats = false;
            UpdateInvText();
        }
    }

    public void UnWearPlayer()
    {
        Player.TakeOff();
        // The selection is cleared after each action so that no stale item stays marked.
        Player.Selected = null;
        UpdateInvText();
    }

    public void DropPlayer()
    {
        Player.DropItem(1);
        UpdateInvText();
    }

    public void WearPlayer()
    {
        Player.Wear();
        Player.Selected = null;
        UpdateInvText();
    }

    public void DialogSelMove(int i)
    {
        if (isDialog)
        {
            JDC.MoveSel(i);
        }
    }

    public void UpdateQuests()
    {
        // Only quests whose status is 1 are listed, one memo per line under a fixed heading.
        Quests.text = "Quests:\n";
        foreach (QuestMemo Q in DS.Quests)
        {
            if (Q.status == 1)
            {
                Quests.text += Q.Memo + "\n";
            }
        }
    }

    private void UpdateInvText()
    {
        // Every button under both lists is destroyed, and the lists are rebuilt from Player's worn
        // slots and backpack.
        Button[] oldButtons = ScrollContentPlayer.GetComponentsInChildren<Button>();

        foreach (Button ib in oldButtons)
        {
            // Destroy takes effect at the end of the frame, so listeners are removed first to keep
            // the old buttons from firing in the meantime.
            ib.onClick.RemoveAllListeners();
            Destroy(ib.gameObject);
        }

        Button[] oldButtons2 = Weared.GetComponentsInChildren<Button>();

        foreach (Button ib in oldButtons2)
        {
            ib.onClick.RemoveAllListeners();
            Destroy(ib.gameObject);
        }

        GoldsPlayer.text = Player.Coins.Qnty + Player.Coins.iDesc;

        foreach (PocketItem ii in Player.WearedSlots)
        {
            string txt = ii.iName;
            
            // Stats are appended only for items whose runtime type is exactly WearableItem and
            // whose data is present.
            if (ii.GetType() == typeof(WearableItem))
            {
                WeaponData d = ((WearableItem)ii).GetData();
                if (d != null)
                {
                    txt += " AT:" + d.ATT + " DEF:" + d.DEF + " DX:" + d.DEX;
                }
            }
                      
            GameObject NewInvButton = Instantiate(ScrollButt);
            NewInvButton.transform.SetParent(Weared.transform);
            // SetParent keeps world scale, so local scale is reset to 1 under the layout.
            NewInvButton.transform.localScale = new Vector3(1f, 1f, 1f);
            // Clicking a worn item routes to OnItemSelectOnDoll, which takes the item off on the
            // second click.
            NewInvButton.GetComponent<Button>().onClick.AddListener(() => OnItemSelectOnDoll(ii));

            Text t = NewInvButton.GetComponentInChildren<Text>();          
            
            if (t != null)
            {
                if (ii == Player.Selected)
                {
                    txt = "*" + txt + "*";
                }

                t.text = txt;
            }
        }

        for (int i = 0; i < Player.BackPack.Count; i++)
        {
            // ii is declared inside the loop body, so each listener captures its own item rather
            // than the final index.
            PocketItem ii = Player.BackPack[i];
            string txt = ii.iName + "     x" + ii.Qnty;

            GameObject NewInvButton = Instantiate(ScrollButt);
            NewInvButton.transform.SetParent(ScrollContentPlayer.transform);
            NewInvButton.transform.localScale = new Vector3(1f, 1f, 1f);
            NewInvButton.GetComponent<Button>().onClick.AddListener(() => OnItemSelectInInv(ii));
     
            Text t = NewInvButton.GetComponentInChildren<Text>();       

            if (t != null)
            {
                if (ii == Player.Selected)
                {
                    txt = "*" + txt + "*";
                }

                t.text = txt;
            }
        }

        Vector2 offmin = ScrollContentPlayer.GetComponent<RectTransform>().offsetMin;
        // The scroll content's bottom edge is pushed down by one button height per backpack item:
        // 30-unit buttons and 5 items give an offsetMin.y of -150.
        offmin = new Vector2(offmin.x, -ScrollButt.GetComponent<RectTransform>().sizeDelta.y * Player.BackPack.Count);
        ScrollContentPlayer.GetComponent<RectTransform>().offsetMin = offmin;
    }

    private void UpdateTradeText()
    {
        // Does nothing unless a shop is open; the sale methods call it in either case.
        if (isTrading)
        {
            GoldsTrade1.text = Player.Coins.Qnty + Player.Coins.iDesc;
            GoldsTrade2.text = Foe.Coins.Qnty + Foe.Coins.iDesc;

            Button[] oldButtons = ScrollContentTrade1.GetComponentsInChildren<Button>();

            foreach (Button ib in oldButtons)
            {
                ib.onClick.RemoveAllListeners();
                Destroy(ib.gameObject);
            }

            Button[] oldButtons2 = ScrollContentTrade2.GetComponentsInChildren<Button>();

            foreach (Button ib in oldButtons2)
            {
                ib.onClick.RemoveAllListeners();
                Destroy(ib.gameObject);
            }

            for (int i = 0; i < Player.BackPack.Count; i++)
            {
                PocketItem ii = Player.BackPack[i];
                // The shown price is the one the sale charges: the cost times the bonus, rounded up.
                string txt = ii.iName + "     x" + ii.Qnty + " [" + Mathf.CeilToInt(ii.Cost * Player.JU.ShoppingBonus) + "]" + Player.Coins.iDesc;

                GameObject NewInvButton = Instantiate(ScrollButt);
                NewInvButton.transform.SetParent(ScrollContentTrade1.transform);
                NewInvButton.transform.localScale = new Vector3(1f, 1f, 1f);
                // A selected player item shows the Sell button, and a selected foe item shows the
                // Buy button.
                NewInvButton.GetComponent<Button>().onClick.AddListener(() => OnItemTransfer(Player, ii, SellButton));

                Text t = NewInvButton.GetComponentInChildren<Text>();

                if (t != null)
                {
                    if (ii == Player.Selected)
                    {
                        txt = "*" + txt + "*";
                    }

                    t.text = txt;
                }
            }

            Vector2 offmin = ScrollContentTrade1.GetComponent<RectTransform>().offsetMin;
            offmin = new Vector2(offmin.x, -ScrollButt.GetComponent<RectTransform>().sizeDelta.y * Player.BackPack.Count);
            ScrollContentTrade1.GetComponent<RectTransform>().offsetMin = offmin;

            for (int i = 0; i < Foe.BackPack.Count; i++)
            {
                PocketItem ii = Foe.BackPack[i];
                string txt = ii.iName + "     x" + ii.Qnty + " [" + Mathf.CeilToInt(ii.Cost * Foe.JU.ShoppingBonus) + "]" + Foe.Coins.iDesc;

                GameObject NewInvButton = Instantiate(ScrollButt);
                NewInvButton.transform.SetParent(ScrollContentTrade2.transform);
                NewInvButton.transform.localScale = new Vector3(1f, 1f, 1f);
                NewInvButton.GetComponent<Button>().onClick.AddListener(() => OnItemTransfer(Foe, ii, BuyButton));

                Text t = NewInvButton.GetComponentInChildren<Text>();

                if (t != null)
                {
                    if (ii == Foe.Selected)
                    {
                        txt = "*" + txt + "*";
                    }

                    t.text = txt;
                }
            }

            offmin = ScrollContentTrade2.GetComponent<RectTransform>().offsetMin;
            offmin = new Vector2(offmin.x, -ScrollButt.GetComponent<RectTransform>().sizeDelta.y * Foe.BackPack.Count);
            ScrollContentTrade2.GetComponent<RectTransform>().offsetMin = offmin;
        }
    }

    void OnItemTransfer(Unit Seller, PocketItem ii, GameObject ButtonToShow)
    {
        TradeInvDesc.text = ii.iDesc;
        
        SellButton.SetActive(false);
        BuyButton.SetActive(false);

        ButtonToShow.SetActive(true);

        // Exactly one item across both sides stays selected: both selections are cleared before
        // the seller's is set, and only the matching trade button is left visible.
        Foe.Selected = null;
        Player.Selected = null;
        Seller.Selected = ii;

        UpdateTradeText();
    }

    void OnItemSelectOnDoll(PocketItem ii)
    {
        if (!isInvSubmanagment)
        {
            ShowSubInv();
        }
        
        // A first click on a worn item selects it and offers take-off; a second click on the same
        // item takes it off directly.
        if (ii == Player.Selected)
        {
            Player.TakeOff();
        }
        else
        {
            PlayerInvDesc.text = ii.iDesc;        
            Player.Selected = ii;
            WearButton.SetActive(false);
            TakeOffButton.SetActive(true);
        }

        UpdateInvText();
    }

    void OnItemSelectInInv(PocketItem ii)
    {
        // Selecting an item opens the sub-panel if it is closed, but never closes it.
        if (!isInvSubmanagment)
        {
            ShowSubInv();
        }

        // A backpack item is worn on the second click; the first click only selects it and offers
        // the wear button.
        if (ii == Player.Selected)
        {
            Player.Wear();
        }
        else
        {
            PlayerInvDesc.text = ii.iDesc;
            Player.Selected = ii;
            WearButton.SetActive(true);
            TakeOffButton.SetActive(false);
        }

        UpdateInvText();
    }

    public void FightShow(bool isH)
    {
        if (isH)
        {
            // Both units are set before InitBattle, and the component is enabled only afterwards.
            JBC.Foe = Foe;
            JBC.Player = Player;
            JBC.InitBattle();
            JBC.enabled = true;
            // The battle screen slides in to y -0.35 and out to y 15.
            BattleScr.transform.DOMoveY(-0.35f, 0.5f);
        }
        else
        {
            BattleScr.transform.DOMoveY(15f, 0.5f);
        }
    }

    public void DialogShow(bool isH)
    {
        // Quests are hidden whether the dialog is shown or hidden; MapShow brings them back.
        Quests.gameObject.SetActive(false);
        JDC.transform.GetChild(0).gameObject.SetActive(isH);
    }

    public void MapShow(bool isH)
    {
        JMC.gameObject.SetActive(isH);
        Quests.gameObject.SetActive(isH);
        // The quest list is refreshed every time the map is shown or hidden.
        UpdateQuests();
    }
}
