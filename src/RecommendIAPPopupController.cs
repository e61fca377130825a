/*
 * The popup that offers two in-app purchase packs side by side when the player runs short: for
 * each pack its picture, name, amount and free bonus, and a buy button that calls back as its
 * ButtonConfig says; a message line (e.g. a connection warning) and a close button. Setup fills
 * it, Show brings it in and Hide takes it away.
 */
using UnityEngine;

public class RecommendIAPPopupController : MonoBehaviour
{
	public UIPanelBase _panel;
	public SpriteText _messageText;
	public SpriteText[] _nameTexts = new SpriteText[2];
	public SpriteText[] _countTexts = new SpriteText[2];
	public SpriteText[] _freeCountTexts = new SpriteText[2];
	public UIButton[] _buyButtons = new UIButton[2];
	public Transform[] _iconAnchors = new Transform[2];
	public UIButton _closeButton;

	private static RecommendIAPPopupController _instance = null;
	private bool _isShowing = false;

	public static RecommendIAPPopupController Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(RecommendIAPPopupController)) as RecommendIAPPopupController;
			}
			return _instance;
		}
	}

	public bool IsShowing
	{
		get { return _isShowing; }
	}

	void Awake()
	{
		_instance = this;
		if (_closeButton != null)
		{
			_closeButton.scriptWithMethodToInvoke = this;
			_closeButton.methodToInvoke = "Hide";
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void Setup(RecommendIAPItem item1, RecommendIAPItem item2, string message)
	{
		if (_messageText != null)
		{
			_messageText.Text = message;
		}
		SetupItem(0, item1);
		SetupItem(1, item2);
	}

	private void SetupItem(int index, RecommendIAPItem item)
	{
		if (index < _nameTexts.Length && _nameTexts[index] != null) _nameTexts[index].Text = item._displayName;
		if (index < _countTexts.Length && _countTexts[index] != null) _countTexts[index].Text = item._itemCount;
		if (index < _freeCountTexts.Length && _freeCountTexts[index] != null) _freeCountTexts[index].Text = item._freeItemCount;
		if (index < _buyButtons.Length && _buyButtons[index] != null && item._buttonConfig != null)
		{
			_buyButtons[index].Text = item._buttonConfig._text;
			_buyButtons[index].scriptWithMethodToInvoke = item._buttonConfig.script;
			_buyButtons[index].methodToInvoke = item._buttonConfig._method;
		}
		if (item._itemIcon != null)
		{
			if (index < _iconAnchors.Length && _iconAnchors[index] != null)
			{
				Transform oldIcon = _iconAnchors[index].FindChild("icon");
				if (oldIcon != null)
				{
					oldIcon.parent = null;
					Destroy(oldIcon.gameObject);
				}
				item._itemIcon.name = "icon";
				item._itemIcon.transform.parent = _iconAnchors[index];
				item._itemIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			}
			else
			{
				Destroy(item._itemIcon);
			}
		}
	}

	public void Show()
	{
		_isShowing = true;
		if (_panel != null)
		{
			_panel.BringIn();
		}
	}

	public void Hide()
	{
		_isShowing = false;
		if (_panel != null)
		{
			_panel.Dismiss();
		}
	}
}
