/*
 * Drives the main menu's play panel. It shows the play button, nickname field and best kill count
 * according to the play-count state, and locks play behind an achievement tied to the selected
 * tank. It also starts an online or solo connection. Awake wires the buttons and hides the
 * nickname field until SetData shows it for a state with earlier plays. UpdateBuyButton decides
 * between play and lock through SetPlayButton. Both play handlers fill an empty nickname with a
 * random "Player" name before calling TankClient3.
 */
using UnityEngine;
using UnityEngine.UI;
using TGDataCommon;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using System.Linq;

public class UIGamePlayInfo : MonoBehaviour {

    public Button btnPlay;
    public Button btnPlaySingle;

    public Text textPrice;
    public Image imgLock;
    public Text txtLockMsg;

    public InputField inputFieldNickname;

    public Transform bestScoreRoot;

    public Text textEnemyName;

    public Transform bestRankIconRoot;
    public Text textBestKill;

    bool isAdLoaded;


    private Vector3 onlyPlayButtonPos = new Vector3(-124.0f, 80, 0);
    private Vector3 onlyPlaySingleButtonPos = new Vector3(129, 79, 0);
    private Vector3 adButtonWithPlayButtonPos = new Vector3(0, 0, 0);
    private Vector3 adButtonWithPlaySingleButtonPos = new Vector3(253.0f, -1, 0);

    ShopData currentShopData;
    /// <summary>
    /// Digits, Latin letters or Hangul syllables, one to ten of them; Validate tests a single
    /// character against it, so the length bound only requires that one character be present.
    /// </summary>
    private string _regexPattern = @"^[0-9a-zA-Z가-힣]{1,10}$";

    /// <summary>
    /// Called from Awake, so the nickname field stays hidden until SetData reaches a state with
    /// earlier plays.
    /// </summary>
    public void Reset() {

        inputFieldNickname.gameObject.SetActive(false);
    }

    public void OnClickModifyNickname() {
        inputFieldNickname.ActivateInputField();
        inputFieldNickname.Select();
    }

    /// <summary>
    /// Both branches activate btnPlay; the flag only decides whether the position is logged.
    /// </summary>
    public void ShowPlayButton(bool isWithAdBtn = false) {

        if (!isWithAdBtn) {
            btnPlay.gameObject.SetActive(true);

            Debug.Log("btnPlay.GetComponent<RectTransform>().anchoredPosition : " + btnPlay.GetComponent<RectTransform>().anchoredPosition);
        } else {
            btnPlay.gameObject.SetActive(true);
        }
    }

    // Use this for initialization
    void Awake() {

        if (null != btnPlay) {
            btnPlay.onClick.AddListener(OnClickPlay);
        }

        if (null != btnPlaySingle) {
            btnPlaySingle.onClick.AddListener(OnClickPlaySingle);
        }

        Reset();

        CheckViewAdButton();
    }

    // Use this for initialization
    void Start() {

        // Limits the nickname by weight: Hangul and CJK characters count two, all others one, and
        // the total may not pass 14. Each call removes only the last character.
        inputFieldNickname.onValueChanged.AddListener( 
            (string e)=>
            {
                var regexKoreaCode = @"\p{IsHangulJamo}|\p{IsCJKRadicalsSupplement}|\p{IsCJKSymbolsandPunctuation}|\p{IsEnclosedCJKLettersandMonths}|\p{IsCJKCompatibility}|\p{IsCJKUnifiedIdeographsExtensionA}|\p{IsCJKUnifiedIdeographs}|\p{IsHangulSyllables}|\p{IsCJKCompatibilityForms}";

                var filterKoreaCharCounts = Regex.Matches(inputFieldNickname.text, regexKoreaCode).Count;

                var filterEngCharCounts = inputFieldNickname.text.Length - filterKoreaCharCounts;

                // Example: "ab가나" has 2 matches and 2 other characters, so the total is 2*2+2 = 6;
                // seven Hangul make 14 and pass, an eighth makes 16 and is cut.
                var totalCharCounts = filterKoreaCharCounts * 2 + filterEngCharCounts;

                if(totalCharCounts > 14) {
                    inputFieldNickname.text = inputFieldNickname.text.Remove(inputFieldNickname.text.Length - 1);
                }
            }
        );
    }

    public void SetData() {
        // NONE shows only the play button. The five play-count states also show the nickname field
        // and the best-score root.
        switch (MainUI.GetPlayCount()) {
            case eSTATE.NONE: {
                    ShowPlayButton(false);
                    break;
                }

            case eSTATE.FIRSTPLAY:

            case eSTATE.SECONDPLAY:
            case eSTATE.THIRDPLAY:
            case eSTATE.FOURTHPLAY:
            case eSTATE.FIFTHPLAY: {
                    inputFieldNickname.gameObject.SetActive(true);
                    bestScoreRoot.gameObject.SetActive(true);

                    ShowPlayButton(true);

                    break;
                }
            default: {
                Debug.LogError("eSTATE is not NORMAL");
                    break;
                }
        }

        // The best kill shows only when the last level is above zero and the best-score root is
        // active in the hierarchy; otherwise the label reads "0".
        if (UserData.LastLoginInfo.LastLevel > 0 && bestScoreRoot.gameObject.activeInHierarchy) {
            textBestKill.text = UserData.LastLoginInfo.BestKill.ToString();
        } else {

            textBestKill.text = "0";
        }

        UpdateBuyButton();
    }

