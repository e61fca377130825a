/*
 * Keeps the tutorial's progress: the tutorial level (played first by a new player), the home
 * screen UI tutorial walked through named steps ("show_summary_10" ... "after_buy_110"), and the
 * skill, block and upgrade-failure prompts. Each part has an active flag that screens set and a
 * finished flag that is saved with the game (Save/Load under "Tutorial"). Tutorial trigger zones
 * of the level report to HandleTrigger, and the combat buttons report to OnPressButton.
 */
using System;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	[Serializable]
	public class TipInfo
	{
		// Skill and tower ids whose unlock shows a "new" tip on the home screen.
		public string[] _unlockSkills = new string[0];
		public string[] _unlockTowers = new string[0];
	}

	[Serializable]
	public class TutorialTip
	{
		public TipInfo _tipInfo = new TipInfo();
	}

	public TutorialTip _tutorialTip = new TutorialTip();

	private static TutorialManager _instance = null;

	// Saved progress.
	private static bool _isTutorialLevelFinish = false;
	private static bool _isTutorialUIFinish = false;
	private static bool _isTutorialSkillFinish = false;
	private static bool _isTutorialBlockFinish = false;
	private static bool _isTutorialUpgradeFailFinish = false;
	private static string _curTutorialUIId = string.Empty;

	// Current session.
	private static bool _isTutorialLevel = false;
	private static bool _isTutorialUI = false;
	private static bool _isTutorialSkill = false;
	private static bool _isTutorialBlock = false;
	private static bool _isTutorialUpgradeFail = false;
	private static int _curLevelStep = -1;
	private static int _lastPressedButton = 0;
	private static bool _revived = false;

	public static TutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("TutorialManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<TutorialManager>();
				}
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Leaving the tutorial level for any scene but combat ends it.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (_isTutorialLevel && GameManager.Instance != null && GameManager.Instance.CurrentState != GameManager.State.COMBAT)
		{
			FinishTutorialLevel();
		}
	}

	public bool IsTutorialLevel
	{
		get { return _isTutorialLevel; }
		set { _isTutorialLevel = value; if (value) _curLevelStep = -1; }
	}

	public bool IsTutorialLevelFinish
	{
		get { return _isTutorialLevelFinish; }
		set { _isTutorialLevelFinish = value; }
	}

	public bool IsTutorialUI
	{
		get { return _isTutorialUI; }
		set { _isTutorialUI = value; }
	}

	public bool IsTutorialUIFInish
	{
		get { return _isTutorialUIFinish; }
		set { _isTutorialUIFinish = value; }
	}

	public bool IsTutorialSkill
	{
		get { return _isTutorialSkill; }
		set { _isTutorialSkill = value; }
	}

	public bool IsTutorialSkillFinish
	{
		get { return _isTutorialSkillFinish; }
		set { _isTutorialSkillFinish = value; }
	}

	public bool IsTutorialBlock
	{
		get { return _isTutorialBlock; }
		set { _isTutorialBlock = value; }
	}

	public bool IsTutorialBlockFinish
	{
		get { return _isTutorialBlockFinish; }
		set { _isTutorialBlockFinish = value; }
	}

	public bool IsTutorialUpgradeFail
	{
		get { return _isTutorialUpgradeFail; }
		set { _isTutorialUpgradeFail = value; }
	}

	public bool IsTutorialUpgradeFailFinish
	{
		get { return _isTutorialUpgradeFailFinish; }
		set { _isTutorialUpgradeFailFinish = value; }
	}

	/// <summary>
	/// Id of the UI step being shown, or empty between steps.
	/// </summary>
	public string CurTutorialUIId
	{
		get { return _curTutorialUIId; }
	}

	public int CurLevelStep
	{
		get { return _curLevelStep; }
	}

	public int LastPressedButton
	{
		get { return _lastPressedButton; }
	}

	public bool Revived
	{
		get { return _revived; }
	}

	/// <summary>
	/// The first UI step is reached at the summary of the tutorial level, which ends that level.
	/// </summary>
	public void EnterTutorialUI(string id)
	{
		if (_isTutorialLevel)
		{
			FinishTutorialLevel();
		}
		_isTutorialUI = true;
		_curTutorialUIId = id;
	}

	/// <summary>
	/// Leaves the named step; a step other than the current one is left as it is.
	/// </summary>
	public void ExitTutorialUI(string id)
	{
		if (_curTutorialUIId == id)
		{
			_curTutorialUIId = string.Empty;
		}
	}

	public void FinishTutorialUI()
	{
		_curTutorialUIId = string.Empty;
		_isTutorialUI = false;
		_isTutorialUIFinish = true;
		if (GameManager.Instance != null)
		{
			GameManager.Instance.Save();
		}
	}

	/// <summary>
	/// 1 is the attack button and 2 the first skill.
	/// </summary>
	public void OnPressButton(int button)
	{
		if (_isTutorialLevel)
		{
			_lastPressedButton = button;
		}
	}

	public void OnReviveButton(bool revive)
	{
		_revived = revive;
	}

	/// <summary>
	/// Tutorial trigger zones of the tutorial level: entering one makes its id the current step.
	/// </summary>
	public static void HandleTrigger(Collider self, Collider other, int triggerId, TRIGGER_STATE state)
	{
		if (state == TRIGGER_STATE.ENTER && triggerId > _curLevelStep)
		{
			_curLevelStep = triggerId;
		}
	}

	/// <summary>
	/// Asks for a save now: the home screen's UI tutorial that follows turns saving off until it ends.
	/// </summary>
	private void FinishTutorialLevel()
	{
		_isTutorialLevel = false;
		_isTutorialLevelFinish = true;
		_curLevelStep = -1;
		if (GameManager.Instance != null)
		{
			GameManager.Instance.Save();
		}
	}

	public static void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject["LevelFinish"] = _isTutorialLevelFinish;
		saveObject["UIFinish"] = _isTutorialUIFinish;
		saveObject["SkillFinish"] = _isTutorialSkillFinish;
		saveObject["BlockFinish"] = _isTutorialBlockFinish;
		saveObject["UpgradeFailFinish"] = _isTutorialUpgradeFailFinish;
	}

	/// <summary>
	/// A missing object (new game) resets every flag; a missing key keeps its default.
	/// </summary>
	public static void Load(SaveObject saveObject, SaveDocument document)
	{
		_isTutorialLevelFinish = false;
		_isTutorialUIFinish = false;
		_isTutorialSkillFinish = false;
		_isTutorialBlockFinish = false;
		_isTutorialUpgradeFailFinish = false;
		_isTutorialLevel = false;
		_isTutorialUI = false;
		_isTutorialSkill = false;
		_isTutorialBlock = false;
		_isTutorialUpgradeFail = false;
		_curTutorialUIId = string.Empty;
		if (saveObject == null)
		{
			return;
		}
		if (saveObject["LevelFinish"] != null) _isTutorialLevelFinish = (bool)saveObject["LevelFinish"];
		if (saveObject["UIFinish"] != null) _isTutorialUIFinish = (bool)saveObject["UIFinish"];
		if (saveObject["SkillFinish"] != null) _isTutorialSkillFinish = (bool)saveObject["SkillFinish"];
		if (saveObject["BlockFinish"] != null) _isTutorialBlockFinish = (bool)saveObject["BlockFinish"];
		if (saveObject["UpgradeFailFinish"] != null) _isTutorialUpgradeFailFinish = (bool)saveObject["UpgradeFailFinish"];
	}
}
