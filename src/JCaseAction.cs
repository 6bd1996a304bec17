/*
 * Serializable case records used by dialog options. JSubCase holds a case type, an operand
 * defaulting to OR, recipient and case IDs, and a quantity defaulting to 1. JCaseAction extends it
 * with a list of sub-cases.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class JSubCase {

	public CaseSub SubCaseOperand;
	public CaseType CType;
	
	public string IDrecipient;
	public string IDcase;
	
	public int Qnty;
	
	public JSubCase() {
		Qnty = 1;
		IDrecipient = "none";
		IDcase = "none";
		CType = CaseType.NONE;
		SubCaseOperand = CaseSub.OR;
	}
}

[System.Serializable]
public class JCaseAction : JSubCase {
	
	public List<JSubCase> Subcases;

	public JCaseAction() {
		Qnty = 1;
		Subcases = new List<JSubCase>();
		IDrecipient = "none";
		IDcase = "none";
		CType = CaseType.NONE;
	}
}
