/*
 * Drives a settings popup whose sub-views (the main settings root, the ranking panel and the flag
 * picker) are swapped by turning GameObjects on and off, each view with its own close button in
 * btnsDlgClose. AwakeLogic wires every listener and copies the saved music, sound, flag, ground
 * and controller choices from GameData's userData and UserData.LastLoginInfo into the widgets.
 * StartLogic then shows the current language name. The handlers write each change straight back to
 * that shared user data and to SoundManager or MainUI. Closing is layered: OnBtnClose first backs
 * out of a ranking or flag sub-view and closes the popup only from the root view, and Close
 * reports the outcome through needDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class UISettingDlg : UIPopupDlg
{
    public Button btnRank;
    public Button btnSelectFlag;
    public Button btnMapchange;

    public Button[] btnsDlgClose;

    public GameObject[] mapIconSets;
    public Image currentFlag;
    public Image blindBg;
    public Image controllerLeft;
    public Image controllerRight;

    public Toggle onoffSfx;
    public Toggle onoffMusic;

    public Button nextLang;
    public Button prevLang;

    public Text currentLanguage;

    public Text VerText;

    public GameObject goSettingRoot;
    public GameObject goRank;
    public GameObject goFlagSelect;
    public GameObject goCloseBtn;

    public ToggleGroup flagToggleGroup;


    /// <summary>
    /// The values index btnsDlgClose, so the inspector array must hold the main, ranking and flag
    /// close buttons in that order.
    /// </summary>
    enum CloseBtnType
    {
        Main,
        Ranking,
        Flag
    }


    /// <summary>
    /// This is the result Close hands back. OnBtnClose resets it to false, so backing out of a
    /// sub-view keeps the popup alive, and only the base close from the root view can set it.
    /// </summary>
    bool needDestroy = true;
    public override void AwakeLogic()
    {
        base.AwakeLogic();

        // Every close button, whichever sub-view it belongs to, goes to the same OnBtnClose, which
        // decides what to close from the view that is currently active.
        for (int i = 0; i < btnsDlgClose.Length; i++)
        {
            btnsDlgClose[i].onClick.AddListener(OnBtnClose);
        }

        //////////////////////////////////////////////////////////////////////////
        /// 다국어
        //////////////////////////////////////////////////////////////////////////
        nextLang.onClick.AddListener(OnNextLang);
        prevLang.onClick.AddListener(OnPrevLang);


        //////////////////////////////////////////////////////////////////////////
        /// SoundDlg
        //////////////////////////////////////////////////////////////////////////
        onoffMusic.isOn = MonoSingletonBase<GameData>.instance.userData.LastMusicSetting;
        onoffSfx.isOn = MonoSingletonBase<GameData>.instance.userData.LastSoundSetting;

        // Child 1 of each toggle is shown while its setting is off, the inverse of isOn, and the
        // handlers below keep it in step.
        onoffMusic.transform.GetChild(1).gameObject.SetActive(!MonoSingletonBase<GameData>.instance.userData.LastMusicSetting);
        onoffSfx.transform.GetChild(1).gameObject.SetActive(!MonoSingletonBase<GameData>.instance.userData.LastSoundSetting);

        // The listeners are added after isOn is restored, so loading the saved values does not run
        // the handlers or touch SoundManager.
        onoffSfx.onValueChanged.AddListener(OnSoundSetting);
        onoffMusic.onValueChanged.AddListener(OnMusicSetting);

        btnMapchange.onClick.AddListener(OnMapChange);

        // The picker's children are in flag-index order: LastFlag picks a child here, and
        // OnSelectFlag saves a sibling index back, so reordering the children changes which flag a
        // saved index means.
        var selectedFlagObj = goFlagSelect.transform.GetChild(UserData.LastLoginInfo.LastFlag).gameObject;

        selectedFlagObj.GetComponent<Toggle>().isOn = true;
        currentFlag.sprite = selectedFlagObj.transform.Find("img_flag").GetComponent<Image>().sprite;


        //////////////////////////////////////////////////////////////////////////
        /// 배경 변경
        //////////////////////////////////////////////////////////////////////////
        SetMapChangeButton();

        //////////////////////////////////////////////////////////////////////////
        /// 조종기 변경
        //////////////////////////////////////////////////////////////////////////
        SetControlChangeButton();

        VerText.text = AlvaraHandler.GetBundleVersion();
    }

    /// <summary>
    /// Advances the shared ground index, redraws the main screen's ground, then updates the icon,
    /// in that order so the icon reads the new index.
    /// </summary>
    public void OnMapChange()
    {
        GroundChanger.SetNextGroundSet();
        MonoSingletonBase<MainUI>.instance.mainGroundChanger.SetGround();
        SetMapChangeButton();
    }

    /// <summary>
    /// Shows only the icon whose position matches GroundChanger.LastGroundIdx. If that index is
    /// outside the array, every icon is hidden.
    /// </summary>
    public void SetMapChangeButton()
    {
        var groundIdx = GroundChanger.LastGroundIdx;
        for (int i = 0; i < mapIconSets.Length; i++)
        {
            if (i == groundIdx)
            {
                mapIconSets[i].SetActive(true);
            }
            else
            {
                mapIconSets[i].SetActive(false);

            }
        }
    }

    public void OnControllerChange()
    {
        MonoSingletonBase<GameData>.instance.userData.LastControllerSetting = !MonoSingletonBase<GameData>.instance.userData.LastControllerSetting;
        SetControlChangeButton();

    }

    public void SetControlChangeButton()
    {
        // True shows the right image and false shows the left one, so exactly one of the two is
        // visible.
        if (MonoSingletonBase<GameData>.instance.userData.LastControllerSetting)
        {
            controllerLeft.enabled = false;
            controllerRight.enabled = true;
        }
        else
        {
            controllerLeft.enabled = true;
            controllerRight.enabled = false;
        }
    }


    public void OnMusicSetting(bool isOn)
    {
        onoffMusic.transform.GetChild(1).gameObject.SetActive(!isOn);
        // The chained assignment gives isOn to both the saved setting and the live BGM flag.
        SoundManager.Instance.EnableBGM = MonoSingletonBase<GameData>.instance.userData.LastMusicSetting = isOn;
        
    }
    public void OnSoundSetting(bool isOn)
    {
        onoffSfx.transform.GetChild(1).gameObject.SetActive(!isOn);
        SoundManager.Instance.EnableSFX = MonoSingletonBase<GameData>.instance.userData.LastSoundSetting = isOn;
    }

    public void OnPrevLang()
    {
        // The language is cycled by index: the current language becomes an index, the index steps
        // and wraps, it becomes a language again, and the label is refreshed from the new
        // language's strings.
        var languageIdx = GameData.GetLanguageIdx(MonoSingletonBase<GameData>.instance.userData.LastLanguage);
        languageIdx--;

        // The index wraps through all GameData.LanguageCount languages only when the channel id
        // equals this value. For example, with 3 languages, index 0 steps to -1 and wraps to 2.
        // Any other channel always lands on index 2.
        if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
        {
            if (languageIdx < 0)
            {
                languageIdx = GameData.LanguageCount - 1;
            }
        }
        else
        {
            languageIdx = 2;
        }


        MonoSingletonBase<GameData>.instance.userData.LastLanguage = GameData.GetLanguageFromIdx(languageIdx);
        currentLanguage.text = MonoSingletonBase<GameData>.instance.GetLanguage("LANGUAGE_NAME");
    }

    public void OnNextLang()
    {
        var languageIdx = GameData.GetLanguageIdx(MonoSingletonBase<GameData>.instance.userData.LastLanguage);
        languageIdx++;

        if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
        {
            // With 3 languages, index 2 steps to 3 and wraps to 0.
            if (languageIdx >= GameData.LanguageCount)
            {
                languageIdx = 0;
            }
        }
        else
        {
            languageIdx = 2;
        }

        MonoSingletonBase<GameData>.instance.userData.LastLanguage = GameData.GetLanguageFromIdx(languageIdx);
        currentLanguage.text = MonoSingletonBase<GameData>.instance.GetLanguage("LANGUAGE_NAME");

    }

    public override void StartLogic()
    {
        base.StartLogic();
        // The label is set here as well as in the language handlers, so it shows the saved
        // language when the popup first starts.
        currentLanguage.text = MonoSingletonBase<GameData>.instance.GetLanguage("LANGUAGE_NAME");

    }

    public void OnSelectFlag(bool isSelect)
    {
        // Reacts only to a toggle turning on while the picker's parent is active in the hierarchy,
        // so value changes made while the picker is hidden are ignored.
        if (isSelect && goFlagSelect.transform.parent.gameObject.activeInHierarchy)
        {
            GameObject selectedTog = flagToggleGroup.GetActive().gameObject;

            currentFlag.sprite = selectedTog.transform.Find("img_flag").GetComponent<Image>().sprite;
            // The sibling index becomes the saved flag, matching how AwakeLogic finds the child
            // again from LastFlag.
            UserData.LastLoginInfo.LastFlag = selectedTog.transform.GetSiblingIndex();
            UserData.SaveLoginData();
            MonoSingletonBase<MainUI>.instance.CheckFlag();
        }
    }

    public void ShowRank(bool isShow)
    {
        // Swaps the root and the ranking panel so that exactly one of them is shown.
        goSettingRoot.SetActive(!isShow);
        goRank.SetActive(isShow);


        if (isShow)
        {
            btnsDlgClose[(int)CloseBtnType.Main].gameObject.SetActive(false);
            btnsDlgClose[(int)CloseBtnType.Ranking].gameObject.SetActive(true);
        }
        else
        {
            // Leaving a sub-view hides every close button before showing the main one, so no
            // sub-view button is left visible.
            for (int i = 0; i < btnsDlgClose.Length; i++)
            {
                btnsDlgClose[i].gameObject.SetActive(false);
            }
            btnsDlgClose[(int)CloseBtnType.Main].gameObject.SetActive(true);
        }

    }
    public void ShowFlagSelect(bool isShow)
    {
        // Visibility is switched on the fifth ancestor of goFlagSelect, the same object OnBtnClose
        // checks, so the hierarchy must keep that depth.
        goFlagSelect.transform.parent.parent.parent.parent.parent.gameObject.SetActive(isShow);
        goSettingRoot.SetActive(!isShow);

        if (isShow)
        {
            btnsDlgClose[(int)CloseBtnType.Main].gameObject.SetActive(false);
            btnsDlgClose[(int)CloseBtnType.Flag].gameObject.SetActive(true);
        }
        else
        {
            for (int i = 0; i < btnsDlgClose.Length; i++)
            {
                btnsDlgClose[i].gameObject.SetActive(false);
            }
            btnsDlgClose[(int)CloseBtnType.Main].gameObject.SetActive(true);
        }
    }

    public void OnBtnClose()
    {
        needDestroy = false;

        // Checks run from the innermost view outward: ranking, then the flag picker, then the
        // root. An open sub-view is closed first and the popup stays open.
        if (goRank.activeInHierarchy)
        {
            ShowRank(false);
        }
        else if (goFlagSelect.transform.parent.parent.parent.parent.parent.gameObject.activeInHierarchy)
        {
            ShowFlagSelect(false);
        }
        else if (goSettingRoot.activeInHierarchy)
        {
            // The base close runs only from the root view, and its result becomes the destroy
            // flag.
            needDestroy = base.Close();
        }
    }

    public override void Open()
    {
        base.Open();
    }

    public override void Open_End()
    {
        base.Open_End();
    }

    /// <summary>
    /// Sends external closes through the same layered logic. It returns false when only a sub-view
    /// was closed or when no view was active.
    /// </summary>
    public override bool Close()
    {
        OnBtnClose();
        return needDestroy;
    }
}

public static class ToggleGroupExtension
{
    /// <summary>
    /// Returns the first toggle in the group that is on, or null if none is.
    /// </summary>
    public static Toggle GetActive(this ToggleGroup aGroup)
    {
        return aGroup.ActiveToggles().FirstOrDefault();
    }
}
