/*
 * Runs the game client for one play session over a Lidgren network connection, either to a game
 * server chosen through the master server or to a local single-player server started in-process.
 * Connecting and doConnect build and start the NetClient. GotMessage drains incoming messages,
 * handles login, and copies in-game packets so that PacketDataInGame can apply them on the main
 * thread to the shared dictionaries of tanks, nicknames and items. Update and LateUpdate drive
 * input, throttled requests and per-tank movement, but only while clientStat is LOGIN_SUCCESS or
 * DISCONNECT_READY. A disconnect after login leads through DeadProcess and ReviveProcess to either
 * a resurrection reconnect or the result popup.
 */
using Lean;
using Lidgren.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using TGDataCommon;
using TGServer;
using TGServer.Library;
using TGServer.Server;
using static TGServer.Server.GameRoom;
using TGServerCommon;
using UnityEngine;
using UnityEngine.UI;

public class TankClient3 : MonoBehaviour
{
	/// <summary>
	/// Folder for the snapshot and game-data files, taken from Application.persistentDataPath in
	/// Awake. LoadSnapData also runs in Awake, so the path has to be set before LoadSnapData reads
	/// from it.
	/// </summary>
	public static string DATAPATH;
	/// <summary>
	/// World radius of the circular arena. It is the base for the minimap mapping, where a position
	/// divided by this radius, halved and shifted by 0.5 becomes an anchor in the 0..1 range.
	/// </summary>
	public float shapeRadius = 200f;
	private NetClient Client;
	public GameObject prefabUniType;
	private ClientStat _clientStat;

	/// <summary>
	/// Connection state shared by the coroutines, the network callback and Update. Update,
	/// LateUpdate and GotMessage only process game traffic while this is LOGIN_SUCCESS or
	/// DISCONNECT_READY.
	/// </summary>
	public ClientStat clientStat
	{
		get
		{
			return _clientStat;
		}
		set
		{
			// Prints each state transition, which logs every assignment made on the connect and
			// disconnect paths.
			MonoBehaviour.print(value);
			_clientStat = value;
		}
	}

	public GameObject[] itemEffectPrefab;
	public GameObject damageTextPrefab;
	public Animator multikillAnim;
	public RectTransform damageTextRoot;
	public Sprite[] rankIcons;
	public Sprite[] flagIcons;
	public LeanPool CommonNotificationPool;

	public TankItem prefabItem;


	/// <summary>
	/// Uid the server assigned at login. PacketDataInGame compares each player record against it to
	/// decide which tank is the local one.
	/// </summary>
	[HideInInspector]
	public uint readyMyUID;
	[HideInInspector]
	public TankPlayer2 myTank;
	public CameraFollow cameraFollow;

	[HideInInspector]
	public TGDatacontainer GameDataContainer;
	public MegaShape shape;
	public MegaShapeLoft loft;
	/// <summary>
	/// Radius and UV scales captured in Start, so that UpdateShape can rescale the floor textures
	/// in proportion to any later radius.
	/// </summary>
	private float orgShapeRadius;
	private Vector2 orgUV0;
	private Vector2 orgUV1;

	bool CanStart;
	/// <summary>
	/// Live tanks keyed by server uid. The keys are written and read as 9-bit values, so they stay
	/// within 0..511, which matches the capacity of 512 given in doConnect.
	/// </summary>
	public Dictionary<uint, TankPlayer2> GameStatePlayer;
	/// <summary>
	/// Nicknames keyed by uid. An entry with an empty name means the name is still to be requested,
	/// and a missing entry gets the placeholder "?" until a PLAYERNAME reply arrives.
	/// </summary>
	public Dictionary<uint, string> PlayerNickName;
	public Dictionary<uint, TankItem> ItemArray;
	NetIncomingMessage inc;
	NetConnection myConn;

	public InputField inputNickname;

	public GameObject Loading;
	public GameObject Ingame;

	public Text textTankDataID;
	public int TankDataID = 0;
	public Image guageEXP;
	public Button reloadBtn;
	public Image reloadSlider;
	public Text PlayerTankLevelText;

	public Text TotalPlayer;
	public Text TotalPlayerList;
	public RectTransform TotalPlayerRoot;
	public UITopRank TotalPlayerPrefab;
	public List<UITopRank> TotalPlayerRankList = new List<UITopRank>();
	public RectTransform PlayerGaugeUIRoot;


    public GameObject mainGround;
	public GameObject ground;
    public GameObject groundRoot;
	public GameObject ground_Round;
    public GameObject gameCam;
    public GameObject gameCanvas;

    public GameObject[] groundObjPrefab;

	/// <summary>
	/// Items announced by the server but not yet spawned. Update turns at most ten of them per
	/// frame into pooled objects.
	/// </summary>
	List<AddItemData> addItemBuffer = new List<AddItemData>();

    public RectTransform MiniMapPlayerDot;
	public RectTransform MiniMapBossDot;
	public RectTransform[] MiniMapTopPlayerDot;
	public Animator NoticeAnim;
	public Text NoticeText;
	public AudioSource MainBGM;
	public RectTransform JoystickTransform;
	public Button btnClose;
	public Text KillCountText;
	public GameObject BestPlayer;
	public Image BestPlayer_imgFlag;
	public Text BestPlayer_KillCount;
	public Text BestPlayer_PlayerName;
	public UITopRank myRank;
	public Image myRankBG;
	private Dictionary<long, GameServerInfo> registeredHosts = new Dictionary<long, GameServerInfo>();
	private List<uint> destroyObject = new List<uint>();
	/// <summary>
	/// Popups opened by this class, with the newest on top. Escape closes the top one, and the
	/// OnPopupClosed handler pops an entry when its popup closes on its own.
	/// </summary>
	private Stack<UIPopupDlg> lastPopup = new Stack<UIPopupDlg>();
	private bool isBossTime;
	private bool isSingleGame;
	private float gameStartTime;
	/// <summary>
	/// True from the moment a revive is bought until the player dies again without reviving. While
	/// it is set, ReviveProcess refuses a second revive and PacketConnected sends
	/// lastResurrectionData with the login.
	/// </summary>
	private bool isResurrectionConnect = false;
	private TankResurrectionData lastResurrectionData = null;

	public static TankClient3 instance;

	private bool isShowPromo;

	/// <summary>
	/// Recent snapshots of other players keyed by nickname, loaded from the "ld" file in Awake and
	/// written back by AddSnapData at most every three seconds.
	/// </summary>
	Dictionary<string, SaveDataBotPlayer> latestPlayerData;
	float latestPlayerDataSaveTime;
	bool needUnusedResource = false;
	public string[] pushMsg = { "ETC_04", "ETC_05", "ETC_06" };

	private float lastSendMoveTime;
	public Transform debugCube;
	private bool bestScoreUpdated;
	private int lastTodayBestScore;
	/// <summary>
	/// Uids whose nicknames must be fetched. Update sends at most five of them per second.
	/// </summary>
	private Queue<uint> RequestPlayerNameQueue = new Queue<uint>();
	private Action<UIPopupDlg> onPopupClosed;

    /// <summary>
    /// Rank index from the last TOPRANK message, or -1 when the message had no rank field.
    /// </summary>
    public static int MyLastRank = -1;

	/// <summary>
	/// Sets up the singleton and hides the game view. It also hooks popup closing so that lastPopup
	/// stays in step with popups closed by any route.
	/// </summary>
	void Awake()
	{
		instance = this;
        SetGameVisual(false);
		DATAPATH = Application.persistentDataPath;
		btnClose.onClick.AddListener(OpenQuitPopup);

		// Pops only when the closed popup is the top entry. A popup closed out of order stays in
		// the stack until Escape pops it.
		UIPopupDlg.OnPopupClosed += onPopupClosed = (popup) =>
		{
			if (0 < lastPopup.Count 
				&& popup == lastPopup.Peek())
			{
				lastPopup.Pop();
			}
		};

		isShowPromo = true;

		latestPlayerData = LoadSnapData();
	}
	/// <summary>
	/// Unsubscribes the static popup event so that the handler does not keep this destroyed
	/// component alive. It then drops the connection and clears the singleton.
	/// </summary>
	void OnDestroy()
	{
		UIPopupDlg.OnPopupClosed -= onPopupClosed;
		if (Client != null)
		{
			Client.Disconnect(String.Empty);
		}
		instance = null;
	}

	public void NotifyUnusedResource()
	{
		needUnusedResource = true;
	}
    /// <summary>
    /// Spawns a pooled notification under the object tagged "AttachUI". If the number of open
    /// notifications has reached the pool's total, the oldest one is closed first.
    /// </summary>
    public void ShowNotifyMessage(string locKey, Color contentsColor, float showPeriod = 3f, NotificationType pType = NotificationType.LOCTEXT, float scale = 1f, float holdOffsetY = 0f)
	{
		if (UICommonNotification.AllNotify.Count >= instance.CommonNotificationPool.Total)
		{
			var oldest = UICommonNotification.AllNotify.Peek();
			oldest.Close();
		}

		GameObject uiparent = GameObject.FindWithTag("AttachUI");
		GameObject go = this.CommonNotificationPool.FastSpawn(Vector3.zero, Quaternion.identity, uiparent.transform);
		UICommonNotification comScript = go.GetComponent<UICommonNotification>();
		comScript.Open(locKey, contentsColor, showPeriod, pType, scale, holdOffsetY);
	}

	/// <summary>
	/// Cycles TankDataID through 0..2 in either direction and shows it 1-based. For example,
	/// stepping forward from 2 wraps to 0 and displays "1", and stepping back from 0 gives 2 and
	/// displays "3".
	/// </summary>
	public void SelectTankID(bool isBack)
	{
		if (isBack)
		{
			this.TankDataID--;

			if (this.TankDataID < 0)
				this.TankDataID = 2;
		}
		else
		{
			this.TankDataID++;

			if (this.TankDataID > 2)
				this.TankDataID = 0;
		}

		this.textTankDataID.text = (this.TankDataID + 1) + "";
	}
	
