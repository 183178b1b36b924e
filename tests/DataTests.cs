/*
 * Checks TGDatacontainer's projectile and boss-tank lookups, GameSetting's key store, and a
 * save/load round trip, all against the small fixture that Container builds.
 */
using System.IO;
using TGDataCommon;
using Xunit;

namespace Tests
{
	public class DataTests
	{
		/// <summary>
		/// Tank t0 sits at index 0 and points at p2, and the boss tank sits at index 1 and points
		/// at p1. Because the two differ, the index-based lookups give answers that can be told
		/// apart.
		/// </summary>
		static TGDatacontainer Container()
		{
			var dc = new TGDatacontainer();
			dc.projectileData = new[] { new ProjectileData { id = "p1" }, new ProjectileData { id = "p2" } };
			dc.tankData = new[] { new TankData { id = "t0", projectileID = "p2", t_type = "normal" }, new TankData { id = "boss", projectileID = "p1", t_type = "boss" } };
			dc.levelNewData = new[] { new LevelData2 { id = "1", projectileID = "p1" }, new LevelData2 { id = "2", projectileID = "p2" } };
			return dc;
		}

		[Fact]
		public void ProjectileLookupsFollowLevelTankAndId()
		{
			var dc = Container();
			Assert.Equal("p2", dc.GetProjectileByLevel(2).id);
			Assert.Equal("p2", dc.GetProjectileByTank(0).id);
			Assert.Equal("p1", dc.GetProjectileByID("p1").id);
			Assert.Null(dc.GetProjectileByID("none"));
		}

		[Fact]
		public void BossTankIndexIsFoundOrMinusOne()
		{
			var dc = Container();
			Assert.Equal(1, dc.GetBossTankIDX());
			// Keeping only the normal tank leaves no boss, so the index is expected to be -1.
			dc.tankData = new[] { dc.tankData[0] };
			Assert.Equal(-1, dc.GetBossTankIDX());
		}

		[Fact]
		public void GameSettingMissingKeyAndReplace()
		{
			var gs = new GameSetting();
			// A missing key is expected to read as int.MinValue rather than throw. Setting the
			// same key twice must leave one entry holding the later value.
			Assert.Equal(int.MinValue, gs.GetData("AD_TIME"));
			gs.SetData("AD_TIME", 3);
			gs.SetData("AD_TIME", 5);
			Assert.Equal(5, gs.GetData("AD_TIME"));
			Assert.Single(gs.dict);
		}

		[Fact]
		public void SaveAndLoadRoundTripThroughFileAndBytes()
		{
			var dc = Container();
			dc.gameSetting.SetData("MAX_BOT", 12);
			string file = Path.GetTempFileName();
			TGDatacontainer.SaveData(dc, file);
			var fromFile = TGDatacontainer.LoadData<TGDatacontainer>(file);
			// Both LoadData overloads, by path and by raw bytes, are checked against one saved
			// file.
			var fromBytes = TGDatacontainer.LoadData<TGDatacontainer>(File.ReadAllBytes(file));
			File.Delete(file);
			Assert.Equal(12, fromFile.gameSetting.GetData("MAX_BOT"));
			Assert.Equal(1, fromBytes.GetBossTankIDX());
		}
	}
}
