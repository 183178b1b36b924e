/*
 * Result popup that plays the buy-item sound when closed, then runs the base close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Security.Cryptography; // for MD5


public class UICouponResultPopup : UIPopupDlg {
    public Text rewardText;

    public override bool Close()
    {
        SoundManager.Instance.PlaySFX(SFX.SFXTYPE.BUY_ITEM);

        return base.Close();
    }
}