	public bool isConnecting = false;
	private GameServerInfo lastServer;

    /// <summary>
    /// Starts a multiplayer session unless one is already connecting or no nickname has been saved.
    /// isConnecting is cleared only when Connecting finishes.
    /// </summary>
    public void OnConnect()
	{
		UnityEngine.Debug.Log("isConnecting : " + isConnecting);
		if (isConnecting)
			return;

		if (UserData.LastLoginInfo.lastNickName != string.Empty)
		{
			isConnecting = true;
			StartCoroutine(Connecting(false));
		}
	}

	public void OnConnectSingle()
	{
		UnityEngine.Debug.Log("isConnecting : " + isConnecting);
		if (isConnecting)
			return;

		if (UserData.LastLoginInfo.lastNickName != string.Empty)
		{
			isConnecting = true;
			StartCoroutine(Connecting(true));
		}
	}

	/// <summary>
	/// Shows a loading popup and chooses a server while the connection is made. That server is the
	/// last one used, a fresh one from the master server, or the local server when the master
	/// returns none. The coroutine then waits in WaitConnecting, and switches to the game view only
	/// if login succeeded.
	/// </summary>
	public IEnumerator Connecting(bool isSingle)
    {
		// Preloads the ads for the current channel so that they are ready when the result or
		// revive popup asks for them.
		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
		{
			AdInterstitialManager.RequestInterstitialAD();
			ADRewardManager.RequestRewardAD();
		}
		else if (FrontEnd.CHANNELOPTIONS.bCAN_YUMIINTERST_AD)
		{
			AdYumiInterstitialManager.RequestInterstitialAD();
		}

		clientStat = ClientStat.WAITING;
		myRank.Hide();
		myRankBG.enabled = false;

		isSingleGame = isSingle;
		MonoSingletonBase<GameData>.instance.userData.lastPlayedTank = MonoSingletonBase<GameData>.instance.userData.selectedTankID;

		UILoadingPopup uip = UIPopupDlg.OpenDlg<UILoadingPopup>("UI/Popup/Prefabs/UILoadingPopup", -500);
		uip.Open(CommonPopupType.WAITING, MonoSingletonBase<GameData>.instance.GetLanguage("LOADING_01"));

		if (!isSingle)
		{
			if (lastServer != null)
			{
				uip.SetServerName(lastServer.gameServerName);
				StartCoroutine(doConnect(UserData.LastLoginInfo.lastNickName, lastServer, false));
			}
			else
			{
				// The master-server reply arrives in a callback, so doConnect starts from there.
				// WaitConnecting below begins counting immediately and does not wait for the
				// reply.
				MasterServerManager.Instance.UpdateFromMasterServer((isMasterAlive, gsinfo) =>
				{
					UnityEngine.Debug.Log("Callback UpdateFromMasterServer");
					if (gsinfo != null)
					{
						lastServer = gsinfo;
						uip.SetServerName(gsinfo.gameServerName);
						StartCoroutine(doConnect(UserData.LastLoginInfo.lastNickName, gsinfo, false));
					}
					else
					{
						UnityEngine.Debug.Log("NO SERVER");
						isSingle = true;
						StartCoroutine(doConnect(UserData.LastLoginInfo.lastNickName, null, true));
					}
				}, false);
			}
		}
		else
		{
			StartCoroutine(doConnect(UserData.LastLoginInfo.lastNickName, null, true));
		}
		// The 8-second timeout in WaitConnecting covers the server lookup as well as the
		// connection itself.
		yield return StartCoroutine(WaitConnecting());
		if (clientStat == ClientStat.LOGIN_SUCCESS)
		{
			UICommonNotification.ResetAllNotify();
			SoundManager.Instance.PlayBGM(6);
			Ingame.SetActive(true);
			SetGameVisual(true);
		}

		isConnecting = false;
		uip.Close();
	}

	// Use this for initialization
	void Start()
	{
		orgUV0 = (loft.Layers[0] as MegaLoftLayerComplex).UVScale;
		orgUV1 = (loft.Layers[1] as MegaLoftLayerComplex).UVScale;

		orgShapeRadius = shapeRadius = 200f;
		UpdateShape();

		MasterServerManager.Instance.Init();
	}

	/// <summary>
	/// Polls once per frame for LOGIN_SUCCESS. After 8 seconds it gives up. A single-player attempt
	/// that still has a client just hides the game. In every other case it forgets the server and
	/// queues a single-player Connecting retry after the current frame.
	/// </summary>
	IEnumerator WaitConnecting()
	{
		float waitTime = 0;

		while (clientStat != ClientStat.LOGIN_SUCCESS)
		{
			waitTime += Time.deltaTime;
			if (waitTime > 8f)
			{
				if (Client != null)
				{
					Client.Disconnect("Timeout");

					if (isSingleGame)
					{
						Loading.SetActive(false);
						SetGameVisual(false);
						yield break;
					}
				}

                lastServer = null;
                LateUpdaterLastOrder.AddAction(() => StartCoroutine(Connecting(true)));

				yield break;
			}
			yield return 0;
		}
	}
	/// <summary>
	/// Builds a fresh NetClient for either a remote host or the local server, then sends the
	/// connect request. The rest of the handshake continues in GotMessage and PacketConnected once
	/// the connection reports Connected.
	/// </summary>
	IEnumerator doConnect(string nickname, GameServerInfo gsinfo, bool isSingle)
	{
		// Shuts down any previous client so that two clients never feed the same callback.
		if (Client != null)
		{
			Client.Shutdown("shutdown");
		}

		isSingleGame = isSingle;
		// Starts the in-process server only if none is running. The two-second wait gives it time
		// to open its port before the connect.
		if (isSingle && ServerManager.currentServer == null)
		{
			ServerManager.ServerStart();
			yield return new WaitForSeconds(2f);
		}

		string strHostip = isSingle ? "127.0.0.1" : gsinfo.hostInfo[0].Address.ToString();
		ILogManager logManager = new LogManager();
		logManager.Initialize(TargetEnvironment.Test);

		IIPNetworkFactory ipNetworkFactory = new IPNetworkFactory();
		IPNetworkManager ipNetworkManager = new IPNetworkManager(ipNetworkFactory, logManager);
        // Resolves which IP family the host uses and binds the local socket to the matching
        // wildcard address, so that the client works on both IPv4 and IPv6 networks.
        IPProtocol ipProtocol = ipNetworkManager.GetNetworkProtocolsFromDNS(strHostip);

		System.Net.IPAddress ipAddress = ipProtocol==IPProtocol.IPv4 ? System.Net.IPAddress.Any : System.Net.IPAddress.IPv6Any;
		System.Net.Sockets.AddressFamily addressFamily = ipProtocol==IPProtocol.IPv4 ? System.Net.Sockets.AddressFamily.InterNetwork : System.Net.Sockets.AddressFamily.InterNetworkV6;
		NetGameConfiguration netGameConfiguration = new NetGameConfiguration(ipAddress, addressFamily);

		string hostip = strHostip;

		int port = isSingle ? GameServer.singleServerPort : gsinfo.hostInfo[0].Port;

        if (FrontEnd.CHANNELOPTIONS.bDEVWENEE)
		{
			hostip = WDebug.DEVADDRESS;
			port = WDebug.DEVPORT;
		}

		NetPeerConfiguration Config = new NetPeerConfiguration("TankGame") { LocalAddress = netGameConfiguration.Address };
        Config.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
        Config.EnableMessageType(NetIncomingMessageType.DebugMessage);
        Config.EnableMessageType(NetIncomingMessageType.ConnectionLatencyUpdated);
        Config.DisableMessageType(NetIncomingMessageType.DiscoveryRequest);
        Config.DisableMessageType(NetIncomingMessageType.DiscoveryResponse);
        Config.DisableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
        Config.DisableMessageType(NetIncomingMessageType.Receipt);
		// With a 3-second ping interval and a 4-second timeout, a lost link is reported as
		// Disconnected within a few seconds, and GotMessage then routes it into DeadProcess.
		Config.PingInterval = 3.0f;
        Config.ConnectionTimeout = 4.0f;

		// Lidgren posts the received callback through the current SynchronizationContext. When
		// none exists, a default one is installed. Its posts may run off the Unity main thread,
		// which is why GotMessage hands Unity work to Loom.QueueOnMainThread.
		if (SynchronizationContext.Current == null)
		{
			SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
		}

		messageCallback = new SendOrPostCallback(GotMessage);

		Client = new NetClient(Config);
		Client.RegisterReceivedCallback(messageCallback, null);
		Client.Start();

		bestScoreUpdated = false;
		// Controller layout is read once per connection. A false setting mirrors the joystick
		// horizontally.
		curControllerSetting = MonoSingletonBase<GameData>.instance.userData.LastControllerSetting;
		if (curControllerSetting)
		{
			JoystickTransform.localScale = new Vector3(1, 1, 1);
		}
		else
		{
			JoystickTransform.localScale = new Vector3(-1, 1, 1);
		}
		InitReload();


		TankDataID = MonoSingletonBase<GameData>.instance.GetSelectedTankIndex();

		// Waits three frames before the per-session UI resets and the dictionaries are recreated.
		yield return 0;
		yield return 0;
		yield return 0;

		MiniMapBossDot.gameObject.SetActive(false); 
		MiniMapTopPlayerDot[0].gameObject.SetActive(false);
		MiniMapTopPlayerDot[1].gameObject.SetActive(false);
		MiniMapTopPlayerDot[2].gameObject.SetActive(false);
		isBossTime = false;

		// Recreates the per-session maps so that nothing left from a previous run is visible to
		// the new session.
		GameStatePlayer = new Dictionary<uint, TankPlayer2>(512);
		PlayerNickName = new Dictionary<uint, string>(512);
		ItemArray = new Dictionary<uint, TankItem>(512);

		UnityEngine.Debug.Log("Enter IP To Connect");

		// The hail message carries a string and the int 8, and it is sent with the connect
		// request.
		NetOutgoingMessage outmsg = Client.CreateMessage();
		outmsg.Write("YOUR_ACCESS_KEY");
		outmsg.Write(8); //ipv4 or ipv6

		if (!isSingle)
		{
			UnityEngine.Debug.Log("Connect " + hostip + ":" + port);
			myConn = Client.Connect(hostip, port, outmsg);
		}
		else
		{
			UnityEngine.Debug.Log("Connect Single Server");
			UnityEngine.Debug.Log("Connect "+GameServer.singleServerAddress+ ":" + port);
			myConn = Client.Connect("127.0.0.1", port, outmsg);
		}


		// CONNECTING is set only after Connect is called, so WaitConnecting keeps waiting until
		// PacketLogin sets LOGIN_SUCCESS.
		clientStat = ClientStat.CONNECTING;

		KillCountText.text = "0";

		UnityEngine.Debug.Log("Client Started");
	}

