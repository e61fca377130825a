/*
 * The status bar of the home screens: the player's coins and gems, kept up to date while shown,
 * with a buy button beside each that opens the store on the coin or gem packs. Screens show or
 * hide the bar, and the tutorials turn its buy buttons off and on.
 */
using UnityEngine;

public class HomeStatesBarController : MonoBehaviour
{
	public GameObject _bar;
	public SpriteText _scText;
	public SpriteText _hcText;
	public UIButton _buyScButton;
	public UIButton _buyHcButton;

	private static HomeStatesBarController _instance = null;
	private bool _isShowing = true;

	public static HomeStatesBarController Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(HomeStatesBarController)) as HomeStatesBarController;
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
		if (_buyScButton != null)
		{
			_buyScButton.scriptWithMethodToInvoke = this;
			_buyScButton.methodToInvoke = "BuySc";
		}
		if (_buyHcButton != null)
		{
			_buyHcButton.scriptWithMethodToInvoke = this;
			_buyHcButton.methodToInvoke = "BuyHc";
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	void Update()
	{
		if (_isShowing)
		{
			RefreshCurrency();
		}
	}

	public void Show(bool show)
	{
		_isShowing = show;
		if (_bar != null)
		{
			_bar.SetActiveRecursively(show);
		}
		if (show)
		{
			RefreshCurrency();
		}
	}

	public void RefreshCurrency()
	{
		if (GameManager.Instance == null || GameManager.Instance.PlayerProfile == null)
		{
			return;
		}
		if (_scText != null)
		{
			_scText.Text = StringUtils.GetSplitNumberString(GameManager.Instance.PlayerProfile.CurrentSoftCurrency);
		}
		if (_hcText != null)
		{
			_hcText.Text = StringUtils.GetSplitNumberString(GameManager.Instance.PlayerProfile.CurrentHardCurrency);
		}
	}

	public void EnableBuyButton()
	{
		SetBuyButtons(true);
	}

	public void DisableBuyButton()
	{
		SetBuyButtons(false);
	}

	private void SetBuyButtons(bool enabled)
	{
		if (_buyScButton != null)
		{
			_buyScButton.controlIsEnabled = enabled;
		}
		if (_buyHcButton != null)
		{
			_buyHcButton.controlIsEnabled = enabled;
		}
	}

	public void BuySc()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		HomeUIController.Instance.GoToStore();
		StoreUIController.Instance.GoToSc();
	}

	public void BuyHc()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		HomeUIController.Instance.GoToStore();
		StoreUIController.Instance.GoToHc();
	}
}
