/*
 * Two serializable per-level records with no logic: LevelData2 repeats every LevelData field and
 * adds four integer upgrade fields. TGDatacontainer holds both kinds and resolves projectiles
 * through LevelData2.projectileID.
 */
using System;
using TGDataCommon;

namespace TGDataCommon
{
	[System.Serializable]
	public class LevelData
	{
		public string id;
		public int needEXP;
		public string iconName;
		public string effectName;
		public string projectileID;
		public int upgradeset;
		public int upgradetype;
	}
	[System.Serializable]
	public class LevelData2
	{
		public string id;
		public int needEXP;
		public string iconName;
		public string effectName;
		public string projectileID;
		public int upgradeset;
		public int upgradetype;
		public int upgrade_hp;
		public int upgrade_dmg;
		public int upgrade_reload;
		public int upgrade_mask;
	}
}
