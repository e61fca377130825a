/*
 * Drives one boss-rush stage button: its number, remaining tries, reward with currency icon, rank,
 * and a state that decides which parts show and whether it can be pressed. Index ties the
 * on-screen label and the button's Data to the stage. canClick asks BossRushManager how many tries
 * remain for that index.
 */
using UnityEngine;

public class BossRushSelectButtonController : MonoBehaviour
{
	public UIButton _button;
	public SpriteText _iconText;
	public SpriteText _rewardText;
	public SpriteText _remainText;
	public SpriteText _numberText;
	
	public SpriteBase _icon;
	public  SpriteText _rankText;
	
	public SpriteText _rewardNumberText;
	public SpriteBase _title;
	
	public SpriteBase _cornerL;
	public SpriteBase _cornerR;
	public SpriteBase _lineL;
	public SpriteBase _lineR;
	
	public SpriteBase _disableIcon;
	
	public SpriteBase _hcIcon;
	public SpriteBase _scIcon;
	
	/// <summary>
	/// Static, so all buttons share one copy. Each Awake overwrites it with its own number-text
	/// color, and every state except disable restores that color.
	/// </summary>
	private static Color _oldColor;
	
	private static Color DisableColor = new Color(1.0f, 0.0f, 0.0f);
	
	private int _index;
	
	private BossRushButtonState _state;
	
	/// <summary>
	/// The label is 1-based and the button data 0-based: index 2 shows 3.
	/// </summary>
	public int Index
	{
		get{ return _index; }
		set
		{
			_index = value;
			_iconText.Text = ((_index+1) + "");
			_button.Data = _index;
		}
	}
	
	public UIButton Button
	{
		get{ return _button; }
	}
	
	void Awake()
	{
		_oldColor = _numberText.Color;
	}

	// Use this for initialization
	void Start ()
	{
		_remainText.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_REMAIN");
		_rewardText.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_REWARD");
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Hides or shows every part together and disables the button when hidden. Showing makes both
	/// currency icons and the disable icon visible, so setReward and setState need applying again
	/// afterwards.
	/// </summary>
	public void hide(bool isHide)
	{
		_button.Hide(isHide);
		_button.controlIsEnabled = !isHide;
		
		_iconText.Hide(isHide);
		_rewardText.Hide(isHide);
		_remainText.Hide(isHide);
		_numberText.Hide(isHide);
		
		_icon.Hide(isHide);
		_rankText.Hide(isHide);
		
		_rewardNumberText.Hide(isHide);
		
		_hcIcon.Hide(isHide);
		_scIcon.Hide(isHide);
		
		_title.Hide(isHide);
		
		_cornerL.Hide(isHide);
		_cornerR.Hide(isHide);
		_lineL.Hide(isHide);
		_lineR.Hide(isHide);
		
		_disableIcon.Hide(isHide);
	}
	
	public Vector3 getFlashEffectPosition()
	{
		Vector3 pos = _button.transform.position;
		
		return new Vector3(pos.x, pos.y, pos.z-5.0f);
	}

	public void setNumber(int number)
	{
		_numberText.Text = (number + "");
	}
	
	public void setReward(int number, bool isHc)
	{
		_hcIcon.Hide(!isHc);
		_scIcon.Hide(isHc);
		_rewardNumberText.Text = (number + "");
	}
	
	public void setRank(string rank)
	{
		_rankText.Text = rank;
	}
	
	/// <summary>
	/// Lock hides the label, icon and rank and blocks presses. Current shows the label and allows
	/// presses. Win adds the icon and rank. Disable stays pressable but shows the disable icon, the
	/// rank and a red number.
	/// </summary>
	public void setState(BossRushButtonState state)
	{
		_state = state;
		if(state == BossRushButtonState.E_BRBS_LOCK)
		{
			_icon.Hide(true);
			_button.controlIsEnabled = false;
			_rankText.Hide(true);
			_iconText.Hide(true);
			_disableIcon.Hide(true);
			_numberText.Color = _oldColor;
			
		}
		else if(state == BossRushButtonState.E_BRBS_CURRENT)
		{
			_icon.Hide(true);
			_button.controlIsEnabled = true;
			_rankText.Hide(true);
			_iconText.Hide(false);
			_disableIcon.Hide(true);
			
			_numberText.Color = _oldColor;
		}
		else if(state == BossRushButtonState.E_BRBS_WIN)
		{
			_icon.Hide(false);
			_button.controlIsEnabled = true;
			_rankText.Hide(false);
			_iconText.Hide(false);
			_disableIcon.Hide(true);
			_numberText.Color = _oldColor;
		}
		else if(state == BossRushButtonState.E_BRBS_DISABLE)
		{
			_icon.Hide(true);
			_button.controlIsEnabled = true;
			_rankText.Hide(false);
			_iconText.Hide(false);
			_disableIcon.Hide(false);
			_numberText.Color = DisableColor;
		}
	}
	
	/// <summary>
	/// False when no tries remain for this index or the stage is locked; a disabled-state button
	/// still passes if tries remain.
	/// </summary>
	public bool canClick()
	{
		if(BossRushManager.Instance.getRemainTimes(_index) <= 0 
		|| _state == BossRushButtonState.E_BRBS_LOCK)
		{
			return false;
		}
		
		return true;
	}
}
