/*
 * Shows a message while loading. Open clears the server line, and SetServerName fills it in later.
 */
using UnityEngine.UI;

public class UILoadingPopup : UIPopupDlg
{
	public Text textMessageBox;

	public Text textServerName;

	public void Open(CommonPopupType pType, string msg)
	{
		textMessageBox.text = msg;
		textServerName.text = string.Empty;
		base.Open();
	}

	public void SetServerName(string serverName)
	{
		textServerName.text = "Connecting to '" + serverName + "'";
	}
}
