/*
 * Controls the tower selection screen: Show turns the tower buttons and names on or off and shows
 * the double-coin tip only while the coin buff is active. BackToHome hides the screen, clears the
 * stage and tower flags on HomeUIController, plays the back animation, and returns to home, the
 * lobby or the Game Center lobby, depending on game mode and connection mode. HandleMouse and
 * HandleMultiTouch turn input into TouchStarted, TouchHandle and TouchFinish calls, which share
 * the _moveBegin flag.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class StageSelectController : MonoBehaviour
{
  private const int MAX_TOUCHES = 5;
  public TowerSelectButtonController[] _towerSelectButtonControllers;
  public SpriteText[] _towerNames;
  public SpriteText _tipText;
  public SpriteText _doubleCoinBuffTipText;
  public Animation _backToMainAnimation;
  public AnimationClip _backToMainAnimClip;
  public float _backToMainAnimSpeed;
  private bool _show = false;
  private bool _moveBegin = false;

  // Singleton
  private static StageSelectController _instance = null;
  public static StageSelectController Instance
  {
    get
    {
      // The extra !_instance test uses Unity's object comparison, so a destroyed instance that is
      // not yet null also triggers a new scene search.
      if (_instance == null || !_instance)
      {
        _instance = FindObjectOfType(typeof( StageSelectController )) as StageSelectController;
      }

      return _instance;
    }
  }
  
  void OnDestroy()
  {
    _instance = null;
  }
  // Use this for initialization
  void Start ()
  {
    Show(false);
    _tipText.Text = LanguageTextManager.GetString("IDS_SELECT_TOWER");
    _doubleCoinBuffTipText.Text = LanguageTextManager.GetString("IDS_BONUS_DOUBLE_COINS_CHOOSE_TOWER");
  }
  
  // Update is called once per frame
  void Update ()
  {
    if(_show)
    {
    }
  }


  /// <summary>
  /// Holding Fire1 starts a touch on the first frame and handles it on later frames; releasing it
  /// finishes the touch only if one was started.
  /// </summary>
  public void HandleMouse()
  {
    if(Input.GetButton("Fire1"))
    {
      Vector2 pos;
      pos.x = Input.mousePosition.x;
      pos.y = Input.mousePosition.y;
      if(!_moveBegin)
      {
        TouchStarted(pos);
      }else
      {
        TouchHandle(pos);
      }
    }else if(_moveBegin)
    {
      TouchFinish();
    }
  }

  void HandleMultiTouch()
  {
    if(Input.touchCount > 0)
    {
      int fingerID=0;
      // At most MAX_TOUCHES touches are read, and any finger id of 5 or more is skipped.
      for(int i = 0; i < Input.touchCount && i < MAX_TOUCHES; i++)
      {
        Touch touch = Input.touches[i];
        fingerID = touch.fingerId;
        if(fingerID >= MAX_TOUCHES)
          continue;
          
        if(touch.phase == TouchPhase.Began) {
          TouchStarted(touch.position);
        }  else if(touch.phase == TouchPhase.Moved) {
          TouchHandle(touch.position);
        }else if (touch.phase == TouchPhase.Stationary) {
          TouchFinish();
        }
      }
      
    }
  }

  public void TouchStarted(Vector2 pos)
  {
    _moveBegin = true;
  }

  public void TouchHandle(Vector2 pos)
  {

  }

  public void TouchFinish()
  {
    _moveBegin = false;
  }

  /// <summary>
  /// The flags are cleared and the touch ends before the view changes, so no input state carries
  /// over to the next screen.
  /// </summary>
  public void BackToHome()
  {
    HomeUIController.Instance.isShowingStageSelect = false;
    HomeUIController.Instance.isShowingTowerSelect = false;

    TouchFinish();
    Show(false);
    _backToMainAnimation.clip = _backToMainAnimClip;
    // Setting time to the clip length starts playback from the clip's last frame, at
    // _backToMainAnimSpeed.
    AnimationState animState = _backToMainAnimation[_backToMainAnimClip.name];
    animState.time = animState.length;
    animState.speed = _backToMainAnimSpeed;
    _backToMainAnimation.Play();
    SoundManager.Instance.PlaySoundEffect( "ui_button_back" );
    // Training always goes home. Other modes go to the Photon lobby unless the connection is a
    // Game Center invite, which goes to the Game Center lobby.
    if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Training)
      HomeUIController.Instance.GoToHome();
    else
    {
      if(NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
        HomeUIController.Instance.GoToLobby();
      else
        HomeUIController.Instance.GoToGCLobby();
    }
  }

  public void Show(bool show)
  {
    _show = show;
    if(_show)
    {
      foreach(TowerSelectButtonController obj in _towerSelectButtonControllers)
      {
        obj.Show( true );
      }
      foreach(SpriteText sprite in _towerNames)
      {
        sprite.Hide( false );
      }
      if(GameManager.Instance.IsCoinBuffOn)
      {
        _doubleCoinBuffTipText.Hide(false);
      }else
      {
        _doubleCoinBuffTipText.Hide(true);
      }
    }else
    {
      // Hiding leaves _doubleCoinBuffTipText as it was; only showing updates it from IsCoinBuffOn.
      foreach(TowerSelectButtonController obj in _towerSelectButtonControllers)
      {
        obj.Show( false );
      }
      foreach(SpriteText sprite in _towerNames)
      {
        sprite.Hide( true );
      }
    }
  }

  public void RefreshTowerLockStats()
  {
    foreach (TowerSelectButtonController obj in _towerSelectButtonControllers)
    {
      obj.RefreshLockStats();
    }
  }
}
