/*
 * The skill upgrade screen: the damage, rage and special routes of the dash, defense and charge
 * skills, each with its level, the player level that unlocks its next level and that level's
 * price from the SkillUpgradeDataBase rows. A route's buttons buy its next level with coins or
 * gems; "upgrade all" buys the next level of every unlocked route with gems. A buy raises the
 * level that combat reads (SkillBase, WarriorDefense) and counts for the skill quest. Its back
 * button (and the device back key) leaves it for the home screen.
 */
using UnityEngine;

public class SkillUpgradeController : MonoBehaviour
{
	// The routes in the order of the arrays below: dash, defense and charge, each damage, rage
	// and special. Defense and charge routes wait for their skill, as GameManager's tips do.
	private static readonly string[] Skills = { EW_CONST.SKILL_UPGRADE_TYPE_DASH, EW_CONST.SKILL_UPGRADE_TYPE_DEFENSE, EW_CONST.SKILL_UPGRADE_TYPE_CHARGE };
	private static readonly string[] SkillUnlockIds = { null, "IDS_SKILL_DEFENSE", "IDS_SKILL_CHARGE" };
	private static readonly string[] Routes = { EW_CONST.SKILL_UPGRADE_ROUTE_DAMAGE, EW_CONST.SKILL_UPGRADE_ROUTE_RAGE, EW_CONST.SKILL_UPGRADE_ROUTE_SPECIAL };

	public UIButton[] _scButtons;
	public UIButton[] _hcButtons;
	public SpriteText[] _levelTexts;
	public SpriteText[] _unlockTexts;
	public UIButton _upgradeAllButton;

	private static SkillUpgradeController _instance = null;

