/*
 * Client view of one tank on the pooled "player" prefab. NetRead takes one record of Tank.NetWrite,
 * MoveUpdate eases the model toward it, MoveLateUpdate keeps the gauge over it, and InputProc reads
 * the own tank's stick and buttons. Angles are held as TankClient3 sends and reads them: the wire's
 * degrees plus 180, so 0..360; the model is turned by that angle plus 180.
 */
using Lean;
using Lidgren.Network;
using TGDataCommon;
using UnityEngine;
using UnityEngine.UI;

public class TankPlayer2 : MonoBehaviour
{
	public Transform thisTransform;
	public Transform body;
	public Transform turret;
	public TargetController targetController;
	public RectTransform gauge;
	public Image hpGauge;
	public Image boosterGauge;
	public Image levelIcon;
	public Image flagIcon;
	public Image rankIcon;
	public Sprite[] rankSprites;
	public Text nameText;
	public GameObject bulletTailPrefab;
	public GameObject explosionPrefab;
	public string destroyPoolerId = "destroy";
	public Vector3 gaugeOffset = new Vector3(0f, 4f, 0f);
	public float moveSpeed = 10f;

	[HideInInspector]
	public uint uid;
	[HideInInspector]
	public int tankDataIdx = -1;
	[HideInInspector]
	public int curSkin = -1;
	[HideInInspector]
	public int curFlag;
	[HideInInspector]
	public int curLEVEL;
	[HideInInspector]
	public int curUpgradLevel_DMG;
	[HideInInspector]
	public int curUpgradLevel_HP;
	[HideInInspector]
	public int curUpgradLevel_RELOAD;
	[HideInInspector]
	public uint killcount;
	[HideInInspector]
	public float hp;
	[HideInInspector]
	public bool isBoss;
	[HideInInspector]
	public bool isDead;
	[HideInInspector]
	public bool isDash;
	[HideInInspector]
	public bool isInvincible;
	[HideInInspector]
	public string nickname;
	[HideInInspector]
	public float curAngle;
	[HideInInspector]
	public float curTurretAngle;
	[HideInInspector]
	public float curTargetAngle;
	/// <summary>
	/// Local aim of the own tank. The first record seeds it from the server, and it then drives the
	/// own turret in MoveUpdate. InputProc returns it while the stick is idle.
	/// </summary>
	[HideInInspector]
	public float clientTargetAngle;
	[HideInInspector]
	public Vector2 targetPosition;

	private bool isMyTank;
	/// <summary>
	/// Displayed angles that MoveUpdate eases toward curAngle and the turret target.
	/// </summary>
	private float viewAngle;
	private float viewTurretAngle;
	/// <summary>
	/// initViewUI sets -100, so GetReloadLeftTime starts at zero.
	/// </summary>
	private float lastFireTime;
	private bool fireRequested;
	private bool dashRequested;
	private bool isStickHeld;
	private Vector3 stickOrigin;
	private GameObject model;
	private LeanPool modelPool;
	private RectTransform gaugeRoot;
	private Camera gameCamera;

	public string NickName
	{
		get
		{
			return nickname;
		}
		set
		{
			nickname = value;
			nameText.text = value;
		}
	}

	/// <summary>
	/// The tank row's reloadSpeed, cut by the percentage upgrade_reload of level row curLEVEL-1
	/// once any reload upgrade is taken. For example, 2 s with 20 gives 2 × 80/100 = 1.6 s. This
	/// needs tankDataIdx ≥ 0 and curLEVEL ≥ 1.
	/// </summary>
	public float reloadTime
	{
		get
		{
			TGDatacontainer gd = TankClient3.instance.GameDataContainer;
			float reload = gd.tankData[tankDataIdx].reloadSpeed;
			if (curUpgradLevel_RELOAD > 0)
			{
				reload *= (100f - gd.levelNewData[curLEVEL - 1].upgrade_reload) / 100f;
			}
			return reload;
		}
	}

	void Awake()
	{
		thisTransform = transform;
	}

