/*
 * Runs the main menu screen: it wires up the menu buttons, channel-specific features, platform
 * purchase and notice callbacks, and the 3D preview of the selected tank. Awake subscribes to
 * events and shows a waiting popup. The Start coroutine then waits for prefab preloading and the
 * platform request, logs in, spawns the tank model and closes that popup. Most popups it opens are
 * pushed onto lastPopup, which the popup-closed event and the Escape key in Update unwind from the
 * top. The start-button effects are hidden while a popup is open and shown again once the stack
 * empties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TGDataCommon;
using Lorvoro;

public class MainUI : MonoSingletonBase<MainUI> 
{


    /// <summary>
    /// Set by SetData from GetPlayCount; it decides whether the shop and help buttons are switched
    /// on.
    /// </summary>
    private eSTATE m_state;


	/// <summary>
	/// Hidden by OnPopupOpened and re-enabled by OnPopupClosed only when no tracked popup remains.
	/// </summary>
	public GameObject[] StartBtnEffects;

	public Material BtnPressMatAsset;

	public Camera uiCam;
	public Camera uiCam3D;
	public GameObject uiConnecting;
	public UnityEngine.UI.Image imgMainFlag;
	public UnityEngine.UI.Button btnShop;
	public UnityEngine.UI.Button btnSetting;	
	public UnityEngine.UI.Button btnTankInfo;
	public UnityEngine.UI.Button btnLeaderBoard;
	public UnityEngine.UI.Button btnAchivement;
	public UnityEngine.UI.Button btnHelp;
	public UnityEngine.UI.Button btnShare;
	public UnityEngine.UI.Button btnCoupon;
	public UnityEngine.UI.Button btnSendPoint;

    public UnityEngine.UI.Button btnNotice;
    public UnityEngine.UI.Button btnFriend;
	public UnityEngine.UI.Button btnHallOfFame;
	public UnityEngine.UI.Image btnFriendAlarm;
	public UnityEngine.UI.Text txtBestKill;
		

	public Lean.LeanPool ObtainCoinPool;
	

	public Camera HelpMaskCam;
	public UnityEngine.UI.RawImage HelpMaskRawImage;

	public UITankPlace uiTankPlace;
	public UIGamePlayInfo uiGamePlayInfo;
	public UITankStatsInfo uiTankStatsInfo;
	public UITankAttackRangeInfo uiTankAttackRangeInfo;
	public Transform popupTr;

	public UnityEngine.UI.RawImage BlurredMainUI;
	public GroundChanger mainGroundChanger;

	public GameObject HelpScreenBack;
	public GameObject HelpScreenFront;
	public UnityEngine.UI.RawImage HelpScreenMask;
	/// <summary>
	/// Index of the next help screen to show; zero means the help overlay is closed, and Update
	/// uses a positive value to route Escape to the help overlay.
	/// </summary>
	int helpScreen_seq = 0;
	

	public Animator tankInfoAnim;
	public bool isShowTankInfo = true;

	public Transform tankRoot;
    public ResultScreenCapture PhotoMaker;
    public GameObject DebugMode;
    /// <summary>
    /// Popups in the order they were opened, with the newest on top; Escape closes the top one and
    /// OnPopupClosed pops an entry only when it is the top.
    /// </summary>
    private Stack<UIPopupDlg> lastPopup = new Stack<UIPopupDlg>();
    /// <summary>
    /// Tank ids waiting to be announced; CheckNewTank removes one per popup.
    /// </summary>
    internal Queue<string> newUnlockTank = new Queue<string>();

	/// <summary>
	/// Each call moves the help overlay one screen forward; the call after the last screen closes
	/// it, so with three screens it takes four calls to go from closed, through screens 0, 1 and 2,
	/// and back to closed.
	/// </summary>
	public void OnOpenHelp(){


		// TakeHelpMaskShot makes a new Texture2D on every step, so the previous capture is
		// destroyed first rather than only being replaced.
		if(null != HelpMaskRawImage.texture)
		{
			UnityEngine.Object.Destroy(HelpMaskRawImage.texture); 
			HelpMaskRawImage.texture = null;
		}

		int totalHelpScreenCount = 3;

		// With 3 screens, helpScreen_seq reaches 3 after the last screen is shown, and 2 < 3
		// selects the closing branch.
		if (totalHelpScreenCount - 1 < helpScreen_seq) {
			
			HelpScreenBack.transform.parent.gameObject.SetActive(false);
			HelpScreenBack.transform.GetChild(totalHelpScreenCount-1).gameObject.SetActive(false);
			HelpScreenFront.transform.GetChild(totalHelpScreenCount-1).gameObject.SetActive(false);

			// The reset to zero is queued through LateUpdaterLastOrder rather than done here, so
			// the counter stays positive until that action runs.
			LateUpdaterLastOrder.AddAction(delegate{
				helpScreen_seq = 0;
			});

		} else {

			// Every child is hidden first so only the screen for the current index is left visible
			// once the capture finishes.
			HelpScreenBack.transform.parent.gameObject.SetActive(true);
			for (var i = 0; i < totalHelpScreenCount; i++) {

				HelpScreenBack.transform.GetChild (i).gameObject.SetActive (false);
				HelpScreenFront.transform.GetChild (i).gameObject.SetActive (false);	
			}

			// The counter is advanced inside the callback, after the capture at the end of the
			// frame; until then it still points at the screen being prepared.
			StartCoroutine (TakeHelpMaskShot (helpScreen_seq,delegate{
				HelpScreenBack.transform.GetChild (helpScreen_seq).gameObject.SetActive (true);
				HelpScreenFront.transform.GetChild (helpScreen_seq).gameObject.SetActive (true);	
				helpScreen_seq++;
			}));

		}
	}
		
	 
    /// <summary>
    /// Opened in Awake and closed in Start once login has finished.
    /// </summary>
    private UILoadingPopup loadingPopup;
	/// <summary>
	/// Becomes true at the end of Start, so OnEnable can tell whether the first SetData has already
	/// been run.
	/// </summary>
	bool isStarted = false;
	/// <summary>
	/// Static so other code can toggle the connecting indicator; it does nothing when no MainUI
	/// instance exists.
	/// </summary>
	public static void ShowUIPending(bool value)
	{
		if (MonoSingletonBase<MainUI>.instance)
		{
			MonoSingletonBase<MainUI>.instance.uiConnecting.SetActive(value); 			
		}
	}

	/// <summary>
	/// Subscribes to platform and popup events (OnDestroy removes them again), loads the saved
	/// login data, applies the sound settings and opens the waiting popup that Start later closes.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		if (FrontEnd.CHANNELOPTIONS.bDEVWENEE) {
			DebugMode.SetActive (true);
		}

		if (FrontEnd.CHANNELOPTIONS.bFLOATINGMENU) {
			AlvaraHandlerManager.platformLogoutSuccess += OnLogoutSuccess;
		}
		AlvaraHandlerManager.alvaraIAPSuccessWithPayOrderID += IAPSuccess;
		AlvaraHandlerManager.platformFailed += IAPFailed;

		UserData.LoadLoginData ();

		Application.targetFrameRate = 60;

		SoundManager.Instance.EnableBGM = MonoSingletonBase<GameData>.instance.userData.LastMusicSetting;
		SoundManager.Instance.EnableSFX = MonoSingletonBase<GameData>.instance.userData.LastSoundSetting;

		// On this channel or on iPhone, a successful social login queues a reload of achievements,
		// and each one is mirrored into the inventory: completed ones are stored with value "1"
		// and incomplete ones are removed.
		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001" || Application.platform == RuntimePlatform.IPhonePlayer) {
			SocialManager.Instance.Init ();
			SocialManager.Instance.OnLoginSuccess = delegate {
				LateUpdaterLastOrder.AddAction (delegate {
					SocialManager.Instance.LoadAchievements (delegate (UnityEngine.SocialPlatforms.IAchievement[] obj) {
						if (null != obj) {
							foreach (var ach in obj) {
								var achievementData = MonoSingletonBase<GameData>.instance.GetAchievementDataByPlatformKey (ach.id);
								if (ach.completed) {
									UserInventory.SetItem (achievementData.id, "1");
								} else {
									UserInventory.RemoveItem (achievementData.id);
								}
							}
						}
					});
				});
			};
		}
			
		if(null != btnShop)
			btnShop.onClick.AddListener(OnClickShop);
		
		if(null != btnSetting)
			btnSetting.onClick.AddListener(OnClickSetting);

		if(null != btnLeaderBoard)
			btnLeaderBoard.onClick.AddListener (OnClickLeaderBoard);
		if(null != btnAchivement)
			btnAchivement.onClick.AddListener (OnClickAchivement);
		
		if(null != btnHelp)
			btnHelp.onClick.AddListener(OnClickHelp);

		if(null != btnFriend)
			btnFriend.onClick.AddListener(OnClickFriend);

        if (null != btnCoupon)
            btnCoupon.onClick.AddListener(OnClickCoupon);

        UIPopupDlg.OnPopupClosed += OnPopupClosed;
        UIPopupDlg.OnPopupOpened += OnPopupOpened;

        // These visibility defaults may be overridden later by SetData and by the notice result.
        btnShop.gameObject.SetActive(false);
        btnHelp.gameObject.SetActive(false);
        btnFriend.gameObject.SetActive(true);


        // Outside the zw001 channel, notice results are handled by OnGGResult; on that channel the
        // notice and friend buttons are hidden instead.
        if (FrontEnd.CHANNELOPTIONS.sZYID!="zw001")
        {
            AlvaraHandlerManager.alvaraGGSendRequestWithResult += OnGGResult;
            AlvaraHandlerManager.alvaraGGClosePop += OnGGClose;
            AlvaraHandler.AlvaraGGInitSendGongGaoRequestWithGameId(string.Empty,string.Empty);
        }
        else
	    {
            btnNotice.gameObject.SetActive(false);
            btnFriend.gameObject.SetActive(false);
        }

        loadingPopup = UIPopupDlg.OpenDlg<UILoadingPopup>("UI/Popup/Prefabs/UILoadingPopup", -500);
        loadingPopup.Open(CommonPopupType.WAITING, string.Empty);
    }

    /// <summary>
    /// Does nothing while UIMyStatsInfoPopup.logoutLaunched is set; otherwise it clears the stored
    /// login and starts a guest login.
    /// </summary>
    private void OnLogoutSuccess()
    {
        if(UIMyStatsInfoPopup.logoutLaunched)
        {
            return;
        }

        UserData.ResetLoginInfo();
        AlvaraHandler.GuestLogin();
    }

    private void IAPFailed(string obj)
    {
    }

    /// <summary>
    /// Credits gems for a completed purchase. It finds the pending order entry stored in
    /// LastLoginInfo, whose value names the shop item, and it reads oid and zoid differently
    /// depending on the channel.
    /// </summary>
    private void IAPSuccess(string oid, string zoid)
    {
        ItemKV itemKV = null;
        string uid = null;
        // A zoid of "-1" means the order is found through the "lpitem" entry: its value is the key
        // of the real entry, and oid then takes the place of zoid.
        if(zoid == "-1")
        {
            ItemKV pitem = UserData.LastLoginInfo.GetItem("lpitem", false);
            if(pitem != null)
            {
                itemKV = UserData.LastLoginInfo.GetItem(pitem.value, false);
                zoid = oid;
            }
        }
        else
        {
            itemKV = UserData.LastLoginInfo.GetItem(oid, false);
            // On the zy130 channel, an entry of type "4399" holds the key of a second entry, and
            // that second entry is used instead.
            if (FrontEnd.CHANNELOPTIONS.sZYID == "zy130")
            {
                if (itemKV != null && itemKV.type == "4399")
                {
                    itemKV = UserData.LastLoginInfo.GetItem(itemKV.value, false);
                }
            }
            else if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
            {
                // On zw001, zoid carries the user id for the server report, and oid becomes the
                // order id.
                uid = zoid;
                zoid = oid;
            }
        }

        if (itemKV != null)
        {
            AlvaRaShopData item = null;
            // Linear scan that stops at the first shop entry whose id equals the entry's value; if
            // none matches, nothing is credited.
            foreach (var shopData in MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray)
            {
                if (shopData.id == itemKV.value)
                {
                    item = shopData;
                    break;
                }
            }

            if (item != null)
            {
                // The pending order entry is removed before the gems are saved, so a second
                // callback for the same oid finds no entry and credits nothing.
                UserData.LastLoginInfo.RemoveItem(oid);

                SoundManager.Instance.PlaySFX(SFX.SFXTYPE.BUY_ITEM);

                UserData.LastLoginInfo.Gem += item.rwdQuantity;
                UserData.SaveLoginData();
                if (0 < lastPopup.Count)
                {
                    UIPopupDlg pop = lastPopup.Peek();
                    // A Stack enumerates from the top down, so only the most recently opened shop
                    // dialog is refreshed.
                    foreach (var lp in lastPopup)
                    {
                        if (lp is UIShopDlg)
                        {
                            ((UIShopDlg)lp).RefreshGemInfo();
                            ((UIShopDlg)lp).RefreshGoldInfo();
                            break;
                        }
                    }
                }
                if (TankClient3.instance != null)
                {

                    // The message is the quantity followed by a localized unit whose key is built
                    // from the reward type; for example, 100 with type GEM uses the key
                    // SHOP_GEM_UNIT.
                    string str = item.rwdQuantity.ToString() + MonoSingletonBase<GameData>.instance.GetLanguage("SHOP_" + item.rwdType + "_UNIT");
                    TankClient3.instance.ShowNotifyMessage(str, Color.white, 1.5f, NotificationType.KEYISTEXT);
                }

                // The store key differs by channel, and the same key is used to look up the cached
                // product, report the purchase and send the payment event.
                var productKey = FrontEnd.CHANNELOPTIONS.sZYID == "zw001" ? item.googleStoreKey : item.platformkey2;
                var iAP = AlvaraHandler.IAPProductCache.Find(productKey);
                
				APIManager.ProductBuy(zoid, productKey, "CASH", iAP.price, iAP.currencyCode, item.rwdQuantity.ToString(), uid);

                // The price is a string from the product cache; if it cannot be parsed, 0 is
                // reported.
                double price = 0f;
                if (!double.TryParse(iAP.price, out price))
                    price = 0f;

				if(Application.platform == RuntimePlatform.IPhonePlayer || FrontEnd.CHANNELOPTIONS.sZYID == "zw001") {
                    Partytrack.sendPayment (productKey, 1, iAP.currencyCode, price);
				}

                TankClient3.instance.SaveDataToServer();
            }
        }
    }
    /// <summary>
    /// Handles the notice request result: "1" and "2" show the notice button and open the notice at
    /// once, "3" only shows the button, and any other value hides it.
    /// </summary>
    void OnGGResult(string result)
    {
        switch(result)
        {
            case "1":
            case "2":
                btnNotice.gameObject.SetActive(true);
                OnNotice();
                break;
            case "3":
                btnNotice.gameObject.SetActive(true);
                break;
            default:
                btnNotice.gameObject.SetActive(false);
                break;
        }
    }
    void OnGGClose()
    {
    }
    /// <summary>
    /// Only pops when the closed popup is the top of the stack; a popup closed out of order stays
    /// in the stack.
    /// </summary>
    public void OnPopupClosed(UIPopupDlg popup)
    {
        if (0 < lastPopup.Count && popup == lastPopup.Peek())
            lastPopup.Pop();

        if(lastPopup.Count == 0)
        {
            for (int i = 0; StartBtnEffects.Length > i; i++ )
            {
                StartBtnEffects[i].SetActive(true);
            }
        }
    }


    public void OnPopupOpened(UIPopupDlg popup)
    {
        for (int i = 0; StartBtnEffects.Length > i; i++)
        {
            StartBtnEffects[i].SetActive(false);
        }
    }

    /// <summary>
    /// A visitor account is sent to login first; if sharing has not been initialized, the share
    /// setup runs and opens the friend popup on success; otherwise the friend popup opens directly.
    /// </summary>
    void OnClickFriend()
    {
        if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraVisitor) {
			AccountManager.instance.OnLoginClick ();
		}
		else if (!AlvaraHandler.isInitShare) {
            AlvaraShareFromFriend();
        }
        else
        {
            UIPopupDlg popup = UIPopupDlg.OpenDlg<UIFriendPopup>("UI/Popup/Prefabs/UIFriendPopup", -500);
            lastPopup.Push(popup);
            popup.Open();
        }
    }

    /// <summary>
    /// Both handlers remove both subscriptions when they run, so each setup attempt gets exactly
    /// one response before the listeners are removed.
    /// </summary>
    void AlvaraShareFromFriend()
    {
        ShowUIPending(true);
        AlvaraHandlerManager.alvaraSocialShareInitSuccessWithShareMessage += AlvaraShareFromFriend_Success;
        AlvaraHandlerManager.alvaraSocialShareFailed += AlvaraShareFromFriend_Failed;
        AlvaraHandler.InitAlvaraShare(FrontEnd.ALVARA_GG_ID, FrontEnd.ALVARA_GG_CHAN, UserData.LastLoginInfo.userid,FrontEnd.IS_ABROADPUBLISH);
        TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("CONNECTING"), Color.white, 1.5f, NotificationType.KEYISTEXT);
    }

    void AlvaraShareFromFriend_Failed(string obj)
    {
        TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT);

        ShowUIPending(false);

        AlvaraHandlerManager.alvaraSocialShareInitSuccessWithShareMessage -= AlvaraShareFromFriend_Success;
        AlvaraHandlerManager.alvaraSocialShareFailed -= AlvaraShareFromFriend_Failed;
    }

    void AlvaraShareFromFriend_Success(string obj)
    {
        // The friend popup opens and the pending indicator clears after a one-second delay
        // scheduled through LeanTween.
        LeanTween.delayedCall(1.0f, delegate ()
        {
            UIPopupDlg popup = UIPopupDlg.OpenDlg<UIFriendPopup>("UI/Popup/Prefabs/UIFriendPopup", -500);
            lastPopup.Push(popup);
            popup.Open();
            ShowUIPending(false);
        });

        AlvaraHandlerManager.alvaraSocialShareInitSuccessWithShareMessage -= AlvaraShareFromFriend_Success;
        AlvaraHandlerManager.alvaraSocialShareFailed -= AlvaraShareFromFriend_Failed;
    }
    /// <summary>
    /// Hides the ranking window's invite button and the photo share button on channels whose
    /// options disable them.
    /// </summary>
    void CheckUIBtnActiveByAlvaRaChannel()
    {
        if (!FrontEnd.CHANNELOPTIONS.bCAN_SHARE)
        {
            AccountManager.instance.rankingWindow.InviteButton.gameObject.SetActive(false);

        }
        if(!FrontEnd.CHANNELOPTIONS.bCAN_SHARE_PHOTO)
        {
            btnShare.gameObject.SetActive(false);
        }
    }
	/// <summary>
	/// Runs once after Awake and orders startup: it sets the button visibility, waits for
	/// preloading and the platform request, logs in, builds the menu, and only then closes the
	/// waiting popup.
	/// </summary>
	IEnumerator Start()
	{
        CheckUIBtnActiveByAlvaRaChannel();

		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001") {
			btnAchivement.gameObject.SetActive (true);
			btnLeaderBoard.gameObject.SetActive (true);
		} else {
			btnLeaderBoard.gameObject.SetActive(false);
			btnAchivement.gameObject.SetActive(false);
		}
        // The coupon button stays hidden until CheckCouponOpen reports the coupon feature is open.
        btnCoupon.gameObject.SetActive(false);//default
        if (FrontEnd.CHANNELOPTIONS.sZYID!="zw001") {
            StartCoroutine(CheckCouponOpen());
		} else {
			btnCoupon.gameObject.SetActive (false);
		}
		yield return 0;

		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001" || Application.platform == RuntimePlatform.IPhonePlayer) {
            SocialManager.Instance.Login();
		}

		float timedelay = 0f;
		// After more than 5 seconds of waiting, the platform request is marked completed and
		// platform init is marked failed, so the wait no longer depends on that request.
		while (!PrefabPreloader.isPreloading || !AlvaraHandler.isPlatformRequestCompleted) {
			timedelay += Time.deltaTime;
			if (timedelay > 5f) {
				AlvaraHandler.isInitPlatform = false;
				AlvaraHandler.isPlatformRequestCompleted = true;
			}
			yield return 0;
		}
        AccountManager.instance.StartLogin();
        // Waits while the login status is negative; a manual-login status waits 2 seconds and then
        // retries StartLogin.
        while (AccountManager.isLoginStatus < 0) {
			yield return 0;
			if (AccountManager.isLoginStatus == AlvaraLoginResult.AlvaraLoginManual) {
				yield return new WaitForSeconds (2f);
				AccountManager.instance.StartLogin ();
			}
		}
		
		SetData ();
		RefreshData ();

		isStarted = true;

        GoogleAnalyticsV4.getInstance().LogScreen("MAINMENU");

        yield return new WaitForSeconds(1f);
        loadingPopup.Close();

		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001" && MonoSingletonBase<GameData>.instance.userData.IsShowHallOfFamePopup) {
			OnClickHallOfFame ();
		}
			
		StartCoroutine (CheckHealthNotifycation ());
	}

	/// <summary>
	/// Only for Simplified Chinese system language: creates the health notification under
	/// mainfitter/Bottom, sized 1280 by 25. It polls each frame until the animator is out of any
	/// transition and its UIHealthNotification state has played to normalizedTime 1, then destroys
	/// it.
	/// </summary>
	IEnumerator CheckHealthNotifycation(){

		if (Application.systemLanguage != SystemLanguage.ChineseSimplified) {
			yield break;
		}


        var healthAnim = ResUtil.CreateGameObject("UI/Popup/Prefabs/_HealthNotification_",transform.Find("mainfitter/Bottom")).GetComponent<Animator>();
        (healthAnim).GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 25f);
        healthAnim.SetTrigger("UIHealthNotification");
        while (Application.isPlaying)
        {
            if (!healthAnim.GetAnimatorTransitionInfo(0).IsName("UIHealthNotification"))
            {
                if (healthAnim.GetCurrentAnimatorStateInfo(0).IsName("UIHealthNotification"))
                {
                    if (healthAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                    {
                        break;
                    }
                }
            }
            
            yield return null;
        }
        Destroy(healthAnim.gameObject);
    }
    /// <summary>
    /// Removes every handler added in Awake; removing the notice handlers on channels that never
    /// added them is harmless for C# events.
    /// </summary>
    void OnDestroy()
    {
        UIPopupDlg.OnPopupClosed -= OnPopupClosed;
        UIPopupDlg.OnPopupOpened -= OnPopupOpened;
        AlvaraHandlerManager.alvaraGGSendRequestWithResult -= OnGGResult;
        AlvaraHandlerManager.alvaraGGClosePop -= OnGGClose;

		AlvaraHandlerManager.alvaraIAPSuccessWithPayOrderID -= IAPSuccess;
		AlvaraHandlerManager.platformFailed -= IAPFailed;

		if (FrontEnd.CHANNELOPTIONS.bFLOATINGMENU) {
			AlvaraHandlerManager.platformLogoutSuccess -= OnLogoutSuccess;
		}
    }


    /// <summary>
    /// On the first activation Unity calls OnEnable before Start has logged in, so SetData is
    /// skipped until isStarted is set; later re-activations rebuild the tank model.
    /// </summary>
    void OnEnable()
    {
        UICommonNotification.ResetAllNotify();
		
        if (isStarted) {
            SetData();
        }
        CheckNewTank();
        CheckFlag();

		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001") {
			btnHallOfFame.gameObject.SetActive (true);
		}
    }
    /// <summary>
    /// Applies the selected skin only when curTankModelSet has been assigned.
    /// </summary>
    public void RefreshData()
    {
        if ((MonoSingletonBase<MainUI>.instance.curTankModelSet != null))
        {
            MonoSingletonBase<MainUI>.instance.curTankModelSet.SetSkin(UserData.LastLoginInfo.SelectedSkin);
            uiGamePlayInfo.SetData();
        }
    }
	/// <summary>
	/// Replaces the preview tank. The old model is moved back to the Default layer before it
	/// returns to its pool, and the new one comes from the pool keyed by the tank id, "_" and the
	/// skin texture path, for example "T1_skins/a".
	/// </summary>
	public void SetData()
	{
        TankData tankData = MonoSingletonBase<GameData>.instance.GetTankRecord(MonoSingletonBase<GameData>.instance.userData.selectedTankID);
        if (curTankModel != null)
        {
            UITankPlace.ChangeLayersRecursively(curTankModel.transform, "Default");
            curTankModelPooler.FastDespawn(curTankModel, 0f);
        }

        // Skin 0 is the fallback when SelectedSkin is not a valid index into the skin table.
        string skinPath = MonoSingletonBase<GameData>.instance.tankSkinData.dataArray [ 0 ].texturePath;

        if (MonoSingletonBase<GameData>.instance.tankSkinData.dataArray.Length > UserData.LastLoginInfo.SelectedSkin)
        {
            skinPath = MonoSingletonBase<GameData>.instance.tankSkinData.dataArray [ UserData.LastLoginInfo.SelectedSkin ].texturePath;
        }

        curTankModelPooler = PrefabPreloader.preload_pooler[tankData.id + "_" + skinPath];

        curTankModel = curTankModelPooler.FastSpawn(
        Vector3.zero,
        Quaternion.Euler(0,90,270),
        tankRoot);
        // The spawned model is moved to the UI3D layer so it renders with the menu's 3D UI view.
        UITankPlace.ChangeLayersRecursively(curTankModel.transform, "UI3D");

        uiGamePlayInfo.SetData();


		m_state = GetPlayCount ();

		// GetPlayCount returns FIFTHPLAY, so this always takes the branch that shows the shop and
		// help buttons.
		switch (m_state) {
		case eSTATE.NONE:
			break;

		case eSTATE.FIRSTPLAY:
		case eSTATE.SECONDPLAY:
			break;

		case eSTATE.THIRDPLAY:
		case eSTATE.FOURTHPLAY:
		case eSTATE.FIFTHPLAY:
			btnShop.gameObject.SetActive (true);
			btnHelp.gameObject.SetActive (true);
			break;
		}

	}

	public static eSTATE GetPlayCount()
	{
		return eSTATE.FIFTHPLAY;
	}


    /// <summary>
    /// Shows one unlocked tank per popup; each popup's onClose calls this again, so queued tanks
    /// appear one after another until the queue is empty.
    /// </summary>
    void CheckNewTank()
    {

        if (0 < newUnlockTank.Count)
        {
            UIPopupDlg popup = UIPopupDlg.OpenDlg<UINewTankPopup>("UI/Popup/Prefabs/UINewTankPopup", -500);
            lastPopup.Push(popup);
            ((UINewTankPopup)popup).Open(newUnlockTank.Dequeue());
            ((UINewTankPopup)popup).onClose = delegate() {
                CheckNewTank();
            };
        }
    }

	public void OpenProfilePopup(string userID, string nickname, int bestKill, string totalServerRank, string picture)
	{
		UIPopupDlg popup = UIPopupDlg.OpenDlg<UIMyStatsInfoPopup>("UI/Popup/Prefabs/UIMyStatsInfoPopup", -500);
        lastPopup.Push(popup);
        ((UIMyStatsInfoPopup)popup).Open(userID, nickname, bestKill, totalServerRank, picture);
	}

	public void OpenBindPopup(AlvaraPlatformType ptype, string guestID)
	{
		UIPopupDlg popup = UIPopupDlg.OpenDlg<UIBindAccountPopup>("UI/Popup/Prefabs/UIBindAccountPopup", -500);
		lastPopup.Push(popup);
		((UIBindAccountPopup)popup).Open(ptype, guestID);
	}

	/// <summary>
	/// Reads the flag sprite from the loaded prefab without instantiating it; LastFlag is used as a
	/// child index of its grid, so it must be within the grid's child count.
	/// </summary>
	public void CheckFlag()
	{
		var flagSelectPrefab = ResUtil.LoadGameObject("UI/Popup/Prefabs/UIFlagSelectOnMainDlg");
		var flagGrid = flagSelectPrefab.GetComponentInChildren<UnityEngine.UI.GridLayoutGroup>(true);
		imgMainFlag.sprite = flagGrid.transform.GetChild(UserData.LastLoginInfo.LastFlag).Find("img_flag").GetComponent<UnityEngine.UI.Image>().sprite;

	}

    /// <summary>
    /// Opens the share popup only when both the last init data and the last share data exist and
    /// the init data reports a positive incr_reward.
    /// </summary>
    public void CheckLoginSharePopup()
    {
        if(AlvaraHandlerManager.lastInitData != null
            && AlvaraHandlerManager.lastShareData != null
            && AlvaraHandlerManager.lastInitData.incr_reward > 0)
        {
            UIPopupDlg popup = UIPopupDlg.OpenDlg<UISimpleSharePopup>("UI/Popup/Prefabs/UISimpleSharePopup", -500);
            lastPopup.Push(popup);
            ((UISimpleSharePopup)popup).Open();
        }
        
    }
	public void OnClickHallOfFame(){
		UIHallOfFameDlg popup = UIPopupDlg.OpenDlg<UIHallOfFameDlg>("UI/Popup/Prefabs/UIHallOfFamePopup", -500);
		lastPopup.Push(popup);
		popup.Open();
	}
    public void OnClickFlagMain()
    {
            UIPopupDlg popup = UIPopupDlg.OpenDlg<UIFlagSelectOnMainDlg>("UI/Popup/Prefabs/UIFlagSelectOnMainDlg", -500);
            lastPopup.Push(popup);
            popup.Open();
    }
	void OnClickSetting()
	{
        UIPopupDlg popup = UIPopupDlg.OpenDlg<UISettingDlg>("UI/Popup/Prefabs/UISettingPopup", -500);
        lastPopup.Push(popup);
        popup.Open();
	}

	void OnClickShop()
	{
        UIPopupDlg popup = UIPopupDlg.OpenDlg<UIShopDlg>("UI/Popup/Prefabs/UIShopDlg", -500);
        lastPopup.Push(popup);
        popup.Open();
	}

    void AlvaraShareFromSharePopup()
    {
        ShowUIPending(true);
        AlvaraHandlerManager.alvaraSocialShareInitSuccessWithShareMessage += AlvaraShareFromSharePopup_Success;
        AlvaraHandlerManager.alvaraSocialShareFailed += AlvaraShareFromSharePopup_Failed;
        AlvaraHandler.InitAlvaraShare(FrontEnd.ALVARA_GG_ID, FrontEnd.ALVARA_GG_CHAN, UserData.LastLoginInfo.userid, FrontEnd.IS_ABROADPUBLISH);
        TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("CONNECTING"), Color.white, 1.5f, NotificationType.KEYISTEXT);
    }

    void AlvaraShareFromSharePopup_Failed(string obj)
    {
        TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT);

        ShowUIPending(false);

        AlvaraHandlerManager.alvaraSocialShareInitSuccessWithShareMessage -= AlvaraShareFromSharePopup_Success;
        AlvaraHandlerManager.alvaraSocialShareFailed -= AlvaraShareFromSharePopup_Failed;
    }

    void AlvaraShareFromSharePopup_Success(string obj)
    {
        LeanTween.delayedCall(1.0f, delegate ()
        {
            UIPopupDlg popup = UIPopupDlg.OpenDlg<UISharePopup>("UI/Popup/Prefabs/UISharePopup", -500);
            lastPopup.Push(popup);
            popup.Open();
            ShowUIPending(false);
        });

        AlvaraHandlerManager.alvaraSocialShareInitSuccessWithShareMessage -= AlvaraShareFromSharePopup_Success;
        AlvaraHandlerManager.alvaraSocialShareFailed -= AlvaraShareFromSharePopup_Failed;
    }

    public void OnClickShare()
    {
		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001") {
			UIPopupDlg popup = UIPopupDlg.OpenDlg<UISharePopup>("UI/Popup/Prefabs/UISharePopup", -500);
			lastPopup.Push(popup);
			popup.Open();
		} else {
			UIZhShareMain popup = UIPopupDlg.OpenDlg<UIZhShareMain>("UI/Popup/Prefabs/UIZhShareMain", -500);
			lastPopup.Push(popup);
			// The best kill count is padded to five digits, so 42 becomes "00042".
			popup.Open(UserData.LastLoginInfo.BestKill.ToString("D5"));
		}
    }

    public void OnCustomerFeedback()
    {
        UICustomerFeedbackPopup popup = UIPopupDlg.OpenDlg<UICustomerFeedbackPopup>("UI/Popup/Prefabs/UICustomerFeedbackPopup", -500);
        lastPopup.Push(popup);
        popup.Open();
    }

    public void OnClickCoupon()
    {
        UICouponPopup popup = UIPopupDlg.OpenDlg<UICouponPopup>("UI/Popup/Prefabs/UICouponPopup", -500);
        lastPopup.Push(popup);
        popup.Open();
    }
    public void OpenCouponResult(string result)
    {
        UICouponResultPopup popup = UIPopupDlg.OpenDlg<UICouponResultPopup>("UI/Popup/Prefabs/UICouponNotification", -500);
        // The reward text is set before Open so the popup shows the result as soon as it appears.
        popup.rewardText.text = result;
        lastPopup.Push(popup);
        popup.Open();
    }


    /// <summary>
    /// Flips isShowTankInfo and fires the matching "open" or "close" animator trigger through
    /// ShowTankInfo.
    /// </summary>
    void OnClickTankInfo()
	{
		isShowTankInfo = !isShowTankInfo;
		ShowTankInfo ();
	}

	void ShowTankInfo()
	{
		if (isShowTankInfo) {
			tankInfoAnim.SetTrigger ("open");
		} else {
			tankInfoAnim.SetTrigger ("close");
		}
	}
		
	public GameObject curTankModel;
    public TankUpgradeSet curTankModelSet;
    public Lean.LeanPool curTankModelPooler;
	/// <summary>
	/// The platform leaderboard UI only opens when the login check reports the user as
	/// authenticated; OnClickAchivement follows the same rule.
	/// </summary>
	public void OnClickLeaderBoard()
	{
		SocialManager.Instance.LoginCheck (delegate (bool isAuth) {
			if (isAuth) {
				SocialManager.Instance.ShowLeaderboardUI();
			}
		});

	}

	public void OnClickAchivement()
	{
		SocialManager.Instance.LoginCheck (delegate (bool isAuth) {
			if (isAuth) {
				SocialManager.Instance.ShowAchievementsUI();
			}
		});
	}

	public void OnClickInvite()
	{
        UIPopupDlg popup = UIPopupDlg.OpenDlg<UIInvitePopup>("UI/Popup/Prefabs/UIInvitePopup", -500);
        lastPopup.Push(popup);
        popup.Open();
        // Also toggles the ranking window's expanded state after the invite popup opens.
        AccountManager.instance.rankingWindow.OnClickToggleExpand();
	}

	void OnClickHelp()
	{		
		OnOpenHelp();		
	}

	/// <summary>
	/// Turns on the mask camera with only the child for this screen active, waits for the end of
	/// the frame so rendering is complete, and copies the full screen into a new ARGB32 texture for
	/// HelpMaskRawImage. It then turns the camera off and runs onComplete.
	/// </summary>
	IEnumerator TakeHelpMaskShot(int index, Action onComplete){
		HelpMaskCam.gameObject.SetActive (true);
		for (int i = 0; i < HelpMaskCam.transform.childCount; i++) {
			HelpMaskCam.transform.GetChild (i).gameObject.SetActive (false);
		}
		HelpMaskCam.transform.GetChild (index).gameObject.SetActive (true);
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		HelpMaskRawImage.texture = tex;
		HelpMaskRawImage.gameObject.SetActive (true);
		HelpMaskCam.gameObject.SetActive (false);
		onComplete.Invoke ();
	}

	void OnClickSendPoint()
	{		
		Lorvoro.Utils.OpenRating ("com.lorvoro.clashtank");
	}
	/// <summary>
	/// Escape is handled in this order: it steps the help overlay if it is open, is ignored while
	/// connecting, then closes the top popup. It offers to quit only when no tracked popup is left.
	/// </summary>
	void Update()
	{
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (0 < helpScreen_seq)
            {
                OnOpenHelp();
                return;
            }
            if (TankClient3.instance.isConnecting)
                return;
            if (uiConnecting.activeInHierarchy)
                return;
			
			bool popupClose = true;
            if (0 < lastPopup.Count)
            {
                UIPopupDlg popup = lastPopup.Pop();
                // A popup whose Close returns false refuses to close, so it is pushed back and
                // stays on top.
                if (null != popup && !popup.Close())
                    lastPopup.Push(popup);

                // Any non-null popup, whether it closed or not, blocks the quit step for this key
                // press.
                popupClose = (null == popup);                
            }
			
            // Channels with bQUIT hand quitting to the platform callback instead of showing the
            // confirmation popup.
            if (popupClose && FrontEnd.CHANNELOPTIONS.bQUIT)
            {
                _AndroidCallback.instance._AlvaraOnlineOnQuit();
                return;
            }
            else if (popupClose)
            {
                // The confirmation popup is pushed like any other popup, and its callback closes
                // it and pops the stack top whichever answer is chosen.
                UIPopupDlg popup = UIPopupDlg.OpenDlg<UICommonPopup>("UI/Popup/Prefabs/UICommonPopup", -500);
                lastPopup.Push(popup);
                ((UICommonPopup)popup).Open(CommonPopupType.YESNO, MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_01"), 450, delegate (bool isOk) {

                    if(isOk)
                    {
                        Application.Quit();
                    }
                    (popup).Close();
                    if (0 < lastPopup.Count)
                        lastPopup.Pop();

                }, 5f);
            }
        }
	}

    public void OnNotice()
    {
        AlvaraHandler.AlvaraGGshowGonggao();
    }

    /// <summary>
    /// Shows a yes/no network warning popup; YES closes it and starts single-player play through
    /// uiGamePlayInfo.
    /// </summary>
    internal void OpenNetWarnPopup()
    {
        UIPopupDlg popup = UIPopupDlg.OpenDlg<UICommonPopup>("UI/Popup/Prefabs/UICommonPopup", -500);

        lastPopup.Push(popup);
        ((UICommonPopup)popup).Open(CommonPopupType.YESNO, MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12") + "\n" + MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_13"), 450, delegate (bool isOk) {
            (popup).Close();
            if (isOk)
            {
                uiGamePlayInfo.OnClickPlaySingle();
            }
        }, 5f);
    }

    /// <summary>
    /// Posts the channel key, channel id and app version, then updates IS_COUPON_OPEN only when the
    /// JSON reply parses and has errno "0". On a network error or an unparsable reply the flag
    /// keeps its previous value, and the coupon button always ends up matching it.
    /// </summary>
    public System.Collections.IEnumerator CheckCouponOpen()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["alvara_key"] = FrontEnd.CHANNELOPTIONS.sZPLAYSDK;
        data["channelid"] = FrontEnd.CHANNELOPTIONS.sZYID;
        data["ver"] = Application.version;
        CouponOpenResult result = null;

        var www = UnityEngine.Networking.UnityWebRequest.Post("http://cdkey.alvara.cn/newCdkey/is_open_cdkey.php", data);
        yield return www.Send();

        if (www.isError)
        {
            Debug.Log(www.error);
        }
        else
        {
			try {
				Debug.Log (www.downloadHandler.text);
				// A parse exception is swallowed and leaves result null, which skips the flag
				// update below.
				result = JsonUtility.FromJson<CouponOpenResult> (www.downloadHandler.text);
			} catch {
			}
            if (result != null && result.errno == "0")
            {
                // Any isOpen value other than "1" marks coupons as closed.
                FrontEnd.IS_COUPON_OPEN = ("1" == result.isOpen);
            }
        }
        www.Dispose();
        btnCoupon.gameObject.SetActive(FrontEnd.IS_COUPON_OPEN);
    }
}
