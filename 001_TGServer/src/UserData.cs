/*
 * Stores player preferences and the signed-in player's record. Most instance properties read and
 * write PlayerPrefs directly on every access and keep no copy in fields. The static LastLoginInfo
 * holds the record in memory: LoadLoginData decrypts and deserializes it from a file under
 * persistentDataPath, or creates defaults. SaveLoginData serializes, encrypts and writes it back.
 * SetLoginInfo replaces it with incoming data and keeps local items of type "o". Members that
 * dereference LastLoginInfo, SetLoginInfo among them, need it loaded first, because it starts as
 * null. Several getters change stored state as a side effect.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using TGDataCommon;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using ActionHashtable = System.Collections.Generic.Dictionary<string, object>;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class UserData
{
    public string[] tankData;

    /// <summary>
    /// Both ticks are computed once, when the class's statics initialize, and stay fixed for the
    /// rest of the session even past midnight. 864000000000 is one day in 100-nanosecond ticks
    /// (86400 seconds × 10,000,000).
    /// </summary>
    static public long TodayTick = DateTime.Today.Ticks;
    static public long YesterdayTick = DateTime.Today.Ticks - 864000000000;

    public UserData()
    {
    }

    public string m_selectedTankID = string.Empty;
    
    public string selectedTankID
    {
        get
        {
            // A null or empty id falls back to the last played tank, and that value is cached in
            // the backing field.
            if (string.IsNullOrEmpty(m_selectedTankID)) {
                m_selectedTankID = lastPlayedTank;
            }

            return m_selectedTankID; 
        }
        set {m_selectedTankID = value;}
    }
    
    public string lastPlayedTank {
        get {
            // The default argument is evaluated on every read, even when the key exists. This read
            // therefore needs the GameData instance and a tank record with order 0.
            return PlayerPrefs.GetString ("LASTPLAYEDTANK", MonoSingletonBase<GameData>.instance.GetTankRecordByOrderID(0).id);
        }
        set {
            PlayerPrefs.SetString ("LASTPLAYEDTANK", value);
        }
    }

    public string LastEnemy
    {
        get {
            return PlayerPrefs.GetString ("LASTENEMY");
        }
        set {
            PlayerPrefs.SetString ("LASTENEMY", value);
        }
    }

    public string UserDayRankJson
    {
        get {
            return PlayerPrefs.GetString ("USERDAYRANKJSON", string.Empty);
        }
        set {
            PlayerPrefs.SetString ("USERDAYRANKJSON", value);
        }
    }

    /// <summary>
    /// Reading this property has a side effect: it returns true at most once per calendar day. If
    /// the stored tick is from yesterday or earlier, or is missing or unparseable, it stores
    /// today's tick and returns true. A tick already stored today is greater than YesterdayTick, so
    /// it returns false.
    /// </summary>
    public bool IsShowHallOfFamePopup
    {
        get 
        { 
            long lasttick = YesterdayTick;
            if(!long.TryParse(PlayerPrefs.GetString("LASTTICK_SHOWHALLOFFAMEPOPUP"), out lasttick))
            {
                // Needed because TryParse sets its out value to 0 when it fails, not to the
                // initial value.
                lasttick = YesterdayTick;
            }

            if(YesterdayTick >= lasttick)
            {
                PlayerPrefs.SetString("LASTTICK_SHOWHALLOFFAMEPOPUP", TodayTick.ToString());
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    public BestScore BESTSCORE
    {
        get
        {
            // On first read a placeholder record is seeded, with a score from 40 to 79 (Range's
            // int upper bound is exclusive) and today's date, so a record can always be returned.
            if(!PlayerPrefs.HasKey("BESTSCORE"))
            {
                BestScore data = new BestScore();
                data.nickname = "zw001";
                data.score    = UnityEngine.Random.Range(40, 80);
                data.updatedate = DateTime.Today.Ticks;

                PlayerPrefs.SetString("BESTSCORE", JsonUtility.ToJson(data));
            }

            string bestjson = PlayerPrefs.GetString ("BESTSCORE");

            // Each read deserializes a new object. Changing its fields does not persist unless the
            // object is assigned back through the setter.
            return JsonUtility.FromJson<BestScore> (bestjson);
        }

        set {
            PlayerPrefs.SetString("BESTSCORE", JsonUtility.ToJson(value));
        }
    }
    
    public bool IsLevelUP {
        get {
            return PlayerPrefs.GetInt("LEVELUP", 0) == 1;
        }
        set {
            PlayerPrefs.SetInt("LEVELUP", value ? 1 : 0);
        }
    }

    public bool IsLastPlayerNicknameSave {
        get {
            return PlayerPrefs.GetInt("ISLASTPLAYERNAMESAVE", 0) == 1;
        }
        set {
            PlayerPrefs.SetInt("ISLASTPLAYERNAMESAVE", value ? 1 : 0);
        }
    }
    public SystemLanguage LastLanguage {
        get {
            var userLanguage = Application.systemLanguage;

            // First run only. A supported system language is stored, then replaced by
            // ChineseSimplified unless the channel id equals "zw001". Unsupported languages store
            // English. The second assignment goes through the setter's HasKey branch, which reads
            // this getter again, but the key now exists, so this block does not run again.
            if (PlayerPrefs.HasKey("LASTLANGUAGE") == false) {
                if (GameData.GetLanguageIdx(userLanguage) > -1) {
                    LastLanguage = userLanguage;
                    if(FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
                    {
                        
                    }
                    else
                    {
                        LastLanguage = SystemLanguage.ChineseSimplified;
                    }
                        
                }
                else {
                    LastLanguage = SystemLanguage.English;
                }
            }

            try {
                var lastLanguage = (SystemLanguage)PlayerPrefs.GetInt("LASTLANGUAGE");
                return lastLanguage;
            }
            catch (Exception) {
                return SystemLanguage.English;
            }
        }
        set {
            // Once a language is stored, it writes and refreshes the localized components only
            // when the value changes. The very first write always refreshes them.
            if (PlayerPrefs.HasKey("LASTLANGUAGE")) {
                if (LastLanguage != value) {
                    PlayerPrefs.SetInt("LASTLANGUAGE", (int)value);

                    LocalizeText.LocalizeChange();
                    LocalizeTMPText.LocalizeChange();
                    LocalizeImage.LocalizeChange();
                    LocalizeGOActivator.LocalizeChange();
                    LocalizeParticleSystem.LocalizeChange();
                }
            }
            else {
                PlayerPrefs.SetInt("LASTLANGUAGE", (int)value);

                LocalizeText.LocalizeChange();
                LocalizeTMPText.LocalizeChange();
                LocalizeImage.LocalizeChange();
                LocalizeGOActivator.LocalizeChange();
                LocalizeParticleSystem.LocalizeChange();
            }
        }
    }

    public static LoginInfo LastLoginInfo = null;

    /// <summary>
    /// A counter of play time toward the next ad. CheckAdViewPlayTime resets it to 0 when it fires.
    /// </summary>
    public int PlayTimeForAD
    {
        get {
            return PlayerPrefs.GetInt("PLAYTIMEFORAD", 0);
        }
        set
        { 
            PlayerPrefs.SetInt("PLAYTIMEFORAD", value);
        }
    }

    /// <summary>
    /// Compares the counter with the "AD_TIME" game setting. With a setting of 300 and a counter of
    /// 320 it returns true and resets the counter. A minLevel of 0 lets any non-negative last level
    /// pass. Needs LastLoginInfo to be loaded.
    /// </summary>
    public bool CheckAdViewPlayTime()
    {
        int playtime = MonoSingletonBase<GameData>.instance.gameData.data.gameSetting.GetData("AD_TIME");
        int minLevel = 0;
        Debug.Log("@@@minplaytime " + playtime);
        Debug.Log("@@@minLevel " + minLevel);
        Debug.Log("@@@PlayTimeForAD " + PlayTimeForAD);
        Debug.Log("@@@LastLevel " + LastLoginInfo.LastLevel);
        if(PlayTimeForAD >= playtime && LastLoginInfo.LastLevel >= minLevel)
        {
            Debug.Log("@@@Play AD SUCCESS");
            PlayTimeForAD = 0;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Defaults to 1, so sound, music and controller settings count as on until they are first set.
    /// </summary>
    public bool LastSoundSetting {
        get {
            return PlayerPrefs.GetInt("LASTSOUNDSETTING", 1) == 1;
        }
        set {
            PlayerPrefs.SetInt("LASTSOUNDSETTING", value == true ? 1 : 0);
        }
    }

    public bool LastMusicSetting
    {
        get
        {
            return PlayerPrefs.GetInt("LASTMUSICSETTING", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("LASTMUSICSETTING", value == true ? 1 : 0);
        }
    }

    public bool LastControllerSetting
    {
        get
        {
            return PlayerPrefs.GetInt("LASTCONTROLLERSETTING", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("LASTCONTROLLERSETTING", value == true ? 1 : 0);
        }
    }

    //returns true if high score
    public bool SetLastScore(int lastLevel, int lastKill, string lastEnemyName, int flagidx)
    {
        // A run counts as a high score only when its kills are strictly greater than the best
        // kills. That run's level then becomes the best level. For example, best 10 and run 12
        // sets ishigh, and a total of 100 becomes 112.
        bool ishigh = false;
        if(lastKill > LastLoginInfo.BestKill) {
            LastLoginInfo.BestLevel = lastLevel;
            LastLoginInfo.BestKill = lastKill;
            ishigh = true;
        }

        LastLoginInfo.LastLevel = lastLevel;
        LastLoginInfo.LastKill  = lastKill;
        LastLoginInfo.TotalKill += lastKill;
        // Leaderboards and the "destroy" achievement are updated only for runs with kills. Board 1
        // gets the running total and board 2 gets this run's kills. All changes here stay in
        // memory until SaveLoginData writes them.
        if(lastKill > 0)
        {
            SocialManager.Instance.ReportLeaderBoard(LastLoginInfo.TotalKill, SocialManager.GetLeaderBoardID(1), flagidx.ToString());
            SocialManager.Instance.ReportLeaderBoard(lastKill,SocialManager.GetLeaderBoardID(2), flagidx.ToString()
                );
            MonoSingletonBase<GameData>.instance.AchievementUpdate("destroy", LastLoginInfo.TotalKill);
        }

        if(!string.IsNullOrEmpty(lastEnemyName)) {
            // The comparison ignores case. A "mine" death counts toward the "mine" achievement,
            // and "out of range" is never stored as the last enemy.
            if (lastEnemyName.ToLower() == "mine") {
                LastLoginInfo.TotalMineDeath = LastLoginInfo.TotalMineDeath + 1;
                Debug.Log("@@@@MINE DEAD" + LastLoginInfo.TotalMineDeath);
                MonoSingletonBase<GameData>.instance.AchievementUpdate("mine", LastLoginInfo.TotalMineDeath);
            }
            else
            {
                if(lastEnemyName.ToLower() != "out of range") {
                    LastEnemy  = lastEnemyName;
                }
            }
        }
        return ishigh;
    }

    /// <summary>
    /// Any exception from the delete is swallowed, and the in-memory record is cleared either way.
    /// </summary>
    public static void DeleteLoginData()
    {
        try
        {
            File.Delete(Application.persistentDataPath + "/ul");
        }catch(Exception)
        {
        }

        LastLoginInfo = null;
    }

    /// <summary>
    /// Serializes LastLoginInfo, encrypts the bytes with APIManager.AES_encrypt and overwrites the
    /// file. Any exception on the way is logged, and the method returns false.
    /// </summary>
    public static bool SaveLoginData()
    {
        Debug.Log("SAVED :: ");
        bool isSuccess = true;

        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, LastLoginInfo);
                byte[] bytes = stream.ToArray();

                bytes = APIManager.AES_encrypt(bytes, "abcdefghijklmnopqrstuvwxyz123456");

                File.WriteAllBytes(Application.persistentDataPath + "/ul", bytes);
            }
        }
        catch(Exception e)
        {
            Debug.Log( e);
            isSuccess = false;
        }

        return isSuccess;
    }

    /// <summary>
    /// Items of type "o" held locally but missing from the incoming list, matched by id, are added
    /// to logindata.item, which changes the caller's object. A fresh record is then built from only
    /// the profile fields and the items. Kill and level stats, and isCreated, are not copied from
    /// logindata.
    /// </summary>
    public static void SetLoginInfo(LoginInfo logindata)
    {
        foreach(ItemKV i in LastLoginInfo.item)
        {
            if(i.type == "o") {
                if(logindata.item.Find(p => p.id == i.id) == null)
                {
                    logindata.item.Add(i);
                }
            }
        }

        LastLoginInfo = new LoginInfo();
        LastLoginInfo.userid = logindata.userid;
        LastLoginInfo.usersnsid = logindata.usersnsid;
        LastLoginInfo.user_sgkey = logindata.user_sgkey;

        LastLoginInfo.username = logindata.username;
        LastLoginInfo.updateDate = logindata.updateDate;
        LastLoginInfo.platform = logindata.platform;
        LastLoginInfo.lastNickName = logindata.lastNickName;
        LastLoginInfo.headimageurl = logindata.headimageurl;

        LastLoginInfo.isBind = logindata.isBind;

        LastLoginInfo.item = new List<ItemKV>();
        LastLoginInfo.item.AddRange(logindata.item);
    }

    public static void ResetLoginInfo()
    {
        // Replaces the record with defaults while the "o" merge above still keeps any local items
        // of that type.
        SetLoginInfo(CreateDefaultData());
    }

    /// <summary>
    /// Reads the whole file, decrypts it and deserializes it. Any failure, such as a missing file
    /// or bad data, is swallowed, and a default record is created instead. The result becomes
    /// LastLoginInfo and is also returned.
    /// </summary>
    public static LoginInfo LoadLoginData()
    {
        LoginInfo newLoadData = null;

        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (FileStream stream = new FileStream(Application.persistentDataPath + "/ul", FileMode.Open))
            {
                var buf = new byte[stream.Length];
                stream.Read(buf, 0, buf.Length);
                stream.Seek(0, SeekOrigin.Begin);

                buf = APIManager.AES_decrypt(buf, "abcdefghijklmnopqrstuvwxyz123456");

                var ms = new MemoryStream(buf);

                newLoadData = (LoginInfo)formatter.Deserialize(ms);
            }
        }
        catch(Exception)
        {
        }

        if(newLoadData == null)
        {
            Debug.Log("CreateLoginData");
            newLoadData = CreateDefaultData();
        }

        LastLoginInfo = newLoadData;

        return newLoadData;
    }

    static LoginInfo CreateDefaultData()
    {
        LoginInfo tLoginInfo = new LoginInfo();
        tLoginInfo.item = new List<ItemKV>();
        
        tLoginInfo.AddItem("gold", "gold", "1", 0);
        tLoginInfo.AddItem("gem",  "gem", "1", 0);
        // Marks a record produced here rather than loaded from the file.
        tLoginInfo.isCreated = true;            //To check created files;

        GameData gd = MonoSingletonBase<GameData>.instance;
        // Adds one "HaveSkin_" item for each skin of type 0, named after its position in the skin
        // array. This needs the GameData instance and its skin data.
        for(int i = 0;gd.tankSkinData.dataArray.Length> i;i++)
        {
            if(0 == (int)gd.tankSkinData.dataArray[i].type)
            {
                tLoginInfo.AddItem("HaveSkin_" + i, "skin", "0", 1);
            }
        }


        return tLoginInfo;
    }
}
