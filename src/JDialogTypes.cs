/*
 * Defines the enums that name case checks, subcase operators, actions and speech emotions for
 * dialogue data, plus the colour and subcase parts of those data classes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public enum CaseType { NONE,QST,QST_OK,QST_NOK,CHECK,BPRM,LOK,MEM};     //quest stattus,check incentory
public enum CaseSub { AND,OR,NOTAND,NOTOR};
public enum ActionType { NONE,ATTK, END, OPTN, GIVE, ULOK,SHP, QST, WND, GRUP,ANM,MEM,CSR,GOTO,MAP};
public enum EmoType { NORMAL };

public partial class JDialog
{
    public string IDspeaker;
    public string IDlistener;
    public string r;
    public string g;
    public string b;

    public Color MyColor
    {
        get
        {
            float rf = 1;
            float gf = 1;
            float bf = 1;
            // float.TryParse writes 0 on failure, so an empty or unparsable component becomes 0.
            float.TryParse(r, out rf);
            float.TryParse(g, out gf);
            float.TryParse(b, out bf);
            return new Color(rf, gf, bf);
        }
    }
}



[Serializable]
public class JCase : JSubCase
{
    public List<JSubCase> Subcases;
}

public partial class JPhrase
{
    public int ID;
}
