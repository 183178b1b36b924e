/*
 * Serializable projectile record; TGDatacontainer.GetProjectileByID finds one by matching its id
 * string.
 */
using System;
using TGDataCommon;

namespace TGDataCommon
{
	[System.Serializable]
	public class ProjectileData
	{
		public string id;
		public string type;
		public float radius;
		public float distance;
		public float delay;
		public float extraValue;
	}
}
