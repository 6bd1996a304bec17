/*
 * Holds the state of one loaded dialogue and moves it from option to option. IterateDialog copies
 * the chosen option's phrases and actions into PhrasesStack and ActionStack. ShowText then pops
 * phrase text in chunks of up to 110 characters into the foe or player text box. DoActions applies
 * each queued action to units, quests, locations and option flags, and CollectOptions then
 * rebuilds ActiveOptions from the options whose flags and cases pass. CurSel and CurOption carry
 * the player's choice from MoveSel to the next IterateDialog, so a round goes IterateDialog,
 * ShowText until it returns 0, DoActions, then MoveSel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class JDialogManager
{
    public List<Location> Locs;
    public MapControl MCcontrol;
    /// <summary>
    /// Filled by LoadFromJson; ShowText, DoActions and CollectOptions read it directly, so it must
    /// be loaded before they run.
    /// </summary>
    public JDialog CurrentDialog;
    public JOption CurOption;
    public List<JOption> ActiveOptions;
    public List<JAction> ActionStack;
    public List<JPhrase> PhrasesStack;
    /// <summary>
    /// Index into ActiveOptions, or -1 when nothing is chosen; IterateDialog resets it to -1.
    /// </summary>
    public int CurSel;
    public bool isEnded;
    public Text FT;
    public Text PT;
    public Image Pbubl;
    public Image Fbubl;
    int PEmo;
    int FEmo;
    public List<Sprite> Bubles;
    public Text Msgs;
    /// <summary>
    /// False while ShowText still has phrase text to show, and true once the stack is empty.
    /// </summary>
    public bool isReadyToSel;
    /// <summary>
    /// Raised by ATTK and SHP actions; a dialogue end clears isShop but leaves isFight as it is.
    /// </summary>
    public bool isFight;
    public bool isShop;

    /// <summary>
    /// Rest of the phrase now being shown; when it is empty, the next ShowText starts on
    /// PhrasesStack[0].
    /// </summary>
    string phrasalCollector;
    /// <summary>
    /// Teller ID of that phrase; only "foe" goes to FT, and any other ID goes to PT.
    /// </summary>
    string phrasalTarget;

    public List<Unit> Units;
    public List<PocketItem> ItemLib;
    Unit Foe;
    Unit Player;
    DataSaver DS;

    /// <summary>
    /// Starts with no choice (CurSel -1) and selection open; the UI, units and lists are set
    /// through the public fields afterwards.
    /// </summary>
    public JDialogManager(DataSaver ds)
    {
        DS = ds;
        phrasalCollector = string.Empty;
        phrasalTarget = "player";
        CurOption = null;
        isReadyToSel = true;
        isEnded = false;
        CurSel = -1;
        ActiveOptions = new List<JOption>();
        ActionStack = new List<JAction>();
        PhrasesStack = new List<JPhrase>();
    }

    public void SetPlayer(Unit P)
    {
        Player = P;
    }

    public void SetFoe(Unit F)
    {
        Foe = F;
    }

    /// <summary>
    /// GOTO actions call MCcontrol, so this must be bound before such an action runs.
    /// </summary>
    public void BindLocs(MapControl MC)
    {
        MCcontrol = MC;
       
    }

    /// <summary>
    /// Wraps at both ends: with 4 options, moving up from 0 gives 3 and moving down from 3 gives 0.
    /// From the unset -1, down gives 0 and up gives -2, which wraps to 3. With no options, nothing
    /// changes.
    /// </summary>
    public void MoveSel(int n)
    {
        if (ActiveOptions.Count > 0)
        {
            CurSel += n;
            if (CurSel < 0) CurSel = ActiveOptions.Count - 1;
            if (CurSel >= ActiveOptions.Count) CurSel = 0;
            CurOption = ActiveOptions[CurSel];
        }
    }

    /// <summary>
    /// Actions run in list order, so a later action sees the changes of an earlier one;
    /// ActiveOptions is rebuilt at the end whatever the stack held.
    /// </summary>
    public void DoActions()
    {
        if (ActionStack.Count > 0)
        {
            int tmpToInt=-1;
            Unit tmp;
            string tmpID=string.Empty;

            foreach (JAction ja in ActionStack)
            {
                switch (ja.AType)
                {
                    
                    case ActionType.ANM: //------------------animate player or foe
                        
                        // "player" picks Player. Otherwise "foe" picks Foe, and then a unit in
                        // Units whose Name matches the ID, if any, takes its place; IDdonor is
                        // passed on to AnmPlay.
                        tmpID = ja.IDrecipient;
                        tmp = null;
                        if (ja.IDrecipient.Equals("player")) tmp = Player;
                        else
                        {
                            if (ja.IDrecipient.Equals("foe")) tmp = Foe;
                            foreach (Unit u in Units)
                            {
                                if (u.Name.Equals(tmpID))
                                {
                                    tmp = u;
                                    break;
                                }

                            }
                        }
                        if (tmp != null) tmp.AnmPlay(ja.IDdonor);
                        break;
                    case ActionType.WND: //-----------------set wounds to the player or foe
                        tmpID = ja.IDrecipient;
                        tmp = null;
                        if (ja.IDrecipient.Equals("player")) tmp = Player;
                        else
                        {
                            if (ja.IDrecipient.Equals("foe")) tmp = Foe;
                            foreach (Unit u in Units)
                            {
                                if (u.Name.Equals(tmpID))
                                {
                                    tmp = u;
                                    break;
                                }

                            }
                        }
                        if (tmp != null)
                        {
                            // The wound change applies when IDdonor parses to a non-negative
                            // number, or fails to parse, which int.TryParse turns into 0. ja.isIt
                            // chooses between passing Qnty and passing -Qnty.
                            int.TryParse(ja.IDdonor, out tmpToInt);
                            if (ja.isIt)
                            {
                                if (tmpToInt >= 0)
                                {
                                    tmp.WoundMe(ja.Qnty);
                                    Debug.Log("setting " + ja.IDrecipient + " " + ja.IDdonor + " wounds to" + ja.Qnty);
                                }
                            }
                            else
                            {
                                
                                if (tmpToInt >= 0)
                                {
                                    tmp.WoundMe(-ja.Qnty);
                                }
                                Debug.Log("removing " + ja.IDrecipient + " " + ja.IDdonor + " wounds " + ja.Qnty);
                            }
                        }
                        break;
                    case ActionType.CSR: //-------------------------------change the enabling case of option to override the provided case
                        // Sets the override flag on every option with that ID; CollectOptions then
                        // ignores isEnabled for that option and goes by its case alone.
                        int.TryParse(ja.IDrecipient, out tmpToInt);
                        foreach (JOption jor in CurrentDialog.Options)
                        {
                            if (jor.ID == tmpToInt)
                            {
                                Debug.Log(jor.ID + " overrided to" + ja.isIt);
                                jor.isCaseOverEnabled = ja.isIt;
                            }
                        }
                        break;
                    case ActionType.SHP:
                        isShop = true;
                        break;
                    case ActionType.QST: //----------------------start quest
                        // Qnty becomes the status of every quest with that name; CheckCase reads 1
                        // as active, 2 as finished and 3 as failed.
                        foreach (QuestMemo qm in DS.Quests)
                        {
                            if (qm.name.Equals(ja.IDrecipient))
                            {
                                Debug.Log("Changing Quest" + ja.IDrecipient + "to " + ja.Qnty);
                                qm.status = ja.Qnty;
                            }
                        }
                        break;
                    case ActionType.GOTO:
                        foreach(Location L in Locs)
                        {
                            if (L.Name.Equals(ja.IDrecipient))
                            {
                                Debug.Log("Traveling to " + ja.IDrecipient);
                                // Only the first location with a matching name is travelled to.
                                // Travelling ends the dialogue; the traveler walks there once the
                                // map shows again, and the location's dialogue opens on arrival.
                                MCcontrol.GoTo(L);
                                isEnded = true;
                                break;
                            }
                        }
                        break;
                    case ActionType.MAP:
                        Debug.Log("Changing Map to " + ja.IDrecipient);
                        // Loads the scene named by IDrecipient and marks the dialogue ended.
                        SceneManager.LoadScene(ja.IDrecipient);
                        isEnded = true;
                        break;
                    case ActionType.MEM: //-------------------memory-----------
                        Debug.Log("setting " + ja.IDrecipient + " " + ja.IDdonor + " memory to" + ja.isIt);
                        tmpID = ja.IDrecipient;
                        tmp = null;
                        if (ja.IDrecipient.Equals("player")) tmp = Player;
                        else
                        {
                            if (ja.IDrecipient.Equals("foe")) tmp = Foe;
                            foreach (Unit u in Units)
                            {
                                if (u.Name.Equals(tmpID))
                                {
                                    tmp = u;
                                    break;
                                }

                            }
                        }
                       
                        if (tmp != null)
                        {
                            
                            // Memory is keyed by IDdonor; a later MEM on the same key overwrites
                            // the stored value, which the MEM case in CheckCase reads.
                            if (tmp.OptionsMemory == null)
                                tmp.OptionsMemory = new Dictionary<string, bool>();
                            if (!tmp.OptionsMemory.ContainsKey(ja.IDdonor))
                                tmp.OptionsMemory.Add(ja.IDdonor, ja.isIt);
                            else tmp.OptionsMemory[ja.IDdonor] = ja.isIt;
                       }
                        break;
                    case ActionType.ATTK: //-----------------to turn off dialog
                        // Sets isFight and closes any shop; the dialogue itself is not marked
                        // ended here.
                        isFight = true;
                        isShop = false;
                        Debug.Log("End dialog,fight==============///");
                        break;
                    case ActionType.ULOK: //-----------unlock location        
                        foreach (Location loca in Locs)
                        {
                            // Every matching location is saved through DataSaver, activated or
                            // deactivated, and reported in Msgs; LOK cases later read that active
                            // state.
                            if (loca != null && loca.Name.Equals(ja.IDrecipient))
                            {
                                Msgs.text += "\nLocation " + ja.IDrecipient + " changed status";
                                DS.SaveLoc(loca.Name, ja.isIt);
                                loca.Activate(ja.isIt);
                            }
                        }
                        break;
                    case ActionType.GRUP: //--Enable/disable groupped options
                        // Sets isEnabled on every option of the group; an unparsable ID becomes 0
                        // and so targets group 0.
                        int.TryParse(ja.IDrecipient, out tmpToInt);
                        foreach (JOption jor in CurrentDialog.Options)
                        {
                            if (jor.GroupID==tmpToInt)
                            {
                                jor.isEnabled = ja.isIt;
                            }
                        }
                        break;
                    case ActionType.GIVE: //------------give to instance player or foe item
                        Debug.Log("giving " + ja.IDrecipient + " " + ja.IDdonor+" "+ja.Qnty+" items");
                        tmpID = ja.IDrecipient;
                        tmp = null;
                        if (ja.IDrecipient.Equals("player")) tmp = Player;
                        else
                        {
                            if (ja.IDrecipient.Equals("foe")) tmp = Foe;
                            foreach (Unit u in Units)
                            {
                                if (u.Name.Equals(tmpID))
                                {
                                    tmp = u;
                                    break;
                                }
                               
                            }
                        }
                        

                        if (tmp != null)
                        {
                            Debug.Log("Target: "+tmp + " "+Foe.Name);
                            // Giving adds Qnty of each library item named IDdonor; taking reports
                            // a loss only when RemoveItem returns true.
                            if (ja.isIt)
                            {
                                foreach (PocketItem pi in ItemLib)
                                {
                                    if (pi.iName.Equals(ja.IDdonor))
                                    {
                                        Debug.Log(tmp + " " + pi.ToString());
                                        Msgs.text += "\n "+tmp+" get "+pi.iName;
                                        tmp.AddItem(pi,ja.Qnty);
                                    }
                                }
                            }
                            else
                            {
                                if (tmp.RemoveItem(ja.IDdonor,ja.Qnty)){
                                    Msgs.text += "\n" + tmp.Name + " lost " + ja.IDdonor + " " + ja.Qnty;
                                    Debug.Log("removed " + ja.IDrecipient + " " + ja.IDdonor+" "+ja.Qnty+" items");
                                }                            
                            }
                        }
                        break;
                    case ActionType.OPTN: //------------------enable/disable option by index for instant effect
                        // Like GRUP but by option ID; an override set by CSR still takes
                        // precedence in CollectOptions.
                        int.TryParse(ja.IDrecipient,out tmpToInt);
                        foreach (JOption jor in CurrentDialog.Options)
                        {
                            if (jor.ID==tmpToInt)
                            {
                                Debug.Log(jor.ID + " activated to" + ja.isIt);
                                jor.isEnabled = ja.isIt;
                            }
                        }
                        break;
                    case ActionType.END:
                        Debug.Log("End dialog==============///");
                        isEnded=true;
                        break;
                    default:
                        Debug.Log("doing nothing" + ja);
                        break;
                }
            }
        }
         // A dialogue end clears isShop; ActiveOptions is then cleared and rebuilt from the
         // current option flags and cases.
         if(isEnded)isShop = false;
        ActiveOptions.Clear();
        CollectOptions();
    }

    /// <summary>
    /// Each call shows one chunk and returns its length, or returns 0 once PhrasesStack is empty;
    /// that case hides both text boxes and opens selection.
    /// </summary>
    public int ShowText()
    {
        Debug.Log("Showing texts "+PhrasesStack.Count);
        int symbols = 0;
        int slots = 110;
        int slt = slots;
        if (PhrasesStack.Count == 0)
        {
            PT.gameObject.SetActive(false);
            FT.gameObject.SetActive(false);
            isReadyToSel = true;
        }
        else
        {
            string chunk = string.Empty;
            if (phrasalCollector.Length == 0)
            {
                phrasalCollector = PhrasesStack[0].Text;
                phrasalTarget = PhrasesStack[0].IDteller;
                // Both bubbles take the sprite at the index of the phrase's emotion, so Bubles
                // needs one entry per EmoType value.
                Pbubl.sprite = Bubles[(int)PhrasesStack[0].ET];
                Fbubl.sprite = Bubles[(int)PhrasesStack[0].ET];
            }
            if (phrasalCollector.Length <= slt)
            {
                chunk = phrasalCollector;
                phrasalCollector = string.Empty;
                // A phrase leaves the stack only with its last chunk, so the stack count still
                // includes the phrase being shown.
                PhrasesStack.RemoveAt(0);
            }
            else
            {
                while ((slt > 0) && (phrasalCollector[slt - 1] != ' ') && (phrasalCollector[slt - 1] != '\n')) slt--;
                // Without a space or line break in the chunk, the phrase is cut at the chunk's end.
                if (slt == 0) slt = slots;
                // Cuts after the last space or line break within the first 110 characters. A
                // 150-character phrase whose last such space is at index 104 gives a 105-character
                // chunk ending in that space and leaves 45 characters for the next call.
                chunk = phrasalCollector.Substring(0, slt);
                phrasalCollector = phrasalCollector.Remove(0, slt);
                slt = slots;            
            }
            isReadyToSel = false;
            // FT takes the dialogue's colour; PT keeps its own.
            FT.color = CurrentDialog.MyColor;
            symbols = chunk.Length;
            if (phrasalTarget.Equals("foe"))
            {
                PT.gameObject.SetActive(false);
                FT.gameObject.SetActive(true);
                FT.text = chunk;
            }
            else
            {
                FT.gameObject.SetActive(false);
                PT.gameObject.SetActive(true);
                PT.text = chunk;
            }
                
        }

         return symbols;
    }
    /// <summary>
    /// Plays the dialogue's Intro option the same way as a chosen one.
    /// </summary>
    public void ShowIntro()
    {      
        CurOption = CurrentDialog.Intro;
        IterateDialog();
    }

    public void CollectPhrases()
    {
        Debug.Log("Collecting phrases in active option");
        if (CurOption != null)
        {            
            foreach(JPhrase jp in CurOption.Phrases)
            {
                
                PhrasesStack.Add(jp);
            }             
        }
    }
       
    /// <summary>
    /// With no option chosen, both stacks end up empty, so the next round shows nothing and only
    /// re-collects options.
    /// </summary>
    public void IterateDialog()
    {
        PhrasesStack.Clear();
        ActionStack.Clear();
        Debug.Log("Iterating Dialog");
        if (CurOption != null)
        {
            CollectPhrases();
            foreach(JAction ja in CurOption.Actions)
            {
                
                ActionStack.Add(ja);
            }
            CurOption = null;
            CurSel = -1;
        }
    }

    /// <summary>
    /// Returns true only when the named condition holds; any case type not handled here, NONE
    /// included, passes.
    /// </summary>
    public bool CheckCase(JSubCase jsc)
    {
        bool check =false;
        Unit tmp = null;
        string tmpID = jsc.IDrecipient;
        
        switch (jsc.CType)
        {
            case CaseType.QST: //-------------quest exist
                // Any quest with that name at status 1 makes the case pass.
                foreach (QuestMemo qm in DS.Quests)
                {
                    if (qm.name.Equals(jsc.IDrecipient))
                    {
                        if (qm.status==1)
                        {
                            Debug.Log("Quest" + jsc.IDrecipient + "is active");
                            check = true;
                        }
                    }
                }
                break;
            case CaseType.QST_OK: //------------------quest finished
                foreach (QuestMemo qm in DS.Quests)
                {
                    if (qm.name.Equals(jsc.IDrecipient))
                    {
                        if (qm.status == 2)
                        {
                            Debug.Log("Quest" + jsc.IDrecipient + "is finished");
                            check = true;
                           
                        }
                    }
                }
                break;
            case CaseType.QST_NOK: //------------------quest canseled
                foreach (QuestMemo qm in DS.Quests)
                {
                    if (qm.name.Equals(jsc.IDrecipient))
                    {
                        if (qm.status == 3)
                        {
                            Debug.Log("Quest" + jsc.IDrecipient + "is failed");
                            check = true;
                        }
                    }
                }
                break;

            case CaseType.MEM: //--------------memory------------
                if (jsc.IDrecipient.Equals("foe")) tmp = Foe;
                else if (jsc.IDrecipient.Equals("player")) tmp = Player;
                else
                {
                    // Unlike the lookups in DoActions, this loop does not stop at a match, so the
                    // last unit in Units with that Name is used.
                    foreach (Unit u in Units)
                    {
                        if (u.Name.Equals(tmpID))
                        {
                            tmp = u;
                        }

                    }
                }
              // Passes only when the unit's memory holds IDcase set to true; a missing key counts
              // as false.
              if(tmp!=null)  
                if (tmp.OptionsMemory != null)
                    if (tmp.OptionsMemory.ContainsKey(jsc.IDcase) &&    tmp.OptionsMemory[jsc.IDcase] == true)  
                    {
                        Debug.Log(jsc.IDrecipient + " knows" + jsc.IDcase);
                        check = true;
                    }
                break;
            case CaseType.LOK: //----------location unlocked
                if (jsc.IDrecipient.Equals("foe")) tmp = Foe;
                else if (jsc.IDrecipient.Equals("player")) tmp = Player;
                else
                {
                    foreach (Unit u in Units)
                    {
                        if (u.Name.Equals(tmpID))
                        {
                            tmp = u;
                        }

                    }
                }
               // A unit must resolve, but the result depends only on whether a location named
               // IDcase is active in the scene.
               if(tmp!=null)
                foreach (Location loca in Locs)
                    {
                        if (loca != null && loca.Name.Equals(jsc.IDcase))
                        {
                            if (loca.gameObject.activeSelf==true)
                            {
                                Debug.Log("\nLocation " + jsc.IDcase+ "is known");
                                check = true;
                            }
                        }
                    }
                break;
            case CaseType.CHECK: //----------check for items-----------
                if (jsc.IDrecipient.Equals("foe")) tmp = Foe;
                else if (jsc.IDrecipient.Equals("player")) tmp = Player;
                else
                {
                    foreach (Unit u in Units)
                    {
                        if (u.Name.Equals(tmpID))
                        {
                            tmp = u;
                        }

                    }
                }
                if (tmp != null)
                {
                    int cnt = 0;
                    // The quantities of every backpack stack with that name are summed: stacks of
                    // 2 and 3 meet a Qnty of 5 but not 6.
                    foreach (PocketItem pi in tmp.BackPack)
                    {
                        if (pi.iName.Equals(jsc.IDcase))
                        {
                            cnt += pi.Qnty;
                        }
                    }
                    if (cnt >= jsc.Qnty)
                    {
                        Debug.Log(tmp+" has more("+cnt+") "+jsc.IDcase+" items then "+jsc.Qnty);
                        check = true;
                    }
                }
                break;
            case CaseType.BPRM: //----------battle prop case HP etc
                if (jsc.IDrecipient.Equals("foe")) tmp = Foe;
                else if (jsc.IDrecipient.Equals("player")) tmp = Player;
                else
                {
                    foreach (Unit u in Units)
                    {
                        if (u.Name.Equals(tmpID))
                        {
                            tmp = u;
                        }
                    }
                }
                if (tmp != null)
                {
                    // Only "health" is checked, matched case-insensitively, and HP must be
                    // strictly above Qnty; any other key fails.
                    switch (jsc.IDcase.ToLower())
                    {
                        case "health":
                            if(tmp.HP> jsc.Qnty)
                            {
                                Debug.Log(tmp +" has more health at"+jsc.IDcase+ " then "+jsc.Qnty);
                                check = true;
                            }
                        break;
                    }
                }
                break;
            default:
                check = true;
                break;
        }
        return check;
    }

    /// <summary>
    /// Folds each subcase into the running result from left to right with no precedence: a true
    /// main case followed by AND false gives false, and a following OR true gives true again.
    /// </summary>
    private bool CheckCases(JOption jo)
    {
        bool result = CheckCase(jo.Case);
        foreach (JSubCase jc in jo.Case.Subcases)
        {
            bool preresult = CheckCase(jc);
            switch (jc.SubCaseOperand)
            {
                case CaseSub.AND: 
                    result = result && preresult;
                    break;
                case CaseSub.OR:
                    result = result || preresult;
                    break;
                case CaseSub.NOTAND:
                    result = result && !preresult;
                    break;
                case CaseSub.NOTOR:
                    result = result || !preresult;
                    break;
                default : 
                    break;
            }
        }
        if (result)Debug.Log("case executed");
        else Debug.Log("case missed");
        return result;
    }

    /// <summary>
    /// Keeps dialogue order. An option with isCaseOverEnabled set needs only its case to pass, and
    /// the others need isEnabled as well.
    /// </summary>
    private void CollectOptions()
    {
        Debug.Log("=======collecting options");
        foreach (JOption jo in CurrentDialog.Options)
        {
            bool cs = CheckCases(jo);
            if (jo.isCaseOverEnabled)
            {
                if (cs)
                {
                    Debug.Log("ID: " + jo.ID + " added");
                    ActiveOptions.Add(jo);
                }
            }
            else
            {
                if (jo.isEnabled && cs)
                {
                    Debug.Log("ID: " + jo.ID + " added");
                    ActiveOptions.Add(jo);
                }
            }
        }
        Debug.Log("collected " + ActiveOptions.Count);
        Debug.Log("             collecting options====");
    }

    public void LoadFromJson(string name, out JDialog JD)
    {
        // A missing asset is only logged, and JD stays an empty dialogue.
        var jsonFile = Resources.Load(name, typeof(TextAsset));
        JD = new JDialog();
        if (jsonFile == null)
        {
            Debug.Log("Could not load text asset ");
            return;
        }
        // Fields present in the JSON overwrite those of the new JDialog; absent fields keep their
        // defaults.
        JsonUtility.FromJsonOverwrite(jsonFile.ToString(), JD);        
    }
    /// <summary>
    /// Loads straight into CurrentDialog, replacing the dialogue along with its option flags.
    /// </summary>
    public void LoadFromJson(string name)
    {
        LoadFromJson(name, out CurrentDialog);
    }
}
