/*
 * Draws one player's health and energy, each as two stacked bars: a center bar that eases toward
 * the value and an up bar that drops to a lower target at once, so a loss shows as a gap that
 * closes over time. Values are fractions from 0 to 1, clamped by keepInRange. The set methods
 * place both bars immediately, while the change methods only set a target that LateUpdate
 * approaches each frame. The class also swaps the head icon for a death icon and chooses which
 * name label shows for the connection mode.
 */
using UnityEngine;

public class HUD_PLAYER_INFO: MonoBehaviour
{
	public PackedSprite _hpBarCenter;
	public PackedSprite _hpBarUp;
	
	public PackedSprite _energyBarCenter;
	public PackedSprite _energyBarUp;
	
	public PackedSprite _headIcon;
	public PackedSprite _headIconDeath;
	
	public SpriteText _nickName;
	public GameObject _gcAlias;
	
	public SpriteText _level;
	
	public GameObject  _nidText;
	
#region private
	/// <summary>
	/// Full sizes captured in Awake; every bar width is this width times a 0 to 1 fraction. The
	/// health center bar is optional and is skipped when unassigned.
	/// </summary>
	private Vector2 _hpBarCenterSize;
	private Vector2 _hpBarUpSize;
	
	private Vector2 _energyBarCenterSize;
	private Vector2 _energyBarUpSize;
	
	/// <summary>
	/// Current is what the center bar shows; target is where it is heading.
	/// </summary>
	private float _hpCurrent;
	private float _hpTarget;
	
	private float _energyCurrent;
	private float _energyTarget;
	
	private Vector2 tmpSize;
	
	private Transform thisTransform;
	private GameObject thisObj;
    private ActionController _observer;
#endregion

#region Property	
    public ActionController Observer
    {
        get { return _observer; }
        set { _observer = value; }
    }
#endregion
	void Awake()
	{
		thisTransform = transform;
		thisObj = gameObject;
		
		if (_hpBarCenter)
		{
			_hpBarCenterSize.x = _hpBarCenter.width;
			_hpBarCenterSize.y = _hpBarCenter.height;
		}
		
		_hpBarUpSize.x = _hpBarUp.width;
		_hpBarUpSize.y = _hpBarUp.height;
		
		_energyBarCenterSize.x = _energyBarCenter.width;
		_energyBarCenterSize.y = _energyBarCenter.height;
		
		_energyBarUpSize.x = _energyBarUp.width;
		_energyBarUpSize.y = _energyBarUp.height;
		
		_nickName.Text = string.Empty;
		
		RenderEnabled(false);
		setDeadState(false);
	}
	
	/// <summary>
	/// Returns early when the death icon already matches the request, so HUD can read that icon's
	/// renderer flag to detect the first report of a death.
	/// </summary>
	public void setDeadState(bool isPlayerDead)
	{
		if (isPlayerDead)
		{
			if (_headIconDeath.renderer.enabled == true)
			{
				return;
			}
			
			_headIconDeath.renderer.enabled = true;
			_headIcon.renderer.enabled = false;
		}
		else
		{
			if (_headIconDeath.renderer.enabled == false)
			{
				return;
			}
			
			_headIconDeath.renderer.enabled = false;
			_headIcon.renderer.enabled = true;
		}
	}
	
	public void SetNickNameText(string nickName, float scale)
	{
		_nickName.Text = NetworkManager.Instance.GetPlayerNameFull(nickName);
	}
	
	public void SetLevelText(string level)
	{
		_level.Text = level;
	}
	
	public void setNidText(string nid)
	{
		_nickName.Text = nid;
	}
	
	/// <summary>
	/// Sets a new health target. On a drop, the up bar shrinks to the target at once while
	/// LateUpdate lowers the center bar. At or below 0.05 both bars snap, e.g. a target of 0.03
	/// shows at 0.03 immediately.
	/// </summary>
	public void changeHpValue(float toTarget)
	{
		_hpTarget = keepInRange(toTarget);
		
		if(toTarget < _hpCurrent)
		{
			ReCalHpUp();
		}
		
		if(_hpTarget <= 0.05)
		{
			_hpCurrent = _hpTarget;
			ReCalHpUp();
			ReCalHpCenter();
		}
	}
	
	/**
	 * Call when entering
	 */
	public void setHpValue(float toTarget)
	{
		_hpCurrent = _hpTarget = keepInRange(toTarget);
		
		ReCalHpUp();
		ReCalHpCenter();
	}
	
	private void ReCalHpCenter()
	{
		if (!_hpBarCenter)
		{
			return;
		}
		tmpSize = _hpBarCenterSize;
		tmpSize.x *= _hpCurrent;
		_hpBarCenter.SetSize(tmpSize.x, tmpSize.y);
	}
	
	private void ReCalHpUp()
	{
		tmpSize = _hpBarUpSize;
		tmpSize.x *= _hpTarget;
		_hpBarUp.SetSize(tmpSize.x, tmpSize.y);
	}
	
