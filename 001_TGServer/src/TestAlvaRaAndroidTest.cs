/*
 * Builds a test screen that puts one button in the grid for each public method of _AndroidCallback
 * whose name contains "_AlvaraOnline" or "_AlvaraShare". Clicking a button opens the popup for
 * that method, together with the _AndroidCallback component on this same object.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class TestAlvaRaAndroidTest : MonoBehaviour {

    public GridLayoutGroup Grid;
    public GameObject BtnItemGO;
	public TestAlvaRaPopup Popup;
	private _AndroidCallback andCBInst;

	void Awake () {
		andCBInst = GetComponent<_AndroidCallback> ();
		GenerateBtns (GetMethods ());
	}

	IEnumerator Start () {
		yield break;
	}

	void Update () {

	}

	MethodInfo[] GetMethods()
	{
		// Type.GetMethods with no flags returns public instance and static methods, inherited ones
		// included, so the name filter decides which ones get buttons.
		return typeof(_AndroidCallback).GetMethods ();
	}

	void GenerateBtns (MethodInfo[] mInfos) {
		foreach(MethodInfo mi in mInfos)
		{
			if(mi.Name.Contains("_AlvaraOnline") || mi.Name.Contains("_AlvaraShare"))
			{
		        var newBtn = Instantiate(BtnItemGO).GetComponent<Button>();
				// The template may be inactive, so every copy is activated explicitly.
				newBtn.gameObject.SetActive (true);
		        newBtn.name = mi.Name;
				newBtn.GetComponentInChildren<Text> ().text = mi.Name;
				newBtn.transform.SetParent (Grid.transform);
		        new System.Func<bool>(() =>
		                              {
					newBtn.onClick.AddListener(() =>
					                           {
						Popup.ShowPopup(mi, andCBInst);	                          
				    });
				return true;
				}).Invoke();

			}

		}
	}
}
