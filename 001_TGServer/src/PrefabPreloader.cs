/*
 * Builds the shared pools at start: one per entry of poolIds (Resources path in poolPaths), one per
 * tank model (Resources tankModelPath + prefabName, key tank id) and one per tank model and skin
 * (key tank id + "_" + skin texture path).
 * isPreloading turns true once all pools exist.
 */
using System.Collections;
using System.Collections.Generic;
using Lean;
using TGDataCommon;
using UnityEngine;

public class PrefabPreloader : MonoBehaviour
{
	public static Dictionary<string, LeanPool> preload_pooler = new Dictionary<string, LeanPool>();
	public static bool isPreloading = false;

	public string[] poolIds = { "item", "player", "audio", "destroy" };
	public string[] poolPaths = { "InGame/TankItem", "InGame/TankPlayer2", "InGame/AudioPoolObject", "InGame/DestroyTank" };
	public string tankModelPath = "Tanks/";

	IEnumerator Start()
	{
		for (int i = 0; i < poolIds.Length; i++)
		{
			AddPool(poolIds[i], Resources.Load<GameObject>(poolPaths[i]));
		}
		yield return 0;

		GameData gd = MonoSingletonBase<GameData>.instance;
		foreach (TankData tank in gd.GetTankData())
		{
			GameObject model = Resources.Load<GameObject>(tankModelPath + tank.prefabName);
			AddPool(tank.id, model);
			foreach (var skin in gd.tankSkinData.dataArray)
			{
				AddPool(tank.id + "_" + skin.texturePath, model);
			}
		}
		isPreloading = true;
	}

	void AddPool(string id, GameObject prefab)
	{
		LeanPool pool = new GameObject(id).AddComponent<LeanPool>();
		pool.transform.SetParent(transform, false);
		pool.Prefab = prefab;
		preload_pooler[id] = pool;
	}
}
