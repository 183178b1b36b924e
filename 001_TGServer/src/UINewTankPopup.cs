/*
 * Shows a newly obtained tank. Open looks up the tank record, spawns its model from the preload
 * pool under tankRoot on the UI3D_UP layer, then opens the dialog. Close returns the model to the
 * pool and fires onClose once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



public class UINewTankPopup : UIPopupDlg
{
	public Transform tankRoot;
	public GameObject curTankModel;
	public Action onClose;

	// override
	public override void AwakeLogic()
	{
		base.AwakeLogic();
		
	}

	public void Open(string newTankID)
	{
		TGDataCommon.TankData tankdata = GameData.instance.GetTankRecord(newTankID);
		curTankModel = PrefabPreloader.preload_pooler[tankdata.id].FastSpawn(Vector3.zero, Quaternion.Euler(0, 90, 270), tankRoot);
		UITankPlace.ChangeLayersRecursively (curTankModel.transform, "UI3D_UP");

		base.Open ();
	}

	public override void Open ()
	{
		base.Open ();
	}
		
	public override bool Close ()
	{
        Lean.LeanPool.Despawn(curTankModel, 0);
		
		if(null != onClose)
			onClose();
		
		// Cleared after being invoked, so the callback cannot fire again on a later close.
		onClose = null;
		
		return base.Close ();
	}

	public override void Open_End ()
	{
		base.Open_End ();
	}

	public override void StartLogic()
	{
		base.StartLogic();
	}
}