    internal void SetBuyButton(ShopData shopData) {
        currentShopData = shopData;

        UpdateBuyButton();
    }

    /// <summary>
    /// An achievement that rewards the selected tank locks play until the user owns that
    /// achievement's id. The lock message shows the achievement description formatted with its
    /// target value. Without such an achievement, play opens only when no shop data was passed to
    /// SetBuyButton.
    /// </summary>
    public void UpdateBuyButton() {
        bool isPlay = false;
        bool isBuy = false;

        TankData currentTankData = MonoSingletonBase<GameData>.instance.GetTankRecord( MonoSingletonBase<GameData>.instance.userData.selectedTankID );
        
        var achivementData = MonoSingletonBase<GameData>.instance.GetAchievementDataByRewardTank( currentTankData.id );

        if(achivementData != null) {
            if(UserInventory.HasItem(achivementData.id) == false) {
                var langTitle = MonoSingletonBase<GameData>.instance.GetLanguage(achivementData.language_title);
                var langDescription = string.Format(MonoSingletonBase<GameData>.instance.GetLanguage(achivementData.language_desc), achivementData.target_value);

                txtLockMsg.text = langDescription;

                SetPlayButton(isPlay, isBuy);
            } else {
                SetPlayButton(true, false);
            }
        } else {
            if(currentShopData != null) {
            } else {
                isPlay = true;
            }

            if(isBuy) {
                txtLockMsg.text = MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_03"); ;
            }

            SetPlayButton(isPlay, isBuy);
        }
    }

    /// <summary>
    /// Only isPlay decides what shows: the lock image is visible exactly when the play button is
    /// hidden.
    /// </summary>
    public void SetPlayButton(bool isPlay, bool isBuy) {
        btnPlay.gameObject.SetActive(isPlay);

        imgLock.gameObject.SetActive(!isPlay);
    }

    public void CheckViewAdButton() {
    }

    public void ShowTankBuyButton(string tankID) {
        Debug.Log("ShowTankBuyButton(" + tankID + ")");
    }

    /// <summary>
    /// Does nothing unless a rewarded ad is loaded. On a non-null reward it logs the event and sets
    /// the level-up flag. It then queues OnClickPlay on LateUpdaterLastOrder rather than calling it
    /// inside the ad callback.
    /// </summary>
    private void OnClickViewAD() {
        if(ADRewardManager.isLoadedAD()) {
            ADRewardManager.ShowRewardAD(
                (reward) => 
                {
                    if(reward != null) {
                        TankAnalytics.LogEventLevelUpRewardAD();

                        MonoSingletonBase<GameData>.instance.userData.IsLevelUP = true;

                        LateUpdaterLastOrder.AddAction(
                            () =>
                            {
                                OnClickPlay();
                            }
                        );
                    }
                }
            );
        }
    }

    /// <summary>
    /// An empty or all-space nickname becomes "Player" plus Random.Range(100, 1000), a number from
    /// 100 to 999 since the upper bound is exclusive. That name is marked as not saved. Otherwise
    /// the trimmed text is stored. The online connection starts after this.
    /// </summary>
    private void OnClickPlay () {
        if(string.IsNullOrEmpty(inputFieldNickname.text.Trim())) {
            inputFieldNickname.text = UserData.LastLoginInfo.lastNickName = "Player" + UnityEngine.Random.Range(100, 1000);
            MonoSingletonBase<GameData>.instance.userData.IsLastPlayerNicknameSave = false;
        } else {
            UserData.LastLoginInfo.lastNickName = inputFieldNickname.text.Trim();
        }

        TankClient3.instance.OnConnect();
    }

    /// <summary>
    /// Same nickname handling as OnClickPlay, followed by the single-player connection.
    /// </summary>
    public void OnClickPlaySingle() {
        if (string.IsNullOrEmpty(inputFieldNickname.text.Trim())) {
            inputFieldNickname.text = UserData.LastLoginInfo.lastNickName = "Player" + UnityEngine.Random.Range(100, 1000);
            MonoSingletonBase<GameData>.instance.userData.IsLastPlayerNicknameSave = false;
        } else {
            UserData.LastLoginInfo.lastNickName = inputFieldNickname.text.Trim();
        }

        TankClient3.instance.OnConnectSingle();
    }

    private void OnClickBuy () {
    }

    /// <summary>
    /// Returns the character when it matches _regexPattern and '\0' otherwise, the value Unity's
    /// input validation treats as a rejected character.
    /// </summary>
    char Validate ( char charToValidate ) {
        Debug.Log("Validate(): " + charToValidate );

        var isAcceptable = Regex.IsMatch ( charToValidate.ToString(), _regexPattern);

        if ( isAcceptable == true ) {
            return charToValidate;
        }

        return '\0';
    }


}
