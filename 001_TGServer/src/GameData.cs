/*
 * Holds the game's data assets in a persistent singleton and answers lookups against them. Awake
 * builds a key-to-entry dictionary of localized strings and copies the parallel setting key and
 * value lists into the game setting store. The localized-string getters, the language index and
 * the selected tank all depend on UserData, whose language and tank properties read PlayerPrefs.
 * Tank, projectile and shop queries are passed straight to the game data object. AchievementUpdate
 * grants a tank reward once per achievement and reports progress to the platform. Two static
 * switches convert between SystemLanguage values and the column index of each localized string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TGDataCommon;

using UnityEngine.SocialPlatforms;
using AchivementRecord = TGDataCommon.AchivementData;

public class GameData : MonoSingletonBase<GameData> {
    /// <summary>
    /// Matches the nine language columns, 0 through 8, handled by GetLanguageFromIdx and
    /// GetLanguageIdx.
    /// </summary>
    public static int LanguageCount = 9;

    public GameDataObject gameData;
    public AchivementDataObject achievementData;
    public LanguageDataObject languageData;
    public TankSkinDataObject tankSkinData;
    public AlvaRaShopDataObject alvaraShopData;
    public BlockWordObject blockWordData;

    public SystemLanguage currentLanguage;

    /// <summary>
    /// Filled by SetupLanguage during Awake, so the GetLanguage methods and GetLastLanuageKey need
    /// Awake to have run first.
    /// </summary>
    Dictionary<string, LanguageData> languageDict;

    [SerializeField]
    public UserData userData;
    static Action<bool> avt;
	public GameData()
    {

    }

    public override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(this.gameObject);

        SetupLanguage();

        // Clearing the cached id makes the next read of selectedTankID fall back to the last
        // played tank stored in PlayerPrefs.
        userData.m_selectedTankID = string.Empty;

        // The key and value lists are read as parallel lists by position, so the value list must
        // have at least as many entries as the key list or this loop throws.
        for (int i = 0, iend = gameData.gameSettingKey.Count; i < iend; i++) {
            gameData.data.gameSetting.SetData(gameData.gameSettingKey[i], gameData.gameSettingValue[i]);
        }
    }

    void Start()
    {
        CheckData();
    }

    void CheckData()
    {
    }

    void Init()
    {
    }

    void SetupLanguage()
    {
        // On first launch this read also stores a default language and calls the Localize change
        // handlers from inside the UserData getter.
        currentLanguage = userData.LastLanguage;

        languageDict = new Dictionary<string, LanguageData>();

        foreach (LanguageData l in this.languageData.dataArray)
        {
            // Dictionary.Add throws on a repeated key, so a duplicate key in the language asset
            // stops Awake at this point.
            languageDict.Add(l.key, l);
        }
    }


    public string GetStoreLink()
    {
        return @"https://link.example/store";
    }

    public string GetLastLanuageKey()
    {
        int idx = GetLanguageIdx(userData.LastLanguage);
        // An unsupported language gives index -1, and column 1 (English) is used instead; a
        // missing "LANGUAGE_KEY" entry throws rather than returning empty.
        return languageDict["LANGUAGE_KEY"].languages[idx > -1 ? idx : 1];
    }

    /// <summary>
    /// Unknown keys give an empty string instead of throwing, and a language without a column falls
    /// back to column 1. For example, SystemLanguage.Chinese maps to index 2 and reads the same
    /// column as ChineseSimplified.
    /// </summary>
    public string GetLanguage(string key)
    {
        if (languageDict.ContainsKey(key))
        {
            int idx = GetLanguageIdx(userData.LastLanguage);

            if (idx > -1)
            {
                return languageDict[key].languages[idx];
            }
            else {
                return languageDict[key].languages[1];
            }
        }
        else
        {
            return string.Empty;
        }
    }


    /// <summary>
    /// Same lookup as the overload above, but it uses the given language instead of the stored one.
    /// This lets a string be read in a language other than the current one.
    /// </summary>
    public string GetLanguage(string key, SystemLanguage sLang) {
        if (languageDict.ContainsKey(key)) {
            int idx = GetLanguageIdx(sLang);

            if (idx > -1) {
                return languageDict[key].languages[idx];
            }
            else {
                return languageDict[key].languages[1];
            }
        }
        else {
            return string.Empty;
        }
    }

    public TankData[] GetTankData()
    {
        return gameData.getTankData;
    }

    public TankData GetTankRecord(string index)
    {
        return gameData.GetTankRecord(index);
    }

    public ShopData GetShopDataByTankID(string tankID) {
        return gameData.GetShopDataByTankID(tankID);
    }
    public TankData GetTankRecordByOrderID(int orderID)
    {
        return gameData.GetTankRecordByOrderID(orderID);
    }

    public ProjectileData[] GetRangeData()
    {
        return gameData.getRangeData;
    }

    public ProjectileData GetProjectileRecord(string index)
    {
        return gameData.GetProjectileRecord(index);
    }

    /// <summary>
    /// Linear search by id over the tank array. An id that is not found also returns 0, which
    /// cannot be told apart from the first tank.
    /// </summary>
    public int GetSelectedTankIndex()
    {
        string id = userData.selectedTankID;

        for (int i = 0, end = gameData.getTankData.Length; i < end; i++) {
            if (gameData.getTankData[i].id == id) {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Checks every achievement of the given type whose target is at or below the value, so one
    /// call can complete several tiers. With targets 10 and 50 and a value of 60, both qualify.
    /// </summary>
    public void AchievementUpdate(string atype, int target_value)
    {
        for(int i =  0; i < achievementData.dataArray.Length; i++) {
            if(achievementData.dataArray[i].achivement_type == atype) {
                if(achievementData.dataArray[i].target_value <= target_value) {
                    string key = achievementData.dataArray[i].google_key;
                    if(Social.localUser.authenticated) {
                        // Reports full progress on every qualifying call, not only the first,
                        // whenever the local user is signed in.
                        Social.ReportProgress(key, 100, (bool s) => { });
                    }

                    // The inventory item named by the achievement id marks the reward as granted.
                    // Later calls therefore skip logging, granting and queuing the tank again.
                    if(!UserInventory.HasItem(achievementData.dataArray[i].id)) {
                        TankAnalytics.LogEventUnlockTank(achievementData.dataArray[i].reward_tank);
                        UserInventory.SetItem(achievementData.dataArray[i].id, "1");
                        MainUI.instance.newUnlockTank.Enqueue(achievementData.dataArray[i].reward_tank);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first achievement whose platform key matches, or null when none does.
    /// </summary>
    public AchivementData GetAchievementDataByPlatformKey(string key)
    {
        for(int i = 0; i < achievementData.dataArray.Length; i++) {
            string akey = achievementData.dataArray[i].google_key;
            if(akey == key) {
                return achievementData.dataArray[i];
            }
        }

        return null;
    }

    public AchivementData GetAchievementDataByRewardTank(string tankid)
    {
        for(int i = 0; i < achievementData.dataArray.Length; i++) {
            if(achievementData.dataArray[i].reward_tank == tankid) {
                return achievementData.dataArray[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Inverse of GetLanguageIdx for indices 0 to 8. Any other index, negative ones included, gives
    /// English.
    /// </summary>
    public static SystemLanguage GetLanguageFromIdx(int idx)
    {
        SystemLanguage langResult = SystemLanguage.English;

        switch (idx)
        {
            case 0:
                langResult = SystemLanguage.Korean;
                break;
            case 1:
                langResult = SystemLanguage.English;
                break;
            case 2:
                langResult = SystemLanguage.ChineseSimplified;
                break;
            case 3:
                langResult = SystemLanguage.ChineseTraditional;
                break;
            case 4:
                langResult = SystemLanguage.Dutch;
                break;
            case 5:
                langResult = SystemLanguage.Russian;
                break;
            case 6:
                langResult = SystemLanguage.Spanish;
                break;
            case 7:
                langResult = SystemLanguage.Portuguese;
                break;
            case 8:
                langResult = SystemLanguage.French;
                break;
            default:
                langResult = SystemLanguage.English;
                break;
        }

        return langResult;
    }

    /// <summary>
    /// Returns -1 for languages without a column. SystemLanguage.Chinese shares index 2 with
    /// ChineseSimplified, so converting 2 back gives ChineseSimplified.
    /// </summary>
    public static int GetLanguageIdx(SystemLanguage language)
    {
        int langIdx = -1;

        switch (language)
        {
            case SystemLanguage.Korean:
                langIdx = 0;
                break;
            case SystemLanguage.English:
                langIdx = 1;
                break;
            case SystemLanguage.ChineseSimplified:
                langIdx = 2;
                break;
            case SystemLanguage.Chinese:
                langIdx = 2;
                break;
            case SystemLanguage.ChineseTraditional:
                langIdx = 3;
                break;
            case SystemLanguage.Dutch:
                langIdx = 4;
                break;
            case SystemLanguage.Russian:
                langIdx = 5;
                break;
            case SystemLanguage.Spanish:
                langIdx = 6;
                break;
            case SystemLanguage.Portuguese:
                langIdx = 7;
                break;
            case SystemLanguage.French:
                langIdx = 8;
                break;
            default:
                langIdx = -1;
                break;
        }

        return langIdx;
    }
}
