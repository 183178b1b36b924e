/*
 * Serializable record of float tuning values under a string id, with no behaviour; TGDatacontainer
 * stores an array of these in aiData.
 */
using System;
using TGDataCommon;

namespace TGDataCommon
{
	[System.Serializable]
	public class AIData
	{
		/// <summary>
		/// Nothing here enforces that ids are unique.
		/// </summary>
		public string id;
		public float create;
		public float AI_check;
		public float t_ignore;
		public float t_action;
		public float d_check;
		public float d_run;
		public float d_attack;
		public float d_chase;
		public float m_ignore;
		public float m_check;
		public float f_ignore;
		public float f_run;
		public float f_move;
		public float c_ignore;
		public float c_attack;
		public float c_move;
		public float e_ignore;
		public float e_get;
		public float d_booster;
		public float f_booster;
		public float c_booster;
	}
}
