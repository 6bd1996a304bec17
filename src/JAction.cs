[System.Serializable]
public class JAction {
	
	public string IDrecipient;
	public string IDdonor;
	public ActionType AType;
	
	//IsNeg
	/// <summary>
	/// Meaning depends on AType: add or remove for GIVE and WND, enable or disable for OPTN, GRUP,
	/// ULOK and CSR, and the stored value for MEM.
	/// </summary>
	public bool isIt;
	
	// Quantity
	public int Qnty;
	
	public JAction() {
		AType = ActionType.NONE;
		isIt = false;
		IDrecipient = IDdonor = "none";
		Qnty = 0;
	}
	
}
