/*
 * Bundles every data table into one serializable object and saves or loads objects with
 * BinaryFormatter. Lookups scan arrays linearly: the level and tank helpers take a row's
 * projectileID and hand it to GetProjectileByID, so levelNewData or tankData and projectileData
 * must be filled first.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace TGDataCommon
{
	sealed class PreMergeToMergedDeserializationBinder : SerializationBinder
	{
		/// <summary>
		/// Ignores the assembly name recorded in the stream and resolves typeName in the currently
		/// executing assembly; Type.GetType returns null if no such type exists there.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			string executingAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

			return Type.GetType(String.Format("{0}, {1}", typeName, executingAssemblyName));
		}
	}

	[System.Serializable]
	public class TGDatacontainer
	{
		public int DATA_VER;
		public GameSetting gameSetting;
		public LevelData[] levelData;
		public LevelData[] levelDataOld;
		public LevelData2[] levelNewData;
		public ProjectileData[] projectileData;
		public TankData[] tankData;
		public ShopData[] shopData;
		public AIData[] aiData;
		
        public TGDatacontainer() {
            gameSetting = new GameSetting();
        }

		public ProjectileData GetProjectileByLevel(int level)
		{
			// level is 1-based: level 1 reads levelNewData[0], and level 0 or a level past the
			// array length throws IndexOutOfRangeException.
			return GetProjectileByID(levelNewData[level-1].projectileID);
		}
		public ProjectileData GetProjectileByTank(int tankID)
		{
			// tankID is an index into tankData, not a TankData.id value.
			return GetProjectileByID(tankData[tankID].projectileID);
		}

		public ProjectileData GetProjectileByID(string id)
		{
			int len = projectileData.Length;
			for(int i=0; i<len; i++)
			{
				if(projectileData[i].id == id) return projectileData[i];
			}
			return null;
		}

		/// <summary>
		/// Returns the index of the first tank whose t_type is "boss", or -1 when none is.
		/// </summary>
		public int GetBossTankIDX()
		{
			int len = tankData.Length;
			for(int i=0; i<len; i++)
			{
				if(tankData[i].t_type == "boss") return i;
			}
			return -1;
		}


		public static void SaveData<T>(T data, string filename)
		{
			BinaryFormatter bf = new BinaryFormatter();
			// FileMode.Create overwrites any existing file at that path.
			using (Stream stream = new FileStream(filename, FileMode.Create, System.IO.FileAccess.Write, FileShare.None))
			{
				bf.Serialize(stream, data);
			}
		}

		public static T LoadData<T>(string filename)
		{
			BinaryFormatter bf = new BinaryFormatter();
			T data = default(T);
			using (Stream stream = File.OpenRead(filename))
			{
				data = (T)bf.Deserialize(stream);
			}
			return data;
		}

		public static T LoadData<T>(byte[] bytes)
		{
			BinaryFormatter bf = new BinaryFormatter();
			T data = default(T);
			using (Stream stream = new MemoryStream(bytes))
			{
				data = (T)bf.Deserialize(stream);
			}
			return data;
		}


		
		
	}
}
