/*
 * Keeps integer settings as a list of key/value pairs used like a small dictionary. SetData
 * overwrites the first entry whose key matches or appends a new one, so keys stay unique if
 * entries are added only through it; GetData scans the same way.
 */
using System;
using System.Collections.Generic;
using TGDataCommon;

namespace TGDataCommon
{
    [System.Serializable]
    public class GameSettingData
    {
        public string key;
        public int value;
    }

    [System.Serializable]
    public class GameSetting
    {
        public List<GameSettingData> dict;

        //constructor
        public GameSetting()
        {
            dict = new List<GameSettingData>();
        }

        public List<GameSettingData> GetDictionary()
        {
            return dict;
        }

        public int GetData(string key)
        {
            foreach(GameSettingData item in dict)
            {
                if( item.key == key )
                    return item.value;
            }
            // A missing key yields int.MinValue, which cannot be told apart from a stored
            // int.MinValue.
            return int.MinValue;
        }

        public void SetData(string key, int value)
        {
            foreach(GameSettingData item in dict)
            {
                if( item.key == key )
                {
                    item.value = value;
                    return;
                }
            }

            dict.Add( new GameSettingData { key = key, value = value } );
        }
    }
}
