/*
 * Serializable achievement record made of public string fields plus one integer target_value; it
 * has no logic, and TGDatacontainer has no field of this type.
 */
using System;
using TGDataCommon;

namespace TGDataCommon
{
	[System.Serializable]
    public class AchivementData 
    {
        public string id;
        public string achivement_type;
        public int target_value;
        public string google_key;
        public string apple_key;
        public string reward_tank;
        public string language_title;
        public string language_desc;
        public string platformkey1;
        public string platformkey2;
    }
}
