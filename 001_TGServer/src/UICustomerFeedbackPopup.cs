/*
 * On Send, passes the typed feedback and the last logged-in user id to the Android callback
 * bridge, then closes; empty text is ignored and the popup stays open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICustomerFeedbackPopup : UIPopupDlg
{
    public InputField content;
    public Button btnSend;

    public override void AwakeLogic()
    {
        base.AwakeLogic();

        btnSend.onClick.AddListener(() =>
        {
            if (!string.IsNullOrEmpty(content.text))
            {
                _AndroidCallback.instance._AlvaraOnlineOnAlvaraUserFeedback(UserData.LastLoginInfo.userid, content.text);
                Close();
            }
        });
    }
}
