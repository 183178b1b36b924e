/*
 * A help popup that keeps the base open and close behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHelpPopup : UIPopupDlg {

    public override void Open() {
        base.Open();
    }

    public void OnClose() {
        Close();
    }
}