	/// <summary>
	/// Resets the state a pooled tank keeps from its last use. tankDataIdx and curSkin at -1 force
	/// SetModel on the first NetRead. curLEVEL 0 keeps the first level from showing the LEVELUP
	/// effect.
	/// </summary>
	public void initViewUI(RectTransform gaugeRoot)
	{
		this.gaugeRoot = gaugeRoot;
		gameCamera = TankClient3.instance.gameCam.GetComponentInChildren<Camera>(true);
		gauge.SetParent(gaugeRoot, false);
		gauge.gameObject.SetActive(true);

		tankDataIdx = -1;
		curSkin = -1;
		curLEVEL = 0;
		killcount = 0;
		isDead = false;
		lastFireTime = -100f;
		ResetRankIcon();
	}

	void OnDespawn()
	{
		gauge.gameObject.SetActive(false);
	}

	public void SetMyTank(bool isMine)
	{
		isMyTank = isMine;
		targetController.gameObject.SetActive(isMine);
		Button dashBtn = TankClient3.instance.Ingame.transform.Find("DashBtn").GetComponent<Button>();
		// Listeners are removed before adding, so repeated calls or pool reuse never stack
		// handlers.
		TankClient3.instance.reloadBtn.onClick.RemoveListener(OnClickFire);
		dashBtn.onClick.RemoveListener(OnClickDash);
		if (isMine)
		{
			TankClient3.instance.reloadBtn.onClick.AddListener(OnClickFire);
			dashBtn.onClick.AddListener(OnClickDash);
		}
	}

	void OnClickFire()
	{
		fireRequested = true;
	}

	void OnClickDash()
	{
		dashRequested = true;
	}

	// Reads exactly the record Tank.NetWrite writes, 160 bits.
	public void NetRead(ref NetBuffer inc, bool isMyTank)
	{
		uid = inc.ReadUInt32(9);
		int tankIdx = inc.ReadInt32(8);
		int skinIdx = inc.ReadInt32(8);
		// A signed 8-bit value in -1..1 scaled to 0..360. For example, -0.5 gives -90 + 180 = 90.
		curAngle = inc.ReadSignedSingle(8) * 180f + 180f;
		curTurretAngle = inc.ReadSignedSingle(8) * 180f + 180f;
		curTargetAngle = inc.ReadSignedSingle(8) * 180f + 180f;
		targetPosition.x = inc.ReadFloat();
		targetPosition.y = inc.ReadFloat();
		float hpRatio = inc.ReadUnitSingle(8);
		inc.ReadUnitSingle(8); // EXP ratio: no gauge shows it
		bool dead = inc.ReadBoolean();
		bool expPickup = inc.ReadBoolean();
		bool repair = inc.ReadBoolean();
		bool tankChange = inc.ReadBoolean();
		inc.ReadBoolean(); // mine dropped: the mine arrives as an item
		isInvincible = inc.ReadBoolean();
		isDash = inc.ReadBoolean();
		float boosterRatio = inc.ReadUnitSingle(8);
		int level = inc.ReadInt32(8);
		curFlag = (int)inc.ReadUInt32(8);

		if (tankIdx != tankDataIdx || skinIdx != curSkin)
		{
			if (isMyTank && tankDataIdx < 0)
			{
				clientTargetAngle = curTargetAngle;
			}
			// On a first record the view angles snap to the server's, so the model does not swing
			// in from 0.
			if (tankDataIdx < 0)
			{
				viewAngle = curAngle;
				viewTurretAngle = curTurretAngle;
			}
			SetModel(tankIdx, skinIdx);
		}
		if (level != curLEVEL)
		{
			SetLevel(level, false, curLEVEL > 0);
		}

		TGDatacontainer gd = TankClient3.instance.GameDataContainer;
		// The ratio times the tank row's hp plus the level's upgrade_hp. For example, 0.5 × (100 +
		// 20) = 60. SetLevel has already set curLEVEL above 0 by here.
		hp = hpRatio * (gd.tankData[tankDataIdx].hp + gd.levelNewData[curLEVEL - 1].upgrade_hp);
		hpGauge.fillAmount = hpRatio;
		boosterGauge.fillAmount = boosterRatio;
		Sprite[] flags = TankClient3.instance.flagIcons;
		// Flag 0 and indices outside flagIcons show no icon.
		flagIcon.enabled = curFlag > 0 && curFlag < flags.Length;
		if (flagIcon.enabled)
		{
			flagIcon.sprite = flags[curFlag];
		}

		if (expPickup)
			ShowEffect(ItemType.EXP);
		if (repair)
			ShowEffect(ItemType.REPAIR);
		if (tankChange)
			ShowEffect(ItemType.TANK_CHANGE);

		// The wreck spawns only when the tank goes from alive to dead, so repeated dead records do
		// not spawn more wrecks.
		if (dead && !isDead)
		{
			GameObject wreck = PrefabPreloader.preload_pooler[destroyPoolerId].FastSpawn(thisTransform.position, body.rotation);
			wreck.GetComponent<SpawnDestroyTank>().Action();
		}
		isDead = dead;
		body.gameObject.SetActive(!dead);
		gauge.gameObject.SetActive(!dead);
	}

