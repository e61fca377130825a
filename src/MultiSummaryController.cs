/*
 * Runs the two-player victory screen. ShowVictory resets every panel and icon and works out both
 * players' ranks, then brings in the main panel. When that transition ends, AfterBringIn starts a
 * chain of coroutines that reveal the title, names, ranks and bonus boxes in turn, each waiting
 * its configured time. The last step pays the local player: currency from the arena reward, or a
 * damage-based share of dragon points. The remote player's share is only displayed. After the
 * chain finishes, the buttons appear: the host gets the next-level button and the client gets a
 * waiting spinner. Hide stops the chain wherever it is.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MultiSummaryController : MonoBehaviour
{
  public UIPanel _panel;
  public UIPanel _titlePanel;
  public UIPanel _rankPanel;
  public UIPanel _rankPanel2;
  public UIPanel _bonusPanel;
  public UIPanel _bonusPanel2;
  public UIPanel _rankTextPanel;
  public UIPanel _rankTextPanel2;
  public UIPanel _namePanel;
  public UIPanel _namePanel2;

  public SpriteText _idText;
  public SpriteText _idText2;
  public SpriteText _nickName;
  public SpriteText _nickName2;
  public GameObject _gcAlias;
  public GameObject _gcAlias2;

  //Animation setting
  public float _titleSetpTime;
  /// <summary>
  /// Each timing value, in seconds, is the wait after one step of StartSummaryAni; _titleSetpTime
  /// is used after both the title and the name steps.
  /// </summary>
  public float _rankStepTime;
  public float _rankTextAniTime;
  public float _bonusAppearTime;
  public float _bonusOpenAniTime;
  public float _moneyAniTime;
  public SpriteText _rankText;
  public SpriteText _rankText2;
  /// <summary>
  /// Ranks are letters; GetBonus maps "D" to "S" to money, and any other string, including the
  /// empty start value, gives 0.
  /// </summary>
  private string _rank = string.Empty;
  private string _rank2 = string.Empty;

  public PackedSprite _boxAni;
  public PackedSprite _boxAni2;
  public PackedSprite _dragonPointBoxAni;
  public PackedSprite _dragonPointBoxAni2;
  public float _rankAniTime;

  public SpriteText _moneyCount;
  public SpriteText _moneyCount2;
  public PackedSprite _arenaBonus;
  public PackedSprite _arenaBonus2;
  public PackedSprite _bonusHcIcon;
  public PackedSprite _bonusScIcon;
  public PackedSprite _bonusHcIcon2;
  public PackedSprite _bonusScIcon2;
  public SpriteText _titleText;
  public SpriteText _rankTitle;
  public SpriteText _rankTitle2;
  public ParticleSystem _boxFlash;
  public ParticleSystem _boxFlash2;

  /// <summary>
  /// Fields that must survive from SetupVictory to the bonus animation. The bonus counts are
  /// recomputed in StartBonusOpenAni.
  /// </summary>
  private int _bonusMoneyCount;
  private int _bonusMoneyCount2;
  private int _totalScore;

  //Button
  public UIButton _leftButton;
  public UIButton _middleButton;
  public SpriteText _tipsText;
  public PackedSprite _waitingIcon;

  //All stage cleared
  private bool _allStageCleared;

  /// <summary>
  /// True from ShowVictory until Hide; read through IsShowing.
  /// </summary>
  private bool _isShowing;

  // Singleton
  private static MultiSummaryController _instance = null;
  public bool IsShowing
  {
    get{ return _isShowing; }
  }
  /// <summary>
  /// Unlike the other controllers, this never searches the scene, so it is null before Awake and
  /// after OnDestroy.
  /// </summary>
  public static MultiSummaryController Instance
  {
    get{ return _instance; }
  }

  void OnDestroy()
  {
    _instance = null;
  }

  void Awake()
  {
    _instance = this;
  }

  // Use this for initialization
  void Start ()
  {
    _titleText.Text = LanguageTextManager.GetString("IDS_SUMMARY_TITLE");
    _rankTitle.Text = LanguageTextManager.GetString("IDS_RANK");
    _rankTitle2.Text = LanguageTextManager.GetString("IDS_RANK");

    _tipsText.Text = string.Empty;

    _leftButton.Text = string.Empty;
    _leftButton.scriptWithMethodToInvoke = this;
    _leftButton.methodToInvoke = "GotoLobby";

    _middleButton.Text =  LanguageTextManager.GetString("IDS_BUTTON_NEXT_LEVEL");
    _middleButton.scriptWithMethodToInvoke = CombatController.Instance;
    _middleButton.methodToInvoke = "GoToNext";
  }

  void Update()
  {
    // Turns 5 degrees per frame, not per second, so the speed depends on frame rate: at 60 fps
    // that is 300 degrees a second.
    _waitingIcon.transform.Rotate( Vector3.back, 5f );
  }

  public void GotoInventory()
  {
    Hide();
    CombatController.Instance.BackInventory();
  }

  public void GotoSkill()
  {
    Hide();
    CombatController.Instance.GoToSkill();
  }

  /// <summary>
  /// When multiplayer is enabled, the other clients get OnRPCRemoteQuit before this player leaves.
  /// </summary>
  public void GotoLobby()
  {
    if(NetworkManager.Instance.IsMultiplayerEnabled)
    {
      CombatController.Instance.PhotonView.RPC("OnRPCRemoteQuit", PhotonTargets.Others);
    }
    DoToLobby();
  }

  /// <summary>
  /// IsShowDisconnectMsg is cleared before leaving. Game Center invite matches go back to the Game
  /// Center lobby; every other mode goes back to the store.
  /// </summary>
  public void DoToLobby()
  {
    Hide();
    NetworkManager.Instance.IsShowDisconnectMsg = false;
    if(NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
      CombatController.Instance.BackToGCLobby();
    else
      CombatController.Instance.BackToStore();
  }

  /// <summary>
  /// The transition delegate must be added before BringIn so that AfterBringIn, and with it the
  /// animation chain, runs once the panel has arrived. SetupVictory runs first so the panel never
  /// appears with stale values.
  /// </summary>
  public void ShowVictory()
  {
    _panel.AddTempTransitionDelegate(AfterBringIn);
    SetupVictory();
    _isShowing = true;
    _panel.BringIn();
  }

  /// <summary>
  /// StopAllCoroutines ends the summary chain mid-way, so rewards not yet paid in StartBonusOpenAni
  /// are not paid.
  /// </summary>
  public void Hide()
  {
    _isShowing = false;
    StopAllCoroutines();
    _panel.Dismiss();
  }

  /// <summary>
  /// Hides every sub-panel and clears every text so the reveal animation starts from an empty
  /// screen, and shows either the dragon-point boxes or the normal or arena bonus boxes for each
  /// side.
  /// </summary>
  public void SetupVictory()
  {
    SetButtonState(false);

    _titlePanel.Dismiss();
    _rankPanel.Dismiss();
    _bonusPanel.Dismiss();
    _rankTextPanel.Dismiss();

    _rankPanel2.Dismiss();
    _bonusPanel2.Dismiss();
    _rankTextPanel2.Dismiss();

    _namePanel.Dismiss();
    _namePanel2.Dismiss();

    _moneyCount.Text = string.Empty;
    _moneyCount2.Text = string.Empty;

    _bonusScIcon.Hide( true );
    _bonusHcIcon.Hide( true );
    _arenaBonus.Hide( true );

    _bonusScIcon2.Hide( true );
    _bonusHcIcon2.Hide( true );
    _arenaBonus2.Hide( true );

    // The same dragon and arena tests are made again in StartBonusOpenAni; arena reward visibility
    // is decided separately for self and other.
    bool isDragon = CombatController.Instance.IsDragonLevel();
    int index = BossRushManager.Instance.getIndex(GameManager.Instance.SelectedStageId);
    bool isArena = CombatController.Instance.IsArenaLevel() && GameManager.Instance.CanSelfGetArenaReward;
    bool isArena2 = CombatController.Instance.IsArenaLevel() && GameManager.Instance.CanOtherGetArenaReward;
    if(!isDragon)
    {
      if(isArena)
      {
        _boxAni.Hide( true );
        _arenaBonus.Hide( false );
      }else
      {
        _boxAni.Hide( false );
      }
      
      _dragonPointBoxAni.Hide( true );
      _dragonPointBoxAni2.Hide( true );
      
      if( isArena2)
      {
        _boxAni2.Hide( true );
        _arenaBonus2.Hide( false );
      }else
      {
        _boxAni2.Hide( false );
      }
    }else
    {
      _dragonPointBoxAni.Hide( false );
      _boxAni.Hide( true );
      _dragonPointBoxAni2.Hide( false );
      _boxAni2.Hide( true );
    }

    _rankText.Text = string.Empty;
    _rankText2.Text = string.Empty;
    _idText.Text = string.Empty;
    _idText2.Text = string.Empty;
    _nickName.Text = string.Empty;
    _nickName2.Text = string.Empty;
    ResetGCName();
    
    _boxAni.StopAnim();
    _boxAni2.StopAnim();
    _dragonPointBoxAni.StopAnim();
    _dragonPointBoxAni2.StopAnim();

    //Bonus Setting
    int killBonus = 0;
    int comboBonus = 0;
    int jewelBonus = 0;
    int jewelScore = 0;
    int multiplier = 0;
    // Fills _totalScore and _rank for the local player; the other out values are only local here.
    GameManager.Instance.CountFinalScore(out killBonus, out comboBonus, out jewelBonus, out jewelScore,
                                         out _totalScore, out _rank, out multiplier);

    // In a Game Center invite match, only the Game Center host records the rank in its profile; in
    // every other case the local profile always records it.
    if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay &&
       NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
    {
      if(NetworkManager.Instance._isGCHost)      
        GameManager.Instance.PlayerProfile.ChangeLevelRank( GameManager.Instance.SelectedStageId, _rank );
    }else
    {
      GameManager.Instance.PlayerProfile.ChangeLevelRank( GameManager.Instance.SelectedStageId, _rank );
    }

    // Fills the remote player's rank and nickname now, though _rankText2 is cleared again and
    // shown only in StartRankTextAni.
    GetOtherPlayerInfo();

    // GetNextLevel returning the current stage id is taken to mean that no later stage exists.
    string nextLevelID = GameManager.Instance.LevelManager.GetNextLevel( GameManager.Instance.SelectedStageId);
    _allStageCleared = GameManager.Instance.SelectedStageId.Equals(nextLevelID);
  }

  public void AfterBringIn( UIPanelBase panel, EZTransition transition)
  {
    StartCoroutine( StartSummaryAni() );
  }

  /// <summary>
  /// Searches every object tagged "Player" for one whose PlayerWarrior is not owned locally. If
  /// several match, the last one wins; if none match, _rank2 and the other-side texts keep their
  /// previous values.
  /// </summary>
  private void GetOtherPlayerInfo()
  {
    GameObject[] players = GameObject.FindGameObjectsWithTag( "Player" );
    foreach(GameObject player in players)
    {
      PlayerWarrior pw = player.GetComponent<PlayerWarrior>();
      if(!pw.IsMine)
      {
        _rank2 = pw.Rank;
        _rankText2.Text = _rank2;

        // Sets a provisional bonus text for the remote player; StartBonusOpenAni overwrites it.
        _bonusMoneyCount2 = GetBonus(_rank2);
        _moneyCount2.Text = LanguageTextManager.GetString("IDS_BONUS") + _bonusMoneyCount2.ToString();
        if(_gcAlias2 != null)
          _gcAlias2.renderer.enabled = false;
        _nickName2.Text = NetworkManager.Instance.GetPlayerNameFull(pw._NickName);
      }
    }
  }

  /// <summary>
  /// The host may advance, so it gets the next-level button; a client gets the spinner and the
  /// "wait for host" tip instead.
  /// </summary>
  public void SetButtonState(bool show)
  {
    _leftButton.Hide(!show);
    if(NetworkManager.Instance._isServer)
    {
      _middleButton.Hide(!show);
      _waitingIcon.Hide(true);
      _tipsText.Text = string.Empty;
    }else
    {
      _middleButton.Hide(true);
      _waitingIcon.Hide(!show);
      _tipsText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
    }

    // Clearing every stage overrides both roles: no next-level button, no spinner, and the
    // all-cleared tip.
    if(_allStageCleared)
    {
      _middleButton.Hide(true);
      _waitingIcon.Hide(true);
      _tipsText.Text = LanguageTextManager.GetString("IDS_ALL_LEVEL_CLEARED");
    }
  }
  
  /// <summary>
  /// Each step is awaited in turn, so the reveal order and total time are the sum of the step
  /// timings; sounds play between steps.
  /// </summary>
  private IEnumerator StartSummaryAni()
  {
    SoundManager.Instance.PlaySoundEffect("ui_summary_victory");
    yield return StartCoroutine( StartTitleAni() );
    yield return StartCoroutine( StartNameAni() );
    yield return StartCoroutine( StartRankAni() );
    SoundManager.Instance.PlaySoundEffect("ui_summary_rank");
    yield return StartCoroutine( StartRankTextAni() );
    yield return StartCoroutine( StartBonusAppearAni() );
    SoundManager.Instance.PlaySoundEffect("ui_summary_bonus");
    yield return StartCoroutine( StartBonusOpenAni() );

    // Inventory alerts, buttons and mission data are sent only after the whole chain ends, so a
    // Hide before then skips them.
    CombatController.Instance.AlertAddItemToInventory();
    SetButtonState(true);
    
    // Send Mission Data
    IntentionManager.Instance.isCombatFinish = true;
    IntentionManager.Instance.onExitCombat();
  }
  
  private IEnumerator StartNameAni()
  {
    // The local player with _NID 0 is labeled 1P and the other side 2P; any other _NID swaps the
    // labels.
    if(CombatController.Instance.PlayerController._NID == 0)
    {
      _idText.Text = "1P";
      _idText2.Text = "2P";
    }else
    {
      _idText.Text = "2P";
      _idText2.Text = "1P";
    }

    if(_gcAlias != null)
      _gcAlias.renderer.enabled = false;
    _nickName.Text = NetworkManager.Instance.GetPlayerNameFull( CombatController.Instance.PlayerController._NickName );
    _namePanel.BringIn();
    _namePanel2.BringIn();
    yield return new WaitForSeconds( _titleSetpTime );
  }

  private IEnumerator StartTitleAni()
  {
    _titlePanel.BringIn();
    yield return new WaitForSeconds( _titleSetpTime );
  }
  
  private IEnumerator StartRankAni()
  {
    _rankPanel.BringIn();
    _rankPanel2.BringIn();
    yield return new WaitForSeconds( _rankStepTime );
  }

  private IEnumerator StartRankTextAni()
  {
    // The ranks worked out in SetupVictory become visible only at this step.
    _rankText.Text = _rank;
    _rankText2.Text = _rank2;
    _rankTextPanel.BringIn();
    _rankTextPanel2.BringIn();
    yield return new WaitForSeconds( _rankTextAniTime );
  }

  private IEnumerator StartBonusAppearAni()
  {
    _bonusPanel.BringIn();
    _bonusPanel2.BringIn();
    yield return new WaitForSeconds( _bonusAppearTime );
  }
  
  /// <summary>
  /// Opens the box animations, waits _bonusOpenAniTime, then sets the reward texts. Only the local
  /// player's reward is added to the profile or wallet here.
  /// </summary>
  private IEnumerator StartBonusOpenAni()
  {
    bool isDragon = CombatController.Instance.IsDragonLevel();
    int index = BossRushManager.Instance.getIndex(GameManager.Instance.SelectedStageId);
    bool isArena = CombatController.Instance.IsArenaLevel() && GameManager.Instance.CanSelfGetArenaReward;
    bool isArena2 = CombatController.Instance.IsArenaLevel() && GameManager.Instance.CanOtherGetArenaReward;
    if(!isDragon)
    {
      _dragonPointBoxAni.Hide( true );
      if(isArena)
      {
        _boxAni.Hide( true );
        _arenaBonus.Hide( false );
      }else
      {
        _boxAni.Hide( false );
        _boxAni.PlayAnim( 0 );
        _arenaBonus.Hide( true );
      }

      _dragonPointBoxAni2.Hide( true );
      if(isArena2)
      {
        _boxAni2.Hide( true );
        _arenaBonus2.Hide( false );
      }else
      {
        _boxAni2.Hide( false );
        _boxAni2.PlayAnim( 0 );
        _arenaBonus2.Hide( true );
      }
    }else
    {
      _dragonPointBoxAni.Hide( false );
      _boxAni.Hide( true );
      _dragonPointBoxAni.PlayAnim( 0 );

      _dragonPointBoxAni2.Hide( false );
      _boxAni2.Hide( true );
      _dragonPointBoxAni2.PlayAnim( 0 );
    }

    _boxFlash.Play();
    _boxFlash2.Play();

    yield return new WaitForSeconds( _bonusOpenAniTime );

    // Resets both counts to the rank money before the arena or dragon branches may replace them.
    _bonusMoneyCount = GetBonus(_rank);
    _bonusMoneyCount2 = GetBonus(_rank2);

    if(!isDragon)
    {
      bool isHc = false;
      // The arena reward comes from BossRushManager at the stage's index; isHc chooses hard
      // currency, paid through GWalletHelper, or soft currency, added to the profile, and switches
      // the matching icon.
      if(isArena)
      {
        _bonusMoneyCount = BossRushManager.Instance.getReward(out isHc, index);
        _moneyCount.Text = _bonusMoneyCount.ToString();
        _bonusScIcon.Hide( isHc );
        _bonusHcIcon.Hide( !isHc );
        if(isHc)
        {
          PopupManager.Instance.ShowHcScPopup(_bonusMoneyCount, 0, _boxAni.transform.position);
          GWalletHelper.AddCurrency( _bonusMoneyCount, "CREDIT_IN_GAME_AWARD", "Boss Rush Bonus");
        }else
        {
          PopupManager.Instance.ShowHcScPopup(0, _bonusMoneyCount, _boxAni.transform.position);
          GameManager.Instance.PlayerProfile.AddSoftCurrency( _bonusMoneyCount );
        }
      }else
      {
        _moneyCount.Text = LanguageTextManager.GetString( "IDS_BONUS" ) + _bonusMoneyCount.ToString();
      }
      
      // The other side's arena reward is only shown. isHc is reused from the getReward call made
      // here, not from the local player's call.
      if(isArena2)
      {
        _bonusMoneyCount2 = BossRushManager.Instance.getReward(out isHc, index);
        _moneyCount2.Text = _bonusMoneyCount2.ToString();
        _bonusScIcon2.Hide( isHc );
        _bonusHcIcon2.Hide( !isHc );
      }else
      {
        _moneyCount2.Text = LanguageTextManager.GetString( "IDS_BONUS" ) + _bonusMoneyCount2.ToString();
      }
    }else
    {

      string levelId = GameManager.Instance.SelectedStageId;
      // Takes the pool for rank "A" from GetDragonPointAward and splits it by the local player's
      // share of damage, looked up by _NID in DamagePercentFromPlayer.
      int dragonPointAwarded = GameManager.Instance.GetDragonPointAward(levelId, "A", true);
      int nId = CombatController.Instance.PlayerController._NID;

      float damagePercentSelf = CombatController.Instance.DamagePercentFromPlayer[nId];
      // The cast truncates, so any remainder goes to the other side: a pool of 100 at 0.375 gives
      // self 37 and other 63.
      int dragonPointAwardedSelf = (int)(dragonPointAwarded * damagePercentSelf);
      int dragonPointAwardedOther = dragonPointAwarded - dragonPointAwardedSelf;
      
      _moneyCount.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_SUMMARY") + " " + dragonPointAwardedSelf.ToString();
      _moneyCount2.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_SUMMARY") + " " + dragonPointAwardedOther.ToString();

      // Only the local share is added to the profile before the leaderboard report.
      GameManager.Instance.PlayerProfile.DragonPoint += dragonPointAwardedSelf;

      CombatController.Instance.ReportDragonPointLeaderboard();
    }
  }

  /// <summary>
  /// Maps a rank letter to its money award from LateGameConst; the match is case-sensitive, and an
  /// unknown or empty rank returns 0.
  /// </summary>
  public int GetBonus(string rank)
  {
    int reward = 0;
    switch (rank)
    {
    case "D": 
      reward =  GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_D; 
      break;
    case "C": 
      reward =  GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_C; 
      break;
    case "B": 
      reward =  GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_B; 
      break;
    case "A": 
      reward =  GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_A; 
      break;
    case "S": 
      reward =  GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_S; 
      break;
    }

    return reward;
  }

  /// <summary>
  /// Destroys any main texture on the two alias renderers' shared materials. Both alias objects
  /// must have a Renderer, and the change reaches every renderer that uses those materials.
  /// </summary>
  private void ResetGCName()
  {
    Texture text = _gcAlias.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
    if(text != null)
    {
      Destroy(text);
      text = null;
    }

    text = _gcAlias2.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
    if(text != null)
    {
      Destroy(text);
      text = null;
    }
  }
}
