/*
 * Drives one shop cell for a tank skin, identified by its index into GameData's
 * tankSkinData.dataArray. InitWithDataID must run first: it stores the owning shop dialog and the
 * index, wires both buttons to report the skin's viewIndex to the dialog, sets the icon and reads
 * ownership. The dialog then calls CellSelected or CellUnSelected. Selecting an owned skin equips
 * it, while selecting an unowned one tries to buy it with gold or gems, saves locally and to the
 * server, and selects the cell again on success. Ownership is stored in UserData.LastLoginInfo as
 * an item keyed by the skin index.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopCellItem : MonoBehaviour
{
    public Image SkinIconImg;

    public Image BGBtnImg;
    public Image BGBtnTextImg;
    public LocalizeImage BGBtnTextImgLocalize;

    public Image SellingImg;
    public Image SelectedBox;

    public Image CurrencyIconImg;

    public GameObject SelectableGO;
    public GameObject BuyGO;

    public Button SelectableBtn;
    public Button BuyBtn;

    public Text BuyGold;

    private UIShopDlg UIShopDlgInst;
    private int dataID;

    /// <summary>
    /// RefreshInfo caches this from the saved items, and both select paths branch on it, so it must
    /// be refreshed after a purchase before the cell is selected again.
    /// </summary>
    private bool haveSkin;

    public void InitWithDataID(UIShopDlg dlgInst, int ID)
    {
        UIShopDlgInst = dlgInst;
        dataID = ID;

        // Both buttons only pass viewIndex, not dataID, to the dialog, which decides which cell to
        // select. Calling InitWithDataID twice adds a second listener to each button.
        SelectableBtn.onClick.AddListener(
            () =>
            {
                UIShopDlgInst.OnSelectSkinItemClick(MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].viewIndex);
            }
        );

        BuyBtn.onClick.AddListener(
            () =>
            {
                UIShopDlgInst.OnSelectSkinItemClick(MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].viewIndex);
            }
        );

        SkinIconImg.sprite = AtlasDatabase.instance.GetSkinSprite(MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].shopIconPath);

        RefreshInfo();
    }

    public void RefreshInfo()
    {
        // A skin is owned when an item named HaveSkin_ plus the dataID exists. For example, skin 4
        // is owned once HaveSkin_4 is stored.
        var skinItem = UserData.LastLoginInfo.GetItem("HaveSkin_" + dataID, false);
        haveSkin = (skinItem != null);
        SellingImg.gameObject.SetActive(!haveSkin);
    }

    /// <summary>
    /// For an owned skin, this shows the cell as selected, labels the button with the use text and
    /// saves the skin as equipped so the main UI refreshes. For an unowned skin, selecting is a
    /// purchase attempt.
    /// </summary>
    public void CellSelected()
    {
        if (haveSkin)
        {
            SelectedBox.gameObject.SetActive(true);
            SelectableGO.SetActive(true);
            BuyGO.SetActive(false);

            BGBtnImg.sprite = UIShopDlgInst.BGBtnSelectedSprite;
            BGBtnTextImgLocalize.ForceKeyChange("IMG_TXT_SHOP_USE");
            BGBtnTextImg.SetNativeSize();

            UserData.LastLoginInfo.SelectedSkin = dataID;
            MonoSingletonBase<MainUI>.instance.SetData();
        }
        else
        {
            SelectableGO.SetActive(false);
            BuyGO.SetActive(true);
            BuyGold.text = MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].price.ToString();

            if (MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].type == TankSkinData.PayType.PAY)
            {
                // The purchase goes ahead only when the price does not exceed the balance. For
                // example, a price of 300 with 300 gold succeeds and leaves 0.
                if (MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].price <= UserData.LastLoginInfo.Gold)
                {
                    APIManager.ProductBuy(string.Empty, "SKIN_GOLD_" + MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].id, "GOLD", MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].price.ToString(), "GOLD", string.Empty, null);

                    // Ownership is added before the balance is deducted, and both are saved
                    // locally and then to the server, so the RefreshInfo below sees the skin.
                    UserData.LastLoginInfo.AddItem("HaveSkin_" + dataID, "skin", "0", 1L);
                    UserData.LastLoginInfo.Gold -= MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].price;

                    UserData.SaveLoginData();
                    TankClient3.instance.SaveDataToServer();

                    UIShopDlgInst.RefreshGoldInfo();
                    // RefreshInfo must come before the nested CellSelected so that haveSkin is
                    // true and the second call takes the owned branch instead of buying again.
                    RefreshInfo();
                    CellSelected();
                }
                else
                {
                    // When funds are short, the dialog is told to select the currently equipped
                    // skin again once the click's own refresh has ended, and a prompt to get more
                    // gold is shown.
                    LateUpdaterLastOrder.AddAction(() => UIShopDlgInst.ForceRefreshSkinItem(UserData.LastLoginInfo.SelectedSkin));
                    UIShopDlgInst.ShowGetGoldPopup(true, true);
                }
            }
            else if(MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].type == TankSkinData.PayType.PAYGEM)
            {
                // The gem path mirrors the gold path, using the gem balance and the gem refresh. A
                // pay type that is neither gold nor gems only swaps the panels and buys nothing.
                if (MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].price <= UserData.LastLoginInfo.Gem)
                {
                    APIManager.ProductBuy(string.Empty, "SKIN_GEM_" + MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].id, "GEM", MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].price.ToString(), "GEM", string.Empty, null);

                    UserData.LastLoginInfo.AddItem("HaveSkin_" + dataID, "skin", "0", 1L);
                    UserData.LastLoginInfo.Gem -= MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].price;

                    UserData.SaveLoginData();
                    TankClient3.instance.SaveDataToServer();

                    UIShopDlgInst.RefreshGemInfo();
                    RefreshInfo();
                    CellSelected();
                }
                else
                {
                    LateUpdaterLastOrder.AddAction(() => UIShopDlgInst.ForceRefreshSkinItem(UserData.LastLoginInfo.SelectedSkin));
                    UIShopDlgInst.ShowGetGemPopup(true);
                }
            }
        }
    }

    /// <summary>
    /// Restores the idle look: an owned skin shows the owned background, and an unowned one shows
    /// its price and the currency icon for its pay type.
    /// </summary>
    public void CellUnSelected()
    {
        SelectedBox.gameObject.SetActive(false);

        if (haveSkin)
        {
            SelectableGO.SetActive(true);
            BuyGO.SetActive(false);


            BGBtnImg.sprite = UIShopDlgInst.BGBtnOwnedSprite;
            BGBtnTextImgLocalize.ForceKeyChange("IMG_TXT_SHOP_SELECT");
            BGBtnTextImg.SetNativeSize();
        }
        else
        {
            SelectableGO.SetActive(false);
            BuyGO.SetActive(true);
            BuyGold.text = MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].price.ToString();

            BGBtnImg.sprite = UIShopDlgInst.BGBtnBuySprite;
            BGBtnTextImgLocalize.ForceKeyChange("IMG_TXT_SHOP_SELECT");
            BGBtnTextImg.SetNativeSize();

            // A pay type other than these two leaves the currency icon unchanged.
            if (MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].type == TankSkinData.PayType.PAY)
            {
                CurrencyIconImg.sprite = UIShopDlgInst.CurrencyGoldSprite;
                CurrencyIconImg.SetNativeSize();
            }
            else if (MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[dataID].type == TankSkinData.PayType.PAYGEM)
            {
                CurrencyIconImg.sprite = UIShopDlgInst.CurrencyGemSprite;
                CurrencyIconImg.SetNativeSize();
            }
        }
    }

}
