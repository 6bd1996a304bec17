/*
 * Serializable dialog data. JPhrase is one line of text with an emotion and a teller ID that
 * defaults to "foe". JOption bundles phrases, a JCaseAction case and a list of JAction actions
 * behind a selection text.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public partial class JPhrase {
	public EmoType ET;
	public string Text;
	public string IDteller;
	
	public JPhrase() {
		ET=EmoType.NORMAL;
		IDteller="foe";
		Text = "    ";
	}
}

[System.Serializable]
public class JOption {
	
	private JOption parent;
	
	public int ID;
	public int GroupID;
	public string selectionText;
	public bool isEnabled;
	public bool isCaseOverEnabled;
	
	public List <JPhrase> Phrases;
	
	public JCaseAction Case;
	
	public List <JAction> Actions;
	
	public JOption() {
		isCaseOverEnabled = true;
		ID = -1;
		Phrases = new List <JPhrase>();
		
		Case = new JCaseAction();
		
		Actions = new List <JAction>();
		parent = this;
		selectionText = "...";
		isEnabled = false;
	}
	
	 public JOption Clone() {
        string json = JsonUtility.ToJson(this);
        JOption newJO = JsonUtility.FromJson<JOption>(json);
        // JsonUtility skips private fields that lack SerializeField, so the copy's parent is set
        // to point at itself explicitly.
        newJO.parent = newJO;
        return newJO;
    }
}
