/*
 * Runs the shop popup: it fills a grid of tank skin cells and a grid of gem-shop cells, keeps one
 * skin cell highlighted, and shows or hides the gem purchase sub-popup. AwakeLogic builds the gem
 * cells once and hooks the purchase result events; Open rebuilds the skin grid, sizes its scroll
 * content and then scrolls it end to end. OpenWithRevive sets a revive flag that hides the main
 * root, and while it is set Close and ShowGetGemPopup close the whole dialog instead of one layer.
 * isOpenRoutine makes ShowGetGemPopup ignore calls while Open is building cells.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Net.NetworkInformation;

public class UIShopDlg : UIPopupDlg {
    /// <summary>
    /// Data index of the gem item whose purchase last started, written by UIShopGemCellItem; it is
    /// kept out of Unity serialization and reset to -1 in AwakeLogic.
    /// </summary>
    [System.NonSerialized]
    public int lastIAPdataID = -1;
    public const string UserInvKEY_HAVE_SKIN = "HaveSkin_";

	public RectTransform Root;
	public Image BlindImage;
    public Sprite BGBtnBuySprite;
    public Sprite BGBtnOwnedSprite;
    public Sprite BGBtnSelectedSprite;
    public Sprite CurrencyGoldSprite;
    public Sprite CurrencyGemSprite;
    public GridLayoutGroup ItemsRoot;
	public GridLayoutGroup GemItemsRoot;

    public GameObject GetGoldPopupRoot;
	public ParticleSystem[] GetGoldPopupPartSys;
	public GameObject GetGoldPopupLack;
    public GameObject ObtainCoinRoot;
	public GameObject GemPurchasePopup;
	public Animator GemPurchasePopupAnimator;
	public GameObject MyInfoGemIcon;
	public GameObject MultiPayPopup;
	public Button btnAlipay;
	public Button btnWeChatpay;
	public Button btnShopItem01;
	public Button btnShopItem02;
	public Button btnShopItem03;
	public Button btnShopItem04;
	public Text price1;
	public Text price2;
	public Text price3;
	public Text GoldTxt;
	public Text GemTxt;
	
	public GameObject cellItemPrefab;
	public GameObject GemCellItemPrefab;

	bool fromReviveRoutine;
	/// <summary>
	/// Starts true and is set true again at the start of Open, then cleared at its end, so
	/// ShowGetGemPopup returns early before and during each grid build.
	/// </summary>
	private bool isOpenRoutine = true;

    /// <summary>
    /// Reassigned by each gem cell click that needs a payment method choice; the button listeners
    /// just invoke whichever closure is current, so the item paid for is the one clicked last.
    /// </summary>
    public Action onClickAlipay;
    public Action onClickWeChatpay;

    /// <summary>
    /// Subscribes the result handlers that hide the pending indicator, then builds the gem cells;
    /// only the four item buttons are null-checked.
    /// </summary>
    public override void AwakeLogic() {
		base.AwakeLogic();

		if (null != btnShopItem01) {
			btnShopItem01.onClick.AddListener (OnClickBuyItem01);
		}

		if (null != btnShopItem02) {
			btnShopItem02.onClick.AddListener (OnClickBuyItem02);
		}

		if (null != btnShopItem03) {
			btnShopItem03.onClick.AddListener (OnClickBuyItem03);
		}

		if (null != btnShopItem04) {
			btnShopItem04.onClick.AddListener (OnClickBuyItem04);
		}

        btnAlipay.onClick.AddListener(OnClickAliPay);
        btnWeChatpay.onClick.AddListener(OnClickWeChatPay);

        lastIAPdataID = -1;
        AlvaraHandlerManager.alvaraIAPSuccessWithPayOrderID += IAPSuccess;
        AlvaraHandlerManager.platformFailed += IAPFailed;

        initGemPurchasePopup();
    }

    private void OnClickAliPay()
    {
        onClickAlipay();
    }

    private void OnClickWeChatPay()
    {
        onClickWeChatpay();
    }

    // 실패시
    private void IAPFailed(string code)
	{
		MainUI.ShowUIPending(false);
	}

	private void IAPSuccess(string oid, string zoid)
	{
		MainUI.ShowUIPending(false);
	}

	/// <summary>
	/// Creates a cell per shop entry, except EXCHANGE entries on zw001 and RWDADS entries on other
	/// channels. Each cell gets the raw array index, so skipped entries leave gaps: if entry 1 is
	/// skipped, the cells hold 0, 2, 3.
	/// </summary>
	private void initGemPurchasePopup(){
		for (int index = 0; MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray.Length > index; index++) {
			if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001") {
				if (MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray [index].type == AlvaRaShopData.Type.EXCHANGE) {
					continue;
				}
			} else {
				if(MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[index].type == AlvaRaShopData.Type.RWDADS){
					continue;
				}
			}

			GameObject cellItem = Instantiate(GemCellItemPrefab);
			cellItem.transform.SetParent (GemItemsRoot.transform);
			UIShopGemCellItem itemcell = cellItem.GetComponent<UIShopGemCellItem> ();	
			itemcell.InitWithDataID (this, index);
		}
	}

	public void OpenWithRevive()
	{
		fromReviveRoutine = true;

		Root.gameObject.SetActive(false);
		BlindImage.enabled = false;
		
		Open();
	}
	
    public override void Open() {

		isOpenRoutine = true;
		GoogleAnalyticsV4.getInstance().LogScreen("SHOP");
        base.Open();

        // Content height is row count times row pitch: 10 skins in 3 columns, with cell height 200
        // and spacing 20, give ceil(10/3) = 4 rows and 4 * 220 = 880.
        float addY = ItemsRoot.cellSize.y + ItemsRoot.spacing.y;
        float lineCountF = Mathf.Ceil((float)MonoSingletonBase<GameData>.instance.tankSkinData.dataArray.Length / (float)ItemsRoot.constraintCount);
        float newSize = lineCountF * addY;

        RectTransform contentsRTTrans = ItemsRoot.transform.parent.GetComponent<RectTransform>();
        Vector2 rtSizeDelta = contentsRTTrans.sizeDelta;
        rtSizeDelta.y = newSize;
        contentsRTTrans.sizeDelta = rtSizeDelta;

		RefreshGemInfo();
        RefreshGoldInfo();

        Transform parentForPut = ItemsRoot.transform;

        // Child i is built for view slot i and gets the skin data ID that dataIDByViewID maps to
        // it; the highlight methods below index the children the same way.
        for (int i = 0; MonoSingletonBase<GameData>.instance.tankSkinData.dataArray.Length > i; i++)
        {
            GameObject cellItem = Instantiate(cellItemPrefab);
			cellItem.transform.SetParent (parentForPut);
			cellItem.transform.localScale = Vector3.one;

			UIShopCellItem itemcell = cellItem.GetComponentInChildren<UIShopCellItem>(true);	// 비활성화 된 놈의 컴포넌트를 찾아도 됨.

			// 표시 index에 실제 데이터 ID를 넘겨준다.
            itemcell.InitWithDataID(this, MonoSingletonBase<GameData>.instance.tankSkinData.dataIDByViewID[i]);
        }

        RefreshCellItemWithOpen();

		isOpenRoutine = false;

		// Deferred to the late-update pass so the new content size is in place. The content is
		// pushed far outside its range (minus twice the screen height), so the ScrollRect's
		// elastic return sweeps it back across the list; elasticity is 0.2 during that and 0.1
		// after half a second.
		LateUpdaterLastOrder.AddAction (() => {
			// 끝에서 끝으로 스크롤 되는 연출을 위해 처리!
			ScrollRect contentsScrollRT = contentsRTTrans.parent.parent.GetComponent<ScrollRect>();
			contentsScrollRT.elasticity = 0.2f;
			LeanTween.delayedCall(0.5f,()=>{
				contentsScrollRT.elasticity = 0.1f;
			});
			Vector2 newPos = contentsRTTrans.anchoredPosition;
			newPos.y = -Screen.height * 2.0f;
			contentsRTTrans.anchoredPosition = newPos;
		});

		// 만약 부활에서 여기로 왔다면,
		if (fromReviveRoutine) {
			ShowGetGemPopup(true);
		}
    }

	public void CloseGetGemPurchasePopup()
	{
		if (fromReviveRoutine) {
			// 부활창에서 왔다면,
			Close();
		} else {
			// default 브라우저에서 왔다면,
			GemPurchasePopup.SetActive(false);
		}
	}

	/// <summary>
	/// In revive mode it restores the root and blind image, clears the flag and closes. Otherwise
	/// it refuses while the connecting overlay shows and closes one layer per call: the gold popup
	/// first, then the gem popup, and only after both does it remove the result handlers and close.
	/// It returns false unless base.Close runs.
	/// </summary>
	public override bool Close()
	{
		// 부활창에서 온 것이라면, Root, Blind Image를 꺼준다.
		if (fromReviveRoutine) {
			Root.gameObject.SetActive (true);
			BlindImage.enabled = true;
			fromReviveRoutine = false;
			GoogleAnalyticsV4.getInstance().LogScreen("MAINMENU");
			return base.Close ();
		}


        if (MainUI.instance.uiConnecting.activeInHierarchy)
            return false;
        
		if (GetGoldPopupRoot.activeInHierarchy) {
			GetGoldPopupRoot.SetActive(false);
		} else if(GemPurchasePopup.activeInHierarchy) {
            GemPurchasePopup.SetActive(false);
		} else {
            AlvaraHandlerManager.alvaraIAPSuccessWithPayOrderID -= IAPSuccess;
            AlvaraHandlerManager.platformFailed -= IAPFailed;
			GoogleAnalyticsV4.getInstance().LogScreen ("MAINMENU");
			return base.Close();
		}

		return false;
	}
	
    public override void Open_End() {
		base.Open_End();
    }

    public override void StartLogic() {
		base.StartLogic();
    }
    
	public void RefreshGoldInfo(){
		GoldTxt.text = UserData.LastLoginInfo.Gold.ToString();
	}

	public void RefreshGemInfo(){
		GemTxt.text = UserData.LastLoginInfo.Gem.ToString();
	}


	/// <summary>
	/// On zw001 a show request opens the share flow and a hide request does nothing; on other
	/// channels it shows or hides the gem popup. The two-argument overload behaves the same way.
	/// </summary>
	public void ShowGetGoldPopup(bool isShow)
	{

		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
        {
            if (isShow) {	
                MainUI.instance.OnClickShare();
            }
		} else {
			ShowGetGemPopup(isShow);
		}
	}

	/// <summary>
	/// The purchase flow hides these effects while the payment-method popup is up and turns them
	/// back on when a method is picked.
	/// </summary>
	public void ShowGemItemEffects(bool isShow)
	{
		foreach (Transform item in GemItemsRoot.transform) {
			ParticleSystem[] edgeEffects = item.transform.GetComponent<UIShopGemCellItem> ().ShinyEdgeEffects;
			for (int i = 0; i < edgeEffects.Length; i++) {
				edgeEffects [i].gameObject.SetActive (isShow);
			}
		}
	}

	public void ShowGetGemPopup(bool isShow){
	
		if(isOpenRoutine){
			return;
		}


		// 부활 창에서 왔을 때, 닫혔다면, Gem 구매 팝업창도 닫히게 ! :)
		if (fromReviveRoutine && !isShow) {
			Close ();
			return;
		}

		// 팝업 활성화 연출시에만 세팅
		if (isShow) {
			// Cells refresh before the popup activates, so store prices are read from the current
			// product cache.
			int dataIndex = 0;
			foreach(Transform item in GemItemsRoot.transform){
				UIShopGemCellItem cell = item.transform.GetComponent<UIShopGemCellItem>();
				cell.RefreshInfo();
				dataIndex++;
			}
		}

		GemPurchasePopup.SetActive (isShow);

		if (isShow) {
			GemPurchasePopupAnimator.SetTrigger ("OpenPopup");
		}
	}

	public void ShowGetGoldPopup(bool isShow, bool needDescriptionText)
	{
		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
		{
            if (isShow) {	
                MainUI.instance.OnClickShare();
            }
		} else {
			ShowGetGemPopup(isShow);

		}
	}

	private void ShowGetGoldPopupPartSys(bool isShow)
	{
		for(int i = 0; GetGoldPopupPartSys.Length > i; i++)
		{
			GetGoldPopupPartSys[i].gameObject.SetActive(isShow);
		}
	}

    //---------------------------------------------------------------------------------------------
    #region Share Reward Trigger Func

    public void OnClickShareDlg()
    {
        // On channels other than zw001 the hide goes through ShowGetGemPopup(false), which in
        // revive mode closes the whole dialog before sharing opens.
        ShowGetGoldPopup(false);
        MainUI.instance.OnClickShare();
    }

    /// <summary>
    /// Spawns as many coins as the pool's Preload count, one every 0.06667 s. Each coin flies from
    /// a random point within 25% of screen width and 20% of screen height around (50%, 40%) of the
    /// screen to the gem icon. completedCount is shared by all the finish callbacks; when the last
    /// coin lands, the coin root is hidden and the gold label refreshed.
    /// </summary>
    public void rewardAction()
    {
		int completedCount = 0;
		for (int i = 0; MainUI.instance.ObtainCoinPool.Preload > i; i++) {
			LeanTween.delayedCall (0.06667f * i, ()=>{
				GameObject newCoin = MainUI.instance.ObtainCoinPool.FastSpawn (Vector3.zero, Quaternion.identity, ObtainCoinRoot.transform);

				Image newCoinImage = newCoin.GetComponentInChildren<Image> (true);
				Color newCoinImageCol = Color.white;

				Vector3 rndPos = new Vector3 (Screen.width / 2.0f, Screen.height * 0.4f, 0.0f);
				Vector3 rndRange = new Vector3 (Screen.width * 0.25f, Screen.height * 0.2f, 0);
				Vector3 result = rndPos;
				result.x += rndRange.x * (UnityEngine.Random.value * 2 - 1);
				result.y += rndRange.y * (UnityEngine.Random.value * 2 - 1);
				result.z += rndRange.z * (UnityEngine.Random.value * 2 - 1);

				Vector2 localTargetPos = Vector2.zero;
				Vector2 localStartPos = Vector2.zero;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(newCoin.transform.parent.GetComponent<RectTransform>(), result, MainUI.instance.uiCam, out localStartPos);
				RectTransformUtility.ScreenPointToLocalPointInRectangle(newCoin.transform.parent.GetComponent<RectTransform>(), MainUI.instance.uiCam.WorldToScreenPoint(MyInfoGemIcon.transform.position), MainUI.instance.uiCam, out localTargetPos);

				CommonObtainDirector.Instance.StartGeneral(newCoin.transform, localStartPos, localTargetPos, 1.0f, 15.0f, ()=>{
					MainUI.instance.ObtainCoinPool.FastDespawn(newCoin);
					if( ++completedCount >= MainUI.instance.ObtainCoinPool.Preload){
						ObtainCoinRoot.gameObject.SetActive(false);
						RefreshGoldInfo();
					}
				}, (norm)=>{
					// Once progress reaches 0.9, the sound is requested on every further update of
					// that coin.
					if (0.9f <= norm) {
						SoundManager.Instance.PlaySFX (13);
					}
					
					// Color
					newCoinImageCol.a = CommonObtainDirector.Instance.OptAlphaCurve.Evaluate (norm);
					newCoinImage.color = newCoinImageCol;
					
					// Transform
					newCoinImage.transform.localScale = Vector3.one * CommonObtainDirector.Instance.OptScaleCurve.Evaluate (norm);
				});
			});
		}
    }
	#endregion

	/// <summary>
	/// Highlights by skin data ID, whereas OnSelectSkinItemClick highlights by view index; both
	/// read the cell from the first child of each grid child.
	/// </summary>
	public void ForceRefreshSkinItem(int dataID)
	{
		ForceRefreshCellItem (dataID);
	}

	#region refreshSelectedItem
	private void ForceRefreshCellItem(int dataID)
	{
		for (int i = 0; i < ItemsRoot.transform.childCount; i++) {
			UIShopCellItem cell = ItemsRoot.transform.GetChild(i).GetChild(0).GetComponent<UIShopCellItem>();
			if(dataID == MonoSingletonBase<GameData>.instance.tankSkinData.dataIDByViewID[i]){
				cell.CellSelected();
			}else{
				cell.CellUnSelected();
			}
		}
	}

	public void OnSelectSkinItemClick(int viewID)
	{
		RefreshCellItem (viewID);
	}

	private void RefreshCellItem(int viewID)
	{
		for (int i = 0; i < ItemsRoot.transform.childCount; i++) {
			UIShopCellItem cell = ItemsRoot.transform.GetChild(i).GetChild(0).GetComponent<UIShopCellItem>();
			if(viewID == i){
				cell.CellSelected();
			}else{
				cell.CellUnSelected();
			}
		}
	}

	private void RefreshCellItemWithOpen()
	{
		for (int i = 0; i < ItemsRoot.transform.childCount; i++) {
			UIShopCellItem cell = ItemsRoot.transform.GetChild(i).GetChild(0).GetComponent<UIShopCellItem>();

            if (UserData.LastLoginInfo.SelectedSkin == MonoSingletonBase<GameData>.instance.tankSkinData.dataIDByViewID[i]) {
                cell.CellSelected();
            } else {
                cell.CellUnSelected();
            }
		}
	}
	#endregion

	/// <summary>
	/// The main UI is refreshed only when the selected tank changes; Close is called either way.
	/// </summary>
	public void OnItemClick(string id)
	{
		if (MonoSingletonBase<GameData>.instance.userData.selectedTankID != id) {
			MonoSingletonBase<GameData>.instance.userData.selectedTankID = id;
			MonoSingletonBase<MainUI>.instance.SetData();
		}
		
		Close();
	}



	#region Button Event
	private void OnClickBuyItem01()
	{
	}

	private void OnClickBuyItem02()
	{
	}

	private void OnClickBuyItem03()
	{
	}

	private void OnClickBuyItem04()
	{
	}

	private void CheckBuyItem()
	{
	}
	#endregion
}
