/*
 * Redeems a coupon code typed by the user. A click starts a coroutine that signs the code with an
 * MD5 digest, posts it as form data to a web service while the pending indicator shows, and passes
 * the JSON reply to OnCouponData. A reply with errno "0" is accepted only when its sign matches
 * the MD5 of code plus the sign key. Its gold and diamonds entries are then summed, added to the
 * stored login data and saved locally and to the server, and a result popup shows the reward text.
 * Network errors and a non-zero errno appear as top notifications.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using System.Security.Cryptography; // for MD5

using System.Text;
using System.Collections;

[Serializable]
public class CouponOpenResult
{
    public string errno;
    public string errmsg;
    public string isOpen;
}

/// <summary>
/// JsonUtility shape of the exchange reply; fields map by name, and data holds the reward entries.
/// </summary>
[Serializable]
public class CouponResult
{
    public string errno;
    public string errmsg;
    public string code;
    public string sign;
    [Serializable]
    public class rewardItem
    {
        public string name;
        public int count;
    }

    public rewardItem[] data;
}

public class UICouponPopup : UIPopupDlg
{
    public Button sendCoupon;
    public InputField couponField;

    //alvara sdk Md5用Sign KEy
    private string Sign_str = "YOUR_SIGN_KEY";

    public override void AwakeLogic()
    {
        base.AwakeLogic();

        sendCoupon.onClick.AddListener(ClickSendCoupon);
    }

    void ClickSendCoupon() {
        // Empty input sends no request.
        if(!string.IsNullOrEmpty(couponField.text)) {
            StartCoroutine(doCouponProcess(couponField.text));
        }
    }

    IEnumerator doCouponProcess(string cdkey) {
        MainUI.ShowUIPending(true);
        string alvara_uid = UserData.LastLoginInfo.Userid;
        // The signature input is the channel key, the code, the user id and the sign key joined in
        // that order with no separators; changing the order changes the digest.
        string sign = Md5Sum(FrontEnd.CHANNELOPTIONS.sZPLAYSDK + cdkey + alvara_uid + Sign_str);

        Debug.Log(sign);

        // 파라미터 값으로 들어가야하는 것들.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("alvara_key", FrontEnd.CHANNELOPTIONS.sZPLAYSDK);
        data.Add("cdkey", cdkey);
        data.Add("alvara_uid", alvara_uid);
        data.Add("sign", sign);
        
        UnityWebRequest www = UnityWebRequest.Post("http://cdkey.coupon-service.example/newCdkey/exchange.php", data);
        yield return www.Send();
        // Hidden before either branch, so the pending indicator turns off after both a reply and a
        // network error.
        MainUI.ShowUIPending(false);
        if(www.isError) {
            Debug.Log(www.error);
            TankClient3.instance.ShowNotifyMessage(www.error, Color.white, 1.5f, NotificationType.KEYISTEXT);
        }
        else {
            OnCouponData(www.downloadHandler.text);
            Debug.Log("Form upload complete!");
        }
        www.Dispose();
    }

    void OnCouponData(string json) {
        Debug.Log(json);
        
        CouponResult cr = null;

        try
        {
            // Malformed JSON goes to the catch and becomes errno 100, which takes the
            // error-notification path with the text "error".
            cr = JsonUtility.FromJson<CouponResult>(json);
        }
        catch
        {
            cr = new CouponResult();
            cr.errno = "100";
            cr.errmsg = "error";
        }

        if (cr.errno == "0") {

            string check_sign = Md5Sum(cr.code + Sign_str);
            // A mismatched sign drops the reply without a reward or a message.
            if(cr.sign == check_sign) {
                string reward_msg = MonoSingletonBase<GameData>.instance.GetLanguage("COUPONPOP_NOTI_DESC")+" ";
                int gold_reward = 0;
                int gem_reward = 0;
                string gold_msg = string.Empty;
                string gem_msg = string.Empty;
                
                // Only entries named gold or diamonds count, and repeats add up: gold entries of
                // 100 and 50 give 150.
                foreach(CouponResult.rewardItem item in cr.data) {
                    if(item.name == "gold") {
                        gold_reward += item.count;
                    }
                    else if(item.name == "diamonds") {
                        gem_reward += item.count;
                    }
                }

                if(gold_reward > 0) {
                    gold_msg = gold_reward + MonoSingletonBase<GameData>.instance.GetLanguage("SHOP_GOLD_UNIT");
                }

                
                if(gem_reward > 0) {
                    gem_msg = gem_reward + MonoSingletonBase<GameData>.instance.GetLanguage("SHOP_GEM_UNIT");
                }


                // Example: 150 gold and no diamonds give the prefix, a space, then 150 followed by
                // the gold unit text.
                if(gold_reward > 0 && gem_reward > 0) {
                    reward_msg = reward_msg+gold_msg+ ","+ gem_msg;
                }
                else if (gold_reward > 0 && gem_reward == 0)
                {
                    reward_msg = reward_msg + gold_msg;
                }
                else if (gold_reward == 0 && gem_reward > 0) {
                    reward_msg = reward_msg + gem_msg;
                }
                else {
                    // With nothing recognised, there is no save, no close and no result popup.
                    return;
                }

                LoginInfo lastLogin = UserData.LastLoginInfo;

                lastLogin.Gem += gem_reward;
                lastLogin.Gold += gold_reward;
                UserData.SaveLoginData();
                TankClient3.instance.SaveDataToServer();

                // Closes before opening the result popup; Close refuses while the connecting
                // overlay is active.
                Close();

                MonoSingletonBase<MainUI>.instance.OpenCouponResult(reward_msg);
            }
        }
        else
        {
            TankClient3.instance.ShowNotifyMessage(cr.errmsg, Color.white, 1.5f, NotificationType.KEYISTEXT);
        }
    }

    /// <summary>
    /// Hashes the ASCII bytes of input and returns 32 lowercase hex characters; any non-ASCII
    /// character is encoded as '?' before hashing.
    /// </summary>
    public static string Md5Sum(string input)
    {
        MD5 md5 = MD5.Create();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString().ToLower();
    }

    public override bool Close()
    {
        // Returns false while the connecting overlay is visible, so the caller can tell the popup
        // stayed open.
        if (MonoSingletonBase<MainUI>.instance.uiConnecting.activeInHierarchy == true)
            return false;

        return base.Close();
    }
}
