/*
 * Shows one gem-shop entry, picked by its data array index, and carries out its purchase when
 * clicked. CURRENCY entries save a local order record and pass the store product to the payment
 * plugin, either directly or through the dialog's payment-method popup. RWDADS entries play a
 * rewarded ad for gems, and EXCHANGE entries trade gems for gold and sync to the server. Unless
 * the payment-method popup was opened, a click ends by refreshing the dialog's gem label and
 * closing its gem popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIShopGemCellItem : MonoBehaviour {

	public Button ItemBuyBtn;
	public Image IconImg;
	public Image ExchangeImg;
	public Text QuantityTxt;
	public UnityEngine.UI.Extensions.TextPic PriceTxt;
	public ParticleSystem[] ShinyEdgeEffects;

	UIShopDlg UIShopDlgInst;
	int dataID;
	/// <summary>
	/// RefreshInfo sets the listener, icon, quantity text and particle delays only on its first
	/// call; later calls update the price only.
	/// </summary>
	bool awaked = false;
	
	/// <summary>
	/// The returned key is used to look up the price and product ID in IAPProductCache.
	/// </summary>
	private string FindStoreKey(int dataID){
		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001") {
			return MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID].googleStoreKey;
		} else {
			return MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID].platformkey2;
		}
	}

	public void InitWithDataID(UIShopDlg dlgInst, int ID)
	{
		UIShopDlgInst = dlgInst;
		dataID = ID;

		RefreshInfo ();
	}

	public void RefreshInfo()
	{
		ExchangeImg.enabled = false;
		
		switch (MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID].type) {
		case AlvaRaShopData.Type.CURRENCY:
			PriceTxt.text = AlvaraHandler.IAPProductCache.Find(FindStoreKey(dataID)).priceLocale;
			break;
		case AlvaRaShopData.Type.RWDADS:
			PriceTxt.text = MonoSingletonBase<GameData>.instance.GetLanguage ("SHOP_FREEGEM_ITEMNAME");
			break;
		case AlvaRaShopData.Type.EXCHANGE:
			ExchangeImg.enabled = true;
			PriceTxt.text = "#GEM# " + MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID].defprice;
			break;
		default:
			break;
		}

		if (awaked == false) {
			awaked = true;	
			ItemBuyBtn.onClick.AddListener (OnClickBuyItem);
			IconImg.sprite = AtlasDatabase.instance.GetShopGemItemSprite (MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray [dataID].iconpath);
			IconImg.SetNativeSize ();
			if(MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray [dataID].type == AlvaRaShopData.Type.EXCHANGE){
				QuantityTxt.text = MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray [dataID].rwdQuantity + MonoSingletonBase<GameData>.instance.GetLanguage("SHOP_GOLD_UNIT");
			}else {
				QuantityTxt.text = MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray [dataID].rwdQuantity + MonoSingletonBase<GameData>.instance.GetLanguage("SHOP_GEM_UNIT");
			}

			// baseTime is random in [1.0, 1.1 + 10 * dataID], and the start delay spans baseTime +
			// dataID to baseTime + 2 * dataID, so cells shine at different times. For dataID 2,
			// baseTime is in [1.0, 21.1] and the delay runs from baseTime + 2 to baseTime + 4.
			float baseTime = UnityEngine.Random.Range (1.0f, 1.1f + (dataID * 10.0f));
			ParticleSystem.MinMaxCurve delay = new ParticleSystem.MinMaxCurve (baseTime + (dataID * 1.0f), baseTime + (dataID * 2.0f));
			for (int i = 0; i < ShinyEdgeEffects.Length; i++) {
				ParticleSystem.MainModule mainModule = ShinyEdgeEffects[i].main;
				mainModule.startDelay = delay;
			}
		}
	}

	#region Button Events
	void OnClickBuyItem()
	{
		switch (MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray [dataID].type) {
		case AlvaRaShopData.Type.CURRENCY:

            // The user ID followed by 14 digits of UTC time in yyyyMMddHHmmss form.
            string orderid = UserData.LastLoginInfo.userid + string.Format("{0:yyyyMMddHHmmss}", DateTime.UtcNow);
            Debug.Log("@@@@@ orderid : " + orderid);
            UIShopDlgInst.lastIAPdataID = dataID;

            // 4399 오더를 로컬에 일시저장해두기위해 item dictionary에 요런 작업을 한 것.
            // ZP formual에 종속되는 것 제거하며 샵 정보 자체의 아이템 카운트에서 캐시된걸 찾아(따로 보존하여) 사용하도록, 즉 개별적인 보존을 위해 편하게 item unit을 유니크하게 둔채 사용한다.
            if (FrontEnd.CHANNELOPTIONS.sZYID == "zy130") {
				// The inventory entry keyed by quantity plus localized unit text (rwdQuantity 100
				// with rwdType GEM gives 100 followed by the SHOP_GEM_UNIT text) gets this order
				// ID as its value and a fixed type tag.
				AlvaRaShopData shopData = MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID];
				string parseMarketUnitKey = shopData.rwdQuantity + MonoSingletonBase<GameData>.instance.GetLanguage ("SHOP_" + shopData.rwdType + "_UNIT");
				ItemKV foundKV = UserData.LastLoginInfo.GetItem (parseMarketUnitKey, true);
                foundKV.value = orderid;
                foundKV.type = "4399";// "4399" 을 캐시해둔것입니다.
            }

            // The order record uses type "o" and stores its UTC creation time, as
            // DateTime.ToBinary, in the count field; the loop below reads that value back to
            // expire old records.
            UserData.LastLoginInfo.AddItem(orderid, "o", MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID].id, System.DateTime.UtcNow.ToBinary());

            int count = UserData.LastLoginInfo.item.Count;
            // Walks backward so RemoveAt does not shift entries still to be visited, dropping "o"
            // records more than 30 days old.
            for (var i = count - 1; i > 0; i--) {
                if (UserData.LastLoginInfo.item[i].type == "o") {
                    if (UserData.LastLoginInfo.item[i].count < (System.DateTime.UtcNow.AddDays(-30)).ToBinary()) {
                        UserData.LastLoginInfo.item.RemoveAt(i);
                    }
                }
            }

            // Saved before the plugin call, so the order record stays even if that call throws.
            UserData.SaveLoginData();
            
            string storekey = this.FindStoreKey(dataID);
            // 플랫폼간 SDK 사용 차이가 심하여 래핑처리한 plugin 인스턴스에게 구매 명령 하달
            try {
                // Here the purchase waits for a payment method. The dialog's two delegates get
                // closures that capture this order ID and store key, and the early return skips
                // the gem refresh and popup close below.
                if (FrontEnd.CHANNELOPTIONS.iPAY_SUPPORT_PLATFORM == 1) {
                    UIShopDlgInst.MultiPayPopup.SetActive(true);
                    UIShopDlgInst.ShowGemItemEffects(false);
                    UIShopDlgInst.onClickAlipay = () => {
                        UIShopDlgInst.MultiPayPopup.SetActive(false);
                        UIShopDlgInst.ShowGemItemEffects(true);
                        AlvaraHandler.AlvaraUseIAPWithProductId(AlvaraHandler.IAPProductCache.Find(storekey).productIDZH, AlvaraHandler.IAPProductCache.Find(storekey).price, orderid, UserData.LastLoginInfo.userid, "zw001", MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID], "alipay");
                    };
                    UIShopDlgInst.onClickWeChatpay = () => {
                        UIShopDlgInst.MultiPayPopup.SetActive(false);
                        UIShopDlgInst.ShowGemItemEffects(true);
                        AlvaraHandler.AlvaraUseIAPWithProductId(AlvaraHandler.IAPProductCache.Find(storekey).productIDZH, AlvaraHandler.IAPProductCache.Find(storekey).price, orderid, UserData.LastLoginInfo.userid, "zw001", MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID], "wechat");
                    };
                    return;
                } else {
                    AlvaraHandler.AlvaraUseIAPWithProductId(AlvaraHandler.IAPProductCache.Find(storekey).productIDZH, AlvaraHandler.IAPProductCache.Find(storekey).price, orderid, UserData.LastLoginInfo.userid, "zw001", MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID], string.Empty);
                }

            }
            catch (Exception e) {
                UnityEngine.Debug.Log(e);
                MainUI.ShowUIPending(false);
            }
            break;
		case AlvaRaShopData.Type.RWDADS:
			ShowRewardAD();
			break;
		case AlvaRaShopData.Type.EXCHANGE:
			ExchangeGemToGold();
			break;
		default:
			break;
		}
		UIShopDlgInst.RefreshGemInfo();
		UIShopDlgInst.CloseGetGemPurchasePopup();
	}

	/// <summary>
	/// defprice holds the gem cost as text. With defprice 50 and 120 gems, ProductBuy is sent, gems
	/// drop to 70 and gold rises by rwdQuantity, and both are saved locally and to the server; with
	/// fewer gems than the cost only a notice appears.
	/// </summary>
	void ExchangeGemToGold(){
		if (long.Parse (MonoSingletonBase<GameData> .instance.alvaraShopData.dataArray[dataID].defprice) <= UserData.LastLoginInfo.Gem) {
			APIManager.ProductBuy (string.Empty, "EXCHANGE_GEM_" + MonoSingletonBase<GameData> .instance.alvaraShopData.dataArray[dataID].defprice, "GOLD", MonoSingletonBase<GameData> .instance.alvaraShopData.dataArray[dataID].rwdQuantity.ToString(), "GOLD", string.Empty, null);
			SoundManager.Instance.PlaySFX (8);
			TankClient3.instance.ShowNotifyMessage("兑换成功", Color.white, 1.5f, NotificationType.KEYISTEXT, 1f, 0f);
			UserData.LastLoginInfo.Gem -= long.Parse (MonoSingletonBase<GameData> .instance.alvaraShopData.dataArray[dataID].defprice);
			UserData.LastLoginInfo.Gold += MonoSingletonBase<GameData> .instance.alvaraShopData.dataArray[dataID].rwdQuantity;
			UserData.SaveLoginData();
			TankClient3.instance.SaveDataToServer();
			UIShopDlgInst.RefreshGemInfo();
			UIShopDlgInst.RefreshGoldInfo();
		} else {
			TankClient3.instance.ShowNotifyMessage("钻石不足", Color.white, 1.5f, NotificationType.KEYISTEXT, 1f, 0f);
		}
	}

	/// <summary>
	/// Nothing happens if no ad is loaded. The coin root shows before the ad. A null reward hides
	/// it again, while a non-null one adds rwdQuantity gems, saves, refreshes the label only while
	/// the dialog is active, and queues the coin animation for the late-update pass.
	/// </summary>
	public void ShowRewardAD(){
		if (ADRewardManager.isLoadedAD ()) {
			UIShopDlgInst.ObtainCoinRoot.gameObject.SetActive (true);
			
			ADRewardManager.ShowRewardAD ((GoogleMobileAds.Api.Reward reward) => {
				if(reward != null){
					APIManager.ProductBuy (string.Empty, "AD_REWARD_GEM", "GEM", MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID].rwdQuantity.ToString(), "GEM", string.Empty, null);
					UserData.LastLoginInfo.Gem += MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray[dataID].rwdQuantity;
					UserData.SaveLoginData ();
					TankClient3.instance.SaveDataToServer ();
					
					if (null != UIShopDlgInst && UIShopDlgInst.gameObject.activeInHierarchy) {
						UIShopDlgInst.RefreshGemInfo ();
					}

					LateUpdaterLastOrder.AddAction (UIShopDlgInst.rewardAction);
				}else{
					UIShopDlgInst.ObtainCoinRoot.gameObject.SetActive (false);
				}
			});
		}
	}
	#endregion
}