	// Update is called once per frame
	void Update()
	{
		// Per-frame game work runs only once logged in, or while waiting out the delay after
		// death. It also continues during DISCONNECT_READY so that the world still animates.
		if (clientStat == ClientStat.LOGIN_SUCCESS || clientStat == ClientStat.DISCONNECT_READY)
		{
			// Spawns at most ten buffered items per frame, working from the end of the list so
			// that RemoveAt does not shift the indices still to visit. For example, a buffer of 25
			// spawns indices 9 down to 0 and leaves 15 items for the following frames.
			int spawnCount = Mathf.Min(addItemBuffer.Count, 10);
			if (spawnCount > 0)
			{
				for (int i = spawnCount - 1; i > -1; i--)
				{
					TankItem item = PrefabPreloader.preload_pooler["item"].FastSpawn(Vector3.zero, Quaternion.identity).GetComponent<TankItem>();
					item.DataSet(addItemBuffer[i]);
					// If an object for the same uid already exists, that old object is despawned
					// before the dictionary entry is overwritten.
					if (ItemArray.ContainsKey(item.uid))
					{
						UnityEngine.Debug.Log("<color=yellow>GOT LEAK ITEM</color>");
						PrefabPreloader.preload_pooler["item"].FastDespawn(ItemArray[item.uid].gameObject);
					}
					ItemArray[item.uid] = item;
					addItemBuffer.RemoveAt(i);
				}
			}

			// Once per second, requests the top-rank list, adding this player's uid when a tank
			// exists, and sends one name request.
			if (lastRequestPlayerNameTime + 1f < Time.time)
			{
				NetOutgoingMessage rankMsg = Client.CreateMessage();
				rankMsg.Write((byte)PacketType.TOPRANK);
				if (myTank != null)
				{
					rankMsg.Write(myTank.uid, 9);
				}
				Client.SendMessage(rankMsg, NetDeliveryMethod.ReliableUnordered);
				lastRequestPlayerNameTime = Time.time;

				uint requestCount = 0;
				List<uint> requestUIDs = new List<uint>(5);
				// Takes at most five queued uids. For example, 12 queued uids are requested in
				// three batches of 5, 5 and 2 over three seconds.
				for (; 0 < RequestPlayerNameQueue.Count && requestCount < 5; requestCount++)
				{
					requestUIDs.Add(RequestPlayerNameQueue.Dequeue());
				}
				if (requestCount > 0)
				{
					NetOutgoingMessage nameMsg = Client.CreateMessage();
					nameMsg.Write((byte)PacketType.PLAYERNAME);
					// The count is written as a uint and each uid as 9 bits. The server has to
					// read the request in this same layout.
					nameMsg.Write(requestCount);
					for (int i = 0; i < requestCount; i++)
					{
						nameMsg.Write(requestUIDs[i], 9);
					}
					Client.SendMessage(nameMsg, NetDeliveryMethod.ReliableUnordered);
				}
			}

			if (Ingame.activeInHierarchy && clientStat == ClientStat.LOGIN_SUCCESS)
			{
				GetInputAndSendItToServer();
			}

			// Removals are gathered in destroyObject and run after the loop, because changing
			// GameStatePlayer during the foreach would invalidate the enumeration.
			foreach (TankPlayer2 tank in GameStatePlayer.Values)
			{
				if (tank == null)
					continue;
				if (GameStatePlayer.ContainsKey(tank.uid))
				{
					tank.MoveUpdate();
				}
				else
				{
					destroyObject.Add(tank.uid);
				}
			}
			foreach (uint i in destroyObject)
			{
				DeSpawnPlayer(i);
			}
			destroyObject.Clear();

			// Fills the reload slider with the fraction of time still remaining. For example, 0.6
			// s left of a 1.5 s reload gives a fill of 0.4. When the time reaches zero, the button
			// and effect come back and a sound plays.
			if (isReloading && myTank != null)
			{
				float reloadLeftTime = myTank.GetReloadLeftTime();
				if (reloadLeftTime > 0f)
				{
					reloadSlider.fillAmount = reloadLeftTime / myTank.reloadTime;
				}
				else
				{
					reloadBtn.interactable = true;
					reloadSlider.fillAmount = 0f;
					myTank.targetController.ShowParticleEffect(true);
					isReloading = false;
					SoundManager.Instance.PlaySFX(2, 1f);
				}
			}
		}
	}
	/// <summary>
	/// Decides whether the player may revive after a disconnect, and what it costs. A revive is
	/// offered only for the "DEAD" reason, at level 5 or above, on a non-boss tank, and with no
	/// revive already used in this run. On one channel a loaded reward ad is also required. On the
	/// other channel the revive costs 10 gems.
	/// </summary>
	private void ReviveProcess(string stMsg)
	{
		bool bRevive = false;
		Action revivePhase1Action = () =>
		{
			APIManager.EventUpdate("VIEWAD", "ResurrectionAD", "1");
		};
		// Copies the tank's progress into lastResurrectionData so that PacketConnected can send it
		// with the next login. The save and the reconnect are queued for after this frame.
		Action revivePhase2Action = () =>
		{
			TankAnalytics.LogEventEVT_07(myTank.curLEVEL);
			isResurrectionConnect = true;
			lastResurrectionData = new TankResurrectionData()
			{
				curLEVEL = myTank.curLEVEL
				,curUpgradLevel_DMG = myTank.curUpgradLevel_DMG
				,curUpgradLevel_HP = myTank.curUpgradLevel_HP
				,curUpgradLevel_RELOAD = myTank.curUpgradLevel_RELOAD
				,tankDataIdx = myTank.tankDataIdx
				,skinIdx = myTank.curSkin
			};
			LateUpdaterLastOrder.AddAction(() =>
			{
				SaveDataToServer();
				StartCoroutine(Connecting(isSingleGame));
			});
		};

		// Ends the run: clears the resurrection state, so the next run may revive again, and shows
		// the result popup.
		Action noReviveAction = () =>
		{
			lastResurrectionData = null;
			isResurrectionConnect = false;
			OpenResultPopup();
		};

		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
		{
			bRevive = stMsg == "DEAD"
				&& ADRewardManager.isLoadedAD()
				&& !isResurrectionConnect
				&& myTank.curLEVEL >= 5
				&& !myTank.isBoss;
		}
		else
		{
            bRevive = stMsg == "DEAD"
                && !isResurrectionConnect
                && myTank.curLEVEL >= 5
                && !myTank.isBoss;
			// Overrides the first phase to spend 10 gems locally, record the purchase, and persist
			// the login data.
			revivePhase1Action = () =>
			{
				APIManager.ProductBuy(string.Empty, "Resurrection_GEM", "GEM", 10.ToString(), "GEM", string.Empty, null);
				UserData.LastLoginInfo.Gem -= 10;
				UserData.SaveLoginData();
			};
		}

		if (bRevive)
		{
			UIPopupDlg popup = UIPopupDlg.OpenDlg<UICommonPopup>("UI/Popup/Prefabs/UICommonPopup", -500);
			lastPopup.Push(popup);
			if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
			{
				(popup as UICommonPopup).Open(CommonPopupType.YESNO_TIMER, MonoSingletonBase<GameData>.instance.GetLanguage("PLAY_04"), 450, (isOk) =>
				{
					if (isOk == true)
					{
						// A null reward means the ad was not completed, and the player then goes
						// to the result popup as if the answer had been No.
						ADRewardManager.ShowRewardAD((reward) =>
						{
							if (reward != null)
							{
								popup.Close();
								revivePhase1Action.Invoke();
								revivePhase2Action.Invoke();
							}
							else
							{
								LateUpdaterLastOrder.AddAction(() =>
								{
									popup.Close();
									noReviveAction.Invoke();
								});
							}
						});
					}
					else // NO
					{
						popup.Close();
						noReviveAction.Invoke();
					}
				}, 5);
			}
			else
			{
				(popup as UICommonPopup).Open(CommonPopupType.YESNO, string.Format(MonoSingletonBase<GameData>.instance.GetLanguage("PLAY_06"), 10), 450, (isOk) =>
				{
					if (isOk == true)
					{
						// With fewer than 10 gems, the shop opens in revive mode and the revive
						// popup stays open.
						if (UserData.LastLoginInfo.Gem >= 10)
						{
							popup.Close();
							revivePhase1Action.Invoke();
							revivePhase2Action.Invoke();
						}
						else
						{
							UIShopDlg shop = UIPopupDlg.OpenDlg<UIShopDlg>("UI/Popup/Prefabs/UIShopDlg", -500);
							lastPopup.Push(shop);
							shop.OpenWithRevive();
						}
					}
					else // NO
					{
						popup.Close();
						noReviveAction.Invoke();
					}
				}, 5);
			}

		}
		else // GOTO MY RESULT
		{
			// On a timeout the server's YouAreDead was never received, so the score is recorded
			// here from the local tank instead.
			if (stMsg == "Connection timed out")
			{
				bestScoreUpdated = MonoSingletonBase<GameData>.instance.userData.SetLastScore(myTank.curLEVEL, (int)myTank.killcount, string.Empty, myTank.curFlag);
			}
			noReviveAction.Invoke();
		}
	}
	/// <summary>
	/// Runs on the main thread after a disconnect that came after login. It reads the tank data
	/// needed for analytics and the revive decision before anything is despawned, then clears every
	/// player, item and pending item. The result is that a reconnect starts from an empty world.
	/// </summary>
	private void DeadProcess(string stMsg)
	{
		SoundManager.Instance.StopBGM();

		string tankGrade = GameDataContainer.tankData[myTank.tankDataIdx].id;
		TankAnalytics.LogEventEVT_06(myTank.curLEVEL);
		TankAnalytics.LogEventEVT_08(Time.time - gameStartTime);

		ReviveProcess(stMsg);

		isBossTime = false;
		clientStat = ClientStat.WAITING;
		// The keys are copied to lists first, because DeSpawnPlayer and DeSpawnItem remove entries
		// from the dictionaries being iterated.
		List<uint> keyList = GameStatePlayer.Keys.ToList();
		foreach (var key in keyList)
		{
			DeSpawnPlayer(key);
		}
		List<uint> itemKeyList = ItemArray.Keys.ToList();
		foreach (var key in itemKeyList)
		{
			DeSpawnItem(key);
		}
		addItemBuffer.Clear();
		ItemArray.Clear();
		GameStatePlayer.Clear();
		PlayerNickName.Clear();
		reloadBtn.interactable = true;
		reloadSlider.fillAmount = 0f;
		isReloading = false;

		UICommonNotification.ResetAllNotify();
	}
	/// <summary>
	/// Records the finished play, saves locally and to the server, and clears myTank. It may show
	/// an interstitial ad when CheckAdViewPlayTime allows, then opens the result popup. The popup
	/// result decides the next step: code 3 reconnects and code 2 returns to the main menu.
	/// </summary>
	private void OpenResultPopup()
	{
		MonoSingletonBase<GameData>.instance.userData.PlayTimeForAD++;
		UserData.LastLoginInfo.PlayCount++;
		UserData.SaveLoginData();
		SaveDataToServer();
		myTank = null;
		if (FrontEnd.CHANNELOPTIONS.bCAN_YUMIINTERST_AD || FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
		{
			if (MonoSingletonBase<GameData>.instance.userData.CheckAdViewPlayTime())
			{
				if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
				{
					AdInterstitialManager.ShowInterstitialAD();
				}
				else
				{
					AdYumiInterstitialManager.ShowInterstitialAD();
				}
			}
		}

		UIPopupDlg popup = UIPopupDlg.OpenDlg<UIResultPopup>("UI/Popup/Prefabs/UIResultPopup", -500);

		lastPopup.Push(popup);
		(popup as UIResultPopup).Open(UserData.LastLoginInfo.LastKill.ToString(), (resultCode) =>
		{
			if (resultCode == 1) // Retry
			{
			}
			else if (resultCode == 3)	//Gem Retry
			{
				myRank.Hide();
				myRankBG.enabled = false;
				StartCoroutine(Connecting(isSingleGame));
			}
			else if (resultCode == 2) // MAIN
			{
				AccountManager.instance.UpdateRankingMe();
				GotoMainMenu();
			}
		});
	}
	/// <summary>
	/// Sends the player's profile, score and serialized login data to the "UserSet2" API. If no SNS
	/// id is stored, the plain user id is copied into it first, so that "userkey" is never empty.
	/// </summary>
	public void SaveDataToServer()
	{
		if (string.IsNullOrEmpty(UserData.LastLoginInfo.UserSNSid))
		{
			UserData.LastLoginInfo.UserSNSid = UserData.LastLoginInfo.userid;
		}

		Hashtable param = new Hashtable();

		param.Add("muid", UserData.LastLoginInfo.userid);
		param.Add("userkey", UserData.LastLoginInfo.UserSNSid);
		param.Add("platform", AccountManager.GetPlatform(UserData.LastLoginInfo.platform));
		param.Add("nation", UserData.LastLoginInfo.LastFlag);
		param.Add("nickname", UserData.LastLoginInfo.lastNickName);
		param.Add("todayscore", UserData.LastLoginInfo.LastKill);
		param.Add("userdata", JsonUtility.ToJson(UserData.LastLoginInfo));
		param.Add("tankskin", UserData.LastLoginInfo.SelectedSkin);
		param.Add("imgurl", UserData.LastLoginInfo.Headimageurl);
		param.Add("market_div", APIManager.GetMarketDiv());
		param.Add("version", UnityEngine.Application.version);
		APIManager.Request("UserSet2", param, null);
	}
	/// <summary>
	/// Stops the in-process server only for single-player sessions, then hides the game objects and
	/// shows the main menu.
	/// </summary>
	private void GotoMainMenu()
	{
		if (isSingleGame)
		{
			ServerManager.ServerStop();
		}

		Loading.SetActive(false);
		Ingame.SetActive(false);

		SetGameVisual(false);
		GoogleAnalyticsV4.getInstance().LogScreen("MAINMENU");
	}

	bool isReloading = false;
	/// <summary>
	/// Puts the reload UI into the ready state. isReloading is set to true, so the next Update
	/// check ends the reload as soon as the tank reports no time left.
	/// </summary>
	internal void InitReload()
	{
		reloadBtn.interactable = true;
		if (myTank != null)
		{
			myTank.targetController.ShowParticleEffect(true);
		}
		reloadSlider.fillAmount = 0f;
		isReloading = true;
	}

	/// <summary>
	/// Rebuilds the circular floor mesh for the current shapeRadius. The UVs are scaled by
	/// shapeRadius divided by the original radius, so the texture density stays constant. For
	/// example, going from 200 to 400 doubles both UV scales.
	/// </summary>
	public void UpdateShape()
	{
		MegaShapeCircle circle = shape as MegaShapeCircle;
		circle.Radius = shapeRadius;
		circle.MakeShape();

		(loft.Layers[0] as MegaLoftLayerComplex).UVScale = (orgUV0) * (shapeRadius / orgShapeRadius);
		(loft.Layers[1] as MegaLoftLayerComplex).UVScale = (orgUV1) * (shapeRadius / orgShapeRadius);

		loft.rebuild = true;
		loft.BuildMeshFromLayersNew();
	}

	/// <summary>
	/// Reads the local tank's input and sends it to the server. Turning is throttled to one message
	/// every 0.05 s on sequence channel 3. Dash and fire are sent whenever the input reports them.
	/// </summary>
	void GetInputAndSendItToServer()
	{
		if (myTank == null)
		{
			return;
		}

		float targetAngle;
		bool isFiring;
		bool isDashing;
		if (myTank.InputProc(out targetAngle, out isFiring, out isDashing, curControllerSetting))
		{
			// Shifts the angle by 180 and wraps it into -180..180 before encoding it as an 8-bit
			// signed fraction of 180. For example, a target of 90 becomes 270, then -90, and is
			// sent as -0.5. The Move handler reverses this, computing -0.5*180+180 = 90.
			float normalized_angle = targetAngle + 180;
			if (normalized_angle > 180)
			{
				normalized_angle -= 360;
			}
			else if (normalized_angle < -180)
			{
				normalized_angle += 360;
			}
            float fSendPeriod = 0.05f;
            if (lastSendMoveTime + fSendPeriod < Time.time)
			{
				NetOutgoingMessage outmsg = Client.CreateMessage();
				outmsg.Write((byte)PacketType.Move);
				outmsg.Write(myTank.uid, 9);
                outmsg.WriteSignedSingle(normalized_angle / 180f, 8);
                Client.SendMessage(outmsg, NetDeliveryMethod.ReliableSequenced, 3);

                lastSendMoveTime = Time.time;
            }
			// The angle is applied locally right away even when the send was throttled, so the
			// tank responds without waiting for the server.
			myTank.clientTargetAngle = targetAngle;
		}

		if (isDashing)
		{
			NetOutgoingMessage outmsg = Client.CreateMessage();
			outmsg.Write((byte)PacketType.Dash);
			outmsg.Write(myTank.uid, 9);
			Client.SendMessage(outmsg, NetDeliveryMethod.ReliableSequenced);
		}

		if (isFiring)
		{
			// The reload button stays disabled from firing until the Fire echo sets isReloading
			// and Update sees the reload time run out.
			reloadBtn.interactable = false;
			myTank.targetController.ShowParticleEffect(false);

			NetOutgoingMessage outmsg = Client.CreateMessage();
			outmsg.Write((byte)PacketType.Fire);
			outmsg.Write(myTank.uid, 9);
			Client.SendMessage(outmsg, NetDeliveryMethod.ReliableSequenced);
		}

		CheckEscapeKey();
	}

	/// <summary>
	/// Escape closes the most recent tracked popup. If that popup refuses to close, it is pushed
	/// back onto the stack. Only when no popup is tracked does Escape open the quit dialog. Nothing
	/// happens while connecting or before login.
	/// </summary>
	private void CheckEscapeKey()
	{
		if (Input.GetKeyUp(KeyCode.Escape) == true)
		{
			if (isConnecting)
				return;
			if (clientStat != ClientStat.LOGIN_SUCCESS)
				return;

			bool isOpenNone = true;
			if (0 < lastPopup.Count)
			{
				UIPopupDlg prePopup = lastPopup.Pop();
				if (null != prePopup && prePopup.Close() == false)
				{
					lastPopup.Push(prePopup);
				}
				isOpenNone = null == prePopup;
			}
			if (isOpenNone)
			{
				OpenQuitPopup();
			}
		}
	}

	public void OnClickShare()
	{
		if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
		{
			if (AlvaraHandler.isInitShare)
			{
				UIPopupDlg shareUI = UIPopupDlg.OpenDlg<UISharePopup>("UI/Popup/Prefabs/UISharePopup", -500);
				lastPopup.Push(shareUI);
				shareUI.Open();
			}
			else
			{
				ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT);
			}
		}
		else
		{
			UIZhShareMain popup = UIPopupDlg.OpenDlg<UIZhShareMain>("UI/Popup/Prefabs/UIZhShareResult", -500);
			lastPopup.Push(popup);
			popup.Open(UserData.LastLoginInfo.LastKill.ToString("D5"));
		}
	}
	/// <summary>
	/// Asks the player to confirm leaving. On Yes it records the current level and kills, then
	/// disconnects with the reason "EXIT", so the Disconnected handling runs DeadProcess, which
	/// offers no revive for that reason.
	/// </summary>
	public void OpenQuitPopup()
	{
		if (isConnecting || clientStat != ClientStat.LOGIN_SUCCESS)
			return;
		UIPopupDlg popup = UIPopupDlg.OpenDlg<UICommonPopup>("UI/Popup/Prefabs/UICommonPopup", -500);
		lastPopup.Push(popup);

		(popup as UICommonPopup).Open(CommonPopupType.YESNO, MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_01"), 450, (isOk) =>
		{
			if (isOk == true)
			{
				bestScoreUpdated = MonoSingletonBase<GameData>.instance.userData.SetLastScore(myTank.curLEVEL, (int)myTank.killcount, null, myTank.curFlag);
				Client.Disconnect("EXIT");
			}
			else // NO
			{
			}
			popup.Close();
		}, 5);
	}

