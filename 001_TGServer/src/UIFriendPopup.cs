/*
 * Drives the friend popup. It has three tabs (invite/search, friend list, incoming requests) that
 * share one scroll area, and the scroll area's rows are rebuilt from the static lastfrienddata
 * list. Player actions collect the friend_uid of each checked row and pass them to static request
 * helpers. The helpers post to the server and hand the reply to UpdateLastFriend, which replaces
 * lastfrienddata; the success callback then re-selects a tab through OnTabChanged so the rows are
 * redrawn. Open must run before the tabs respond, because OpenCo builds the toggle-to-tab map and
 * the listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class UIFriendPopup : UIPopupDlg
{
	public enum TabType
	{
		Invite,
		List,
		Request
	}

	public enum ListType
	{
		None,
		RequestModify,
		Friend,
		FriendDelete
	}

	/// <summary>
	/// Shared by every instance and by the static helpers, and only UpdateLastFriend replaces it.
	/// Entries with agree state "F" fill the List tab; entries with "A" fill the Request tab and
	/// the badge count.
	/// </summary>
	public static List<FRIENDRANKDATA.FRIENDITEM> lastfrienddata = new List<FRIENDRANKDATA.FRIENDITEM>();

	/// <summary>
	/// Filled in OpenCo, which maps each toggle to the TabType with the same index, so TabToggles
	/// must be ordered like the enum.
	/// </summary>
	private Dictionary<Toggle, TabType> togglesByType = new Dictionary<Toggle, TabType>();

	public Toggle[] TabToggles;

	/// <summary>
	/// Indexed by (int)TabType, so its order must also match the enum.
	/// </summary>
	public GameObject[] TabContents;

	public ScrollRect scrollrect;

	public Image QRCode;

	public GameObject QRDesc;

	public Button btnScan;

	public Button btnWechat;

	public InputField searchID;

	public Button searchCancel;

	public GameObject ListEmbed;

	public UIFriendCellView CVItemOrigin;

	public RectTransform itemRoot;

	public GameObject InviteGroup;

	public GameObject FindResult;

	public Button FR_closeBtn;

	public Button FR_inviteBtn;

	public Text FR_nickname;

	public Image FR_profilepic;

	/// <summary>
	/// Set only when a search finds a player; OnInviteSend sends the request to this ID.
	/// </summary>
	public string lastSearchID;

	/// <summary>
	/// Equals lastSearchID once a request has been sent for it, which blocks repeat sends; OnSubmit
	/// clears it on every new search.
	/// </summary>
	public string lastSearchCompleteID;

	public FRIENDRANKDATA.FRIENDITEM lastSearchFriendData;

	public GameObject FindFail;

	public Button FF_closeBtn;

	public Button FFL_linkCodeBtn;

	public Button FFL_deleteBtn;

	public LocalizeImage FFL_linkCodeBtnLoc;

	public LocalizeImage FFL_deleteBtnLoc;

	public Button FRL_RefuseBtn;

	public Button FRL_AgreeBtn;

	public RANKLISTDATA.RESDATA_ITEM[] lastFriendList;

	public RANKLISTDATA.RESDATA_ITEM[] lastFriendRequestList;

	public GameObject infoRoot;

	public Text infoNickname;

	public Button infoClose;

	public Image infoProfilePic;

	public Text QRUpID;

	/// <summary>
	/// Decides what the shared list buttons do. Friend and FriendDelete switch the link-code and
	/// delete buttons between their invite and remove-confirm roles; RequestModify is set while the
	/// Request tab is shown.
	/// </summary>
	public ListType currentListType = ListType.None;

	public GameObject FR_Alarm;

	public Text FR_AlarmCnt;

	/// <summary>
	/// Time.time of the last reply with STATUS true; OnTabChanged fetches again only when more than
	/// one second has passed since then.
	/// </summary>
	public static float lastFriendUpdateTime;

	private TabType curTabType;

	/// <summary>
	/// Set in AwakeLogic and cleared in OnDestroy.
	/// </summary>
	public static UIFriendPopup instance;

	/// <summary>
	/// Hides the share button when the channel options do not allow sharing.
	/// </summary>
	private void CheckUIBtnActiveByAlvaRaChannel()
	{
		if (!FrontEnd.CHANNELOPTIONS.bCAN_SHARE)
		{
			btnWechat.gameObject.SetActive(false);
		}
	}

	public override void AwakeLogic()
	{
		instance = this;
		base.AwakeLogic();
		CheckUIBtnActiveByAlvaRaChannel();
		// Typing only enables or disables the cancel button; a search starts when editing ends.
		searchID.onValueChanged.AddListener(OnValueChanged);
		searchID.onEndEdit.AddListener(OnSubmit);
		searchCancel.onClick.AddListener(OnCancelSearch);
		FF_closeBtn.onClick.AddListener(OnCancelSearch);
		FR_closeBtn.onClick.AddListener(OnCancelSearch);
		FR_inviteBtn.onClick.AddListener(OnInviteSend);
		// For these channel IDs the scan button, its description and the QR image are hidden, and
		// the QR file is not loaded further down.
		if (FrontEnd.CHANNELOPTIONS.sZYID == "zy123" || FrontEnd.CHANNELOPTIONS.sZYID == "zy187" || FrontEnd.CHANNELOPTIONS.sZYID == "zy467" || FrontEnd.CHANNELOPTIONS.sZYID == "zy135")
		{
			btnScan.gameObject.SetActive(false);
			QRDesc.SetActive(false);
			QRCode.enabled = false;
		}
		btnScan.onClick.AddListener(OnScan);
		btnWechat.onClick.AddListener(OnFriendInvite);
		FFL_linkCodeBtn.onClick.AddListener(OnFriendInvite);
		FFL_deleteBtn.onClick.AddListener(OnFriendDelete);
		FRL_RefuseBtn.onClick.AddListener(OnFriendRefuse);
		FRL_AgreeBtn.onClick.AddListener(OnFriendAgree);
		infoClose.onClick.AddListener(delegate
		{
			infoRoot.SetActive(value: false);
		});
		InviteGroup.SetActive(value: true);
		FindResult.SetActive(value: false);
		FindFail.SetActive(value: false);
		// Subscribed here and removed in OnDestroy, so a scan result that arrives while the popup
		// exists fills the search box and starts a search.
		AlvaraHandlerManager.alvaraSocialShareScanQRCodeViewWithMessage += ScanComplete;
		string qrCodeUrl = _AndroidCallback.lastQRCodeURL;
		qrCodeUrl = "file://" + qrCodeUrl;
		if (FrontEnd.CHANNELOPTIONS.sZYID != "zy123" && FrontEnd.CHANNELOPTIONS.sZYID != "zy187" && FrontEnd.CHANNELOPTIONS.sZYID != "zy467" && FrontEnd.CHANNELOPTIONS.sZYID != "zy135")
		{
			Debug.Log("!!!!!!!! QRCODE " + qrCodeUrl);
			WebImageCache.GetSprite(qrCodeUrl, ref QRCode, true);
		}
		QRUpID.text = UserData.LastLoginInfo.userid;
	}

	/// <summary>
	/// Relabels the two list buttons for the current mode: in FriendDelete the link-code button
	/// becomes the remove confirm and the delete button becomes cancel. Where sharing is off, the
	/// link-code button has no invite role, so it is shown only while it serves as that confirm.
	/// </summary>
	private void ToggleDeleteMode()
	{
		if (currentListType == ListType.FriendDelete)
		{
			FFL_linkCodeBtnLoc.ForceKeyChange("IMG_FRIEND_REMOVE_OK");
			FFL_deleteBtnLoc.ForceKeyChange("IMG_FRIEND_REMOVE_CANCEL");
			if (!FrontEnd.CHANNELOPTIONS.bCAN_SHARE)
			{
				FFL_linkCodeBtn.gameObject.SetActive(value: true);
			}
		}
		else
		{
			FFL_linkCodeBtnLoc.ForceKeyChange("IMG_FRIENDPOP_INVITEFRIEND");
			FFL_deleteBtnLoc.ForceKeyChange("IMG_FRIENDPOP_LIST_REMOVEFRIEND_BTN");
			if (!FrontEnd.CHANNELOPTIONS.bCAN_SHARE)
			{
				FFL_linkCodeBtn.gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// In delete mode, confirms removal of every checked row; in any other mode, opens the share
	/// flow. Nothing is sent when no row is checked. After a successful removal, re-selecting the
	/// List tab rebuilds the rows from the new lastfrienddata and sets the mode back to Friend.
	/// </summary>
	private void OnFriendInvite()
	{
		if (currentListType == ListType.FriendDelete)
		{
			List<string> checkedUids = new List<string>();
			// includeInactive: true also collects rows whose GameObjects are currently inactive.
			UIFriendCellView[] cellViews = itemRoot.GetComponentsInChildren<UIFriendCellView>(includeInactive: true);
			foreach (UIFriendCellView cellView in cellViews)
			{
				if (cellView.CheckToggle.isOn)
				{
					checkedUids.Add(cellView.lastdata.friend_uid);
				}
			}
			if (checkedUids.Count > 0)
			{
				MainUI.ShowUIPending(value: true);
				FriendDelete(UserData.LastLoginInfo.Userid, AccountManager.GetPlatform(UserData.LastLoginInfo.platform), checkedUids.ToArray(), delegate(bool isSuccess)
				{
					MainUI.ShowUIPending(value: false);
					if (isSuccess)
					{
						OnTabChanged(TabToggles[1], isSelected: true);
						TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("FRIEND_REMOVE_FRIEND_SUCCESS"), Color.white, 1.5f, NotificationType.KEYISTEXT);
					}
				});
			}
		}
		else
		{
			AlvaraHandler.AlvaraFriendClickShare();
		}
	}

	/// <summary>
	/// Switches between Friend and FriendDelete by showing or hiding each row's check box. Boxes
	/// are unchecked on entry so no earlier selection carries over. In RequestModify this only
	/// closes the profile panel.
	/// </summary>
	private void OnFriendDelete()
	{
		infoRoot.SetActive(value: false);
		if (currentListType == ListType.Friend)
		{
			UIFriendCellView[] cellViews = itemRoot.GetComponentsInChildren<UIFriendCellView>(includeInactive: true);
			foreach (UIFriendCellView cellView in cellViews)
			{
				cellView.CheckToggle.gameObject.SetActive(value: true);
				cellView.CheckToggle.isOn = false;
			}
			currentListType = ListType.FriendDelete;
			ToggleDeleteMode();
		}
		else if (currentListType == ListType.FriendDelete)
		{
			UIFriendCellView[] cellViews = itemRoot.GetComponentsInChildren<UIFriendCellView>(includeInactive: true);
			foreach (UIFriendCellView cellView in cellViews)
			{
				cellView.CheckToggle.gameObject.SetActive(value: false);
			}
			currentListType = ListType.Friend;
			ToggleDeleteMode();
		}
	}

	/// <summary>
	/// Declines the checked requests through the same CNFriendDelete helper used to remove friends,
	/// then redraws the Request tab on success. The decline message appears whether or not the call
	/// succeeded.
	/// </summary>
	private void OnFriendRefuse()
	{
		infoRoot.SetActive(value: false);
		List<string> checkedUids = new List<string>();
		UIFriendCellView[] cellViews = itemRoot.GetComponentsInChildren<UIFriendCellView>(includeInactive: true);
		foreach (UIFriendCellView cellView in cellViews)
		{
			if (cellView.CheckToggle.isOn)
			{
				checkedUids.Add(cellView.lastdata.friend_uid);
			}
		}
		if (checkedUids.Count > 0)
		{
			FriendDelete(UserData.LastLoginInfo.Userid, AccountManager.GetPlatform(UserData.LastLoginInfo.platform), checkedUids.ToArray(), delegate(bool isSuccess)
			{
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("FRIEND_REQUEST_DECLINE_MSG"), Color.white, 1.5f, NotificationType.KEYISTEXT);
				MainUI.ShowUIPending(value: false);
				if (isSuccess)
				{
					OnTabChanged(TabToggles[2], isSelected: true);
				}
			});
		}
	}

	/// <summary>
	/// Accepts the checked requests. FriendAgree shows the accept message itself, and a successful
	/// call redraws the Request tab from the new cache.
	/// </summary>
	private void OnFriendAgree()
	{
		infoRoot.SetActive(value: false);
		List<string> checkedUids = new List<string>();
		UIFriendCellView[] cellViews = itemRoot.GetComponentsInChildren<UIFriendCellView>(includeInactive: true);
		foreach (UIFriendCellView cellView in cellViews)
		{
			if (cellView.CheckToggle.isOn)
			{
				checkedUids.Add(cellView.lastdata.friend_uid);
			}
		}
		if (checkedUids.Count > 0)
		{
			FriendAgree(UserData.LastLoginInfo.Userid, AccountManager.GetPlatform(UserData.LastLoginInfo.platform), checkedUids.ToArray(), delegate(bool isSuccess)
			{
				MainUI.ShowUIPending(value: false);
				if (isSuccess)
				{
					OnTabChanged(TabToggles[2], isSelected: true);
				}
			});
		}
	}

	private void OnDestroy()
	{
		AlvaraHandlerManager.alvaraSocialShareScanQRCodeViewWithMessage -= ScanComplete;
		instance = null;
	}

	/// <summary>
	/// Treats a scanned QR result as if the player had typed and submitted it.
	/// </summary>
	private void ScanComplete(string scannedID)
	{
		searchID.text = scannedID;
		OnSubmit(scannedID);
	}

	private void OnScan()
	{
		AlvaraHandler.ScanQRCode();
	}

	/// <summary>
	/// Sends a request to the last player found, unless one was already sent for that search.
	/// </summary>
	private void OnInviteSend()
	{
		// Looks the found player up in the cached list to read any existing agree state.
		FRIENDRANKDATA.FRIENDITEM knownFriend = lastfrienddata.Find((FRIENDRANKDATA.FRIENDITEM f) => f.friend_uid == lastSearchID);
		if (!(lastSearchCompleteID == lastSearchID))
		{
			if (lastSearchID == UserData.LastLoginInfo.userid)
			{
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("FRIEND_REQUEST_SEND_MYSELF"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
			else if (!string.IsNullOrEmpty(knownFriend.friend_uid) && knownFriend.friend_agree_state == "W")
			{
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("FRIEND_REQUEST_SEND"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
			else if (!string.IsNullOrEmpty(knownFriend.friend_uid) && knownFriend.friend_agree_state == "F")
			{
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("FRIEND_REQUEST_SEND_ALREADY"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
			else
			{
				FriendInvite(UserData.LastLoginInfo.Userid, AccountManager.GetPlatform(UserData.LastLoginInfo.platform), lastSearchID, delegate(bool isSuccess)
				{
					if (isSuccess)
					{
						TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("FRIEND_REQUEST_SEND"), Color.white, 1.5f, NotificationType.KEYISTEXT);
						lastSearchCompleteID = lastSearchID;
					}
				});
			}
		}
	}

	/// <summary>
	/// Runs when editing ends and after a scan. Empty input only disables cancel. Otherwise cancel
	/// is enabled, the sent marker is cleared so the new result can receive a request, and the
	/// server search starts.
	/// </summary>
	private void OnSubmit(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			if (searchCancel.interactable)
			{
				searchCancel.interactable = false;
			}
			return;
		}
		if (!searchCancel.interactable)
		{
			searchCancel.interactable = true;
		}
		lastSearchCompleteID = string.Empty;
		Debug.Log("Find Friend " + value);
		FriendSearch(value, AccountManager.GetPlatform(UserData.LastLoginInfo.platform));
	}

	/// <summary>
	/// Empties the box and returns the panel to the invite group, hiding both search outcomes.
	/// </summary>
	private void OnCancelSearch()
	{
		searchCancel.interactable = false;
		searchID.text = string.Empty;
		InviteGroup.SetActive(value: true);
		FindResult.SetActive(value: false);
		FindFail.SetActive(value: false);
	}

	private void OnValueChanged(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			if (searchCancel.interactable)
			{
				searchCancel.interactable = false;
			}
		}
		else if (!searchCancel.interactable)
		{
			searchCancel.interactable = true;
		}
	}

	/// <summary>
	/// Called for the toggle turning on and for the one turning off, and also directly by the
	/// action handlers to redraw after a change. Rows are drawn at once from the cached list; a
	/// refresh that arrives later only redraws the badge. Throttle example: if the last reply came
	/// at 10.0 s, a switch at 10.5 s uses the cache, and a switch at 11.2 s requests
	/// CNUserFriendRank.
	/// </summary>
	private void OnTabChanged(Toggle toggle, bool isSelected)
	{
		infoRoot.SetActive(value: false);
		curTabType = togglesByType[toggle];
		// The child named "Toggle" is shown only while its tab is unselected.
		toggle.transform.Find("Toggle").gameObject.SetActive(!isSelected);
		TabContents[(int)curTabType].SetActive(isSelected);
		checkAlarm();
		if (isSelected && lastFriendUpdateTime + 1f < Time.time)
		{
			FriendRankList(UserData.LastLoginInfo.userid, AccountManager.GetPlatform(UserData.LastLoginInfo.platform), delegate
			{
				checkAlarm();
			});
		}
		switch (curTabType)
		{
		case TabType.Invite:
			// The shared list area is hidden while the Invite tab is shown.
			ListEmbed.SetActive(!isSelected);
			break;
		case TabType.List:
			ListEmbed.SetActive(isSelected);
			if (!isSelected)
			{
				break;
			}
			currentListType = ListType.Friend;
			ToggleDeleteMode();
			if (UpdateFriendListCell() > 0)
			{
				scrollrect.verticalNormalizedPosition = 1f;
			}
			else
			{
				scrollrect.verticalNormalizedPosition = 1f;
			}
			// Occlusion setup is queued for late update so it runs after the new rows are in
			// place.
			LateUpdaterLastOrder.AddAction(delegate
			{
				scrollrect.GetComponent<UI_ScrollRectOcclusion>().Init();
			});
			break;
		case TabType.Request:
			ListEmbed.SetActive(isSelected);
			if (!isSelected)
			{
				break;
			}
			// Request rows always show their check boxes, so this tab needs no delete-mode switch.
			currentListType = ListType.RequestModify;
			if (UpdateFriendRequestListCell() > 0)
			{
				scrollrect.verticalNormalizedPosition = 1f;
			}
			else
			{
				scrollrect.verticalNormalizedPosition = 1f;
			}
			LateUpdaterLastOrder.AddAction(delegate
			{
				scrollrect.GetComponent<UI_ScrollRectOcclusion>().Init();
			});
			break;
		}
	}

	public override void Open()
	{
		StartCoroutine(OpenCo());
	}

	/// <summary>
	/// Calls base.Open, waits five frames, then builds the toggle map and listeners. Turning on the
	/// first toggle fires OnTabChanged for the Invite tab, which also refreshes the list if the
	/// cache is more than one second old.
	/// </summary>
	private IEnumerator OpenCo()
	{
		base.Open();
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		int typeLength = Enum.GetNames(typeof(TabType)).Length;
		int i = 0;
		while (typeLength > i)
		{
			togglesByType.Add(TabToggles[i], (TabType)i);
			// The immediately invoked delegate copies the current toggle into its own local, so
			// each listener passes its own toggle instead of reading the shared counter i later.
			new Func<bool>(delegate
			{
				Toggle toggle = TabToggles[i];
				toggle.onValueChanged.AddListener(delegate(bool isSelected)
				{
					OnTabChanged(toggle, isSelected);
				});
				return true;
			})();
			i++;
		}
		ListEmbed.SetActive(value: false);
		searchCancel.interactable = false;
		TabToggles[0].isOn = true;
	}

	/// <summary>
	/// Rebuilds the List tab from "F" entries and returns the row count. Rows sit 104 units apart
	/// going down. The content keeps room for at least two rows: 0 rows give height 208, 5 rows
	/// give 520, and the width is always 764.
	/// </summary>
	private int UpdateFriendListCell()
	{
		ClearItemRoot();
		int rowCount = 0;
		foreach (FRIENDRANKDATA.FRIENDITEM item in lastfrienddata)
		{
			if (item.friend_agree_state == "F")
			{
				UIFriendCellView cellView = UnityEngine.Object.Instantiate(CVItemOrigin, itemRoot);
				cellView.transform.localPosition = new Vector3(0f, rowCount * -104f);
				cellView.SetData(item);
				rowCount++;
			}
		}
		itemRoot.sizeDelta = new Vector2(764f, Mathf.Max(rowCount, 2) * 104f);
		return rowCount;
	}

	/// <summary>
	/// Uses the same layout for "A" entries, with each row's check box shown and unchecked so it
	/// can be accepted or declined.
	/// </summary>
	private int UpdateFriendRequestListCell()
	{
		ClearItemRoot();
		int rowCount = 0;
		foreach (FRIENDRANKDATA.FRIENDITEM item in lastfrienddata)
		{
			if (item.friend_agree_state == "A")
			{
				UIFriendCellView cellView = UnityEngine.Object.Instantiate(CVItemOrigin, itemRoot);
				cellView.transform.localPosition = new Vector3(0f, rowCount * -104f);
				cellView.SetData(item);
				cellView.CheckToggle.gameObject.SetActive(value: true);
				cellView.CheckToggle.isOn = false;
				rowCount++;
			}
		}
		itemRoot.sizeDelta = new Vector2(764f, Mathf.Max(rowCount, 2) * 104f);
		return rowCount;
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the old rows remain children until then.
	/// </summary>
	private void ClearItemRoot()
	{
		int childCount = itemRoot.childCount;
		for (int i = childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(itemRoot.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Refuses to close while the connecting overlay is active; otherwise calls AccountManager's
	/// OnFriendData and then the base close.
	/// </summary>
	public override bool Close()
	{
		if (MonoSingletonBase<MainUI>.instance.uiConnecting.activeInHierarchy)
		{
			return false;
		}
		AccountManager.instance.OnFriendData();
		return base.Close();
	}

	public override void Open_End()
	{
		base.Open_End();
	}

	public override void StartLogic()
	{
		base.StartLogic();
	}

	/// <summary>
	/// Shows the pending overlay, queries CNFriendSearch and fills the result panel from the first
	/// match. A match requires STATUS true and a non-empty friend array. Any other reply, or a
	/// parse exception, shows FindFail. The overlay is hidden in every case, and a match is kept as
	/// a FRIENDITEM in state "W".
	/// </summary>
	public void FriendSearch(string muid, string platform)
	{
		MainUI.ShowUIPending(value: true);
		Hashtable parameters = new Hashtable();
		parameters.Add("friend_uid", muid);
		parameters.Add("platform", platform);
		APIManager.Request("CNFriendSearch", parameters, delegate(string result)
		{
			bool found = false;
			try
			{
				Debug.Log(result);
				FRIENDSEARCHDATA searchData = JsonUtility.FromJson<FRIENDSEARCHDATA>(result);
				if (searchData.STATUS && searchData.RESDATA.friend != null && searchData.RESDATA.friend.Length > 0)
				{
					FR_nickname.text = searchData.RESDATA.friend[0].nickname;
					lastSearchID = muid;
					found = true;
					FRIENDRANKDATA.FRIENDITEM friendItem = new FRIENDRANKDATA.FRIENDITEM();
					friendItem.bestscore = searchData.RESDATA.friend[0].bestscore.ToString();
					friendItem.friend_agree_state = "W";
					friendItem.friend_uid = searchData.RESDATA.friend[0].muid;
					friendItem.imgurl = searchData.RESDATA.friend[0].imgurl;
					WebImageCache.GetSprite(friendItem.imgurl, ref FR_profilepic);
					lastSearchFriendData = friendItem;
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex);
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
			if (found)
			{
				InviteGroup.SetActive(value: false);
				FindResult.SetActive(value: true);
				FindFail.SetActive(value: false);
			}
			else
			{
				InviteGroup.SetActive(value: false);
				FindResult.SetActive(value: false);
				FindFail.SetActive(value: true);
			}
			MainUI.ShowUIPending(value: false);
		});
	}

	/// <summary>
	/// Posts the player ID, platform and uid list to CNFriendDelete. The reply carries the friend
	/// list, which UpdateLastFriend stores. onComplete gets true unless parsing threw; in that case
	/// the MAIN_12 message is shown and it gets false.
	/// </summary>
	public static void FriendDelete(string muid, string platform, string[] deleteFriends, Action<bool> onComplete = null)
	{
		Hashtable parameters = new Hashtable();
		parameters.Add("muid", muid);
		parameters.Add("platform", platform);
		parameters.Add("friends", deleteFriends);
		APIManager.Request("CNFriendDelete", parameters, delegate(string result)
		{
			bool isSuccess = false;
			try
			{
				Debug.Log(result);
				UpdateLastFriend(result);
				isSuccess = true;
			}
			catch (Exception exception)
			{
				Debug.Log(exception);
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
			if (onComplete != null)
			{
				onComplete(isSuccess);
			}
		});
	}

	/// <summary>
	/// Same flow against CNFriendAgree; the accept message appears only when the reply parses.
	/// </summary>
	public static void FriendAgree(string muid, string platform, string[] agreeFriends, Action<bool> onComplete = null)
	{
		Hashtable parameters = new Hashtable();
		parameters.Add("muid", muid);
		parameters.Add("platform", platform);
		parameters.Add("friends", agreeFriends);
		APIManager.Request("CNFriendAgree", parameters, delegate(string result)
		{
			bool isSuccess = false;
			try
			{
				Debug.Log(result);
				UpdateLastFriend(result);
				isSuccess = true;
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("FRIEND_REQUEST_ACCEPT_MSG"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
			catch (Exception exception)
			{
				Debug.Log(exception);
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
			if (onComplete != null)
			{
				onComplete(isSuccess);
			}
		});
	}

	/// <summary>
	/// Same flow against CNFriendSet, with the single ID wrapped in a one-element array.
	/// </summary>
	public static void FriendInvite(string muid, string platform, string inviteFriend, Action<bool> onComplete = null)
	{
		Hashtable parameters = new Hashtable();
		parameters.Add("muid", muid);
		parameters.Add("platform", platform);
		parameters.Add("friends", new string[1]
		{
			inviteFriend
		});
		APIManager.Request("CNFriendSet", parameters, delegate(string result)
		{
			bool isSuccess = false;
			try
			{
				Debug.Log(result);
				UpdateLastFriend(result);
				isSuccess = true;
			}
			catch (Exception exception)
			{
				Debug.Log(exception);
				TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
			if (onComplete != null)
			{
				onComplete(isSuccess);
			}
		});
	}

	/// <summary>
	/// Refreshes the cache from CNUserFriendRank. Failures are only logged, and onComplete runs
	/// either way.
	/// </summary>
	public static void FriendRankList(string muid, string platform, Action onComplete = null)
	{
		Hashtable parameters = new Hashtable();
		parameters.Add("muid", muid);
		parameters.Add("platform", platform);
		APIManager.Request("CNUserFriendRank", parameters, delegate(string result)
		{
			try
			{
				Debug.Log(result);
				UpdateLastFriend(result);
			}
			catch (Exception exception)
			{
				Debug.Log(exception);
			}
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// When STATUS is false, the cache and timestamp keep their old values. When it is true, the
	/// list is replaced, and it is left empty if the reply had no friends. A JSON parse error goes
	/// to the caller's catch.
	/// </summary>
	private static void UpdateLastFriend(string result)
	{
		FRIENDRANKDATA rankData = JsonUtility.FromJson<FRIENDRANKDATA>(result);
		if (rankData.STATUS)
		{
			lastFriendUpdateTime = Time.time;
			lastfrienddata = new List<FRIENDRANKDATA.FRIENDITEM>();
			if (rankData.RESDATA.friends != null && rankData.RESDATA.friends.Length > 0)
			{
				lastfrienddata = new List<FRIENDRANKDATA.FRIENDITEM>(rankData.RESDATA.friends);
				Debug.Log("friend list count : " + rankData.RESDATA.friends.Length);
			}
		}
	}

	/// <summary>
	/// Shows the profile panel for one entry; each list action and each tab change hides it again.
	/// </summary>
	public void OpenProfile(FRIENDRANKDATA.FRIENDITEM data)
	{
		infoRoot.SetActive(value: true);
		infoNickname.text = data.nickname;
		WebImageCache.GetSprite(data.imgurl, ref infoProfilePic);
	}

	/// <summary>
	/// Counts "A" entries and mirrors the count on the badge and on AccountManager's alarm flag.
	/// For example, 3 entries show "3", and none hides the badge.
	/// </summary>
	public void checkAlarm()
	{
		List<FRIENDRANKDATA.FRIENDITEM> pendingRequests = lastfrienddata.FindAll((FRIENDRANKDATA.FRIENDITEM f) => f.friend_agree_state == "A");
		int count = pendingRequests.Count;
		if (count > 0)
		{
			FR_Alarm.SetActive(value: true);
			FR_AlarmCnt.text = count.ToString();
			AccountManager.instance.SetFriendAlarm(value: true);
		}
		else
		{
			FR_Alarm.SetActive(value: false);
			AccountManager.instance.SetFriendAlarm(value: false);
		}
	}
}
