/*
 * Shows connection and state messages (lost connection, disconnected from the host ...) in a
 * general dialog of their own, apart from PopupManager's popups, so a state message is neither
 * replaced by nor replaces a screen's popup. Started turns true once the manager has started,
 * after which GameManager hands it the message it held over a scene change.
 */
using UnityEngine;

public class StateMessagePopupManager : MonoBehaviour
{
	public GameObject _generalPopupPrefab;

	private static StateMessagePopupManager _instance = null;

	private GeneralPopupControl _popup = null;
	private bool _started = false;

	public static StateMessagePopupManager Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(StateMessagePopupManager)) as StateMessagePopupManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("StateMessagePopupManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<StateMessagePopupManager>();
				}
			}
			return _instance;
		}
	}

	public bool Started
	{
		get { return _started; }
	}

	/// <summary>
	/// The dialog now open, or null.
	/// </summary>
	public GeneralPopupControl Popup
	{
		get { return _popup; }
	}

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		_started = true;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void ShowGeneralPopup(string message, ButtonConfig midButtonConfig, ButtonConfig closeButtonConfig)
	{
		if (_popup == null)
		{
			_popup = PopupManager.CreateGeneralPopup(_generalPopupPrefab, transform);
		}
		_popup.ConfigPopUp(message, midButtonConfig, closeButtonConfig);
	}

	public void Close()
	{
		if (_popup != null)
		{
			Destroy(_popup.gameObject);
		}
		_popup = null;
	}
}