	void SetModel(int tankIdx, int skinIdx)
	{
		tankDataIdx = tankIdx;
		curSkin = skinIdx;
		if (model != null)
		{
			modelPool.FastDespawn(model);
			model = null;
		}

		var skins = MonoSingletonBase<GameData>.instance.tankSkinData.dataArray;
		// The pool key is the tank row's id, "_", and the skin's texturePath, with skin 0 used for
		// an out-of-range index. Without a matching pool, model stays null.
		string key = TankClient3.instance.GameDataContainer.tankData[tankIdx].id + "_" + skins[skinIdx >= 0 && skinIdx < skins.Length ? skinIdx : 0].texturePath;
		if (PrefabPreloader.preload_pooler.TryGetValue(key, out modelPool))
		{
			model = modelPool.FastSpawn(body.position, body.rotation, body);
		}
		UpdateTankData();
	}

	// The boss fires its tank's projectile; others the projectile of their level or the nearest lower level naming one.
	void UpdateTankData()
	{
		TGDatacontainer gd = TankClient3.instance.GameDataContainer;
		isBoss = gd.tankData[tankDataIdx].t_type == "boss";
		ProjectileData projectile = isBoss ? gd.GetProjectileByTank(tankDataIdx) : null;
		// Walks down from curLEVEL to 1 until a level names a projectile. At level 0 a non-boss
		// gets none.
		for (int level = curLEVEL; projectile == null && level > 0; level--)
		{
			projectile = gd.GetProjectileByLevel(level);
		}
		// The target controller is reset only when the projectile changes.
		if (projectile != null && projectile != targetController.projectile)
		{
			targetController.SetTargetControl(projectile);
		}
	}

	public void SetLevel(int level, bool isForce, bool showEffect = false)
	{
		if (level == curLEVEL && !isForce)
			return;

		// The effect shows only on a level increase.
		if (showEffect && level > curLEVEL)
		{
			ShowEffect(ItemType.LEVELUP);
		}
		curLEVEL = level;
		levelIcon.sprite = TankClient3.instance.GetLevelIcon(level);
		UpdateTankData();
	}

	void ShowEffect(ItemType type)
	{
		GameObject prefab = TankClient3.instance.GetItemEffectPrefab(type);
		if (prefab != null)
		{
			LeanPool.Despawn(LeanPool.Spawn(prefab, thisTransform.position, Quaternion.identity, thisTransform), 2f);
		}
	}

	public int GetUpgradePoint()
	{
		// Levels above 1 minus upgrades spent. For example, level 5 with 1 + 1 + 0 spent leaves 2.
		return curLEVEL - (curUpgradLevel_DMG + curUpgradLevel_HP + curUpgradLevel_RELOAD) - 1;
	}

	public void SetRankIcon(int rank)
	{
		rankIcon.enabled = true;
		rankIcon.sprite = rankSprites[rank];
	}

	public void ResetRankIcon()
	{
		rankIcon.enabled = false;
	}

