/*
 * Shows the boss-rush countdown, run on one side and mirrored on the other. Only the instance with
 * ShouldRun set counts down, moves itself on show and hide, and pushes its state through
 * CombatController.SyncBossRushTime; the other side applies what it receives through sync.
 * Visibility is handled by moving the object to _showZ or _hideZ depth. A highlight animation
 * plays whenever remaining time falls under the game's limit.
 */
using UnityEngine;

public class BossRushTimerController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; null when no timer exists.
	/// </summary>
	private static BossRushTimerController _instance = null;
	
	private const float UPDATE_TIME = 1.0f;
	
	public SpriteText _timeText;
	public SpriteBase _bg;
	public SpriteText _text;
	public SpriteBase _flash;
	public Animation _anim;
	
	public float _hideZ;
	public float _showZ;
	
	private float _timeCount;
	private bool _isShow;
	private bool _isStart;
	private Transform _tran;
	
	private bool _isHeight;
	
	/// <summary>
	/// Set by lockTimerForAddTime. While it is set, sync ignores updates that are not running, and
	/// any accepted sync clears it.
	/// </summary>
	private bool _isLockTimerForAddTime;
	
	/// <summary>
	/// Remaining seconds, which getCurrentTime also returns.
	/// </summary>
	private int _maxTime = 60;
	
	private bool _shouldRun = false; //play together with HOST. don't play like slave.
	
	public static BossRushTimerController Instance
	{
		get{ return _instance; }
	}
	
	public bool ShouldRun
	{
		set{ _shouldRun = value; }
	}
	
	void Awake()
	{
		_instance = this;
		_timeCount = 0.0f;
		_tran = transform;
		hide();
		
		_anim.Stop();
	}

	// Use this for initialization
	void Start ()
	{
		_text.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_TIMER");
	}
	
	public int getCurrentTime()
	{
		return _maxTime;
	}
	
	public bool isShow()
	{
		return _isShow;
	}
	
	public bool isStart()
	{
		return _isStart;
	}
	
	/// <summary>
	/// Applies state received from the running side. Position moves only when visibility actually
	/// changes, and the text is always refreshed.
	/// </summary>
	public void sync(int time, bool isShow, bool isStart)
	{
		if(_isLockTimerForAddTime == true && isStart == false)
		{
			return;
		}
		
		_isLockTimerForAddTime = false;
		
		_maxTime = time;
		_isStart = isStart;
		if(_isShow != isShow)
		{
			_isShow = isShow;
			if(_isShow == true)
			{
				_tran.position = new Vector3(0, 0, _showZ);
			}
			else
			{
				_tran.position = new Vector3(0, 0, _hideZ);
			}
		}
	
		refreshTime();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Counts whole seconds: once a second has gathered, one is taken off and the counter
		// resets to zero instead of carrying the excess. Reaching 0 stops the timer.
		if(_shouldRun == true)
		{
			if(_isShow == true && _isStart == true)
			{
				_timeCount+=Time.deltaTime;
				if(_timeCount >= UPDATE_TIME)
				{
					_maxTime--;
					if(_maxTime <= 0)
					{
						_isStart = false;
					}
					
					refreshTime();
					
					_timeCount = 0.0f;
				}
			}
		}
		
		// This check runs on both sides, so the mirrored timer highlights too.
		if(_maxTime < GameManager.Instance._gameConst.BossRushTimerHeightLimit)
		{
			startHeightLight(true);
			_flash.Color = _flash.color;
		}
		else
		{
			startHeightLight(false);
		}
	}
	
	private void startHeightLight(bool isStart)
	{
		// Acts only on a change, so the animation is not restarted every frame; stopping also
		// clears the flash alpha to 0.
		if(isStart == _isHeight)
		{
			return;
		}
		
		_isHeight = isStart;
		
		if(_isHeight == true)
		{
			_anim.Play("itemHighlight");
		}
		else
		{
			_anim.Stop();
			_flash.Color = new Color(_flash.Color.r, _flash.Color.g, _flash.Color.b, 0);
		}
	}
	
	/// <summary>
	/// True only when stopped at zero or below; a paused timer with time left is not finished.
	/// </summary>
	public bool isFinish()
	{
		return (_isStart == false && _maxTime<=0);
	}
	
	/// <summary>
	/// Example: 125 seconds gives 2 and 5 and shows 02:05, and a negative time shows 00:00. The
	/// running side sends its state after every refresh.
	/// </summary>
	public void refreshTime()
	{
		int min = _maxTime;
		int second = 0;
		if(min < 0)
		{
			min = 0;
		}
		else
		{
			second = min/60;
			min = min - second*60;
		}
		
		setLeftTime(second, min);
		
		if(_shouldRun == true)
		{
			CombatController.Instance.SyncBossRushTime();
		}
	}
	
	private void setLeftTime(int min, int second)
	{
		string str = string.Format("{0:D2}:{1:D2}", min, second);
		_timeText.Text = str;
	}
	
	public void show()
	{
		if(_shouldRun == false)
		{
			return;
		}
		
		_isShow = true;
		_tran.position = new Vector3(0, 0, _showZ);
		
		CombatController.Instance.SyncBossRushTime();
	}
	
	public void hide()
	{
		if(_shouldRun == false)
		{
			return;
		}
		
		_isShow = false;
		_tran.position = new Vector3(0, 0, _hideZ);
		
		CombatController.Instance.SyncBossRushTime();
	}
	
	public void startTimer(int maxTime)
	{
		if(_shouldRun == false)
		{
			return;
		}
		
		_isStart = true;
		_maxTime = maxTime;
		_timeCount = 0.0f;
		refreshTime();
	}
	
	/// <summary>
	/// Marks the timer as running and makes sync ignore non-running updates until a running one
	/// arrives; unlike the other controls it works without ShouldRun.
	/// </summary>
	public void lockTimerForAddTime()
	{
		_isStart = true;
		_isLockTimerForAddTime = true;
	}
	
	public void pause()
	{
		if(_shouldRun == false)
		{
			return;
		}
		
		_isStart = false;
	}
	
	public void resume()
	{
		if(_shouldRun == false)
		{
			return;
		}
		
		_isStart = true;
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
}
