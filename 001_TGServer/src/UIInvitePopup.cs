/*
 * A popup holding a user-ID text and a login button; each override only passes through to the
 * UIPopupDlg behavior.
 */
using UnityEngine.UI;

public class UIInvitePopup : UIPopupDlg
{
	public Text UserIDText;

	public Button LoginBtn;

	public override void AwakeLogic()
	{
		base.AwakeLogic();
	}

	public override void Open()
	{
		base.Open();
	}

	public override bool Close()
	{
		return base.Close();
	}

	public override void Open_End()
	{
		base.Open_End();
	}

	public override void StartLogic()
	{
		base.StartLogic();
	}
}
