/*
 * Shows an EZ GUI popup announcing a newly unlocked title. Show fills localized texts, wires both
 * buttons to caller-supplied script methods, swaps in the title icon and slides the panel in. It
 * also sets SummaryUIController's isShowingNewTitleUnlocked, and Close resets that flag. Instance
 * is set in Awake, so it stays null until the popup object has awoken.
 */
using UnityEngine;

public class DragonPopupController : MonoBehaviour 
{
	private static DragonPopupController _instance = null;

	public static DragonPopupController Instance 
	{
		get 
		{
			return _instance;
		}
	}

	public UIButton _leftButton;
	public UIButton _rightButton;
	public SpriteText _congratulationText ;
	public SpriteText _UnlockedText;
	public SpriteText _titleNameText;
	public SpriteText _checkText;
	public Transform _iconAnchor;	
	public UIPanel _panel;
	
	private void Awake() 
	{
		_instance = this;
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void Show(ButtonConfig leftButtonConfig, ButtonConfig rightButtonConfig)
	{
		// Raised before the panel appears and cleared only by Close, so the summary screen treats
		// the popup as open until Close runs.
		SummaryUIController.Instance.isShowingNewTitleUnlocked = true;

		_congratulationText.Text = LanguageTextManager.GetString("IDS_RENOWN_UNLOCK_TITLE");
		_checkText.Text = LanguageTextManager.GetString("IDS_RENOWN_UNLOCK_DESCRIPTION");
		
		// EZ GUI buttons call a method by name on the given script, so the _method strings must
		// match methods on that script.
		_leftButton.scriptWithMethodToInvoke = leftButtonConfig.script;
		_leftButton.methodToInvoke = leftButtonConfig._method;
		_leftButton.Text = leftButtonConfig._text;

		_rightButton.scriptWithMethodToInvoke = rightButtonConfig.script;
		_rightButton.methodToInvoke = rightButtonConfig._method;
		_rightButton.Text = rightButtonConfig._text;

		DragonTitleData titleData = GameManager.Instance.GetCurrentTitleData();
		_titleNameText.Text = LanguageTextManager.GetString(titleData._name);

		// destroy old icon
		Transform oldTrans = _iconAnchor.Find("icon");
		if (null != oldTrans) 
		{
			Destroy(oldTrans.gameObject);
		}

		GameObject iconObj = Instantiate(titleData.PicPrefab) as GameObject;
		iconObj.name = "icon";
		iconObj.transform.parent = _iconAnchor;
		iconObj.transform.localPosition = new Vector3(0, 0, -1);
		_panel.BringIn();
	}
	
	public void Close()
	{
		SummaryUIController.Instance.isShowingNewTitleUnlocked = false;
		_panel.Dismiss();
	}
}

/// <summary>
/// Carries the label, target script and method name that DragonPopupController.Show copies onto one
/// button.
/// </summary>
public class ButtonConfig
{
	public string _text;
	public MonoBehaviour script;
	public string _method;
}
