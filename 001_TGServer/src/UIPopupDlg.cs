/*
 * Base for popup dialogs. Awake, Start and Update forward to the virtual AwakeLogic, StartLogic
 * and UpdateLogic, so subclasses override those and call base. Open activates the object, fires
 * the animator's open trigger and raises OnPopupOpened. UpdateLogic polls the animator until the
 * open end state and then calls Open_End once. Close destroys the object at once and raises
 * OnPopupClosed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupDlg : MonoBehaviour
{
	public Animator m_animator = null;

	public enum eSTATE
	{
		none,
		open,
		close,
	}

	public eSTATE m_state = eSTATE.none;

	public static event System.Action<UIPopupDlg>	OnPopupClosed;
	public static event System.Action<UIPopupDlg>	OnPopupOpened;


	/// <summary>
	/// Creates the prefab at _path under the object tagged AttachUI and returns the given component
	/// from it. A scene without that tag makes attachUI null.
	/// </summary>
	public static type OpenDlg<type>( string _path, float _z = -500f )
	{
		var attachUI = GameObject.FindWithTag("AttachUI");
		
		GameObject go = ResUtil.CreateGameObject(_path, attachUI.transform);

		return go.GetComponent<type>();
	}

	public static type OpenDlg_no_attach<type>( string _path, float _z = -500f )
	{
		GameObject go = ResUtil.CreateGameObject(_path);
		// With no parent, the dialog sits at the origin with its z set to _z.
		go.transform.localPosition = new Vector3(0, 0, _z);

		return go.GetComponent<type>();
	}

	public virtual void Open()
	{
		gameObject.SetActive( true );

		m_state = eSTATE.open;

		// m_animator must come from the inspector or be found in AwakeLogic; otherwise this line
		// throws.
		m_animator.SetTrigger("OpenPopup");

		if(OnPopupOpened != null) OnPopupOpened(this);
	}

	public virtual void Open_End()
	{
	}

	public virtual bool Close()
	{
		m_state = eSTATE.close;

		// Destroy takes effect at frame end, so OnPopupClosed handlers below still see the object.
		// The delayed call unloads unused assets and collects garbage after it is gone.
		Destroy( gameObject );
		LeanTween.delayedCall (0.0f, () => { 
			Resources.UnloadUnusedAssets (); 
			System.GC.Collect (); 
		});

		if(OnPopupClosed != null) OnPopupClosed(this);

		return true;
	}

	private void CloseHandler() {
		Close();
	}

	public virtual void AwakeLogic()
	{
		if ( null == m_animator )
		{
			m_animator = gameObject.GetComponentInChildren<Animator>();
		}

        if(null != btnClose) {
            btnClose.onClick.AddListener(CloseHandler);
        }
	}

	public virtual void StartLogic()
	{
	}

	public virtual void UpdateLogic()
	{
		switch (m_state)
		{
			case eSTATE.open:
				// Setting the state back to none makes Open_End run only once per Open.
				if (m_animator.GetCurrentAnimatorStateInfo (0).IsName ("OpenEndState")) {
					m_state = eSTATE.none;
					Open_End ();
				}
				break;
			case eSTATE.close:
				if (m_animator.GetCurrentAnimatorStateInfo (0).IsName ("CloseEndState")) {
					Destroy (gameObject);
				}
				break;
			default:
				break;
		}
	}

	private void Awake()
	{
		AwakeLogic();
	}

	// Use this for initialization
	void Start () {
		StartLogic();
	}
	
	// Update is called once per frame
	void Update () {

		UpdateLogic();
	}

    public Button btnClose;
}