	/// <summary>
	/// Same drop behavior as health, but with no snap near zero.
	/// </summary>
	public void changeEnergyValue(float toTarget)
	{
		_energyTarget = keepInRange(toTarget);
		
		if(toTarget < _energyCurrent)
		{
			ReCalEnergyUp();
		}
	}
	
	/** -- useing at HUD */
	public float GetEnergyPercent()
	{
		return _energyCurrent;
	}
	
	/// <summary>
	/// Places both energy bars directly with no easing, as setHpValue does for health.
	/// </summary>
	public void setEnergyValue(float toTarget)
	{
		_energyCurrent = _energyTarget = keepInRange(toTarget);
		
		
		ReCalEnergyUp();
		ReCalEnergyCenter();
	}
	
	private void ReCalEnergyCenter()
	{
		tmpSize = _energyBarCenterSize;
		tmpSize.x *= _energyCurrent;
		_energyBarCenter.SetSize(tmpSize.x, tmpSize.y);
	}
	
	private void ReCalEnergyUp()
	{
		tmpSize = _energyBarUpSize;
		tmpSize.x *= _energyTarget;
		_energyBarUp.SetSize(tmpSize.x, tmpSize.y);
	}
	
	
	/// <summary>
	/// Eases each current value toward its target by a share of the remaining gap each frame
	/// (deltaTime × 2, about 3% at 60 frames per second) until within 0.001. While rising, the up
	/// bar tracks the center bar; while falling, it stays at the target set earlier.
	/// </summary>
	public void LateUpdate()
	{
        if (Mathf.Abs(_hpCurrent - _hpTarget) > 0.001f) // calculate hp value
        {
            _hpCurrent = Mathf.Lerp(_hpCurrent, _hpTarget, Time.deltaTime * 2f);
            if (_hpBarCenter)
            {
                tmpSize = _hpBarCenterSize;
                tmpSize.x *= _hpCurrent;
                _hpBarCenter.SetSize(tmpSize.x, tmpSize.y);
            }

            if (_hpTarget >= _hpCurrent)
            {
                tmpSize = _hpBarUpSize;
                tmpSize.x *= _hpCurrent;
                _hpBarUp.SetSize(tmpSize.x, tmpSize.y);
            }
        }

		if(Mathf.Abs(_energyCurrent - _energyTarget) > 0.001f) // calculate energy Value
        {
			_energyCurrent = Mathf.Lerp(_energyCurrent, _energyTarget, Time.deltaTime*2f);
			tmpSize = _energyBarCenterSize;  
			tmpSize.x *= _energyCurrent;
			_energyBarCenter.SetSize(tmpSize.x, tmpSize.y);
			
			if(_energyTarget >= _energyCurrent)
			{
				tmpSize = _energyBarUpSize;  
				tmpSize.x *= _energyCurrent;
				_energyBarUp.SetSize(tmpSize.x, tmpSize.y);
			}
		}
	}
	
	/// <summary>
	/// Clamps to the range 0 to 1; zero and negatives give 0.
	/// </summary>
	private float keepInRange(float toTarget)
	{
		if(toTarget <= 0)
		{
			toTarget = 0;
		}
		
		if(toTarget > 1)
		{
			toTarget = 1;
		}
		
		return toTarget;
	}

	/// <summary>
	/// Does nothing when no name label is assigned. Otherwise it turns the whole slot on or off and
	/// always hides the child named energyBar. In single player it then hides the name, alias and
	/// nid label; in GC_INVITE_PHOTON_MODE it shows only the alias; otherwise it shows only the
	/// name.
	/// </summary>
	public void RenderEnabled(bool isEnabled)
	{
		if (!_nickName)
		{
			return;
		}
		
		// Active/Deactive Top
		thisObj.SetActiveRecursively(isEnabled);
		
		// Flase the EnergyBar 
		Transform energyBar = thisTransform.FindChild("energyBar");
		if(energyBar && energyBar.gameObject)
		{
			energyBar.gameObject.SetActiveRecursively(false);
		}

		
		// check neccessary information
		if(NetworkManager.Instance != null && NetworkManager.Instance.IsMultiplayerEnabled == false)
		{
            if (_nickName != null)
            {
                _nickName.renderer.enabled = false;
            }
            if (_gcAlias != null)
            {
                _gcAlias.renderer.enabled = false;
            }
			if(_nidText)
			{
				_nidText.SetActiveRecursively(false);
			}
		}
		else if(NetworkManager.Instance != null && NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			if (_nickName != null)
			{
				_nickName.renderer.enabled = false;
			}
			if (_gcAlias != null)
			{
				_gcAlias.renderer.enabled = true;
			}
		}
		else
		{
            if (_nickName != null)
            {
                _nickName.renderer.enabled = true;
            }
            if (_gcAlias != null)
            {
                _gcAlias.renderer.enabled = false;
            }
		}
	}
}