	/// <summary>
	/// Updates the camera before each tank's late movement, under the same state gate as Update.
	/// </summary>
	public void LateUpdate()
	{
		if (clientStat == ClientStat.LOGIN_SUCCESS || clientStat == ClientStat.DISCONNECT_READY)
		{
			cameraFollow.CameraUpdate();
			foreach (TankPlayer2 tank in GameStatePlayer.Values)
			{
				if (tank == null)
					continue;
				if (GameStatePlayer.ContainsKey(tank.uid))
				{
					tank.MoveLateUpdate();
				}
			}
		}
	}

	/// <summary>
	/// Takes a tank from the "player" pool and attaches its gauge UI. The caller has to set its
	/// ownership and read its network state.
	/// </summary>
	public TankPlayer2 SpawnPlayer(int tankDataID)
    {
		GameObject playerObject = PrefabPreloader.preload_pooler["player"].FastSpawn(Vector3.zero, Quaternion.identity);

		TankPlayer2 player = playerObject.GetComponent<TankPlayer2>();
		player.initViewUI(PlayerGaugeUIRoot);
		return player;
	}
	/// <summary>
	/// Returns an item or tank to its pool and drops it from the map. The uid must be present,
	/// because the dictionary indexer throws on a missing key.
	/// </summary>
	public void DeSpawnItem(uint uid)
    {
		PrefabPreloader.preload_pooler["item"].FastDespawn(ItemArray[uid].gameObject);
		ItemArray.Remove(uid);
    }
    public void DeSpawnPlayer(uint uid)
    {
		PrefabPreloader.preload_pooler["player"].FastDespawn(GameStatePlayer[uid].gameObject);
		GameStatePlayer.Remove(uid);
    }

