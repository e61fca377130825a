/*
 * Owns every mission group and decides when missions are finished. Awake splits the items of the
 * MissionDataList assets into MissionDataBase groups. CheckMission later compares player profile
 * counters with each unfinished mission's target, sets finished flags, and posts one notification
 * giving how many more missions are counted. Helper methods answer UI questions about each group's
 * current mission, such as whether any is new or claimable, and ReportAllReportAchievements sends
 * achievements for claimed missions once the platform's list has loaded.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public class MissionManager : MonoBehaviour {
    public MissionDataList[] _dataList;
    public List<MissionDataBase> _databases = null;
    private static MissionManager _instance = null;
    public static MissionManager Instance {
        get {
            // Searched for in the scene when accessed before Awake has set it.
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(MissionManager)) as MissionManager;
            }
            return _instance;
        }
    }

    public MissionDataList[] DataList {
        get {
            return _dataList;
        }
    }

    public List<MissionDataBase> Databases {
        get {
            return _databases;
        }
    }
	
	/// <summary>
	/// Baseline from getSpecialMissionCount, where -1 means not yet measured. The first
	/// CheckMission measures it before checking, so missions finished earlier do not trigger a
	/// notification.
	/// </summary>
	private int _finishedMissionNumber;

    void Awake() {
        _instance = this;
		_finishedMissionNumber = -1;

        _databases = new List<MissionDataBase>();
        
        List<MissionData> dataList = new List<MissionData>();
		// Items go into the current batch until Group changes between consecutive items, across
		// all assets in order. For example, groups 1,1,2,2,1 give three databases, with the last 1
		// kept apart from the first.
		int lastGroup = -1;
        foreach (MissionDataList dataDefinitionList in _dataList) {
            foreach (MissionData item in dataDefinitionList.Items) {
				if (lastGroup != -1 && lastGroup != item.Group) {
					MissionDataBase tempData = new MissionDataBase(dataList);
					_databases.Add(tempData);
					dataList = new List<MissionData>();
				}
				lastGroup = item.Group;
				dataList.Add(item);
            }
        }
		// The final batch is always added, so even with no items at all there is one empty
		// database.
		_databases.Add(new MissionDataBase(dataList));
    }
	/// <summary>
	/// Gets the finished mission count.
	/// </summary>
	/// <returns>
	/// The finished mission count.
	/// </returns>
	public int GetFinishedMissionCount() {
		int count = 0;
		foreach (MissionDataBase datasBase in _databases) {
            foreach (var data in datasBase.Database.Values) {
                if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id)) {
                    count++;
                }
            }
			
        }
		return count;
	}
    /// <summary>
    /// Sum of each group's getSpecialCount, used as the progress figure for finish notifications.
    /// </summary>
    private int getSpecialMissionCount() {
        int count = 0;
        foreach (MissionDataBase dataBase in _databases) {
            count += dataBase.getSpecialCount();
        }
        return count;
    }
    /// <summary>
    /// Matches each group's current mission by reference, advances that group with
    /// setCurrentMission and returns its new current mission; returns null when no group's current
    /// mission is this object.
    /// </summary>
    public MissionData changeCurrentMissiont(MissionData data) {
        foreach (MissionDataBase dataBase in _databases) {
            if (dataBase.getCurrentMission() == data) {
                dataBase.setCurrentMission();
                return dataBase.getCurrentMission();
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the mission from the first group that holds the id, or null.
    /// </summary>
    public MissionData getMissionById(string id) {
        foreach (MissionDataBase dataBase in _databases) {
            if (dataBase[id] != null) {
                return dataBase[id];
            }
        }
        return null;
    }
	#region PlayerProfile helper functions
	/// <summary>
	/// Only each group's current mission is checked, not every mission; print logs the id that was
	/// found.
	/// </summary>
	public bool HasNewMission () {
		bool isNew = false;
		foreach (MissionDataBase database in _databases) {
            MissionData data = database.getCurrentMission();
			if (GameManager.Instance.PlayerProfile.MissionIsNew(data.Id)) {
                print(data.Id);
				isNew = true;
				break;
			}
		}
		return isNew;
    }
    /// <summary>
    /// Recomputes every group's current index from the profile flags.
    /// </summary>
    public void setAllCurrentMission() {
        foreach (MissionDataBase dataBase in _databases) {
            dataBase.setCurrentMission();
        }
    }
    /// <summary>
    /// True when some group's current mission is finished but not yet claimed.
    /// </summary>
    public bool HasCanGetRewardMission() {
        bool canGetReward = false;
        foreach (MissionDataBase dataBase in _databases) {
            MissionData data = dataBase.getCurrentMission();
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && !GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id)) {
                canGetReward = true;
                break;
            }
        }
        return canGetReward;
    }
	
	/// <summary>
	/// Clears the new flag on every mission in every group, not only on current ones.
	/// </summary>
	public void SetAllMissionIsNotNew() {
		foreach (MissionDataBase datasBase in _databases) {
            foreach (var data in datasBase.Database.Values) {
				GameManager.Instance.PlayerProfile.SetMissionNewFlag(data.Id, false);
			}
			
        }
	}
	
	public void ReportAllReportAchievements() {
		// Needs an active platform, network reachability and a signed-in user; this method does
		// not authenticate on its own.
		if (Social.Active != null && Application.internetReachability != NetworkReachability.NotReachable && Social.localUser.authenticated) {
			// Achievements load asynchronously, and all the work happens in this callback.
			Social.LoadAchievements (achievements => {
				if (achievements != null && achievements.Length > 0) {
					Debug.Log (achievements.Length + " achievements returned");
					foreach (MissionDataBase database in _databases) {
			           foreach (var data in database.Database.Values) {
							if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id)) {
								if (!string.IsNullOrEmpty(data.AchievementId) &&  data.AchievementId != "0") {
									bool alreadyReported = false;
									foreach (IAchievement achievement in achievements) {
										if (achievement.id == data.AchievementId) {
											alreadyReported = true;
											break;
										}
									}
									
									// Missions without a match in the loaded list are reported at
									// 100 percent; matched ones are only logged.
									if (!alreadyReported) {
										IAchievement myAchievement = Social.CreateAchievement();
										myAchievement.id = data.AchievementId;
										myAchievement.percentCompleted = 100.0;
										 myAchievement.ReportProgress(result => {
											 if (result)
											 	Debug.Log ("Successfully reported progress");
											 else
												Debug.Log ("Failed to report progress");
										 });
									} else {
										Debug.Log ("Already reported :" + data.AchievementId);	
									}
								}
							}
						}
						
					}
					
				} else {
					// When no list comes back, every finished, claimed mission with an achievement
					// id is reported.
					Debug.Log ("No achievements returned");
					
					foreach (MissionDataBase database in _databases) {
			           foreach (var data in database.Database.Values) {
							if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id)) {
								if (!string.IsNullOrEmpty(data.AchievementId) && data.AchievementId != "0") {
									IAchievement myAchievement = Social.CreateAchievement();
									myAchievement.id = data.AchievementId;
									myAchievement.percentCompleted = 100.0;
									 myAchievement.ReportProgress(result => {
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
			});
		}
	}
	
	#endregion
	
    public void CheckMission() {
        // -1 means every group is checked.
        CheckMission(-1);
    }
    public void CheckMission(int type) {
		if (_finishedMissionNumber == -1) {
			_finishedMissionNumber = getSpecialMissionCount();
		}
        foreach (MissionDataBase datasBase in _databases) {
            // The filter compares the requested type with the group's current mission only, so a
            // group is skipped when its current mission has a different type, even if later
            // missions match.
            if (type != -1 && type != (int)datasBase.getCurrentMission().Type) {
                continue;
            }
            // Starts at the group's current index, so earlier missions are not checked again, and
            // finished ones in the range are skipped.
            for (int i = datasBase.getCurrentMissionIndex(); i < datasBase.DataList.Count; i++) {
                MissionData data = datasBase.DataList[i];
                if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id)) {
                    continue;
                }

                switch (data.Type) {
                    case MissionType.KillEnemy:
                        CheckKillEnemy(data);
                        break;
                    case MissionType.FinishTower:
                        CheckFinishTower(data);
                        break;
                    case MissionType.CollectCoins:
                        CheckCollectCoins(data);
                        break;
                    case MissionType.Levelup:
                        CheckLevelup(data);
                        break;
                    case MissionType.UpgradeWeapon:
                        CheckUpgradeWeapon(data);
                        break;
                    case MissionType.MultiPlay:
                        CheckMultiPlay(data);
                        break;
                    case MissionType.SkillUpgrade:
                        CheckSkillUpgrade(data);
                        break;
                    case MissionType.FloorClear:
                        CheckFloorClear(data);
                        break;
                    case MissionType.Combo:
                        CheckCombo(data);
                        break;
                    default:
                        break;
                }
            }
        }
		// Example: a baseline of 4 and a count of 6 after checking gives the hint formatted with
		// 2. The baseline is then updated, so the same finishes are never announced twice.
		int missionNumber = getSpecialMissionCount();
		if (missionNumber > _finishedMissionNumber) {
			string finishString = LanguageTextManager.GetString("IDS_QUEST_FINISH_HINT");
			finishString = string.Format(finishString, (missionNumber - _finishedMissionNumber) + string.Empty);
			NotificationConfig.createNotification(finishString, 3f);
		}
		_finishedMissionNumber = missionNumber;
    }

    private void CheckKillEnemy(MissionData data) {
        if (data.Type != MissionType.KillEnemy) {
            return;
        }
        // An enemy type with no entry counts as zero kills and cannot finish the mission.
        if ((GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType) && GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType] >= data.TargetNumber) ) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    private void CheckFinishTower(MissionData data) {
        if (data.Type != MissionType.FinishTower) {
            return;
        }
        // A tower mission needs one win of the level it names (MissionSuccess counts wins per
        // level id, so the data names the tower's last floor); TargetNumber is not used here.
        if (GameManager.Instance.PlayerProfile.LevelPlayerTimes.ContainsKey(data.SubMissionType) && GameManager.Instance.PlayerProfile.LevelPlayerTimes[data.SubMissionType] >= 1) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    private void CheckCollectCoins(MissionData data) {
        if (data.Type != MissionType.CollectCoins) {
            return;
        }
        if (GameManager.Instance.PlayerProfile.TotalSc >= data.TargetNumber) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    private void CheckLevelup(MissionData data) {
        if (data.Type != MissionType.Levelup) {
            return;
        }
        if (GameManager.Instance.PlayerProfile.CurrentLevel >= data.TargetNumber) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }
	
	/// <summary>
	/// Counts dictionary entries, so duplicate ids within a group are counted once.
	/// </summary>
	public int getMissionCount () {
		int number = 0;
		foreach (MissionDataBase datasBase in _databases) {
            number += datasBase.Count();
        }
		return number;	
	}

    private void CheckUpgradeWeapon(MissionData data) {
        if (data.Type != MissionType.UpgradeWeapon) {
            return;
        }
        if (GameManager.Instance.PlayerProfile.UpgradeWeaponTimes >= data.TargetNumber) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    private void CheckMultiPlay(MissionData data) {
        if (data.Type != MissionType.MultiPlay) {
            return;
        }
        if (GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes >= data.TargetNumber) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    private void CheckSkillUpgrade(MissionData data) {
        if (data.Type != MissionType.SkillUpgrade) {
            return;
        }
        if (GameManager.Instance.PlayerProfile.UpgradeSkillTimes >= data.TargetNumber) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    private void CheckFloorClear(MissionData data) {
        if (data.Type != MissionType.FloorClear) {
            return;
        }
        int num = 0;
        // Adds up the play counts of all levels, the same total the card shows.
        foreach (int times in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Values) {
            num += times;
        }
        if (num >= data.TargetNumber) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }

    private void CheckCombo(MissionData data) {
        if (data.Type != MissionType.Combo) {
            return;
        }
        if (GameManager.Instance.PlayerProfile.MaxCombo >= data.TargetNumber) {
            GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(data.Id, true);
        }
    }
}