	public void MoveUpdate()
	{
		// Clamped so a long frame snaps to the target rather than overshooting. For example, 10 ×
		// 0.016 s gives 0.16 per frame.
		float t = Mathf.Clamp01(moveSpeed * Time.deltaTime);
		thisTransform.position = Vector3.Lerp(thisTransform.position, targetPosition, t);

		// Repeat(diff + 180, 360) - 180 gives the shortest signed turn in -180..180. For example,
		// a target of 10 against a view of 350 gives Repeat(200, 360) - 180 = +20, not -340.
		viewAngle += (Mathf.Repeat(curAngle - viewAngle + 180f, 360f) - 180f) * t;
		// The own turret follows the local aim at once rather than the server's echo.
		float turretTarget = isMyTank ? clientTargetAngle : curTurretAngle;
		viewTurretAngle += (Mathf.Repeat(turretTarget - viewTurretAngle + 180f, 360f) - 180f) * t;
		body.rotation = Quaternion.Euler(0f, 0f, viewAngle + 180f);
		turret.rotation = Quaternion.Euler(0f, 0f, viewTurretAngle + 180f);
	}

	public void MoveLateUpdate()
	{
		Vector2 view = gameCamera.WorldToViewportPoint(thisTransform.position + gaugeOffset);
		// Viewport 0..1 is turned into an offset from gaugeRoot's pivot scaled by its size. For
		// example, a viewport of (0.5, 0.5) with a pivot of (0.5, 0.5) gives (0, 0).
		gauge.anchoredPosition = new Vector2((view.x - gaugeRoot.pivot.x) * gaugeRoot.sizeDelta.x, (view.y - gaugeRoot.pivot.y) * gaugeRoot.sizeDelta.y);
	}

	// Shells fly from the turret to each aim marker and burst there after the projectile's delay.
	public void Fire()
	{
		// Set before the projectile check, so the reload runs even when no shell is drawn.
		lastFireTime = Time.time;
		if (targetController.projectile == null)
			return;

		float delay = targetController.GetDelay();
		foreach (Vector2 target in targetController.GetCurrentTarget())
		{
			LeanPool.Spawn(bulletTailPrefab, turret.position, Quaternion.identity).GetComponent<TankBulletTail>().StartAction(target, delay);
			LeanTween.delayedCall(delay, () => LeanPool.Spawn(explosionPrefab, target, Quaternion.identity));
		}
	}

	public float GetReloadLeftTime()
	{
		return Mathf.Max(0f, lastFireTime + reloadTime - Time.time);
	}

	// The stick is a press on the stick's half of the screen (left when controllerSetting is set),
	// steered by the pointer's offset from the press; fire is the reload button or Space, dash the in-game view's DashBtn or Left Shift.
	// Fire counts only once reloaded and out of spawn protection: the server refuses other shots, and the
	// button TankClient3 disables on fire comes back only with the shot's echo.
	public bool InputProc(out float targetAngle, out bool fire, out bool dash, bool controllerSetting)
	{
		// Button and dash requests are cleared on every call, so a refused press is dropped rather
		// than held until reload.
		fire = (fireRequested || Input.GetKeyDown(KeyCode.Space)) && !isInvincible && GetReloadLeftTime() <= 0f;
		fireRequested = false;
		dash = dashRequested || Input.GetKeyDown(KeyCode.LeftShift);
		dashRequested = false;
		targetAngle = clientTargetAngle;

		Vector3 pointer = Input.mousePosition;
		// A press starts the stick only on the configured half: the left half when
		// controllerSetting is true, otherwise the right.
		if (Input.GetMouseButtonDown(0) && (pointer.x < Screen.width * 0.5f) == controllerSetting)
		{
			isStickHeld = true;
			stickOrigin = pointer;
		}
		if (Input.GetMouseButtonUp(0))
		{
			isStickHeld = false;
		}

		Vector2 stick = pointer - stickOrigin;
		// A 10-pixel dead zone. Returning false leaves targetAngle at the previous aim.
		if (!isStickHeld || stick.magnitude < 10f)
			return false;

		// Atan2 in -180..180 degrees plus 180 matches the held 0..360 form. For example, a stick
		// pointing right, (1, 0), gives 180.
		targetAngle = Mathf.Atan2(stick.y, stick.x) * Mathf.Rad2Deg + 180f;
		return true;
	}
}
