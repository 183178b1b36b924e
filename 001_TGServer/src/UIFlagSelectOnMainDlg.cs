/*
 * Swaps a toggle's image between two sprites as the toggle turns on and off, and turns a flag
 * choice in a popup into a saved flag index. ToggleImageSwap hooks its handler in Awake.
 * UIFlagSelectOnMainDlg reads the active toggle of its group, stores that toggle's position as the
 * last flag and then asks MainUI to check the flag.
 */
using TGDataCommon;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleImageSwap : MonoBehaviour {

    public Sprite onImage;
    public Sprite offImage;

    public Image targetImage;

    void Awake() {
        if(!targetImage) {
            targetImage = GetComponent<Image>();
        }

        var toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnValueChange);
        
        // Applying the current state here makes the first sprite match the toggle without waiting
        // for a change event.
        OnValueChange(toggle.isOn);
    }

    public void OnValueChange(bool isOn) {
        if(isOn) {
            targetImage.sprite = onImage;
        } else {
            targetImage.sprite = offImage;
        }
    }
}

public class UIFlagSelectOnMainDlg : UIPopupDlg {

    public ToggleGroup flagToggleGroup;

    public override void AwakeLogic() {
        base.AwakeLogic();
    }

    public override void StartLogic() {
        base.StartLogic();
    }

    /// <summary>
    /// Also called with false for the toggle being switched off; only the true call records a
    /// choice.
    /// </summary>
    public void OnSelectFlag(bool isSelect) {
        if(isSelect) {
            var toggle = flagToggleGroup.GetActive();

            var selectGameObject = toggle.gameObject;

            // The saved flag is the toggle's position among its siblings, so reordering the
            // toggles in the hierarchy changes the index each flag saves.
            var selectIndex = selectGameObject.transform.GetSiblingIndex();

            UserData.LastLoginInfo.LastFlag = selectIndex;
            UserData.SaveLoginData();

            MainUI.instance.CheckFlag();
        }
    }

    public void OnBtnClose() {
        Close();
    }

    public override void Open() {
        base.Open();
    }

    public override void Open_End() {
        base.Open_End();
    }

    public override bool Close() {
        return base.Close();
    }
}
