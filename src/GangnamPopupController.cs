/*
 * The one-time popup that introduces the dancing weapon: shown once per profile, its go button
 * opens the store at that weapon and its close button just closes it.
 */
using UnityEngine;

public class GangnamPopupController : MonoBehaviour
{
	public UIPanelBase _panel;
	public UIButton _goButton;
	public UIButton _closeButton;

	private static GangnamPopupController _instance = null;
	private bool _isShowing = false;

	public static GangnamPopupController Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(GangnamPopupController)) as GangnamPopupController;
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
		if (_goButton != null)
		{
			_goButton.scriptWithMethodToInvoke = this;
			_goButton.methodToInvoke = "GoToItem";
		}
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

	/// <summary>
	/// Marks the profile so the popup never shows again, and saves.
	/// </summary>
	public void Show()
	{
		_isShowing = true;
		GameManager.Instance.PlayerProfile.HavePopupGuangnum = true;
		GameManager.Instance.Save();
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

	public void GoToItem()
	{
		Hide();
		HomeUIController.Instance.GoToStore();
		StoreUIController.Instance.GoToGangnamItem();
	}
}
