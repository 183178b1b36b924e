/*
 * Shows one method of _AndroidCallback. The popup builds a labelled input row per parameter and,
 * when CloseBtn is clicked, invokes the method through reflection with the texts of the rows as
 * arguments. Pressing Escape hides the popup without invoking anything.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class TestAlvaRaPopup : MonoBehaviour {

    public GridLayoutGroup Grid;
    public GameObject ArgItemGO;
	public Text MethodNameText;
	public Button CloseBtn;

	void Awake () {

	}

	IEnumerator Start () {
		yield break;
	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			HidePopup();
		}
	}

	void removeAllChild(Transform root)
	{
		// Iterates backwards over the children. Destroy is deferred to the end of the frame, so
		// the old rows still count as children until then.
		for (int i = root.childCount - 1; i >= 0; i--) 
		{
			Destroy(root.GetChild(i).gameObject);
		}
	}

	public void ShowPopup(MethodInfo mi, _AndroidCallback andCBInst)
	{
		gameObject.SetActive (true);
		removeAllChild (Grid.transform);

		// this method must run after removeAllChild
		CloseBtn.onClick.RemoveAllListeners ();
		// A normalized position of (0, 1) scrolls the view back to its top.
		transform.Find ("Scroll View").GetComponent<ScrollRect> ().normalizedPosition = new Vector2 (0, 1);

		MethodNameText.text = mi.Name;
		ParameterInfo[] pinfos = mi.GetParameters ();
		int paramCount = pinfos.Length;
		// With no parameters, clicking CloseBtn invokes the method with a null argument array.
		if (paramCount <= 0) {

			CloseBtn.onClick.AddListener (() => {
					mi.Invoke (andCBInst, null);			
			});
			return;
		}

		List<InputField> fields = new List<InputField> ();
		for(int i = 0; i < paramCount; i++)
		{
			GameObject newGO = Instantiate(ArgItemGO);
			newGO.SetActive(true);
			newGO.gameObject.name = pinfos[i].Name;
			newGO.transform.SetParent(Grid.transform);
			newGO.transform.Find("ArgName").GetComponent<Text>().text = pinfos[i].Name;
			fields.Add(newGO.transform.Find("InputField").GetComponent<InputField>());
		}

		// Each text is converted to its parameter's type.
		CloseBtn.onClick.AddListener (() => {
			mi.Invoke (andCBInst, fields.Select ((s, i) => System.Convert.ChangeType (s.text, pinfos[i].ParameterType)).ToArray ());			
		});
	}

	public void HidePopup()
	{
		gameObject.SetActive (false);
	}
}
