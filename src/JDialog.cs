/*
 * Serializable dialog record with an ID that defaults to -1, a name, a description, an intro
 * option and a list of options.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class JDialog {
	
	public int ID;
	public string name;
	public string desc;
	
	public JOption Intro;
	public List <JOption> Options;
	
	
	public JDialog() {
		Intro = new JOption();
		ID = -1;
		name = "none";
		Options = new List <JOption>();
	}
}
