/*
 * Shows the game's popups, one at a time: the general dialog (GeneralPopupControl: texts, an
 * icon and up to four buttons that call back by method name), the level recommendation popup,
 * and the not-enough-currency prompts, whose shop button leads to the gem or coin offers. A new
 * popup replaces the open one; Close removes it. The small rising currency texts (HcScPopup)
 * are independent of that and remove themselves. Without a dialog prefab, a dialog is built from
 * plain EZ GUI parts.
 */
using UnityEngine;

public class PopupManager : MonoBehaviour
{
	public GameObject _generalPopupPrefab;
	public GameObject _levelRecommendPopupPrefab;
	public GameObject _hcScPopupPrefab;
	public Transform _popupAnchor;

	private static PopupManager _instance = null;

	private GameObject _currentPopup = null;
	private GeneralPopupControl _generalPopup = null;
	private LevelRecommendPopupController _levelRecommendPopup = null;

	public static PopupManager Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
			}
			return _instance;
		}
	}

	/// <summary>
	/// The general dialog now open, or null.
	/// </summary>
	public GeneralPopupControl GeneralPopup
	{
		get { return (_currentPopup != null) ? _generalPopup : null; }
	}

	public bool IsShowing
	{
		get { return _currentPopup != null; }
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	//=====GENERAL POPUPS=========================================================================

	public void ShowGeneralPopup(string message, string buttonText, MonoBehaviour script, string method)
	{
		OpenGeneralPopup().ConfigPopUp(message, buttonText, script, method);
	}

	public void ShowPopup(string upperMessage, string message, string lowerMessage, string itemCount, GameObject itemIcon,
						  ButtonConfig leftButton, ButtonConfig midButton)
	{
		ShowPopup(upperMessage, message, lowerMessage, itemCount, itemIcon, leftButton, midButton, null, null);
	}

	public void ShowPopup(string upperMessage, string message, string lowerMessage, string itemCount, GameObject itemIcon,
						  ButtonConfig leftButton, ButtonConfig midButton, ButtonConfig rightButton)
	{
		ShowPopup(upperMessage, message, lowerMessage, itemCount, itemIcon, leftButton, midButton, rightButton, null);
	}

	public void ShowPopup(string upperMessage, string message, string lowerMessage, string itemCount, GameObject itemIcon,
						  ButtonConfig leftButton, ButtonConfig midButton, ButtonConfig rightButton, ButtonConfig closeButton)
	{
		OpenGeneralPopup().ConfigPopUp(upperMessage, message, lowerMessage, itemCount, itemIcon,
									   leftButton, midButton, rightButton, closeButton);
	}

	/// <summary>
	/// A message without buttons; the caller closes it.
	/// </summary>
	public void ShowTextPopup(string message)
	{
		OpenGeneralPopup().ConfigPopUp(message);
	}

	/// <summary>
	/// On the home screens the back key closes this prompt (HomeUIController.isShowingHcNotEnough).
	/// </summary>
	public void ShowHcNotEnough()
	{
		ShowNotEnough("IDS_NOT_ENOUGH_GEMS", "GoToBuyHc");
		if (HomeUIController.Instance != null)
		{
			HomeUIController.Instance.isShowingHcNotEnough = true;
		}
	}

	public void ShowScNotEnough()
	{
		ShowNotEnough("IDS_NOT_ENOUGH_COINS", "GoToBuySc");
	}

	private void ShowNotEnough(string messageId, string shopMethod)
	{
		ButtonConfig shop = new ButtonConfig();
		shop._text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
		shop.script = this;
		shop._method = shopMethod;

		ButtonConfig close = new ButtonConfig();
		close._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		close.script = this;
		close._method = "Close";

		ShowPopup(string.Empty, LanguageTextManager.GetString(messageId), string.Empty, string.Empty, null, shop, null, close, null);
	}

	/// <summary>
	/// In combat the gem offer pops up over the game; at home the store opens on the gem packs.
	/// </summary>
	public void GoToBuyHc()
	{
		Close();
		if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
		{
			IAPManager.Instance.ShowIapPurchaseConfirmHc();
		}
		else
		{
			HomeUIController.Instance.GoToStore();
			StoreUIController.Instance.GoToHc();
		}
	}

	public void GoToBuySc()
	{
		Close();
		if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
		{
			IAPManager.Instance.ShowIapPurchaseConfirmSc();
		}
		else
		{
			HomeUIController.Instance.GoToStore();
			StoreUIController.Instance.GoToSc();
		}
	}

	//=====LEVEL RECOMMENDATION===================================================================

	public void ShowLevelRecommendWeapon(ButtonConfig leftUp, ButtonConfig leftDown, ButtonConfig right, StoreData data)
	{
		LevelRecommendPopupController popup = OpenLevelRecommendPopup();
		if (popup != null) popup.SetupRecommendWeapon(leftUp, leftDown, right, data);
	}

	public void ShowLevelRecommendArmor(ButtonConfig leftUp, ButtonConfig leftDown, ButtonConfig right, StoreData data)
	{
		LevelRecommendPopupController popup = OpenLevelRecommendPopup();
		if (popup != null) popup.SetupRecommendArmor(leftUp, leftDown, right, data);
	}

	public void ShowLevelRecommendHpPotion(ButtonConfig leftUp, ButtonConfig leftDown, ButtonConfig right, StoreData data)
	{
		LevelRecommendPopupController popup = OpenLevelRecommendPopup();
		if (popup != null) popup.SetupRecommendHp(leftUp, leftDown, right, data);
	}

	public void ShowLevelRecommendRagePotion(ButtonConfig leftUp, ButtonConfig leftDown, ButtonConfig right, StoreData data)
	{
		LevelRecommendPopupController popup = OpenLevelRecommendPopup();
		if (popup != null) popup.SetupRecommendRage(leftUp, leftDown, right, data);
	}

	public void DisableLevelRecommendRightButton()
	{
		if (_currentPopup != null && _levelRecommendPopup != null)
		{
			_levelRecommendPopup.DisableRightButton();
		}
	}

	//=====CURRENCY TEXTS=========================================================================

	/// <summary>
	/// A rising text at position for a gem (#) and coin (@) change, e.g. "# -10" or "@ +60".
	/// </summary>
	public void ShowHcScPopup(int hc, int sc, Vector3 position)
	{
		string message = string.Empty;
		if (hc != 0)
		{
			message = "# " + SignedNumber(hc);
		}
		if (sc != 0)
		{
			message += (message.Length > 0 ? " " : string.Empty) + "@ " + SignedNumber(sc);
		}
		ShowFloatingText(message, position);
	}

	public void ShowShopBuyItemCountPopup(int count, Vector3 position)
	{
		ShowFloatingText(string.Format(LanguageTextManager.GetString("IDS_BUY_ITEM_COUNT"), count), position);
	}

	private static string SignedNumber(int value)
	{
		return (value > 0 ? "+" : "-") + StringUtils.GetSplitNumberString(Mathf.Abs(value));
	}

	/// <summary>
	/// In combat the text comes from the pool, since it is released there when it has risen.
	/// </summary>
	private void ShowFloatingText(string message, Vector3 position)
	{
		if (_hcScPopupPrefab == null)
		{
			Debug.Log("PopupManager: " + message);
			return;
		}
		GameObject obj;
		if (GameManager.Instance != null && GameManager.Instance.CurrentState == GameManager.State.COMBAT)
		{
			obj = GameObjectPool.Instance.AcquireLocal(_hcScPopupPrefab, position, Quaternion.identity);
		}
		else
		{
			obj = Instantiate(_hcScPopupPrefab, position, Quaternion.identity) as GameObject;
		}
		obj.GetComponent<HcScPopupController>().setMessage(message);
	}

	//=====OPEN AND CLOSE=========================================================================

	/// <summary>
	/// Closing any popup also ends the gem prompt's hold on the home back key.
	/// </summary>
	public void Close()
	{
		if (_currentPopup != null)
		{
			Destroy(_currentPopup);
			if (HomeUIController.Instance != null)
			{
				HomeUIController.Instance.isShowingHcNotEnough = false;
			}
		}
		_currentPopup = null;
		_generalPopup = null;
		_levelRecommendPopup = null;
	}

	public void ClosePopup()
	{
		Close();
	}

	private GeneralPopupControl OpenGeneralPopup()
	{
		if (_currentPopup != null && _generalPopup != null)
		{
			return _generalPopup;
		}
		Close();
		_generalPopup = CreateGeneralPopup(_generalPopupPrefab, PopupParent);
		_currentPopup = _generalPopup.gameObject;
		return _generalPopup;
	}

	private LevelRecommendPopupController OpenLevelRecommendPopup()
	{
		Close();
		if (_levelRecommendPopupPrefab == null)
		{
			Debug.Log("PopupManager: no level recommend popup");
			return null;
		}
		GameObject obj = Instantiate(_levelRecommendPopupPrefab) as GameObject;
		obj.transform.parent = PopupParent;
		_currentPopup = obj;
		_levelRecommendPopup = obj.GetComponent<LevelRecommendPopupController>();
		return _levelRecommendPopup;
	}

	private Transform PopupParent
	{
		get { return (_popupAnchor != null) ? _popupAnchor : transform; }
	}

	/// <summary>
	/// A general dialog from the prefab, or, with none, built from a SpriteText for each text, a
	/// UIButton for each button and an anchor for the icon.
	/// </summary>
	public static GeneralPopupControl CreateGeneralPopup(GameObject prefab, Transform parent)
	{
		GameObject obj;
		GeneralPopupControl popup;
		if (prefab != null)
		{
			obj = Instantiate(prefab) as GameObject;
			popup = obj.GetComponent<GeneralPopupControl>();
		}
		else
		{
			obj = new GameObject("GeneralPopup");
			popup = obj.AddComponent<GeneralPopupControl>();
			popup._message = AddPart<SpriteText>(obj, "message");
			popup._upperMessage = AddPart<SpriteText>(obj, "upperMessage");
			popup._lowerMessage = AddPart<SpriteText>(obj, "lowerMessage");
			popup._itemCountText = AddPart<SpriteText>(obj, "itemCount");
			popup._itemIconAnchor = new GameObject("iconAnchor").transform;
			popup._itemIconAnchor.parent = obj.transform;
			popup._actionButton = AddPart<UIButton>(obj, "actionButton");
			popup._leftButton = AddPart<UIButton>(obj, "leftButton");
			popup._rightButton = AddPart<UIButton>(obj, "rightButton");
			popup._closeButton = AddPart<UIButton>(obj, "closeButton");
		}
		obj.transform.parent = parent;
		return popup;
	}

	private static T AddPart<T>(GameObject parent, string name) where T : Component
	{
		GameObject part = new GameObject(name);
		part.transform.parent = parent.transform;
		return part.AddComponent<T>();
	}
}
