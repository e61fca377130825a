/*
 * Drives the home menu: it fills button and label text from LanguageTextManager, points the
 * iCloud, dragon-title and multiplayer buttons at handler methods, and sets the quest, new-skill
 * and dragon-title alert icons from MissionManager and GameManager state. Awake must run before
 * Start and before any Check call, because it sets the singleton and caches the exclamation
 * sprites that CheckQuestTipState uses. A coroutine started in Start shows or hides both
 * double-coin banners once a second until the object is destroyed. Other screens can call the
 * public Check methods through Instance to refresh single alerts.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MainMenuController : MonoBehaviour
{
  public GameObject _btnQuestExclamationGreen;
  public GameObject _btnQuestExclamationYellow;
  private PackedSprite _exclamationGreen;
  private PackedSprite _exclamationYellow;

  public SpriteText _singlePlayerText;
  public SpriteText _multiPlayerText;
  public SpriteText _shopText;
  public SpriteText _inventoryText;
  public SpriteText _skillText;
  public SpriteText _questText;
  public SpriteBase _newSkillAlertIcon;
  public PackedSprite _gamecenterIcon;
  public UIButton _iCloudButton;

  public UIButton _multiplayerBtn;
  public UIButton _multiBtnLobby;
  public UIButton _multiBtnGameCenter;

  public PackedSprite _singlePlayerDoubleCoinBG;
  public PackedSprite _multiPlayerDoubleCoinBG;
  public SpriteText _singlePlayerDoubleCoinText;
  public SpriteText _multiPlayerDoubleCoinText;
  public PackedSprite _singlePlayerDoubleCoinFlashEffect;
  public PackedSprite _multiPlayerDoubleCoinFlashEffect;

  public UIButton _dragonTitleButton;
  public SpriteText _dragonTitleButtonText;
  public PackedSprite _dragonTitleNewIcon;

  // Singleton
  private static MainMenuController _instance = null;
  /// <summary>
  /// Returns the instance cached by Awake, or searches the scene when the cache is null, which is
  /// the case after OnDestroy has cleared it.
  /// </summary>
  public static MainMenuController Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType(typeof( MainMenuController )) as MainMenuController;
      }

      return _instance;
    }
  }

  void Awake()
  {
    _instance = this;

    // Both exclamation objects must carry a PackedSprite, or CheckQuestTipState fails on a null
    // reference.
    _exclamationGreen = _btnQuestExclamationGreen.GetComponent<PackedSprite>();
    _exclamationYellow = _btnQuestExclamationYellow.GetComponent<PackedSprite>();
  }

  void OnDestroy()
  {
    StopAllCoroutines();
    _instance = null;
  }

  // Use this for initialization
  void Start ()
  {

    _dragonTitleButtonText.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_TITLE");
    _singlePlayerDoubleCoinText.Text = LanguageTextManager.GetString("IDS_BONUS_DOUBLE_COINS");
    _multiPlayerDoubleCoinText.Text = LanguageTextManager.GetString("IDS_BONUS_DOUBLE_COINS");
    _singlePlayerText.Text = LanguageTextManager.GetString("IDS_BUTTON_SINGLE_PLAY");
    _multiPlayerText.Text = LanguageTextManager.GetString("IDS_BUTTON_MULTI_PLAY");
    _shopText.Text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
    _inventoryText.Text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
    _skillText.Text = LanguageTextManager.GetString("IDS_SKILL");
    _questText.Text = LanguageTextManager.GetString("IDS_QUEST");

    // EZ GUI calls the handler by the method name in methodToInvoke, so renaming GoToiCloud,
    // GoToDragonTitle or OnClick_Multiplayer without updating these strings breaks the buttons.
    _iCloudButton.scriptWithMethodToInvoke = this;
    _iCloudButton.methodToInvoke = "GoToiCloud";

    _dragonTitleButton.scriptWithMethodToInvoke = this;
    _dragonTitleButton.methodToInvoke = "GoToDragonTitle";

    _multiplayerBtn.Text = LanguageTextManager.GetString( "IDS_BUTTON_MULTI_PLAY" );
    _multiplayerBtn.scriptWithMethodToInvoke = this;
    _multiplayerBtn.methodToInvoke = "OnClick_Multiplayer";

    _multiBtnLobby.Text = LanguageTextManager.GetString( "IDS_LOBBY" );
    // The lobby and Game Center buttons call methods on HomeUIController, not on this script, and
    // both start hidden together with the Game Center icon.
    _multiBtnLobby.scriptWithMethodToInvoke = HomeUIController.Instance;
    _multiBtnLobby.methodToInvoke = "GoToLobby";
    _multiBtnLobby.Hide( true );

    _multiBtnGameCenter.Text = LanguageTextManager.GetString( "IDS_GAMECENTER" );
    _multiBtnGameCenter.scriptWithMethodToInvoke = HomeUIController.Instance;
    _multiBtnGameCenter.methodToInvoke = "GoToGCLobby";
    _multiBtnGameCenter.Hide( true );
    _gamecenterIcon.Hide( true );

    // Mission state is refreshed first so that the HasNewMission and HasCanGetRewardMission checks
    // in CheckQuestTipState read current data.
    MissionManager.Instance.setAllCurrentMission();
    MissionManager.Instance.CheckMission();
    CheckQuestTipState();
    CheckNewSkillTip();
    CheckICloudButton();
    CheckDragonTitleTip();

    StartCoroutine( CheckDoubleCoinBuff() );
  }

  /// <summary>
  /// At most one exclamation is shown: both are hidden first, and a new mission takes priority over
  /// a reward waiting to be claimed. If MissionManager is null, both icons keep their current
  /// state.
  /// </summary>
  public void CheckQuestTipState()
  {
    if(MissionManager.Instance != null)
    {
      _exclamationGreen.Hide( true );
      _exclamationYellow.Hide( true );
      if (MissionManager.Instance.HasNewMission())
      {
        _exclamationGreen.Hide( false );
      }
      else if (MissionManager.Instance.HasCanGetRewardMission())
      {
        _exclamationYellow.Hide( false );
      }
    }
  }

  public void CheckNewSkillTip()
  {
    if (GameManager.Instance.IsShowNewSkillUpgradeTip())
      _newSkillAlertIcon.Hide(false);
    else
      _newSkillAlertIcon.Hide(true);
  }

  public void CheckDragonTitleTip()
  {
    if (GameManager.Instance.IsAnyTitleUnAwarded())
      _dragonTitleNewIcon.Hide(false);
    else
      _dragonTitleNewIcon.Hide(true);
  }

  public void GoToiCloud()
  {
    HomeUIController.Instance.GoToICloud();
  }

  public void GoToDragonTitle()
  {
    HomeUIController.Instance.GoToDragonTitle();
  }

  /// <summary>
  /// Always disables and hides the iCloud button, whatever the state; the handler wired in Start
  /// therefore never runs from a click.
  /// </summary>
  public void CheckICloudButton()
  {
    _iCloudButton.controlIsEnabled = false;
    _iCloudButton.Hide( true );
  }

  // Update is called once per frame
  void Update()
  {
    // Passes each flash sprite's current Color back through SetColor once per frame.
    _singlePlayerDoubleCoinFlashEffect.SetColor(_singlePlayerDoubleCoinFlashEffect.Color);
    _multiPlayerDoubleCoinFlashEffect.SetColor(_multiPlayerDoubleCoinFlashEffect.Color);
  }

  public void OnClick_Multiplayer()
  {
    HomeUIController.Instance.GoToLobby();
  }

  /// <summary>
  /// Polls IsCoinBuffOn once a second, so a buff that starts or ends shows up within about one
  /// second. All six banner parts are always toggled together. OnDestroy's StopAllCoroutines ends
  /// the loop.
  /// </summary>
  IEnumerator CheckDoubleCoinBuff()
  {
    while(true)
    {
      if(GameManager.Instance.IsCoinBuffOn)
      {
        _singlePlayerDoubleCoinBG.Hide(false);
        _multiPlayerDoubleCoinBG.Hide(false);
        _singlePlayerDoubleCoinText.Hide(false);
        _multiPlayerDoubleCoinText.Hide(false);
        _singlePlayerDoubleCoinFlashEffect.Hide(false);
        _multiPlayerDoubleCoinFlashEffect.Hide(false);
      }else
      {
        _singlePlayerDoubleCoinBG.Hide(true);
        _multiPlayerDoubleCoinBG.Hide(true);
        _singlePlayerDoubleCoinText.Hide(true);
        _multiPlayerDoubleCoinText.Hide(true);
        _singlePlayerDoubleCoinFlashEffect.Hide(true);
        _multiPlayerDoubleCoinFlashEffect.Hide(true);
      }
      yield return new WaitForSeconds(1f);
    }
  }
}
