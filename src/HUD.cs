/*
 * Drives the in-match overlay: the countdown, the local level and experience bar, red damage
 * flashes on the head and frame sprites, the buy-button groups, title badges for both players and,
 * through two HUD_PLAYER_INFO slots, each player's health, energy, name and death icon. Callers
 * pass network ids, and GetUpdateIdx maps them so the local player always lands in slot 0 before
 * the call is forwarded to that slot. Awake records the experience bar's full width, clears both
 * flash overlays and spawns the local title badge. Update then steps any flash that HeadFlash or
 * FrameFlash started. Badge objects are created here and destroyed in OnDestroy.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
	public SpriteText _time; // bold text
    public PackedSprite _timerBackground;
	
	public SpriteText _level; // bold text

    public PackedSprite _xpPercent; // modificable
    /// <summary>
    /// Full width and height of the experience bar, taken in Awake; SetXpPrecent scales only the
    /// width from it.
    /// </summary>
    private Vector2 _xpSize; // original size
	
	public PackedSprite _headRed; // modificable
	public PackedSprite _frameRed; // modificable
	public PackedSprite _energyFull; // modificable
	
	/// <summary>
	/// SetHudState toggles this group and _hc; DisableBuyButton and EnableBuyButton act on the
	/// first UIButton found beneath each.
	/// </summary>
	public GameObject _sc; // modificable, active/deactive at once.
	public GameObject _hc; // modificable, active/deactive at once.
	
	private Vector2 _tmpSize;
	
	/// <summary>
	/// Last whole second written by SetTimer; the text is rebuilt only when the truncated time
	/// differs from it.
	/// </summary>
	private int _lastTime; // for check
	
	/// <summary>
	/// A flash ramps alpha from 0 up to its peak over the timer length and then back down, so speed
	/// is alpha divided by time, e.g. 0.3 / 0.2 = 1.5 alpha per second for the head.
	/// </summary>
	private float _headTimer = 0.2f;
	private float _frameTimer = 0.3f;
	
	private float _headAlpha = 0.3f;
	private float _frameAlpha = 0.4f;
	
	/// <summary>
	/// True while a flash runs; Update clears it when alpha falls below zero, and until then new
	/// flash requests are ignored.
	/// </summary>
	private bool _headFlashFlag;
	private bool _frameFlashFlag;
	
	/// <summary>
	/// Signed alpha change per second; Update flips the sign at the peak so the overlay fades back
	/// out.
	/// </summary>
	private float _headSpeed;
	private float _frameSpeed;
	
	/// <summary>
	/// Slot 0 is always the local player; see GetUpdateIdx.
	/// </summary>
	public HUD_PLAYER_INFO[] playersHudInfo = new HUD_PLAYER_INFO[2];
	public GameObject[] _nidList = new GameObject[2];
	
	public Transform _titleTransform = null;
	public Transform _otherTitleTrasnform = null;
	
	public GameObject _titleText = null;
	
	private GameObject _selfTitle = null;
	private GameObject _selfTitleText = null;
	
	private GameObject _otherTitle = null;
	private GameObject _otherTitleText = null;
	
	public Transform _dragonBloodBar = null;
	/// <summary>
	/// Spawns the partner's title picture and a copy of _titleText under _otherTitleTrasnform,
	/// choosing the title from the partner's dragon point and localizing its name. Each call
	/// creates new objects and overwrites the references, so only the latest pair is hidden by
	/// HideOtherTitle or destroyed in OnDestroy.
	/// </summary>
	public void ShowOtherTitle()
	{
		int dragonPoint = GameManager.Instance.OtherDragpnPoint;
		DragonTitleData data = GameManager.Instance.GetDragonTitleData(dragonPoint);
		_otherTitle = Instantiate(data.PicPrefab) as GameObject;
		_otherTitle.transform.parent = _otherTitleTrasnform;
		_otherTitle.transform.localPosition = new Vector3(-21, -67, 0);
		_otherTitle.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		
		
		_otherTitleText = Instantiate(_titleText) as GameObject;
		_otherTitleText.transform.parent = _otherTitleTrasnform;
		_otherTitleText.transform.localPosition = new Vector3(-6, -70, 0);
		_otherTitleText.transform.localScale = new Vector3(1, 1, 1);
		SpriteText text = _otherTitleText.GetComponentInChildren<SpriteText>();
		text.Text = LanguageTextManager.GetString(data._name);
	}
	
	public void HideOtherTitle()
	{
		// Only the picture is checked; ShowOtherTitle creates the text right after it, so both
		// exist together.
		if (_otherTitle != null)
		{
			_otherTitle.SetActiveRecursively(false);
			_otherTitleText.SetActiveRecursively(false);
		}
	}
	
	public void ShowSelfTitle()
	{
		// Tutorial levels get no badge, which leaves both references null for OnDestroy.
		if( TutorialManager.Instance.IsTutorialLevel )
			return;
		
		int dragonPoint = GameManager.Instance.PlayerProfile.DragonPoint;
		DragonTitleData data = GameManager.Instance.GetDragonTitleData(dragonPoint);
		_selfTitle = Instantiate(data.PicPrefab) as GameObject;
		_selfTitle.transform.parent = _titleTransform;
		_selfTitle.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		
		_selfTitleText = Instantiate(_titleText) as GameObject;
		_selfTitleText.transform.parent = _titleTransform;
		_selfTitleText.transform.localScale = new Vector3(1, 1, 1);
		SpriteText text = _selfTitleText.GetComponentInChildren<SpriteText>();
		text.Text = LanguageTextManager.GetString(data._name);
		
		// Both branches currently use the same offsets.
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			_selfTitle.transform.localPosition = new Vector3(-21, 20, 0);
			_selfTitleText.transform.localPosition = new Vector3(-6, 18, 0);
		}
		else
		{
			_selfTitle.transform.localPosition = new Vector3(-21, 20, 0);
			_selfTitleText.transform.localPosition = new Vector3(-6, 18, 0);
		}
	}
	
	void OnDestroy()
	{
		if (_selfTitle != null)
		{
			Destroy(_selfTitle);
		}
		
		if (_selfTitleText != null)
		{
			Destroy(_selfTitleText);
		}
		
		if (_otherTitle != null)
		{
			Destroy(_otherTitle);
		}
		
		if (_otherTitleText != null)
		{
			Destroy(_otherTitleText);
		}
	}
	// Use this for initialization
	void Awake ()
	{
		// Slot 0 holds the local player and is made visible from the start; other slots appear
		// once SetNickNameText or SetLevelText reaches them.
		playersHudInfo[0].RenderEnabled(true);
		
		// A negative time hides the countdown text and its background until a positive time
		// arrives.
		SetTimer(-1);
		
		// Both red overlays start fully transparent, so nothing shows before the first flash.
		Color color = Color.white;
		color.a = 0;
		_headRed.Color = color;
		_frameRed.Color = color;
		
		_headSpeed = _headAlpha/_headTimer;
		_frameSpeed = _frameAlpha/_frameTimer;
		
		// Must be read before any SetXpPrecent call, because later sizes are fractions of this
		// width.
		_xpSize.x = _xpPercent.width;
		_xpSize.y = _xpPercent.height;
		
		ShowSelfTitle();
	}
	
    /// <summary>
    /// Turns off the first button under each currency group; a group without a button is skipped.
    /// </summary>
    public void DisableBuyButton()
    {
        UIButton btnsc = _sc.GetComponentInChildren<UIButton>();
        if (btnsc != null)
        {
            btnsc.controlIsEnabled = false;
        }
        UIButton btnhc = _hc.GetComponentInChildren<UIButton>();
        if (btnhc != null)
        {
            btnhc.controlIsEnabled = false;
        }
    }

    /// <summary>
    /// Re-enables the same buttons that DisableBuyButton turns off.
    /// </summary>
    public void EnableBuyButton()
    {
        UIButton btnsc = _sc.GetComponentInChildren<UIButton>();
        if (btnsc != null)
        {
            btnsc.controlIsEnabled = true;
        }
        UIButton btnhc = _hc.GetComponentInChildren<UIButton>();
        if (btnhc != null)
        {
            btnhc.controlIsEnabled = true;
        }
    }

	/// <summary>
	/// Shows or hides the two buy groups from hudState. It then disables the home bar's buy buttons
	/// on tutorial levels and enables them elsewhere, but only when that bar exists.
	/// </summary>
	public void SetHudState(HudState hudState)
	{
		_sc.SetActiveRecursively(hudState._sc);
		_hc.SetActiveRecursively(hudState._hc);
        if (TutorialManager.Instance.IsTutorialLevel)
        {
            if (HomeStatesBarController.Instance != null)
                HomeStatesBarController.Instance.DisableBuyButton();
        }
        else
        {
            if (HomeStatesBarController.Instance != null)
                HomeStatesBarController.Instance.EnableBuyButton();
        }
	}
	
	/**
	 * Called when a player(other or self) is attacked by monster
	 */
	 
	public void HeadFlash(bool active)
	{
		// Starts a head flash only when none is running, so repeated hits during a flash do not
		// restart it.
		if(_headFlashFlag == false)
		{
			// This is added because the timer might not start from start.
			_headFlashFlag = true;
			
			Color color = Color.white;
			color.a = 0;
			_headRed.Color = color;
			
			_headSpeed = _headAlpha/_headTimer;
		}
	}
	
	/**
	 * Called when self dragon is attacked by monster
	 */
	 
	public void FrameFlash(bool active)
	{
		if(_frameFlashFlag == false)
		{
			// This is added because the timer might not start from start.
			_frameFlashFlag = true;
			
			Color color = Color.white;
			color.a = 0;
			_frameRed.Color = color;
			
			_frameSpeed = _frameAlpha/_frameTimer;
		}
	}

	// Update is called once per frame
	public void Update ()
	{
		if(_headFlashFlag == true)
		{
			// Alpha rises by speed times frame time. Past the peak it is clamped and the speed
			// reversed; below 0 it is clamped and the flash ends. Example: at 1.5 per second and
			// 60 frames per second the head reaches 0.3 in about 12 frames and fades out in about
			// 12 more.
			Color color = _headRed.Color;
			color.a += Time.deltaTime*_headSpeed;
			
			// check flash
			if(color.a > _headAlpha)
			{
				color.a = _headAlpha;
				_headSpeed *= -1;
			}
			
			// end of flash
			if(color.a < 0)
			{
				color.a = 0;
				_headFlashFlag = false;
			}
			
			_headRed.Color = color;
		}
		
		if(_frameFlashFlag == true)
		{
			Color color = _frameRed.Color;
			color.a += Time.deltaTime*_frameSpeed;
			
			// check flash
			if(color.a > _frameAlpha)
			{
				color.a = _frameAlpha;
				_frameSpeed *= -1;
			}
			
			// end of flash
			if(color.a < 0)
			{
				color.a = 0;
				_frameFlashFlag = false;
			}
			
			_frameRed.Color = color;
		}
	}
	
	/**
	 * Called when level changed
	 */
	 
	public void SetLevelText(string text)
	{
		_level.Text = text;
	}
	
	/**
	 * Called to change precent(0 ~ 1) of xp bar.
	 */
	 
	public void SetXpPrecent(float percent)
	{
		// Only the width changes, e.g. a 200-wide bar at 0.35 becomes 70 wide; the percent is not
		// clamped here.
		_xpPercent.SetSize(_xpSize.x*percent, _xpSize.y);
	}
	
	/// <summary>
	/// Shows or hides the countdown by the sign of time, then writes minutes and seconds. For
	/// example, 65.7 truncates to 65 and shows 1:5, since neither part is zero-padded. A time of
	/// exactly 0 leaves visibility as it was.
	/// </summary>
	public void SetTimer(float time)
	{
        if (_time.IsHidden())
        {
            if (time > 0)
            {
                _time.Hide(false);
                _timerBackground.Hide(false);
            }
        }
        else
        {
            if (time < 0)
            {
                _time.Hide(true);
                _timerBackground.Hide(true);
            }
        }

		int second = (int)time;
		
		if(_lastTime != second)
		{
			_lastTime = second;
			
			int min = second/60;
			int sec = second%60;
			
			_time.Text = min.ToString() + ":" + sec.ToString();
		}
	}
	
	/// <summary>
	/// This setter and the level setter below also turn the slot on, so a partner slot becomes
	/// visible as soon as any of its data arrives.
	/// </summary>
	public void SetNickNameText(int nid, string nickName)
	{
		int idx = GetUpdateIdx(nid);
		playersHudInfo[idx].SetNickNameText(nickName, 1.0f);
		// 일단 그려주자.
        playersHudInfo[idx].RenderEnabled(true);
	}
	
	public void SetLevelText(int nid, int level)
	{
		int idx = GetUpdateIdx(nid);
		playersHudInfo[idx].SetLevelText(level.ToString());
		// 일단 그려주자.
        playersHudInfo[idx].RenderEnabled(true);
	}
	
	/// <summary>
	/// When the mapped slot differs from nid, swaps the world positions of the two slots' nid
	/// labels. Example: in multiplayer with local NID 1, nid 1 maps to slot 0, so the labels of
	/// slots 0 and 1 trade places.
	/// </summary>
	public void SetDetailInfo(int nid)
	{
		// 나(0) 와 다른 dragon 의 위치를 바꿔준다.
		int idx = GetUpdateIdx(nid);
		
		if(nid != idx)
		{
			Vector3 tempPos = playersHudInfo[idx]._nidText.transform.position;
			playersHudInfo[idx]._nidText.transform.position = playersHudInfo[nid]._nidText.transform.position;
			playersHudInfo[nid]._nidText.transform.position = tempPos;
		}
	}
	
	/// <summary>
	/// Forwards the new health fraction, then keeps the death icon, the partner-death message and
	/// the revive button in step with whether the value reached zero.
	/// </summary>
	public void changeHpValue(int nid, float toTarget)
	{
		int idx = GetUpdateIdx(nid);
		playersHudInfo[idx].changeHpValue(toTarget);
		
		if (toTarget <= 0f) // player dead
		{
			// The death icon's renderer is still off only on the first report of this death, so
			// the message appears once per death. This check must run before setDeadState turns
			// the icon on.
			if (idx != 0 && playersHudInfo[idx]._headIconDeath.renderer.enabled == false)
			{
				MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_FRIEND_DEAD"));
			}
			
			playersHudInfo[idx].setDeadState(true);
			
			// Only slot 1 drives the revive button: it is shown here and hidden again when that
			// slot's health returns above zero.
			if (idx == 1) // own dragon dead
			{
				CombatController.Instance.ShowReviveButton();
			}
		}
		else if (toTarget > 0f) // player alive
		{
			playersHudInfo[idx].setDeadState(false);
			
			if (idx == 1) // own dragon alive
			{
				CombatController.Instance.HideReviveButton();
			}
		}
		
		
	}
	
	public void setHpValue(int nid, float toTarget)
	{
		int idx = GetUpdateIdx(nid);
		playersHudInfo[idx].setHpValue(toTarget);
	}
	
	public void changeEnergyValue(int nid, float toTarget)
	{
		int idx = GetUpdateIdx(nid);
		playersHudInfo[idx].changeEnergyValue(toTarget);
		
		// Only slot 0 drives the full-energy effect. It shows while the target is full and the
		// displayed bar is still below 0.99, that is, while the bar is filling. Any call after the
		// bar reaches 0.99, or any call with a lower target, hides it.
		if (idx == 0) // 행동 주체 (자기 자신일 경우에만 갱신)
		{
			if (toTarget >= 1f && playersHudInfo[idx].GetEnergyPercent() < 0.99f)
			{
				ManaFullHandle(true);
			}
			else
			{
				ManaFullHandle(false);
			}
		}
	}
	
	public void setEnergyValue(int nid, float toTarget)
	{
		int idx = GetUpdateIdx(nid);
		playersHudInfo[idx].setEnergyValue(toTarget);
	}
	
	/// <summary>
	/// Maps a network id to a slot so the local player is always slot 0. In multiplayer, id 0 takes
	/// the local player's own id as its slot and the local id takes slot 0; any other id keeps its
	/// number and must be below the slot count. Example: local NID 1 gives 0 → 1 and 1 → 0.
	/// </summary>
	private int GetUpdateIdx(int nid)
	{
		int idx = 0;
		
		if(NetworkManager.Instance.IsMultiplayerEnabled == true && nid == 0)
		{
			idx = NetworkManager.Instance.NID;
		}
		else if(nid == NetworkManager.Instance.NID)
		{
			idx = 0;
		}
		else
		{
			idx = nid;
		}
		
		return idx;
	}
	
	/// <summary>
	/// True shows the full-energy sprite and starts its first animation only if it is not already
	/// playing, so repeated calls do not restart it. False hides the sprite and stops the
	/// animation.
	/// </summary>
	public void ManaFullHandle(bool isFull)
	{
		if (isFull)
		{
			_energyFull.Hide(false);
			if (!_energyFull.IsAnimating())
			{
				_energyFull.PlayAnim(0);
			}
		}
		else
		{
			_energyFull.Hide(true);
			_energyFull.StopAnim();
		}
	}
	
}