	public static SkillUpgradeController Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(SkillUpgradeController)) as SkillUpgradeController;
			}
			return _instance;
		}
	}

	private static string UpgradeKey(int route)
	{
		return Skills[route / 3] + "_" + Routes[route % 3];
	}

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		for (int i = 0; i < _scButtons.Length; ++i)
		{
			_scButtons[i].Data = i;
			_scButtons[i].AddInputDelegate(OnScButtonInput);
			_hcButtons[i].Data = i;
			_hcButtons[i].AddInputDelegate(OnHcButtonInput);
		}
		_upgradeAllButton.scriptWithMethodToInvoke = this;
		_upgradeAllButton.methodToInvoke = "UpgradeAll";
		Refresh();
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// The row of the route's next level, or null at the last level.
	/// </summary>
	private SkillUpgradeData NextUpgrade(string upgradeKey)
	{
		int next = GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(upgradeKey) + 1;
		foreach (SkillUpgradeDataBase dataBase in GameManager.Instance._skillUpgradeDataBase)
		{
			foreach (SkillUpgradeData data in dataBase._dataTable)
			{
				if (data._attributeId == upgradeKey && data._index == next)
				{
					return data;
				}
			}
		}
		return null;
	}

	private bool IsSkillUnlocked(int route)
	{
		string unlockId = SkillUnlockIds[route / 3];
		return unlockId == null || GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey(unlockId);
	}

	/// <summary>
	/// The route's next level when its skill is unlocked and the player's level reaches it
	/// (GameManager.GetSkillNextUnlockLevel), else null: what "upgrade all" buys.
	/// </summary>
	private SkillUpgradeData Buyable(int route)
	{
		string key = UpgradeKey(route);
		return IsSkillUnlocked(route) && GameManager.Instance.GetSkillNextUnlockLevel(key) ? NextUpgrade(key) : null;
	}

	/// <summary>
	/// The gems of every next level that "upgrade all" buys.
	/// </summary>
	private int UpgradeAllCost()
	{
		int cost = 0;
		for (int i = 0; i < _scButtons.Length; ++i)
		{
			SkillUpgradeData next = Buyable(i);
			if (next != null)
			{
				cost += next._hcCost;
			}
		}
		return cost;
	}

	/// <summary>
	/// A route whose skill is still locked shows nothing; one at its last level shows "Max".
	/// "Upgrade all" shows the gems of every next level the player's level has reached.
	/// </summary>
	public void Refresh()
	{
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		for (int i = 0; i < _scButtons.Length; ++i)
		{
			string key = UpgradeKey(i);
			SkillUpgradeData next = NextUpgrade(key);
			bool shown = IsSkillUnlocked(i);
			_scButtons[i].Hide(!shown);
			_hcButtons[i].Hide(!shown);
			_levelTexts[i].Text = shown ? string.Format(LanguageTextManager.GetString("IDS_LEVEL"), profile.GetSkillUpgradLevel(key)) : string.Empty;
			_unlockTexts[i].Text = shown && next != null ? string.Format(LanguageTextManager.GetString("IDS_DUNGEON_UNLOCK_DESC"), next._levelLock) : string.Empty;
			_scButtons[i].controlIsEnabled = next != null;
			_hcButtons[i].controlIsEnabled = next != null;
			_scButtons[i].Text = next != null ? "@ " + next._scCost : LanguageTextManager.GetString("IDS_MAX");
			_hcButtons[i].Text = next != null ? "# " + next._hcCost : LanguageTextManager.GetString("IDS_MAX");
		}
		int allCost = UpgradeAllCost();
		_upgradeAllButton.Text = "# " + allCost;
		_upgradeAllButton.controlIsEnabled = allCost > 0;
	}

	public void OnScButtonInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Upgrade((int)ptr.targetObj.Data, false);
		}
	}

	public void OnHcButtonInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Upgrade((int)ptr.targetObj.Data, true);
		}
	}

	/// <summary>
	/// Below the unlock level the buy is refused with the unlock level; short of the price, with
	/// the not-enough popup of that currency.
	/// </summary>
	public void Upgrade(int route, bool withHc)
	{
		string key = UpgradeKey(route);
		SkillUpgradeData next = NextUpgrade(key);
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		if (next == null || !IsSkillUnlocked(route))
		{
			return;
		}
		if (profile.CurrentLevel < next._levelLock)
		{
			NotificationConfig.createNotification(string.Format(LanguageTextManager.GetString("IDS_DUNGEON_UNLOCK_DESC"), next._levelLock), 3f);
			return;
		}
		Cost cost = new Cost();
		if (withHc)
		{
			cost.HardCurrency = next._hcCost;
		}
		else
		{
			cost.SoftCurrency = next._scCost;
		}
		if (!profile.TryApplyCost(cost, "Skill " + key, "DEBIT_IN_APP_PURCHASE", key))
		{
			if (withHc)
			{
				PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
			return;
		}
		profile.SetSkillUpgradeLevel(key, next._index);
		profile.UpgradeSkillTimes++;
		if (withHc)
		{
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_SKILL, key, PluginManager.HcConsumeType2.skillUPgrade, next._hcCost);
		}
		else
		{
			PluginManager.Instance.trackScConsume("Skill_Upgrade", next._scCost, key);
		}
		SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
		GameManager.Instance.Save();
		Refresh();
	}

	/// <summary>
	/// One gem payment for the next level of every unlocked route the player's level has reached.
	/// </summary>
	public void UpgradeAll()
	{
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		Cost cost = new Cost();
		cost.HardCurrency = UpgradeAllCost();
		if (cost.HardCurrency == 0)
		{
			return;
		}
		if (!profile.TryApplyCost(cost, "Skill Upgrade All", "DEBIT_IN_APP_PURCHASE", "Skill_Unlock_All"))
		{
			PopupManager.Instance.ShowHcNotEnough();
			return;
		}
		for (int i = 0; i < _scButtons.Length; ++i)
		{
			SkillUpgradeData next = Buyable(i);
			if (next != null)
			{
				profile.SetSkillUpgradeLevel(UpgradeKey(i), next._index);
				profile.UpgradeSkillTimes++;
			}
		}
		PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_SKILL, "Skill_Unlock_All", PluginManager.HcConsumeType2.skillUpgradeAll, cost.HardCurrency);
		SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
		GameManager.Instance.Save();
		Refresh();
	}

	public void BackButtonTapped()
	{
		HomeUIController.Instance.isShowingSkills = false;
		GameManager.Instance.Save();
		HomeUIController.Instance.GoToHome();
	}
}
