using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Values are stored by number in the dialogue data, so reordering or inserting members changes the
/// meaning of existing files.
/// </summary>
public enum CaseType { NONE,QST,QST_OK,QST_NOK,CHECK,BPRM,LOK,MEM};     //quest stattus,check incentory
public enum CaseSub { AND,OR,NOTAND,NOTOR};
public enum ActionType { NONE,ATTK, END, OPTN, GIVE, ULOK,SHP, QST, WND, GRUP,ANM,MEM,CSR,GOTO,MAP};

[Serializable]
public class JDialog
{
    public string IDspeaker;
    public string IDlistener;
    public string desc;
    public string r;
    public string g;
    public string b;

    /// <summary>
    /// Colour parts are strings read as floats in the 0 to 1 range. A part that does not parse
    /// becomes 0, not the default of 1.
    /// </summary>
    public Color MyColor
    {
        get
        {
            float rf = 1;
            float gf = 1;
            float bf = 1;
            float.TryParse(r, out rf);
            float.TryParse(g, out gf);
            float.TryParse(b, out bf);
            return new Color(rf, gf, bf);
        }
    }
    

    public JOption Intro;
    public List<JOption> Options;
}



[Serializable]
public class JSubCase
{
    public CaseType CType;
    public CaseSub SubCaseOperand;
    public string IDrecipient;
    public string IDcase;
    public int Qnty;
}

[Serializable]
public class JCase : JSubCase
{
    /// <summary>
    /// The main case is evaluated first and its own SubCaseOperand is not used. Only the subcases
    /// combine through their operands.
    /// </summary>
    public List<JSubCase> Subcases;
}

[Serializable]
public class JOption
{
    public int ID;
    public int GroupID;
    public bool isEnabled;
    public bool isCaseOverEnabled;
    
    public List<JAction> Actions;
    public string selectionText;
    public List<JPhrase> Phrases;
        
    public JCase Case;
}
[Serializable]
public class JAction
{
    public ActionType AType;
    public string IDrecipient;
    public string IDdonor;
    public int Qnty;
    /// <summary>
    /// Meaning depends on AType: add or remove for GIVE and WND, enable or disable for OPTN, GRUP,
    /// ULOK and CSR, and the stored value for MEM.
    /// </summary>
    public bool isIt;

}
[Serializable]
public class JPhrase
{
    public int ID;
    public string Text;
    public string IDteller;
    public EmoType ET;
    
}
