/*
 * Drives one mission card in the mission list. FillData stores a MissionData, then SetupItemCard
 * builds the icon, star row, progress bar and texts, and UpdateItemCard sets the visuals for one
 * of three states: unfinished, finished but unclaimed, or claimed. All progress and flags are read
 * from GameManager.Instance.PlayerProfile, so the card keeps no progress of its own. Tapping the
 * reward button runs GetReward. It pays the reward, saves, asks MissionUIController for the
 * mission that should take this card's place and refills the card. It then reports claimed
 * achievements to the social platform, signing the local user in first when needed.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ItemMissionCardController : MonoBehaviour {
    public GameObject	    _starPrefab;
    /// <summary>
    /// Prefab placed on the star anchors beyond the star level, as the unlit counterpart of
    /// _starPrefab.
    /// </summary>
    public GameObject	    _empatStarPrefab;
    public PackedSprite	    _bg;
    public PackedSprite	    _finishedMark;
	public PackedSprite		_newIcon;
    public Transform 	    _iconAnchor;
    /// <summary>
    /// Only the first five anchors get a star; any further anchors stay empty after their children
    /// are destroyed.
    /// </summary>
    public Transform[]	    _starAnchors;
    public UIProgressBar    _progressBar;
	
	public SpriteText	    _desText;
	public SpriteText	    _countText;
	public SpriteText	    _rewardText;
	public SpriteText	    _buttonText;
	/// <summary>
	/// Found in Awake under the child path button/labelText, not assigned in the inspector, so the
	/// prefab must keep that hierarchy.
	/// </summary>
	private SpriteText		_btnNameText;
    public UIButton 	    _btnGetReward;
	
	public Color _panelUnfinishedColor = Color.white;
	public Color _panelFinishedColor = Color.white;
	public Color _desUnfinishedColor = Color.white;
	public Color _desFinishedColor = Color.white;

    public float _intervalPixel     = 5f;
    /// <summary>
    /// Mission shown by this card; null until FillData, and SetupItemCard and UpdateItemCard do
    /// nothing while it is null.
    /// </summary>
    private MissionData _data        = null;
    /// <summary>
    /// Current icon instance, kept so that the next SetupItemCard can destroy it before making a
    /// new one.
    /// </summary>
    private GameObject _itemIcon    = null;
	
	void Awake() {
		if (_btnGetReward != null) {
			// The button calls GetReward by this name string, so renaming that method means
			// changing the string too.
			_btnGetReward.scriptWithMethodToInvoke = this;
            _btnGetReward.methodToInvoke = "GetReward";
		}
		
		_btnNameText = transform.FindChild("button/labelText").gameObject.GetComponent<SpriteText>();
	}
	
	void Start () {
		// Localized caption for the reward button.
		_buttonText.Text = LanguageTextManager.GetString("IDS_REWARD");
	}
	
	/// <summary>
	/// Setup must run before the update: UpdateItemCard overrides the progress bar's visibility in
	/// some states and replaces the count text that setup wrote.
	/// </summary>
	public void FillData(MissionData data) {
		_data = data;
		SetupItemCard();
        UpdateItemCard();
	}
	
    public void FreeData() {
    }
	private void SetupItemCard() {
        if (_data != null) {
			// Any icon made earlier is removed; a new one is made only when the mission has an icon prefab.
            if (_itemIcon != null) {
                Destroy(_itemIcon);
            }
			if (_data.ThumbIconPrefab != null) {
                _itemIcon = Instantiate(_data.ThumbIconPrefab) as GameObject;
                _itemIcon.transform.parent = _iconAnchor;
                _itemIcon.transform.localPosition = Vector3.zero;
            }
			
			//generate star level
			

            foreach (Transform starAnchor in _starAnchors) {
                foreach (Transform c in starAnchor) {
                    Destroy(c.gameObject);
                }
            }
            int starLevel = _data.StarLevel;
            // A finished mission shows FinishStarLevel instead of StarLevel.
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(_data.Id)) {
                starLevel = _data.FinishStarLevel;
            }
            for (int i = 0; i < _starAnchors.Length; i++) {
                if (i >= 5) {
                    break;
                }
                GameObject starObj = null;
                // Example: starLevel 3 with five anchors gives three _starPrefab copies and then
                // two _empatStarPrefab copies; a starLevel of five or more lights them all.
                if (i < starLevel) {
                    starObj = Instantiate(_starPrefab) as GameObject;
                } else {
                    starObj = Instantiate(_empatStarPrefab) as GameObject;
                }
                starObj.transform.parent = _starAnchors[i];
                starObj.transform.localPosition = Vector3.zero;
                starObj.transform.localScale = new Vector3(1, 1, 1);
            }
			
			//generate progress bar
			float missionNum = getMissionValue(_data);
			string countString;
			if (missionNum < 0) {
				_progressBar.Hide(true);
				countString = string.Empty;
			} else {
				_progressBar.Hide(false);
				// Capped at the target so the bar never passes full. For example, 12 of 10 becomes
				// 10/10 with a value of 1, while 7 of 10 gives 7/10 and 0.7.
				if (missionNum > _data.TargetNumber) {
					missionNum = _data.TargetNumber;
				}
				countString = missionNum + "/" + _data.TargetNumber;
				_progressBar.Value = missionNum/_data.TargetNumber;
			}

            
			//set text
			_desText.Text = GetDescriptionText(_data);
			// When called through FillData, this is overwritten moments later by GetCountText in
			// UpdateItemCard.
			_countText.Text = countString;
			_rewardText.Text = StringUtils.GetSplitNumberString(_data.Reward);
        }
    }
    /// <summary>
    /// Can be called on its own, for example after a reward is claimed, without rebuilding the icon
    /// and stars.
    /// </summary>
    public void UpdateItemCard() {
        if (_data != null && GameManager.Instance != null) {
			if (GameManager.Instance.PlayerProfile.MissionIsNew(_data.Id)) {
				_newIcon.Hide(false);
			} else {
				_newIcon.Hide(true);
			}
			
			
			// A claimed mission shows the finished mark and hides the button, reward and progress.
			// A finished, unclaimed mission shows an enabled button. An unfinished mission shows
			// the button disabled so it cannot be tapped yet.
			if (GameManager.Instance.PlayerProfile.MissionIsFinished(_data.Id)) {
                if (GameManager.Instance.PlayerProfile.MissionHasGetReward(_data.Id)) {
                    _finishedMark.Hide(false);
					_bg.SetColor(_panelFinishedColor);
					_desText.SetColor(_desFinishedColor);
                    _btnGetReward.Hide(true);
                    _btnGetReward.controlIsEnabled = false;
                    _rewardText.Hide(true);
					_btnNameText.Hide(true);
					_progressBar.Hide(true);
                } else {
                    _finishedMark.Hide(true);
					_bg.SetColor(_panelFinishedColor);
					_desText.SetColor(_desFinishedColor);
                    _btnGetReward.Hide(false);
                    _btnGetReward.controlIsEnabled = true;
                    _rewardText.Hide(false);
					_btnNameText.Hide(false);
					_progressBar.Hide(false);
                }
            } else {
                // The progress bar's visibility is not touched in this branch, so it keeps what
                // SetupItemCard chose.
                _finishedMark.Hide(true);
				_bg.SetColor(_panelUnfinishedColor);
				_desText.SetColor(_desUnfinishedColor);
                _btnGetReward.Hide(false);
                _btnGetReward.controlIsEnabled = false;
                _rewardText.Hide(false);
				_btnNameText.Hide(false);
				
			}
			
			//progress bar
			_countText.Text = GetCountText(_data);
        }
    }
	
    /// <summary>
    /// Invoked by the button through methodToInvoke; the guard means a second tap after claiming
    /// pays nothing.
    /// </summary>
    private void GetReward() {
        if (GameManager.Instance.PlayerProfile.MissionIsFinished(_data.Id) && !GameManager.Instance.PlayerProfile.MissionHasGetReward(_data.Id)) {
			// The reward flag is set right after the currency is added, and Save below writes
			// both; without the flag the same reward could be claimed again.
			GameManager.Instance.PlayerProfile.AddSoftCurrency(_data.Reward);
            
			GameManager.Instance.PlayerProfile.SetMissionGetRewardFlag(_data.Id, true);
            UpdateItemCard();
			
			FlurryManager.Instance.SendEvent_QuestGetReward(GameManager.Instance.PlayerProfile.CurrentLevel, _data.Id);
			
			// Talking Data for reward mission
			PluginManager.Instance.trackGainSc("Task", _data.Reward);

			GameManager.Instance.Save();
			
			SoundManager.Instance.PlaySoundEffect("ui_inventory_sell");
			
			if (MissionUIController.Instance != null) {
				// The mission UI supplies the mission that should now occupy this card, and
				// FillData rebuilds the whole card for it.
				FillData(MissionUIController.Instance.updateCardAfterGetReward(_data));
            }
			
			// Runs only after the card has been refilled.
			BeginReportAchievements();
        }
    }
	
	private void BeginReportAchievements() {
		 // Nothing is reported when no social platform is active.
		 if (Social.Active != null) {
 
			// Authenticate if we are not already
			if (!Social.localUser.authenticated) {
				// Authentication completes later through ProcessAuthentication, which reports only
				// on success.
				Social.localUser.Authenticate(ProcessAuthentication);

			} else {
				ReportAchievements();
			}
		 }
	}
	
	private void ProcessAuthentication (bool success) {
	 if (success) {
		 ReportAchievements();
	 } else
		 Debug.Log ("SocialPlatform Authentication failed");
	}

	/// <summary>
	/// Reports every mission that is finished and claimed, not just this card's, each at 100
	/// percent. An AchievementId that is empty or "0" marks a mission with no achievement.
	/// </summary>
	private void ReportAchievements() {
        if (MissionManager.Instance != null) {
            foreach (MissionDataBase database in MissionManager.Instance.Databases) {
                foreach (var data in database.Database.Values) {
					if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id)) {
						if (!string.IsNullOrEmpty(data.AchievementId) &&  data.AchievementId != "0") {
							 IAchievement achievement = Social.CreateAchievement();
							 achievement.id = data.AchievementId;
							 achievement.percentCompleted = 100.0;
							 // The callback only logs the outcome; a failed report is not retried
							 // here.
							 achievement.ReportProgress((bool result) => {
								 if (result)
								 	Debug.Log ("Successfully reported progress");
								 else
									Debug.Log ("Failed to report progress");
							 });
							
						}
					}
                }
            }
        }
	}
	
	/// <summary>
	/// Description is a localized format string whose placeholders are filled per type. KillEnemy
	/// gets the localized enemy name as {0} and the target as {1}, FinishTower gets the name of the
	/// tower of the level it names, CollectCoins gets the target formatted by
	/// StringUtils.GetSplitNumberString, and the rest get the target number.
	/// </summary>
	private string GetDescriptionText(MissionData data) {
		string description = string.Empty;
		string subType = string.Empty;
		string numberString = string.Empty;
		string des = string.Empty;
		
		// Returns an empty string before GameManager exists, and for any type not handled below.
		if (GameManager.Instance == null) {
			return description;
		}

		switch (data.Type) {
        case MissionType.KillEnemy:
			subType = LanguageTextManager.GetString(data.SubMissionType);
			numberString = data.TargetNumber.ToString();
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType, numberString);
            break;
        case MissionType.FinishTower:
			subType = GameManager.Instance.GetTowerName(GameManager.Instance.LevelManager[data.SubMissionType]._towerId);
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType);
            break;
        case MissionType.CollectCoins:
			subType = StringUtils.GetSplitNumberString((int)data.TargetNumber);
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType);
            break;
        case MissionType.Levelup:
			subType = data.TargetNumber.ToString();
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType);
            break;
        case MissionType.UpgradeWeapon:
			subType = data.TargetNumber.ToString();
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType);
            break;
        case MissionType.MultiPlay:
			subType = data.TargetNumber.ToString();
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType);
        	break;
        case MissionType.SkillUpgrade:
			subType = data.TargetNumber.ToString();
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType);
			break;
        case MissionType.FloorClear:
			subType = data.TargetNumber.ToString();
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType);
            break;
        case MissionType.Combo:
			subType = data.TargetNumber.ToString();
			des = LanguageTextManager.GetString(data.Description);
			description = string.Format(des, subType);
            break;
        default:
            break;
        }
		
		return description;
	}
	
	/// <summary>
	/// Reads the player's current counter for the mission's type; -1 for unhandled types tells
	/// SetupItemCard to hide the progress bar.
	/// </summary>
	private float getMissionValue(MissionData data) {
		switch (data.Type) {
        case MissionType.KillEnemy:
			if (GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType) ) {
                return GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType];
            }
            return 0;			
		case MissionType.FinishTower:
			// A tower mission counts as complete once the tower has any play record, so this
			// returns the target and fills the bar; otherwise it returns 0.
			if (GameManager.Instance.PlayerProfile.LevelPlayerTimes.ContainsKey(data.SubMissionType)) {
                return data.TargetNumber;
            }
            return 0;
		case MissionType.CollectCoins:
            return GameManager.Instance.PlayerProfile.TotalSc;
        case MissionType.Levelup:
            return GameManager.Instance.PlayerProfile.CurrentLevel;
        case MissionType.UpgradeWeapon:
            return GameManager.Instance.PlayerProfile.UpgradeWeaponTimes;
        case MissionType.MultiPlay:
            return GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes;
        case MissionType.SkillUpgrade:
            return GameManager.Instance.PlayerProfile.UpgradeSkillTimes;
        case MissionType.FloorClear:
            // Floor clears add up the play counts of every level; for example, counts of 2, 3 and
            // 1 give 6.
            int num = 0;
            foreach (int times in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Values) {
                num += times;
            }
            return num;
        case MissionType.Combo:
            return GameManager.Instance.PlayerProfile.MaxCombo;
        default:
            break;
        }
        return -1;
	}
	
	/// <summary>
	/// Builds "current/target" with the current value capped at the target, so 15 kills on a
	/// 10-kill mission reads 10/10. An unhandled type yields an empty string.
	/// </summary>
	private string GetCountText(MissionData data) {
		string countText = string.Empty;
		if (GameManager.Instance == null) {
			return countText;	
		}
		
		// A claimed mission shows no count.
		if (GameManager.Instance.PlayerProfile.MissionIsFinished(_data.Id) && GameManager.Instance.PlayerProfile.MissionHasGetReward(_data.Id)) {
            return countText;
        }
		
        switch (data.Type) {
        case MissionType.KillEnemy:
            if (GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType) ) {
                if (GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType] >= data.TargetNumber) {
                    countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
                } else {
                    countText = GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType].ToString() + @"/" + data.TargetNumber.ToString();
                }
            } else {
                // An enemy that was never killed has no dictionary entry and shows 0.
                countText = "0" + "/" + data.TargetNumber.ToString();
            }
            break;
        case MissionType.FinishTower:
            if (GameManager.Instance.PlayerProfile.LevelPlayerTimes.ContainsKey(data.SubMissionType)) {
                if (GameManager.Instance.PlayerProfile.LevelPlayerTimes[data.SubMissionType] >= data.TargetNumber) {
                    countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
                } else {
                    countText = GameManager.Instance.PlayerProfile.LevelPlayerTimes[data.SubMissionType].ToString() + @"/" + data.TargetNumber.ToString();
                }
            } else {
                countText = "0" + @"/" + data.TargetNumber.ToString();
            }
            break;
        case MissionType.CollectCoins:
            if (GameManager.Instance.PlayerProfile.TotalSc >= data.TargetNumber) {
                countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
            } else {
                countText = GameManager.Instance.PlayerProfile.TotalSc.ToString() + @"/" + data.TargetNumber.ToString();
            }
            break;
        case MissionType.Levelup:
            if (GameManager.Instance.PlayerProfile.CurrentLevel >= data.TargetNumber) {
                countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
            } else {
                countText = GameManager.Instance.PlayerProfile.CurrentLevel.ToString() + @"/" + data.TargetNumber.ToString();
            }
            break;
        case MissionType.UpgradeWeapon:
            if (GameManager.Instance.PlayerProfile.UpgradeWeaponTimes >= data.TargetNumber) {
                countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
            } else {
                countText = GameManager.Instance.PlayerProfile.UpgradeWeaponTimes.ToString() + @"/" + data.TargetNumber.ToString();
            }
            break;
        case MissionType.MultiPlay:
            if (GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes >= data.TargetNumber) {
                countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
            } else {
                countText = GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes.ToString() + @"/" + data.TargetNumber.ToString();
            }
        	break;
        case MissionType.SkillUpgrade:
            if (GameManager.Instance.PlayerProfile.UpgradeSkillTimes >= data.TargetNumber) {
                countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
            } else {
                countText = GameManager.Instance.PlayerProfile.UpgradeSkillTimes.ToString() + @"/" + data.TargetNumber.ToString();
            }
			break;
        case MissionType.FloorClear:
            int num = 0;
            foreach (int times in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Values) {
                num += times;
            }
            if (num >= _data.TargetNumber) {
                countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
            } else {
                countText = num.ToString() + @"/" + data.TargetNumber.ToString();
            }
            break;
        case MissionType.Combo:
            if (GameManager.Instance.PlayerProfile.MaxCombo >= _data.TargetNumber) {
                countText = data.TargetNumber.ToString() + @"/" + data.TargetNumber.ToString();
            } else {
                countText = GameManager.Instance.PlayerProfile.MaxCombo.ToString() + @"/" + data.TargetNumber.ToString();
            }
            break;
        default:
            break;
        }
		return countText;
	}
}
