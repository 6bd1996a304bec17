[System.Serializable]
public class JAction {
	
	public string IDrecipient;
	public string IDdonor;
	public ActionType AType;
	
	//IsNeg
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
