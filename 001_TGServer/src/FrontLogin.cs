/*
 * Sign-in panel: Awake subscribes to sign-in failures, shows the sign-in group for the current
 * channel and wires each button to its sign-in call. Start waits on the account status and then
 * destroys the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class FrontLogin : MonoBehaviour {
    public Button[] btnLoginQQ;
    public Button[] btnLoginWeChat;
    public Button[] btnLoginGuest;
    public Button btnLoginLogin;
    public GameObject[] loginType;

    public FrontLogin() {
    }

    private void ShowButton(bool isShow) {
    }

    private void OnLoginFail(string msg) {
        this.ShowButton(true);
    }

    private void Awake() {
        // Paired with the removal in OnDestroy; a new delegate still removes the handler because
        // delegates compare by target and method.
        AlvaraHandlerManager.platformFailed += new System.Action<string>(this.OnLoginFail);
        // The channel value is an index, so it must lie within loginType.
        this.loginType[FrontEnd.CHANNELOPTIONS.iLOGIN_SUPPORT_PLATFORM].SetActive(true);
        int guestIndex = 0;
        // Every guest button gets the same listener passing 0; QQ buttons pass 1 and WeChat
        // buttons pass 2.
        while (this.btnLoginGuest.Length > guestIndex) {
            this.btnLoginGuest[guestIndex].onClick.AddListener(delegate () {
                this.ShowButton(false);
                AlvaraHandler.UnifiedAndroidChinaLogin(0);
            });
            guestIndex++;
        }
        int qqIndex = 0;
        while (this.btnLoginQQ.Length > qqIndex) {
            this.btnLoginQQ[qqIndex].onClick.AddListener(delegate () {
                this.ShowButton(false);
                AlvaraHandler.UnifiedAndroidChinaLogin(1);
            });
            qqIndex++;
        }
        int weChatIndex = 0;
        while (this.btnLoginWeChat.Length > weChatIndex) {
            this.btnLoginWeChat[weChatIndex].onClick.AddListener(delegate () {
                this.ShowButton(false);
                AlvaraHandler.UnifiedAndroidChinaLogin(2);
            });
            weChatIndex++;
        }
        this.btnLoginLogin.onClick.AddListener(delegate () {
            this.ShowButton(false);
            AlvaraHandler.DefaultLogin();
        });
    }

    private void OnDestroy() {
        AlvaraHandlerManager.platformFailed -= new System.Action<string>(this.OnLoginFail);
    }

    private IEnumerator Start() {
        // Checked once per frame: a negative status keeps waiting, and zero or more ends the wait.
        while (AccountManager.isLoginStatus < 0) {
            yield return 0;
        }
        Object.Destroy(this.gameObject);
        yield break;
    }

}