	bool appIsPause = false;
	/// <summary>
	/// appIsPause is read by GotMessage, which drops in-game packets while paused and disconnects
	/// at once on a death message.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		appIsPause = pause;
		print(appIsPause);
	}
	/// <summary>
	/// Stops the local server on quit, so the in-process server does not outlive the app.
	/// </summary>
	public void OnApplicationQuit()
	{
		ServerManager.ServerStop();
	}

	SendOrPostCallback backgroundcallback;
	SendOrPostCallback messageCallback;
	/// <summary>
	/// Spends an upgrade point. The chosen level is increased locally right away and the request is
	/// sent with the uid as a full 32-bit value. An index outside 0..2 sends nothing. The server's
	/// SC_UPGRADE_UPDATE later overwrites the local values with isForce set.
	/// </summary>
	public void OnUpgrade(int idx)
	{
		if (myTank.GetUpgradePoint() > 0)
		{
			NetOutgoingMessage outmsg = Client.CreateMessage(1);
			if (idx == 0)
			{
				outmsg.Write((byte)PacketType.UPGRADE_DMG);
				myTank.curUpgradLevel_DMG++;
			}
			else if (idx == 1)
			{
				outmsg.Write((byte)PacketType.UPGRADE_RELOAD);
				myTank.curUpgradLevel_RELOAD++;
			}
			else if (idx == 2)
			{
				outmsg.Write((byte)PacketType.UPGRADE_HP);
				myTank.curUpgradLevel_HP++;
			}
			else
			{
				return;
			}
			outmsg.Write(myTank.uid);
			
            Client.SendMessage(outmsg, NetDeliveryMethod.ReliableUnordered);

            UpdateUpgPoint();
		}
	}

	/// <summary>
	/// Applies server-side level and upgrade values to a known tank. Unknown uids are ignored.
	/// </summary>
	public void OnUpgradeInfo(uint uid, uint level, uint upg_dmg, uint upg_reload, uint upg_hp, bool isForce = false)
	{
		if (GameStatePlayer.ContainsKey(uid) == true)
		{
			var upgradePlayer = GameStatePlayer[uid];
            upgradePlayer.SetLevel((int)level, isForce, isForce);
			upgradePlayer.curUpgradLevel_DMG = (int)upg_dmg;
			upgradePlayer.curUpgradLevel_RELOAD = (int)upg_reload;
			upgradePlayer.curUpgradLevel_HP = (int)upg_hp;

			if (upgradePlayer == myTank)
			{
				UpdateUpgPoint();
			}
		}
	}
	
	public void UpdateUpgPoint()
	{
	}

	private bool curControllerSetting;
	float lastRequestPlayerNameTime;
	int lastGridID;
	/// <summary>
	/// Switches between the menu and the game world. Hiding happens immediately and reopens the
	/// main UI. Showing waits for the UI close sequence to finish before it turns off the main UI
	/// and enables the game camera, floor and canvas.
	/// </summary>
	public void SetGameVisual(bool isVisible)
	{
		if (MonoSingletonBase<MainUI>.instance)
		{
			if (isVisible == false)
			{
				ground.SetActive(isVisible);
				ground_Round.SetActive(isVisible);
				gameCam.SetActive(isVisible);
                gameCanvas.SetActive(isVisible);
                mainGround.SetActive(!isVisible);

				MainUIOpen();
			}
			else
			{
				UISequenceDirector.Close(() =>
				{
					MonoSingletonBase<MainUI>.instance.gameObject.SetActive(false);
					MonoSingletonBase<MainUI>.instance.uiCam3D.enabled = !isVisible;
					ground.SetActive(isVisible);
					ground_Round.SetActive(isVisible);
					mainGround.SetActive(!isVisible);

					gameCam.SetActive(isVisible);
					gameCanvas.SetActive(isVisible);
				});
			}
		}
		else
		{
			UnityEngine.Debug.LogError("MainUI.instance == null");
		}
	}

	public static void MainUIOpen()
    {
		MonoSingletonBase<MainUI>.instance.gameObject.SetActive(true);
		MonoSingletonBase<MainUI>.instance.uiCam3D.enabled = true;
		UISequenceDirector.Open(false);
	}

	/// <summary>
	/// Maps an item type to its pickup effect. Types with no mapping return null.
	/// </summary>
	public GameObject GetItemEffectPrefab(ItemType iType)
	{
		if (iType == ItemType.EXP || iType == ItemType.EXP_TANK)
		{
			return itemEffectPrefab[0];
		}
		if (iType == ItemType.REPAIR)
		{
			return itemEffectPrefab[2];
		}
		if (iType == ItemType.TANK_CHANGE)
		{
			return itemEffectPrefab[3];
		}
		if (iType == ItemType.LEVELUP)
		{
			return itemEffectPrefab[4];
		}
		return null;
	}

	/// <summary>
	/// Finds the rank sprite whose name matches the icon name of the level's data row. Levels at or
	/// below 0 are treated as level 1. If no sprite name matches, the first sprite is returned.
	/// </summary>
	public Sprite GetLevelIcon(int level)
	{
		if (level <= 0)
		{
			level = 1;
		}
		for (int count = rankIcons.Length, i = 0; i < count; i++)
		{
			if (rankIcons[i].name == GameDataContainer.levelNewData[level - 1].iconName)
			{
				return rankIcons[i];
			}
		}
		return rankIcons[0];
	}

	public static bool HasNoADItem()
	{
		return false;
	}

	/// <summary>
	/// Joins the JSON of every rank with "$#,#$" between entries and stores the result in the user
	/// data. Entries that serialize to empty text are skipped.
	/// </summary>
	public void SetUserDayRanks(RANKLISTDATA.USERDAYRANK[] userDayRanks)
	{
		string rankJson = string.Empty;
		for (int i = 0; userDayRanks.Length > i; i++)
		{
			string json = JsonUtility.ToJson(userDayRanks[i]);
			if (!string.IsNullOrEmpty(json))
			{
				if (i == 0)
				{
					rankJson = json;
				}
				else
				{
					rankJson = string.Format("{0}$#,#${1}", rankJson, json);
				}
			}
		}
		MonoSingletonBase<GameData>.instance.userData.UserDayRankJson = rankJson;
	}

	/// <summary>
	/// Keeps today's best score. force replaces it outright. A record from today is replaced only
	/// by a higher score. A record from an earlier day is replaced by any score. For example, a
	/// stored 30 from today stays when 25 arrives, and is replaced when 40 arrives. The banner and
	/// lastTodayBestScore always show the stored record.
	/// </summary>
	public void SetBestPlayer(int todayscore, string nickname, bool force = false)
	{
		BestScore best = MonoSingletonBase<GameData>.instance.userData.BESTSCORE;
		if (force)
		{
			best.score = todayscore;
			best.nickname = nickname;
			best.updatedate = DateTime.Today.Ticks;
			MonoSingletonBase<GameData>.instance.userData.BESTSCORE = best;
		}
		else if (best.updatedate == DateTime.Today.Ticks)
		{
			if (best.score < todayscore)
			{
				best.score = todayscore;
				best.nickname = nickname;
				MonoSingletonBase<GameData>.instance.userData.BESTSCORE = best;
			}
		}
		else if (best.updatedate < DateTime.Today.Ticks)
		{
			best.score = todayscore;
			best.nickname = nickname;
			best.updatedate = DateTime.Today.Ticks;
			MonoSingletonBase<GameData>.instance.userData.BESTSCORE = best;
		}
		BestPlayer_PlayerName.text = best.nickname;
		BestPlayer_KillCount.text = best.score.ToString();
		lastTodayBestScore = best.score;
	}

	/// <summary>
	/// Drains every queued Lidgren message. Login is handled directly. Other data is copied into a
	/// new NetBuffer and queued for the main thread, because inc is recycled at the end of this
	/// loop, before the queued work runs.
	/// </summary>
	private void GotMessage(object state)
	{
		NetIncomingMessage inc;
		while ((inc = Client.ReadMessage()) != null)
		{
			switch (inc.MessageType)
			{
				case NetIncomingMessageType.Data:

					byte msgtype = inc.ReadByte();

					if (msgtype == (byte)PacketType.Login)
					{
						PacketLogin(inc);
					}
					else
					{
						// This comparison depends on the ClientStat enum order, with the
						// post-login states placed after LOGIN_SUCCESS.
						if (clientStat >= ClientStat.LOGIN_SUCCESS)
						{
							// While paused, only a death message matters, and it ends the
							// connection at once. Every other in-game packet is dropped.
							if(msgtype == (byte)GameProtocol.YouAreDead && appIsPause == true)
							{
								Client.Disconnect("DEAD");
							}
							else if(appIsPause == false)
							{
								NetBuffer dat = new NetBuffer();
								dat.Data = new byte[inc.Data.Length];
								Buffer.BlockCopy(inc.Data, 0, dat.Data, 0, inc.Data.Length);
								// Keeps the read position, which is just past the type byte, so
								// that PacketDataInGame continues from the payload.
								dat.Position = inc.Position;
								dat.LengthBytes = inc.LengthBytes;
								Loom.QueueOnMainThread(() => PacketDataInGame(dat, msgtype));
							}
						}
					}
					break;
				case NetIncomingMessageType.StatusChanged:
					NetConnectionStatus status = (NetConnectionStatus)inc.ReadByte();
					string stMsg = inc.ReadString();
					MonoBehaviour.print("New status: " + status + " (" + stMsg + ")");
					if (status == NetConnectionStatus.Connected)
					{
						Loom.QueueOnMainThread(() =>
						{
							PacketConnected();
						});
					}
					else if (inc.SenderConnection.Status == NetConnectionStatus.Disconnected)
					{
						// A drop after login leads to DeadProcess on the main thread. A drop
						// during connecting just tears down the client. In both cases reading
						// stops here, because the client has been released.
						if (clientStat == ClientStat.LOGIN_SUCCESS || clientStat == ClientStat.DISCONNECT_READY)
						{
							clientStat = ClientStat.WAITING;
							ClientShutDown(stMsg);

							Loom.QueueOnMainThread(() => DeadProcess(stMsg));
						}
						else if (clientStat != ClientStat.WAITING)
						{
							ClientShutDown(stMsg);
						}
						return;
					}
					break;
				case NetIncomingMessageType.WarningMessage:
					MonoBehaviour.print("warn (" + inc.ReadString() + ")");
					break;
				case NetIncomingMessageType.DebugMessage:
					MonoBehaviour.print("debug (" + inc.ReadString() + ")");
					break;
				case NetIncomingMessageType.ConnectionLatencyUpdated:
					break;
				default:
					MonoBehaviour.print(inc.ReadString() + " Strange message");
					break;
			}
			Client.Recycle(inc);
		}
	}

	/// <summary>
	/// Unregisters the callback before shutdown so that no further messages reach GotMessage, then
	/// releases the client.
	/// </summary>
	private void ClientShutDown(string stMsg)
	{
		clientStat = ClientStat.WAITING;
		Client.UnregisterReceivedCallback(messageCallback);
		Client.Shutdown(stMsg);
		Client = null;
	}

	/// <summary>
	/// Sends the login request once the transport connects. The fields are the nickname, the tank
	/// index, the level-up flag, the flag and skin bytes, the resurrection flag with its optional
	/// data, and the int 8. The server has to read them in exactly this order.
	/// </summary>
	private void PacketConnected()
	{
		clientStat = ClientStat.CONNECTED;

		NetOutgoingMessage outmsg = Client.CreateMessage();
		outmsg.Write((byte)PacketType.Login);
		outmsg.Write(UserData.LastLoginInfo.lastNickName);
		outmsg.Write((byte)TankDataID);
		outmsg.Write(MonoSingletonBase<GameData>.instance.userData.IsLevelUP);
		print("UserData.IsLevelUP : " + MonoSingletonBase<GameData>.instance.userData.IsLevelUP);
		outmsg.Write((byte)UserData.LastLoginInfo.LastFlag);
		outmsg.Write((byte)UserData.LastLoginInfo.SelectedSkin);
		print("selectedSkinID" + UserData.LastLoginInfo.SelectedSkin);

		if (isResurrectionConnect && lastResurrectionData != null)
		{
			outmsg.Write(isResurrectionConnect);
			outmsg.WriteAllFields(lastResurrectionData);
		}
		else
		{
			outmsg.Write(false);
		}

		outmsg.Write(8); //ipv4 or ipv6

		Client.SendMessage(outmsg, NetDeliveryMethod.ReliableOrdered);
	}
	
	/// <summary>
	/// Reads the login reply: the 9-bit uid, then an optional LoginData block. That block holds
	/// game settings as name and value pairs, then level, projectile and tank tables, each prefixed
	/// by an int count. In multiplayer the tables are also saved to disk in the background.
	/// </summary>
	private void PacketLogin(NetIncomingMessage inc)
	{
		UnityEngine.Debug.Log(inc.ToString());
		UnityEngine.Debug.Log("Login!!");
		GameStatePlayer.Clear();

		readyMyUID = inc.ReadUInt32(9);

		PlayerNickName[readyMyUID] = UserData.LastLoginInfo.lastNickName;
		UnityEngine.Debug.Log("readyMyUID " + readyMyUID);

		byte packetType = inc.ReadByte();
		if (packetType == (byte)PacketType.LoginData)
		{
			TGDatacontainer gdataContainer = new TGDatacontainer();
			List<LevelData2> levelList = new List<LevelData2>();
			List<ProjectileData> projectList = new List<ProjectileData>();
			List<TankData> tankDataList = new List<TankData>();

			int len = inc.ReadInt32();

			for (int i = 0; i < len; ++i)
			{
				gdataContainer.gameSetting.SetData(inc.ReadString(), inc.ReadInt32());
			}

			len = inc.ReadInt32();

			for (int i = 0; i < len; i++)
			{
				LevelData2 lData = new LevelData2();
				inc.ReadAllFields(lData);
				levelList.Add(lData);
			}

			len = inc.ReadInt32();

			for (int i = 0; i < len; i++)
			{
				ProjectileData pData = new ProjectileData();
				inc.ReadAllFields(pData);
				projectList.Add(pData);
			}

			len = inc.ReadInt32();
			for (int i = 0; i < len; i++)
			{
				TankData tData = new TankData();
				inc.ReadAllFields(tData);
				tankDataList.Add(tData);
			}

			gdataContainer.levelNewData = levelList.ToArray();
			gdataContainer.projectileData = projectList.ToArray();
			gdataContainer.tankData = tankDataList.ToArray();
			GameDataContainer = gdataContainer;

			if (!isSingleGame)
			{
				Loom.RunAsync(() =>
				{
					SaveGameDataC(gdataContainer);
				});
			}
		}

		Loom.QueueOnMainThread(() =>
		{
			gameStartTime = Time.time;
			MonoSingletonBase<GameData>.instance.userData.IsLevelUP = false;
			GoogleAnalyticsV4.getInstance().LogScreen("GAMEPLAY" + (isSingleGame ? "_SINGLE" : "_MULTI"));
			TankAnalytics.LogEventPlay(GameDataContainer.tankData[TankDataID].id, isSingleGame);

			myRank.Hide();
			myRankBG.enabled = false;
			foreach(var ut in TotalPlayerRankList)
			{
				ut.Hide();
			}
		});

		// LOGIN_SUCCESS is set last, after GameDataContainer is assigned, so that WaitConnecting
		// and the queued analytics never see a half-built container.
		clientStat = ClientStat.LOGIN_SUCCESS;
		
	}

	/// <summary>
	/// Applies one in-game packet on the main thread. The byte type selects the handler, and each
	/// handler reads its fields in the order the server wrote them.
	/// </summary>
	private void PacketDataInGame(NetBuffer inc, byte msgtype)
	{
		if (msgtype == (byte)PacketType.AllPlayers)
		{
			int amountOfPlayers = 0;
			amountOfPlayers = inc.ReadInt32();
			List<uint> tankPlayerUIDs = new List<uint>();
			for (int i = 0; i < amountOfPlayers; i++)
			{
				// The uid and the first bytes are only peeked, not read, because NetRead parses
				// the whole record, uid included, from the current position.
				uint uid = inc.PeekUInt32(9);
				byte[] preview = inc.PeekBytes(3);
				int level = preview[1] >> 1;
				tankPlayerUIDs.Add(uid);
				bool isMyTank = readyMyUID == uid;
				if (GameStatePlayer.ContainsKey(uid))
				{
					GameStatePlayer[uid].NetRead(ref inc, isMyTank);

					if (isMyTank)
					{
						// Converts the world position to a minimap anchor. For example, with a
						// radius of 200 an x of 100 gives 100/200*0.5+0.5 = 0.75.
						var MRpos = GameStatePlayer[uid].targetPosition / shapeRadius * 0.5f;
						MRpos.x += 0.5f;
						MRpos.y += 0.5f;

						MiniMapPlayerDot.anchorMin = MRpos;
						MiniMapPlayerDot.anchorMax = MRpos;
					}
					else
						if (PlayerNickName.ContainsKey(uid) && !string.IsNullOrEmpty(PlayerNickName[uid]))
					{
						GameStatePlayer[uid].NickName = PlayerNickName[uid];
						AddSnapData(GameStatePlayer[uid]);
					}
				}
				else
				{
					// A new uid gets a pooled tank, which is placed at its target position at once
					// so it does not slide in from the origin.
					GameStatePlayer[uid] = SpawnPlayer(level);
					GameStatePlayer[uid].SetMyTank(isMyTank);
					GameStatePlayer[uid].NetRead(ref inc, isMyTank);

					GameStatePlayer[uid].thisTransform.position = GameStatePlayer[uid].targetPosition;
					GameStatePlayer[uid].SetLevel(GameStatePlayer[uid].curLEVEL, true);

					if (PlayerNickName.ContainsKey(uid))
					{
						if (string.IsNullOrEmpty(PlayerNickName[uid]))
						{
							RequestPlayerNameQueue.Enqueue(uid);
						}
						else
						{
							GameStatePlayer[uid].NickName = PlayerNickName[uid];

							if (!isMyTank)
							{
								AddSnapData(GameStatePlayer[uid]);
							}
						}
					}
					else
					{
						GameStatePlayer[uid].NickName = "?";
						if (RequestPlayerNameQueue.Contains(uid) == false)
						{
							RequestPlayerNameQueue.Enqueue(uid);
						}
					}


					if (isMyTank)
					{
						myTank = GameStatePlayer[uid];
						GameStatePlayer[uid].NickName = UserData.LastLoginInfo.lastNickName;
						var MRpos = GameStatePlayer[uid].targetPosition / shapeRadius * 0.5f;
						MRpos.x += 0.5f;
						MRpos.y += 0.5f;

						MiniMapPlayerDot.anchorMin = MRpos;
						MiniMapPlayerDot.anchorMax = MRpos;
						UpdateUpgPoint();
						cameraFollow.target2 = myTank;
					}
				}
			}
			// Skips to the next byte boundary after the bit-packed records.
			inc.ReadPadBits();

			// Any tank not listed in this snapshot has left the game and is despawned.
			var tankKeys = GameStatePlayer.Keys.ToList();
			foreach (uint key in tankKeys)
			{
				if (tankPlayerUIDs.Contains(key) == false)
				{
					DeSpawnPlayer(key);
				}
			}
		}
		else if(msgtype == (byte)PacketType.SC_GAMEWORLD_PLAYERDAMAGE)
        {
            // Shows a floating damage number at the given position.
            bool isNegative = inc.ReadBoolean();
            uint damage = inc.ReadUInt32();
			float xpos = inc.ReadFloat();
			float ypos = inc.ReadFloat();

			GameObject go = LeanPool.Spawn(damageTextPrefab);

			UIDamageText comScript = go.GetComponent<UIDamageText>();
			comScript.Init(isNegative, damage.ToString(), damageTextRoot, new Vector2(xpos,ypos));
        }
			else if (msgtype == (byte)PacketType.Fire)
			{
				uint uid = inc.ReadUInt32(9);
				if (GameStatePlayer.ContainsKey(uid))
				{
					GameStatePlayer[uid].Fire();
					if (GameStatePlayer[uid] == myTank)
					{
						isReloading = true;
					}

				}
			}
			else if (msgtype == (byte)PacketType.Move)
			{
                // Reverses the angle encoding used in GetInputAndSendItToServer, so that -1..1
                // maps back to 0..360.
                myTank.curTargetAngle = inc.ReadSignedSingle(8) * 180f + 180f;
			}
			else if (msgtype == (byte)PacketType.D_ITEM_REMOVE_ALL)
			{
				// Removes every item in each listed grid cell. It iterates a snapshot of the
				// values so that ItemArray can be changed during the loop, and it also purges
				// pending entries with that grid id from the buffer.
				var cnt = inc.ReadInt32();
				var tList = ItemArray.Values.ToList();

				for (int i = 0; i < cnt; i++)
				{
					int gridid = inc.ReadInt32();

					foreach (TankItem item in tList)
					{

						if (item.gridid == gridid)
						{
							if (ItemArray.ContainsKey(item.uid))
							{
								PrefabPreloader.preload_pooler["item"].FastDespawn(item.gameObject);
								ItemArray.Remove(item.uid);
							}
							else
							{
								addItemBuffer.RemoveAll(ritem =>
									ritem.uid == item.uid
								);
							}
						}

					}
					addItemBuffer.RemoveAll(ritem => ritem.gridid == gridid);

				}

			}

			else
				if (msgtype == (byte)PacketType.D_ITEM_ADD_REMOVE)
			{
					// Additions go to the buffer for Update to spawn. Removals despawn the live
					// object, or else cancel the pending entry. The initializer's textual order
					// fixes the wire order: uid, grid id, type byte, x, y, then an 11-bit value
					// with a range of 0..2047.
					var cnt = inc.ReadInt32();
					for (int i = 0; i < cnt; i++)
				{
					addItemBuffer.Add(new AddItemData
					{
						uid = inc.ReadUInt32(),
						gridid = inc.ReadUInt32(),
						itemType = (ItemType)inc.ReadByte(),
						x = inc.ReadFloat(),
						y = inc.ReadFloat(),
						value = inc.ReadUInt32(11)
					});
				}

				cnt = inc.ReadInt32();
				for (int i = 0; i < cnt; i++)
				{
					uint uid = inc.ReadUInt32();
					if (ItemArray.ContainsKey(uid))
					{
						PrefabPreloader.preload_pooler["item"].FastDespawn(ItemArray[uid].gameObject);
						ItemArray.Remove(uid);
					}
					else
					{
						addItemBuffer.RemoveAll(ritem =>
							ritem.uid == uid
						);
					}
				}
			}
			else if (msgtype == (byte)PacketType.D_ITEM_INFO)
				{
					var cnt = inc.ReadInt32();
					for (int i = 0; i < cnt; i++)
					{
						addItemBuffer.Add(new AddItemData
					{
						uid = inc.ReadUInt32(),
						gridid = inc.ReadUInt32(),
						itemType = (ItemType)inc.ReadByte(),
						x = inc.ReadFloat(),
						y = inc.ReadFloat(),
						value = inc.ReadUInt32(11)
					});
				}
			}
			else if (msgtype == 14)
				{
					// Message type 14 carries only removals, handled the same way as the removal
					// half of D_ITEM_ADD_REMOVE.
					var cnt = inc.ReadInt32();
					for (int i = 0; i < cnt; i++)
				{
					uint uid = inc.ReadUInt32();
					if (ItemArray.ContainsKey(uid))
					{
						PrefabPreloader.preload_pooler["item"].FastDespawn(ItemArray[uid].gameObject);
						ItemArray.Remove(uid);
					}
					else
					{
						addItemBuffer.RemoveAll(ritem => ritem.uid == uid);
					}
				}
			}
			else if (msgtype == 5)
				{
					// Message type 5 moves the debug cube to the received coordinates.
					float midX = inc.ReadFloat();
					float midY = inc.ReadFloat();
					debugCube.position = new Vector3(midX, midY, 0);
				}
			else if (msgtype == (byte)PacketType.PLAYERNAME)
			{
				// Fills in the nicknames requested by Update. The next AllPlayers snapshot copies
				// them onto the tanks.
				var len = inc.ReadUInt32();
				for (var i = 0u; i < len; i++)
				{
					var uid = inc.ReadUInt32(9);
					PlayerNickName[uid] = inc.ReadString();
				}
			}
			else if (msgtype == (byte)PacketType.TOPRANK)
			{
				// Each ranker is written as a 9-bit uid, a nickname, a kill count, an 8-bit flag
				// index and two 8-bit signed coordinates. Any kill count above today's best
				// updates the banner on the way.
				List<PlayerScoreData> currentRankers = new List<PlayerScoreData>();
				int total = inc.ReadInt32();
				int playerCount = 0;
				for (int i = 0; i < total; i++)
				{
					var uid = inc.ReadUInt32(9);
					var nickName = inc.ReadString();
					var killCount = inc.ReadUInt32();
					if(lastTodayBestScore < killCount)
					{
						SetBestPlayer((int)killCount, nickName);
					}

					var flagIdx = (int)inc.ReadUInt32(8);
                    var level = 0;
					float x = inc.ReadSignedSingle(8);
					float y = inc.ReadSignedSingle(8);
					playerCount++;

					currentRankers.Add(new PlayerScoreData()
					{
						uid = uid
						,
						nickName = nickName
						,
						killCount = killCount
						,
						flag_idx = flagIdx
						,
						level = level
						,
						position = new Vector2(x, y)
						});
				}
				int myRankIndex = -1;
				// The trailing rank index is optional. When it is absent, ReadInt32 returns false
				// and the rank becomes -1.
				if (!inc.ReadInt32(out myRankIndex))
				{
					myRankIndex = -1;
				}
				MyLastRank = myRankIndex;
				bool isMe = false;
				// Fills ten rank rows and hides those beyond the number of rankers. The top three
				// also get tank rank icons and minimap dots, whose anchors are the received
				// coordinates shifted by 0.5.
				for (int idx = 0; idx < 10; idx++)
				{
					var data = TotalPlayerRankList[idx];

					if(playerCount <= idx)
					{
						data.Hide();
					}
					else
					{
						bool isMyDisplay = false;
						if(myTank && currentRankers[idx].uid == myTank.uid)
						{
							isMe = true;
							isMyDisplay = true;
						}

						// Flag index 0 means no flag, so no sprite is shown.
						Sprite imgSprite = currentRankers[idx].flag_idx == 0 ? null : flagIcons[currentRankers[idx].flag_idx];
						data.SetRank(idx, (int)currentRankers[idx].killCount, imgSprite, currentRankers[idx].nickName, isMyDisplay);
						if (idx < 3)
						{
							if (GameStatePlayer.ContainsKey(currentRankers[idx].uid))
							{
								GameStatePlayer[currentRankers[idx].uid].SetRankIcon(idx);
							}
							MiniMapTopPlayerDot[idx].gameObject.SetActive(true);
							currentRankers[idx].position.x += 0.5f;
							currentRankers[idx].position.y += 0.5f;
							MiniMapTopPlayerDot[idx].anchorMin = currentRankers[idx].position;
							MiniMapTopPlayerDot[idx].anchorMax = currentRankers[idx].position;
						}
						else
						{
							if (GameStatePlayer.ContainsKey(currentRankers[idx].uid))
							{
								GameStatePlayer[currentRankers[idx].uid].ResetRankIcon();
							}
						}
					}
				}

				// The separate rank row is shown only when the player has a tank and is not
				// already in the visible list.
				if (!isMe)
				{
					if (myTank)
					{
						Sprite imgSprite = myTank.curFlag == 0 ? null : flagIcons[myTank.curFlag];
						myRank.SetRank(myRankIndex, (int)myTank.killcount, imgSprite, myTank.nickname, true, true);
						this.myRankBG.enabled = true;
					}
					else
					{
						this.myRank.Hide();
						this.myRankBG.enabled = false;
					}
				}
				else
				{
					this.myRank.Hide();
					this.myRankBG.enabled = false;
				}
			}
		else
			if (msgtype == (byte)PacketType.SC_UPGRADE_UPDATE)
				{
					// Values arrive as a 9-bit uid and four 8-bit numbers, so each level is in the
					// range 0..255. They are applied with isForce so that they override the local
					// optimistic upgrade.
					uint targetUId = inc.ReadUInt32(9);
					uint level = inc.ReadUInt32(8);
					uint upg_dmg = inc.ReadUInt32(8);
					uint upg_reload = inc.ReadUInt32(8);
					uint upg_hp = inc.ReadUInt32(8);
					OnUpgradeInfo(targetUId, level, upg_dmg, upg_reload, upg_hp, true);
				}
			else if (msgtype == (byte)PacketType.SC_UPGRADE_LIST)
			{
				// Bulk form of SC_UPGRADE_UPDATE for every listed tank, applied without isForce.
				int len = inc.ReadInt32();

				for (int i = 0; i < len; ++i)
				{
					uint uid = inc.ReadUInt32(9);

					uint level 		= inc.ReadUInt32(8);
					uint upg_dmg 	= inc.ReadUInt32(8);
					uint upg_reload = inc.ReadUInt32(8);
					uint upg_hp 	= inc.ReadUInt32(8);

					OnUpgradeInfo(uid, level, upg_dmg, upg_reload, upg_hp);
				}
		}
			else if (msgtype == (byte)GameProtocol.AddKill)
			{
				uint killcount = inc.ReadUInt32();
				uint killedTotal = inc.ReadUInt32();
				bool isHead = inc.ReadBoolean();

				// More than one kill at once, or a head kill, plays the multikill animation.
				if (killedTotal > 1 || isHead)
				{
					multikillAnim.SetTrigger("action");
				}

				MonoSingletonBase<GameData>.instance.AchievementUpdate("destroy_run", (short)killcount);
				KillCountText.text = killcount.ToString();
				if (myTank != null)
				{
					myTank.killcount = killcount;
				}
			}
			else if (msgtype == (byte)GameProtocol.YouAreDead)
			{
				// Records the final score and moves to DISCONNECT_READY. The world keeps animating
				// for 5 seconds before the disconnect, or disconnects at once when paused. That
				// disconnect then reaches DeadProcess through GotMessage.
				var finalscore = inc.ReadUInt32();
				var killCount = inc.ReadInt32();
				var grade = inc.ReadString();

				bestScoreUpdated = MonoSingletonBase<GameData>.instance.userData.SetLastScore(killCount, (int)finalscore, grade, myTank.curFlag);

				clientStat = ClientStat.DISCONNECT_READY;

				if (0 < lastPopup.Count)
				{
					var prePopup = lastPopup.Pop();
					if (prePopup != null)
					{
						prePopup.Close();
					}
				}

				if (appIsPause == true)
				{
					Client.Disconnect("DEAD");
				}
				else
				{
					LeanTween.delayedCall(5f, () =>
					{
						if (Client != null) Client.Disconnect("DEAD");
					});
				}
			}
			else if (msgtype == (byte)PacketType.BOSS_WARNING)
			{
				NoticeAnim.SetTrigger("action");
				isBossTime = true;
			}
			else if (msgtype == (byte)PacketType.BOSS_END)
			{
				isBossTime = false;
				MiniMapBossDot.gameObject.SetActive(false);
			}
			else if (msgtype == (byte)PacketType.BOSS_POSITION)
			{
				isBossTime = true;
				MiniMapBossDot.gameObject.SetActive(true);
				Vector2 BossPos = Vector2.one;
				BossPos.x = inc.ReadFloat();
				BossPos.y = inc.ReadFloat();

				// Places the boss dot with the same radius-based mapping used for the player dot.
				var MRpos = BossPos / shapeRadius * 0.5f;
				MRpos.x += 0.5f;
				MRpos.y += 0.5f;

				MiniMapBossDot.anchorMin =MRpos;
				MiniMapBossDot.anchorMax = MRpos;
			}
			else if(msgtype == (byte)PacketType.BEST_PLAYER)
			{
				var nickname = inc.ReadString();
				var killCount = inc.ReadInt32();
				var uid = inc.ReadUInt32();

				// In multiplayer the server's best player replaces the stored record outright. In
				// single-player it goes through the normal same-day comparison.
				SetBestPlayer(killCount, nickname, !isSingleGame);
			}
		else if(msgtype == (byte)PacketType.SC_GAMEWORLD_PLAYERS_DEAD)
		{
			// Forgets the nicknames of dead players, so a returning uid gets its name requested
			// again.
			var len = inc.ReadInt32();
			for (var i = 0; i < len; i++)
			{
				var uid = inc.ReadUInt32(9);
				PlayerNickName.Remove(uid);
			}
		}
	}

	/// <summary>
	/// Stores a snapshot of another player keyed by nickname, in multiplayer only. At most every 3
	/// seconds it writes the whole set to the "ld" file in the background. Above 300 entries, only
	/// the 300 most recently updated are kept. Write failures are ignored.
	/// </summary>
	private void AddSnapData(TankPlayer2 tankPlayer2)
	{
		if (isSingleGame)
		{
			return;
		}

		SaveDataBotPlayer snap = new SaveDataBotPlayer();
		snap.nickname = tankPlayer2.nickname;
		snap.flagidx = tankPlayer2.curFlag;
		snap.skinid = tankPlayer2.curSkin;
		snap.startHP = tankPlayer2.hp;
		snap.startKillCount = (int)tankPlayer2.killcount;
		snap.startLevel = tankPlayer2.curLEVEL;
		snap.tankid = 0;
		snap.updatetime = DateTime.Now;
		latestPlayerData[tankPlayer2.NickName] = snap;

		if (latestPlayerDataSaveTime + 3f < Time.time)
		{
			// The values are copied into a list here, so the background thread works on its own
			// list rather than the live dictionary.
			List<SaveDataBotPlayer> players = latestPlayerData.Values.ToList();
			Loom.RunAsync(() =>
			{
				try
				{
					SaveDataBotPlayerList saveList = new SaveDataBotPlayerList();
					if (players.Count > 300)
					{
						players.Sort((p1, p2) => p2.updatetime.CompareTo(p1.updatetime));
						players.RemoveRange(300, players.Count - 300);
					}
					saveList.total = players.Count;
					saveList.botPlayerList = players;

					BinaryFormatter formatter = new BinaryFormatter();
					using (FileStream stream = new FileStream(DATAPATH + "/ld", FileMode.Create))
					{
						formatter.Serialize(stream, saveList);
					}
				}
				catch
				{
				}
			});
			latestPlayerDataSaveTime = Time.time;
		}
	}

	/// <summary>
	/// Reads the snapshot file written by AddSnapData into a map keyed by nickname, so later
	/// duplicates replace earlier ones. A missing or unreadable file yields an empty map.
	/// </summary>
	public static Dictionary<string, SaveDataBotPlayer> LoadSnapData()
	{
		Dictionary<string, SaveDataBotPlayer> snapData = new Dictionary<string, SaveDataBotPlayer>();
		try
		{
			SaveDataBotPlayerList saveList;
			BinaryFormatter formatter = new BinaryFormatter();
			using (FileStream stream = new FileStream(DATAPATH + "/ld", FileMode.Open))
			{
				saveList = (SaveDataBotPlayerList)formatter.Deserialize(stream);
			}
			for (int i = 0; i < saveList.total; i++)
			{
				SaveDataBotPlayer player = saveList.botPlayerList[i];
				snapData[player.nickname] = player;
			}
		}
		catch
		{
			snapData = new Dictionary<string, SaveDataBotPlayer>();
		}
		return snapData;
	}

	/// <summary>
	/// Writes the received game tables to the "lgd" file. Any failure is ignored, so the session
	/// goes on without the saved copy.
	/// </summary>
	private void SaveGameDataC(TGDatacontainer gd)
	{
		try
		{
			BinaryFormatter formatter = new BinaryFormatter();
			using (FileStream stream = new FileStream(DATAPATH + "/lgd", FileMode.Create))
			{
				formatter.Serialize(stream, gd);
			}
		}
		catch
		{
		}
	}
}
