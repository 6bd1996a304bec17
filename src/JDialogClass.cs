/*
 * Drives a conversation on screen. LoadDiag builds a JDialogManager from a JSON dialogue and hands
 * it the text boxes, bubbles and world lists, and StartDialog plays the intro. In each round, the
 * Phrasal coroutine shows the queued phrases chunk by chunk with timed pauses. It then runs the
 * chosen option's actions and lists the options now available. Arrow keys move the selection, and
 * Return or BigClick steps into the chosen option. Space, or a click while talking, skips the
 * current pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using  UnityEngine.SceneManagement;

public class JDialogClass : MonoBehaviour
{
    public JDialogManager JDM;

    public Text TextOutBox;
    public Text FoeText;
    public Text PlayerText;
    public Text Inv;
    public Text Messages;
    public Image PBubl;
    public Image FBubl;
    public List<Sprite> Bubles;
    

    public List<Unit> Units;
    public List<PocketItem> ItemWorld;
    public Unit Foe;
    public Unit Player;
    public DataSaver DS;
    public bool isReady;

    public RectTransform Selector;
    public bool isEnded;

    public int maxOptionsOnList;
    public int deltaOptions;
    public bool isTalking;
    public bool isLoaded;
    public bool isInterrupt;

    /// <summary>
    /// Set only when Phrasal finishes a round and cleared when a choice is taken, so selection and
    /// stepping stay closed while phrases play and only one StepDialog runs per round.
    /// </summary>
    private bool isWait4userInput;

    // Use this for initialization
    void Start()
    {
        isInterrupt = false;
        isEnded = false;
        isWait4userInput = false;

    }

    public void LoadDiag(string fname,Unit F, Unit P,List<Unit> Us, List<PocketItem> Is,DataSaver ds, List<Location> locs)
    {
        isEnded = false;
        isWait4userInput = false;
        Units = Us;
        ItemWorld = Is;
        isReady = false;
        isTalking = false;
        Foe = F;
        Player = P;
        DS = ds;
        // Six rows fit in TextOutBox; UpdateTextes lowers this to the option count when fewer
        // options are active.
        maxOptionsOnList = 6;
        deltaOptions = 0;
        // A fresh manager is made on every load, so no options, stacks or end state carry over
        // from an earlier dialogue.
        JDM = new JDialogManager(ds);
        JDM.LoadFromJson(fname);
        JDM.FT = FoeText;
        JDM.PT = PlayerText;
        JDM.Units = Units;
        JDM.ItemLib = ItemWorld;
        JDM.SetFoe(Foe);
        JDM.SetPlayer(Player);
        JDM.Msgs = Messages;
        JDM.Bubles = Bubles;
        JDM.Fbubl = FBubl;
        JDM.Pbubl = PBubl;
        JDM.Locs = locs;
        isReady = true;
        TextOutBox.text = JDM.CurrentDialog.desc; 
        Debug.Log("Dialog " + fname + " loaded");
    }

    public void StartDialog()
    {
        // Does nothing until LoadDiag has finished and set isReady.
        if(isReady)
        {
            JDM.ShowIntro();
            if (JDM.PhrasesStack.Count > 0) isTalking = true;
            else isTalking = false;
            StartCoroutine(Phrasal());

        }
    }

    private void StepDialog()
    {
        
        if (!JDM.isEnded)
        {
            TextOutBox.text ="...";
            JDM.IterateDialog();
            // The choice is cleared, so the next list shows from its top.
            deltaOptions = 0;
            
            if (JDM.PhrasesStack.Count > 0) isTalking = true;
            else isTalking = false;
            StartCoroutine(Phrasal());
        }
    }

    private void UpdateTextes()
    {
        TextOutBox.text = string.Empty;
        // The selector parks off to the side unless the selected row is drawn below.
        Selector.transform.position = new Vector3(-35, 0, 0);
        if (!JDM.isEnded && JDM.isReadyToSel)
        {
        maxOptionsOnList = Mathf.Min(6,JDM.ActiveOptions.Count);
        for (int i = deltaOptions; i < maxOptionsOnList + deltaOptions; i++)
        {
            JOption tempOption = JDM.ActiveOptions[i];
            TextOutBox.text += "\n  ";
            if ((JDM.CurSel != -1) && (i == JDM.CurSel))
            {
                // Rows step 0.342 units downward, starting 3 rows above the box's position: the
                // first visible row sits at 1.026 and the sixth at -0.684.
                float  delta = -(i - deltaOptions) + 3;
                delta *= 0.342f;
                Selector.transform.position = TextOutBox.transform.position + new Vector3(0,delta,0);
                TextOutBox.text += " ";
            }
            TextOutBox.text += tempOption.selectionText;
        }

        }
    }

    public void MoveSel(int i)
    {
        if(isWait4userInput&& JDM.CurrentDialog!=null)
        {
            JDM.MoveSel(i);

            // Scrolls so the selection stays in the last visible row: with 9 options and CurSel 7,
            // deltaOptions is 2 and rows 2 to 7 show; wrapping back to 0 resets it to 0.
            if (JDM.ActiveOptions.Count >= maxOptionsOnList)
            {
                if (JDM.CurSel >= maxOptionsOnList)
                {
                    deltaOptions = JDM.CurSel - maxOptionsOnList + 1;
                }
                else
                {
                    deltaOptions = 0;
                }
                deltaOptions = Mathf.Max(0, deltaOptions);
            }

            UpdateTextes();
        }
    }

    public void SetSel()
    {
        if (isWait4userInput&& JDM.CurrentDialog!=null)
        {
            isWait4userInput = false;
            StepDialog();

        }
    }

    public void Interrupt()
    {
        if (isTalking)
        {
            isInterrupt = true;            
        }
    }

    public void BigClick()
    {
        // The else belongs to the inner if, so while a shop is open a click does nothing.
        // Otherwise a click steps into the choice when waiting for input, or skips the pause while
        // talking.
        if (!JDM.isShop)
        if (isWait4userInput && JDM.CurrentDialog != null)
        {
            
            isWait4userInput = false;
            StepDialog();

        }
        else
        {
            if (isTalking)
            {
                isInterrupt = true;

            }
            
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            MoveSel(1);
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            MoveSel(-1);
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            SetSel();
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Interrupt();
            Debug.Log("interrupting");
        }        
    }

    public IEnumerator Phrasal()
    {
        int symbolCount = 1;


        while (symbolCount > 0)
        {
            
            symbolCount = JDM.ShowText();
            if (symbolCount == 0) break;

            isTalking = true;
            // Chunk lengths under 5 or over 10 count as 8, so each pause lasts 2.5 to 5 seconds: a
            // 110-character chunk waits 4 s and a 7-character one 3.5 s.
            if (symbolCount < 5 || symbolCount > 10) symbolCount = 8;
            float time = 0.5f * symbolCount;
            

            while (time > 0)
            {
                time -= 0.01f;
                // An interrupt ends only the current pause; the outer loop goes on to the next
                // chunk.
                if (isInterrupt)
                {
                    time = -1;
                    isInterrupt = false;
                    yield return null;
                }
                yield return new WaitForSecondsRealtime(0.01f);
            }
        }

        // Actions run only after every phrase has been shown, and DoActions also rebuilds
        // ActiveOptions, which UpdateTextes then lists.
        JDM.DoActions();
        Debug.Log("end");
        isTalking = false; 
        isWait4userInput = true;
        FoeText.text = string.Empty;
        PlayerText.text = string.Empty;

        UpdateTextes();
        Player.isChangedStats = true;
        // When an action ended the dialogue, both units are handed back and isEnded tells the
        // caller that the conversation is over.
        if (JDM.isEnded)
        {
            Foe.ParentBack();
            Player.ParentBack();
            isEnded = true;
        }
        yield return null;
    }
}
