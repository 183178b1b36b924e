/*
 * Static access point for the tank root animator. Awake stores the latest instance and its
 * Animator, and Open fires the "open" or "close" trigger on it. Close only invokes the supplied
 * callback at once.
 */
using System;
using UnityEngine;

public class UISequenceDirector : MonoBehaviour
{
	static UISequenceDirector instance = null;

	public GameObject setLogo;
	public GameObject setShareNRate;
	public GameObject setTankInfo;
	public GameObject setTankInfoPanel;
	public GameObject setPlayBuyBtn;
	public GameObject setShopNHelp;
	public GameObject setGPGS;
	public GameObject setTankRoot;
	public GameObject setTankSelect;

	private Animator logoAnim;
	private Animator shareAnim;
	private Animator tankInfoAnim;
	private Animator tankInfoPanelAnim;
	private Animator playBuyAnim;
	private Animator tankRootAnim;
	private Animator tankSelectAnim;

	private int closeTrigger;
	private int openTrigger;

	void Awake()
	{
		instance = this;
		
		tankRootAnim = setTankRoot.GetComponent<Animator>();
		openTrigger = Animator.StringToHash("open");
		closeTrigger = Animator.StringToHash("close");
	}
			
	/// <summary>
	/// Awake must have run first, since this dereferences the static instance.
	/// </summary>
	public static void Open(bool isClose = false)
	{
		Debug.Log("UISequenceDirector isClose : " + isClose);
		int trigger = Animator.StringToHash("open");
		if(isClose)
			trigger = Animator.StringToHash("close");

		// The trigger is hashed on every call: isClose true picks "close", and false or omitted
		// picks "open".
		instance.tankRootAnim.SetTrigger(trigger);
	}
	
	public static void Close(Action onCloseComplte = null)
	{
		if(null != onCloseComplte)
			onCloseComplte();
	}
}
