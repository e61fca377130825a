using UnityEngine;
using System.Collections.Generic;
using System;
#if EW2_TEMPLATE
using omnibiz;
#endif

public class PlayerProfile
{
    private const int EQUIP_MAX = 10;

    private const string SAVE_TAG_CURRENT_XP_PERCENT = "CurrentXpPercent";
    private const string SAVE_TAG_CURRENT_XP = "CurrentXP";
    private const string SAVE_TAG_CURRENT_SOFT_CURRENCY = "CurrentSoftCurrency";
    private const string SAVE_TAG_CURRENT_HARD_CURRENCY = "CurrentHardCurrency";
    private const string SAVE_TAG_CURRENT_LEVEL = "CurrentLevel";
    private const string SAVE_TAG_INVENTORY = "Inventory";
    private const string SAVE_TAG_NAME = "Name";

    private string _playerName = "Warrior";
    private int _currentXp;
    private float _currentXpPrecent;
    private int _currentSoftCurrency;
    public int _currentHardCurrency;
    private int _currentLevel = 1;
    private int _bagSize = 50;
    private bool _isValid = true;
    private int _tapjoyPoint;
    private bool _rate;
    private int _totalSc;
    private int _totalHc;
    private int _totalKill;
    private int _totalTime;
    private int _upgradeWeaponTimes;
    private int _playMultiplayerTimes;
    private int _upgradeSkillTimes;
    private int _maxCombo;
    private int _dragonPoint = 1;
    private int _serverAreaId;
    private bool _serverAreaHaveSelected;
    private string _giftDataContentMD5;
    private string _iapPurchasedDataContentMD5;
    private PlayerInventory _playerInventory = new PlayerInventory();
    private ItemInfo[] _itemInfos = new ItemInfo[EQUIP_MAX];
    private bool _havePopupGuangnum;
    private PlayerInventory _tempInventory = new PlayerInventory();
    private bool _useRreeHcToRevive = false;
    private PlayerLevelConfigDataBase _levelTable;
    private bool _isHideStoreItemByPower = true;
    private int _featuredAppCount;

    // Boss rush
    private int _bossRushCount;
    private DateTime _lastBossRushRefreshTime;

    // Equipment upgrade
    private int _equipmentUpgradeFailedTimes = 0;

    private Dictionary<string, int> _levelPlayerTimes = new Dictionary<string, int>();
    private Dictionary<string, int> _levelUnLocked = new Dictionary<string, int>();
    private Dictionary<string, int> _skillUpgraded = new Dictionary<string, int>();
    private Dictionary<string, int> _levelRank = new Dictionary<string, int>();
    private Dictionary<string, int> _towerUnLocked = new Dictionary<string, int>();
    private Dictionary<string, int> _missionSave = new Dictionary<string, int>();
    private List<IAPSave> _IAPs = new List<IAPSave>();
    private Dictionary<string, int> _skillUnlock = new Dictionary<string, int>();

    public string _tutotialNewTower = null;
    public string _tutotialNewLevel = null;
    public string _tutorialNewSkill = null;
    private Dictionary<string, int> _tutorialTip = new Dictionary<string, int>();
    private Dictionary<string, int> _killEnemy = new Dictionary<string, int>();
    private Dictionary<string, int> _titles = new Dictionary<string, int>();
    private Dictionary<string, int> _dragonBossKilled = new Dictionary<string, int>();
    public Dictionary<string, int> _levelEnterTime = new Dictionary<string, int>();
    //Daily bonus
    private DateTime _lastDailyBonusTime;
    private int _dailyBonusCombo = -1;

    //IAP recommend
    private bool _isIapRecommendShowed = false;
    private bool _isIapRecommendBought = false;
    private string _iapRecommendId = String.Empty;
    private string _iapRecommendStartTime = String.Empty;
    public System.Action<int> OnLevelUp;
    public System.Action<float> OnXpPerCentChange;


    public PlayerProfile(GameObject[] _equipmentPrefabs, PlayerLevelConfigDataBase levelTable)
    {
        _levelTable = levelTable;
        for (int i = 0; i < EQUIP_MAX; ++i)
        {
            _itemInfos[i] = new ItemInfo();
            _itemInfos[i].Id = i;
            _itemInfos[i].IsEquiped = false;
        }

        for (int i = 0; i < EQUIP_MAX; ++i)
        {
            if (_equipmentPrefabs[i] != null)
            {
                GameObject w = GameObject.Instantiate(_equipmentPrefabs[i]) as GameObject;
                string weaponId = w.GetComponent<PrefabName>().Name;
                ItemData data = GameManager.Instance.ItemDatabase[weaponId];
                if (data != null)
                {
                    _itemInfos[i].IsEquiped = true;
                    EquipBase attribute = w.GetComponent<EquipBase>();
                    _playerInventory.AddItem(data, _itemInfos[i], attribute._attributeList);
                }
                GameObject.Destroy(w);
            }
        }
    }
    public string GiftDataContentMD5
    {
        get { return _giftDataContentMD5; }
        set { _giftDataContentMD5 = value; }
    }
    public string IAPPurchasedDataContentMD5
    {
        get { return _iapPurchasedDataContentMD5; }
        set { _iapPurchasedDataContentMD5 = value; }
    }

    public int DragonPoint
    {
        get { return _dragonPoint; }
        set { _dragonPoint = value; }
    }

    public bool HavePopupGuangnum
    {
        get { return _havePopupGuangnum; }
        set { _havePopupGuangnum = value; }
    }

    public bool UseRreeHcToRevive
    {
        get { return _useRreeHcToRevive; }

        set { _useRreeHcToRevive = value; }
    }

    public int FeaturedAppCount
    {
        get { return _featuredAppCount; }

        set { _featuredAppCount = value; }
    }

    public int TapjoyPoint
    {
        get { return _tapjoyPoint; }

        set { _tapjoyPoint = value; }
    }

    public bool Rate
    {
        get { return _rate; }

        set { _rate = value; }
    }

    public void resetBossRush(DateTime time)
    {
        _bossRushCount = 0;
        _lastBossRushRefreshTime = time;
    }
    public void addBossRushCount(int index)
    {
        int bossRushTypeCount = 1 << (index << 2);
        _bossRushCount += bossRushTypeCount;
    }
    public int getBossRushCount(int index)
    {
        return (_bossRushCount >> (index << 2) & 15);
    }

    public bool IsHideStoreItemByPower
    {
        get
        {
            return _isHideStoreItemByPower;
        }

        set
        {
            _isHideStoreItemByPower = value;
        }
    }

    public Dictionary<string, int> Titles
    {
        get { return _titles; }
    }

    public void MarkDragonBossKilled(string bossId)
    {
        _dragonBossKilled[bossId] = 1;
    }

    public bool IsDragonBossKilled(string bossId)
    {
        if (_dragonBossKilled.ContainsKey(bossId) && _dragonBossKilled[bossId] == 1)
        {
            return true;
        }

        return false;
    }
    public void AddLevelEnterTime(string levelId)
    {
        if (_levelEnterTime.ContainsKey(levelId))
        {
            ++_levelEnterTime[levelId];
        }
        else
        {
            _levelEnterTime.Add(levelId, 1);
        }
    }
    public int GetLevelEnterTime(string levelId)
    {
        if (_levelEnterTime.ContainsKey(levelId))
        {
            return _levelEnterTime[levelId];
        }
        return 0;
    }

    public int EquipmentUpgradeFailedTimes
    {
        get
        {
            return _equipmentUpgradeFailedTimes;
        }

        set
        {
            _equipmentUpgradeFailedTimes = value;
        }
    }

    public Dictionary<string, int> SkillUnlock
    {
        get { return _skillUnlock; }
    }

    public DateTime LastBossRushRefreshTime
    {
        get
        {
            return _lastBossRushRefreshTime;
        }

        set
        {
            _lastBossRushRefreshTime = value;
        }
    }

    public void ResetTutorialTip()
    {
        _tutotialNewTower = null;
        _tutotialNewLevel = null;
        _tutorialNewSkill = null;
    }

    public void UnlockSkill(string name)
    {
        if(!_skillUnlock.ContainsKey(name))
        {
            _skillUnlock.Add(name, 1);

            // Check unlock skill
            string[] lstSkills = TutorialManager.Instance._tutorialTip._tipInfo._unlockSkills;
            foreach (string skillId in lstSkills)
            {
                if (skillId == name)
                {
                    _tutorialNewSkill = name;
                    break;
                }
            }
        }
    }

    public Dictionary<string, int> TutorialTip
    {
        get { return _tutorialTip; }
    }

    public int ServerAreaId
    {
        get { return _serverAreaId; }
        set { _serverAreaId = value; }
    }

    public bool ServerAreaHaveSelected
    {
        get { return _serverAreaHaveSelected; }
        set { _serverAreaHaveSelected = value; }
    }

    public int MaxCombo
    {
        get { return _maxCombo; }
        set { _maxCombo = value; }
    }

    public int UpgradeSkillTimes
    {
        get { return _upgradeSkillTimes; }
        set { _upgradeSkillTimes = value; }
    }
    public int UpgradeWeaponTimes
    {
        get { return _upgradeWeaponTimes; }
        set { _upgradeWeaponTimes = value; }
    }
    public int PlayMultiPlayerTimes
    {
        get { return _playMultiplayerTimes; }
        set { _playMultiplayerTimes = value; }

    }
    public Dictionary<string, int> KillEnemy
    {

        get { return _killEnemy; }
    }

    public int TotalSc
    {
        get { return _totalSc; }
    }

    public int TotalHc
    {
        get { return _totalHc; }
    }

    public int TotalKill
    {
        get { return _totalKill; }
    }

    public int TotalTime
    {
        get { return _totalTime; }
    }

    public Dictionary<string, int> LevelPlayerTimes
    {
        get { return _levelPlayerTimes; }
    }

    public int CurrentSoftCurrency
    {
        get { return _currentSoftCurrency; }
    }

    public int CurrentHardCurrency
    {
        get { return GWalletHelper.LocalHardCurrency; }
    }

    public int CurrentLevel
    {
        get { return _currentLevel; }
    }

    public int CurrentXp
    {
        get { return _currentXp; }
    }

    public float CurrentXpPercent
    {
        get { return _currentXpPrecent; }
    }

    public PlayerLevelConfigDataBase LevelTable
    {
        get { return _levelTable; }
    }

    public PlayerInventory PlayerInventory
    {
        get { return _playerInventory; }
    }

    public PlayerInventory TempInventory
    {
        get { return _tempInventory; }
    }

    public Dictionary<string, int> LevelRank
    {
        get { return _levelRank; }
    }
    public Dictionary<string, int> LevelUnlocked
    {
        get { return _levelUnLocked; }
    }
    public Dictionary<string, int> TowerUnlocked
    {
        get { return _towerUnLocked; }
    }
    public Dictionary<string, int> MissionSave
    {
        get { return _missionSave; }
    }

    public int BagSize
    {
        get { return _bagSize; }
        set { _bagSize = value; }
    }

    public string PlayerName
    {
        get { return _playerName; }
        set { _playerName = value; }
    }


    public DateTime LastDailyBonusTime
    {
        get { return _lastDailyBonusTime; }
        set { _lastDailyBonusTime = value; }
    }

    public int DailyBonusCombo
    {
        get { return _dailyBonusCombo; }
        set { _dailyBonusCombo = value; }
    }

    public void ClearAction()
    {
        OnLevelUp = null;
        OnXpPerCentChange = null;
    }

    public int GetReviveHc()
    {
        return _levelTable._dataTable[_currentLevel]._reviveHcCost;
    }

    public int GetCurrentLevelHp()
    {
        return _levelTable._dataTable[_currentLevel]._hp;
    }
    public void AddXP(int xp)
    {
        int maxLevel = _levelTable._dataTable.Length - 1;
        if (_currentLevel >= maxLevel)
        {
            _currentLevel = maxLevel;
            return;
        }

        int preLevelXp = 0;
        int xpTmp = 0;
        int needForCurLevel = 0;
        _currentXp += xp;

        if (xp >= 0)
        {
            for (int i = 1; i < _currentLevel; ++i)
            {
                // "preLevelXp: the total of xp have used for the previous levels.
                preLevelXp += _levelTable._dataTable[i]._xp;
            }
        }
        else
        {
            _currentLevel = 1;
            if(OnLevelUp != null)
            {
                OnLevelUp(_currentLevel);
            }

            if (_currentXp < 0)
            {
                _currentXp = 0;
                XpPercentChange(0);
                return;
            }
        }
        
        xpTmp = _currentXp - preLevelXp;
        while(xpTmp > 0){
            needForCurLevel = _levelTable._dataTable[_currentLevel]._xp;
            if (xpTmp >= needForCurLevel)
            {
                xpTmp -= needForCurLevel;
                if (xpTmp == 0)
                {
                    XpPercentChange(0);
                }

                ++_currentLevel;
                if (_currentLevel > maxLevel)
                {
                    _currentLevel = maxLevel;
                    XpPercentChange(1);
                    xpTmp = 0;
                    break;
                }

                PluginManager.Instance.trackLevelUp();

                if(OnLevelUp != null)
                {
                    OnLevelUp(_currentLevel);
                }
            }
            else
            {
                float ftmp = xpTmp * 1.0f;
                XpPercentChange(ftmp / needForCurLevel);
                break;
            }
        }
    }

    private void XpPercentChange(float percent)
    {
        _currentXpPrecent = percent;
        if (OnXpPerCentChange != null)
        {
            OnXpPerCentChange(_currentXpPrecent);
        }
    }

    public void AddHardCurrency(int hardCurrency)
    {
        if (_currentHardCurrency + hardCurrency < 0)
        {
            return;
        }
        _currentHardCurrency += hardCurrency;
        if (hardCurrency > 0)
        {
            _totalHc += hardCurrency;
        }
    }

    public void AddSoftCurrency(int softCurrency)
    {
        if (_currentSoftCurrency + softCurrency < 0)
        {
            return;
        }
        _currentSoftCurrency += softCurrency;
        if (softCurrency > 0)
        {
            _totalSc += softCurrency;
        }
    }

    public bool GetSkillUpgradLevel(string skillName, out int damageLevel, out int rageLevel, out int specialLevel)
    {
        if (skillName != EW_CONST.SKILL_UPGRADE_TYPE_DASH && skillName != EW_CONST.SKILL_UPGRADE_TYPE_DEFENSE
            && skillName != EW_CONST.SKILL_UPGRADE_TYPE_CHARGE)

        {
            damageLevel = 0;
            rageLevel = 0;
            specialLevel = 0;
            return false;
        }

        string upgradeKey = skillName + "_" + EW_CONST.SKILL_UPGRADE_ROUTE_DAMAGE;
        if (_skillUpgraded.ContainsKey(upgradeKey))
        {
            damageLevel = _skillUpgraded[upgradeKey];
        }
        else
        {
            damageLevel = 0;
        }

        upgradeKey = skillName + "_" + EW_CONST.SKILL_UPGRADE_ROUTE_RAGE;
        if (_skillUpgraded.ContainsKey(upgradeKey))
        {
            rageLevel = _skillUpgraded[upgradeKey];
        }
        else
        {
            rageLevel = 0;
        }

        upgradeKey = skillName + "_" + EW_CONST.SKILL_UPGRADE_ROUTE_SPECIAL;
        if (_skillUpgraded.ContainsKey(upgradeKey))
        {
            specialLevel = _skillUpgraded[upgradeKey];
        }
        else
        {
            specialLevel = 0;
        }

        return true;
    }

    public int GetSkillUpgradLevel(string upgradeKey)
    {
        int result = 0;
        if (_skillUpgraded.ContainsKey(upgradeKey))
        {
            result = _skillUpgraded[upgradeKey];
        }

        return result;
    }

    public void SetSkillUpgradeLevel(string upgradeKey, int level)
    {
        _skillUpgraded[upgradeKey] = level;
    }

    public bool TryApplyCost(Cost cost, string eventInfo, string gWalletActivityType = null, string gWalletTransactionTag = null)
    {
        #if EW2_TEMPLATE
        if (gWalletActivityType == null || gWalletTransactionTag == null){
            Debug.LogError("WARNING: HardCurrency spend without valid gWallet Event Strings!!!!!! BUG THIS IF GWALLET SUPPORTED");
        }
        #endif

        bool spentCurrency = false;

        if (cost.HardCurrency == 0 && cost.SoftCurrency == 0)
        {
            spentCurrency = true;
        }
        else if (cost.HardCurrency > 0 && cost.HardCurrency <= CurrentHardCurrency)
        {
            spentCurrency = true;
            AddHardCurrency(-cost.HardCurrency);
                
                #if UNITY_ANDROID
                GWalletHelper.SubtractCurrency(cost.HardCurrency, gWalletActivityType, gWalletTransactionTag);
                #elif UNITY_IOS
                GWalletHelper.SubtractCurrency(cost.HardCurrency, gWalletActivityType, gWalletTransactionTag);
                #endif
        }
        else if (cost._softCurrency > 0 && cost.SoftCurrency <= CurrentSoftCurrency)
        {
            spentCurrency = true;
            AddSoftCurrency(-cost.SoftCurrency);
            #if EW2_TEMPLATE
            GWalletHelper.SubtractSoftCurrency(cost.SoftCurrency, "DEBIT_SC", "EW2_" + eventInfo);
            #endif
        }

        return spentCurrency;
    }

    public void ApplyCost(Cost cost)
    {
        _currentHardCurrency -= cost.HardCurrency;
        _currentSoftCurrency -= cost.SoftCurrency;
        if(_currentHardCurrency < 0)
        {
            _currentHardCurrency = 0;
        }
        if(_currentSoftCurrency < 0)
        {
            _currentSoftCurrency = 0;
        }
    }

    public void RevertCost(Cost cost)
    {
        if(_currentHardCurrency + cost.HardCurrency >= 0)
        {
            _currentHardCurrency += cost.HardCurrency;
        }
        if(_currentSoftCurrency + cost.SoftCurrency >= 0)
        {
            _currentSoftCurrency += cost.SoftCurrency;
        }
    }

    public void GetEquipmentInstance(GameObject[] equipments)
    {
        if (equipments == null || equipments.Length != EQUIP_MAX)
        {
            return;
        }

        GameManager.Instance._playerWithDual = false;
        for (int i = 0; i < EQUIP_MAX; ++i)
        {
            if (_itemInfos[i].IsEquiped)
            {
                ItemInventory inventory = _playerInventory.GetItemInventory(_itemInfos[i]);
                GameObject weapon = inventory.ItemData.InstancePrefab;
                GameObject w = GameObject.Instantiate(weapon) as GameObject;
                AttackerSet attackerSet = w.GetComponent<AttackerSet>();
                if (attackerSet != null && attackerSet._attackerSet != null)
                {
                    GameManager.Instance._playerWithDual = true;

                    // single weapon
                    if (i == (int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON)
                    {
                        --i;
                    }
                    for (int j = 0; j < attackerSet._attackerSet.Length; ++j)
                    {
                        equipments[i] = GameObject.Instantiate(attackerSet._attackerSet[j]) as GameObject;
                        equipments[i].transform.parent = null;
                        attackerSet._attackerSet[j] = null;
                        EquipBase attribute = equipments[i].GetComponent<EquipBase>();
                        attribute._attributeList = inventory.EquipAttList;

                        Attacker attacker = equipments[i].GetComponent<Attacker>();
                        attacker._isSingle = true;
                        attacker.WeaponCraftLvl = inventory.GetEffectLevel();
                        ++i;
                    }

                    GameObject.Destroy(w);
                }
                else
                {
                    Attacker at = w.GetComponent<Attacker>();
                    if (at != null)
                    {
                        at.WeaponCraftLvl = inventory.GetEffectLevel();
                    }
                    equipments[i] = w;
                    EquipBase attribute = equipments[i].GetComponent<EquipBase>();
                    attribute._attributeList = inventory.EquipAttList;
                }
            }
            else
            {
                equipments[i] = null;
            }
        }
    }

    public void GetEquipmentInstanceWithIds(GameObject[] equipments, string[] ids, int weaponLv)
    {
        if (equipments == null || equipments.Length != EQUIP_MAX || ids.Length != EQUIP_MAX)
        {
            return;
        }

        for (int i = 0; i < EQUIP_MAX; ++i)
        {
            if (ids[i] != "id_null")
            {
                GameObject weapon = GameManager.Instance.ItemDatabase[ids[i]].InstancePrefab;
                GameObject w = GameObject.Instantiate(weapon) as GameObject;
                AttackerSet attackerSet = w.GetComponent<AttackerSet>();
                if (attackerSet != null && attackerSet._attackerSet != null)
                {
                    // single weapon
                    if (i == (int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON)
                    {
                        --i;
                    }
                    for (int j = 0; j < attackerSet._attackerSet.Length; ++j)
                    {
                        equipments[i] = GameObject.Instantiate(attackerSet._attackerSet[j]) as GameObject;
                        equipments[i].transform.parent = null;
                        attackerSet._attackerSet[j] = null;

                        Attacker attacker = equipments[i].GetComponent<Attacker>();
                        attacker._isSingle = true;
                        attacker.WeaponCraftLvl = weaponLv;
                        ++i;
                    }

                    GameObject.Destroy(w);
                }
                else
                {
                    Attacker at = w.GetComponent<Attacker>();
                    if (at != null)
                    {
                        at.WeaponCraftLvl = weaponLv;
                    }
                    equipments[i] = w;
                }
            }
            else
            {
                equipments[i] = null;
            }
        }
    }

    public string getEquipmentWeaponId()
    {
        int pos = (int)EquipBase.EQUIP_TYPE.HAND_WEAPON;
        if (!_itemInfos[pos].IsEquiped)
        {
            pos = (int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON;
        }
        ItemInventory inventory = _playerInventory.GetItemInventory(_itemInfos[pos]);
        return inventory.ItemData._nameId;
    }

    public void GetEquipmentItemIds(string[] equipmentIds)
    {
        if (equipmentIds == null || equipmentIds.Length != EQUIP_MAX)
        {
            return;
        }

        for (int i = 0; i < EQUIP_MAX; ++i)
        {
            if (_itemInfos[i].IsEquiped)
            {
                ItemInventory inventory = _playerInventory.GetItemInventory(_itemInfos[i]);
                equipmentIds[i] = inventory.ItemData._nameId;
            }
            else
            {
                equipmentIds[i] = "id_null";
            }
        }
    }

    public void GetEquipmentPrefabs(GameObject[] equipmentPrefabs)
    {
        if (equipmentPrefabs == null || equipmentPrefabs.Length != EQUIP_MAX)
        {
            return;
        }

        for (int i = 0; i < EQUIP_MAX; ++i)
        {
            if (_itemInfos[i].IsEquiped)
            {
                ItemInventory inventory = _playerInventory.GetItemInventory(_itemInfos[i]);
                equipmentPrefabs[i] = inventory.ItemData.InstancePrefab;
            }
            else
            {
                equipmentPrefabs[i] = null;
            }
        }
    }

    public EW_EQUIP_TYPE GetArmorTypeNeedImproveMost(int armorScore)
    {
        EW_EQUIP_TYPE result = EW_EQUIP_TYPE.MAX;
        int newScore = armorScore;
        // get helm score
        ItemInventory invetory = _playerInventory.GetItemInventory(_itemInfos[(int)ItemData.EquipType.Helm]);
        int helmScore = invetory.GetScore();
        if (helmScore < armorScore)
        {
            result = EW_EQUIP_TYPE.HELM;
            newScore = helmScore;
        }

        // get shoulder score
        invetory = _playerInventory.GetItemInventory(_itemInfos[(int)ItemData.EquipType.Shoulder]);
        int shoulderScore = invetory.GetScore();
        if (shoulderScore < armorScore && shoulderScore < newScore)
        {
            result = EW_EQUIP_TYPE.SHOUDER;
            newScore = shoulderScore;
        }

        // get breast score
        invetory = _playerInventory.GetItemInventory(_itemInfos[(int)ItemData.EquipType.Breast]);
        int breastScore = invetory.GetScore();
        if (breastScore < armorScore && breastScore < newScore)
        {
            result = EW_EQUIP_TYPE.BREAST;
            newScore = breastScore;
        }

        // get arm score
        invetory = _playerInventory.GetItemInventory(_itemInfos[(int)ItemData.EquipType.Arm]);
        int armScore = invetory.GetScore();
        if (armScore < armorScore && armScore < newScore)
        {
            result = EW_EQUIP_TYPE.ARM;
            newScore = armScore;
        }

        // get leg score
        invetory = _playerInventory.GetItemInventory(_itemInfos[(int)ItemData.EquipType.Leg]);
        int legScore = invetory.GetScore();
        if (legScore < armorScore && legScore < newScore)
        {
            result = EW_EQUIP_TYPE.LEG;
            newScore = legScore;
        }

        return result;
    }

    public int GetEquippedWeaponScore()
    {
        int result = 0;
        if (_itemInfos[(int)ItemData.EquipType.HandWeapon].IsEquiped)
        {
            result = PlayerInventory.GetItemInventory(_itemInfos[(int)ItemData.EquipType.HandWeapon]).GetScore();
        }

        if (_itemInfos[(int)ItemData.EquipType.HeavyWeapon].IsEquiped)
        {
            result = PlayerInventory.GetItemInventory(_itemInfos[(int)ItemData.EquipType.HeavyWeapon]).GetScore();
        }

        return result;
    }

    public void EquipItem(ItemData data, ItemInfo info)
    {
        int pos = ParseEquipPos(data);

        // equip item
        if (pos >= 0)
        {
            // remove the handweapon or heavyweapon
            if (pos == (int)EquipBase.EQUIP_TYPE.HAND_WEAPON
                || pos == (int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON)
            {
                if (_itemInfos[(int)EquipBase.EQUIP_TYPE.HAND_WEAPON].IsEquiped)
                {
                    PlayerInventory.GetItemInventory(_itemInfos[(int)EquipBase.EQUIP_TYPE.HAND_WEAPON]).ItemInfo.IsEquiped = false;
                }
                if (_itemInfos[(int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON].IsEquiped)
                {
                    PlayerInventory.GetItemInventory(_itemInfos[(int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON]).ItemInfo.IsEquiped = false;
                }

                _itemInfos[(int)EquipBase.EQUIP_TYPE.HAND_WEAPON].IsEquiped = false;
                _itemInfos[(int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON].IsEquiped = false;
            }

            // set equipped item pos to false
            if (_itemInfos[pos].IsEquiped)
            {
                PlayerInventory.GetItemInventory(_itemInfos[pos]).ItemInfo.IsEquiped = false;
            }

            // equip
            _itemInfos[pos].Id = info.Id;
            _itemInfos[pos].IsEquiped = true;

            PlayerInventory.GetItemInventory(_itemInfos[pos]).ItemInfo.IsEquiped = true;
        }
    }

    public bool IsHeaveyWeaponEquipped()
    {
        return _itemInfos[(int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON].IsEquiped;
    }

    public int ParseEquipPos(ItemData data)
    {
        return ParseEquipPos(data._class);
    }

    public int ParseEquipPos(int itemClass)
    {
        int result = -1;
        switch (itemClass)
        {
            case (int)ItemData.EquipType.Helm:
            case (int)ItemData.EquipType.Shoulder:
            case (int)ItemData.EquipType.Breast:
            case (int)ItemData.EquipType.Arm:
            case (int)ItemData.EquipType.Leg:
            case (int)ItemData.EquipType.HandWeapon:
            case (int)ItemData.EquipType.HeavyWeapon:
            case (int)ItemData.EquipType.Accessory:
                result = itemClass;
                break;
            default:
                break;
        }

        return result;
    }

    public void RemoveItemInventory(ItemInfo info)
    {
        foreach (ItemInfo ite in _itemInfos)
        {
            if (ite.Id == info.Id)
            {
                ite.IsEquiped = false;
            }
        }
        _playerInventory.RemoveItemInventory(info);
    }

    public void TempInventoryAddToInventory()
    {
        foreach (ItemInventory inventory in _tempInventory.Inventory)
        {
            _playerInventory.AddItem(inventory.ItemData, null, inventory.EquipAttList, inventory.Amount);
        }
        _tempInventory.Reset();
    }

    private int _totalPrice;
    public int TotalPrice
    {
        get
        {
            return _totalPrice;
        }
    }

    public void TempInventoryDoSell()
    {
        _tempInventory.SortByScore();
        _totalPrice = 0;
        foreach (ItemInventory inventory in _tempInventory.Inventory)
        {
            if (CanAddToInventory())
            {
                _playerInventory.AddItem(inventory.ItemData, null, inventory.EquipAttList, inventory.Amount);
            }
            else
            {
                ItemData.ItemType type = ItemData.GetItemType(inventory.ItemData);
                if (type == ItemData.ItemType.Element)
                {
                    _playerInventory.ChangeElementCount(inventory.ItemData._level, 1);
                }
                else
                {
                    int itemScore = inventory.GetScore();
                    int currencyAmount = (int)(itemScore * inventory.ItemData._sellPrice);
                    currencyAmount = (currencyAmount == 0) ? 1 : currencyAmount;
                    _totalPrice += currencyAmount;
                    GameManager.Instance.PlayerProfile.AddSoftCurrency(currencyAmount);
                }
            }
        }
        _tempInventory.Reset();
    }

    private int _elementCount;
    public int ElementCount
    {
        get
        {
            return _elementCount;
        }
    }

    public void TempInventoryDoDisassemble()
    {
        _tempInventory.SortByScore();
        _elementCount = 0;
        foreach (ItemInventory inventory in _tempInventory.Inventory)
        {
            if (CanAddToInventory())
            {
                _playerInventory.AddItem(inventory.ItemData, null, inventory.EquipAttList, inventory.Amount);
            }
            else
            {
                GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount(1, 1);
                _elementCount += 1;
            }
        }
        _tempInventory.Reset();
    }

    public bool TemInventoryCanAllAddToInventory()
    {
        if (_tempInventory.GetWeaponAndArmorCount() > 0 && (_tempInventory.GetWeaponAndArmorCount() + _playerInventory.GetWeaponAndArmorCount() > _bagSize))
        {
            return false;
        }
        return true;
    }

    public bool CanAddToInventory()
    {
        if (_playerInventory.GetWeaponAndArmorCount() < _bagSize)
        {
            return true;
        }

        return false;
    }

    public ItemInfo GetEquippedItemInfo(int itemClass)
    {
        int pos = ParseEquipPos(itemClass);
        if (pos == (int)EquipBase.EQUIP_TYPE.HAND_WEAPON || pos == (int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON)
        {
            if (IsHeaveyWeaponEquipped())
            {
                pos = (int)EquipBase.EQUIP_TYPE.HEAVY_WEAPON;
            }
            else
            {
                pos = (int)EquipBase.EQUIP_TYPE.HAND_WEAPON;
            }
        }

        if (pos != -1)
        {
            return _itemInfos[pos];
        }
        
        return null;
    }
    public void UnlockLevel(string levelId, int state)
    {
        if (String.Empty == levelId)
        {
            return;
        }
        if (!LevelUnlocked.ContainsKey(levelId))
        {
            LevelUnlocked[levelId] = state;
            LevelData l = GameManager.Instance.LevelManager[levelId];
         
            if (l._difficulty.ToUpper() == "ENDLESS")
            {
                _tutotialNewLevel = levelId;
            }
        }
    }

    public void UnlockTower(string towerId)
    {
        if (String.Empty != towerId && towerId != null && !_towerUnLocked.ContainsKey(towerId))
        {
            _towerUnLocked[towerId] = 1;

            if (towerId == "tower_02" )
            {
                _levelUnLocked["tower_02_level_01_normal"] = 1;
            }
            else if (towerId == "dungeon_01")
            {
                _levelUnLocked["dungeon_01_map_01_normal"] = 1;
            }
            else if (towerId == "dungeon_02")
            {
                _levelUnLocked["dungeon_02_map_01_normal"] = 1;
            }
            else if (towerId == "dungeon_03")
            {
                _levelUnLocked["dungeon_03_map_01_normal"] = 1;
            }
            else if (towerId == "dungeon_04")
            {
                _levelUnLocked["dungeon_04_map_01_normal"] = 1;
            }
            else if (towerId == "dungeon_05")
            {
                _levelUnLocked["dungeon_05_map_01_normal"] = 1;
            }

            // Check unlock tower
            string[] lstTowers = TutorialManager.Instance._tutorialTip._tipInfo._unlockTowers;
            foreach (string towerIdUnlock in lstTowers)
            {
                if (towerIdUnlock == towerId)
                {
                    _tutotialNewTower = towerId;
                    break;
                }
            }
        }
    }

    public bool IsLevelUnLocked(string level)
    {
        if (_levelUnLocked.ContainsKey(level))
        {
            return true;
        }
        return false;
    }

    public bool IsTowerUnLocked(string towerId)
    {
        int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
        TowerData towerData = GameManager.Instance.GetTowerData(towerId);
        if(towerData._isDungeon && currentLevel >= towerData._unlockLevel)
        {
            UnlockTower(towerId);
            return true;
        }
        if (_towerUnLocked.ContainsKey(towerId))
        {
            return true;
        }

        return false;
    }

    public void AddPlayTime(float time)
    {
        int timeInSec = (int)time;
        _totalTime += timeInSec;
    }

    public void AddKill(string type)
    {
        ++_totalKill;
        if(_killEnemy.ContainsKey(type))
        {
            ++_killEnemy[type];
        }
        else
        {
            _killEnemy[type] = 1;
        }
    }

    private int GetRankNumber(string rank)
    {
        int value = 0;
        if (GameManager.Instance != null)
        {
            if (rank.Equals(GameManager.Instance.LateGameConst.GS_RANK_1))
            {
                value = 100;
            }
            else if (rank.Equals(GameManager.Instance.LateGameConst.GS_RANK_2))
            {
                value = 90;
            }
            else if (rank.Equals(GameManager.Instance.LateGameConst.GS_RANK_3))
            {
                value = 80;
            }
            else if (rank.Equals(GameManager.Instance.LateGameConst.GS_RANK_4))
            {
                value = 70;
            }
            else if (rank.Equals(GameManager.Instance.LateGameConst.GS_RANK_5))
            {
                value = 60;
            }
            else if (rank.Equals(GameManager.Instance.LateGameConst.GS_RANK_6))
            {
                value = 50;
            }
        }
        return value;
    }

    public void ChangeLevelRank(string levelId, string rank)
    {
        int rankNum = GetRankNumber(rank);

        if (_levelRank.ContainsKey(levelId))
        {
            int oldRankNum = _levelRank[levelId];
            if (rankNum > oldRankNum)
            {
                _levelRank[levelId] = rankNum;
            }
        }
        else
        {
            _levelRank[levelId] = rankNum;
        }
    }

    public void clearLevelRank(string levelId)
    {
        if (_levelRank.ContainsKey(levelId))
        {
            _levelRank.Remove(levelId);
        }
    }

    public string GetLevelRank(string levelId)
    {
        string result = string.Empty;
        int value = 0;
        if (_levelRank.ContainsKey(levelId))
        {
            value = _levelRank[levelId];
        }

        if (value == 100)
        {
            result = GameManager.Instance.LateGameConst.GS_RANK_1;
        }
        else if (value == 90)
        {
            result = GameManager.Instance.LateGameConst.GS_RANK_2;
        }
        else if (value == 80)
        {
            result = GameManager.Instance.LateGameConst.GS_RANK_3;
        }
        else if (value == 70)
        {
            result = GameManager.Instance.LateGameConst.GS_RANK_4;
        }
        else if (value == 60)
        {
            result = GameManager.Instance.LateGameConst.GS_RANK_5;
        }
        else if (value == 50)
        {
            result = GameManager.Instance.LateGameConst.GS_RANK_6;
        }
        return result;
    }

    public void MissionSuccess(string levelId)
    {
        if (_levelPlayerTimes.ContainsKey(levelId))
        {
            ++_levelPlayerTimes[levelId];
        }
        else
        {
            _levelPlayerTimes[levelId] = 1;
        }
    }

    public void SetMissionFinishedFlag(string missionId, bool flag)
    {
        int distMissionFinFlag = 1;
        int fields = 0;
        if (_missionSave.ContainsKey(missionId))
        {
            if (flag)
            {
                fields = _missionSave[missionId];
                fields |= distMissionFinFlag;
                _missionSave[missionId] = fields;
            }
            else
            {
                fields = _missionSave[missionId];
                fields &= ~distMissionFinFlag;
                _missionSave[missionId] = fields;
            }
        }
        else
        {
            if (flag)
            {
                _missionSave[missionId] = distMissionFinFlag;
            }
            else
            {
                _missionSave[missionId] = fields;
            }
        }
    }

    public void SetMissionNewFlag(string missionId, bool flag)
    {
        int distMissionNewFlag = 16; //binary value 1 0000
        int fields = 0;
        if (_missionSave.ContainsKey(missionId))
        {
            if (flag)
            {
                fields = _missionSave[missionId];
                fields |= distMissionNewFlag;
                _missionSave[missionId] = fields;
            }
            else
            {
                fields = _missionSave[missionId];
                fields &= ~distMissionNewFlag;
                _missionSave[missionId] = fields;
            }
        }
        else
        {
            if (flag)
            {
                _missionSave[missionId] = distMissionNewFlag;
            }
            else
            {
                _missionSave[missionId] = fields;
            }
        }
    }

    public void SetMissionGetRewardFlag(string missionId, bool flag)
    {
        int distMissionGetRewardFlag = 256; //binary value 1 0000 0000
        int fields = 0;
        if (_missionSave.ContainsKey(missionId))
        {
            if (flag)
            {
                fields = _missionSave[missionId];
                fields |= distMissionGetRewardFlag;
                _missionSave[missionId] = fields;
            }
            else
            {
                fields = _missionSave[missionId];
                fields &= ~distMissionGetRewardFlag;
                _missionSave[missionId] = fields;
            }
        }
        else
        {
            if (flag)
            {
                _missionSave[missionId] = distMissionGetRewardFlag;
            }
            else
            {
                _missionSave[missionId] = fields;
            }
        }
    }

    public bool MissionIsFinished(string missionId)
    {
        int distMissionFinFlag = 1;
        int fields = 0;
        if (_missionSave.ContainsKey(missionId))
        {
            fields = _missionSave[missionId];
            if ((distMissionFinFlag & fields) > 0)
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }

    }

    public bool MissionIsNew(string missionId)
    {
        int distMissionNewFlag = 16; //binary value 1 0000
        int fields = 0;

        if (_missionSave.ContainsKey(missionId))
        {
            fields = _missionSave[missionId];
            if ((distMissionNewFlag & fields) > 0)
            {
                return true;
            }
            return false;
        }
        else
        {
            if (MissionManager.Instance != null)
            {
                MissionData md = MissionManager.Instance.getMissionById(missionId);
                if (md != null)
                {
                    return md.New;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

    public bool MissionHasGetReward(string missionId)
    {
        int distMissionGetRewardFlag = 256; //binary value 1 0000 0000
        int fields = 0;

        if (_missionSave.ContainsKey(missionId))
        {
            fields = _missionSave[missionId];
            if ((distMissionGetRewardFlag & fields) > 0)
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {

        saveObject["Music"] = SoundManager._enableBGM;
        saveObject["Sound"] = SoundManager._enableSFX;
        saveObject["LocalNotification"] = PluginManager._localPushNotification;
        
        
        saveObject[SAVE_TAG_NAME] = _playerName;
        saveObject[SAVE_TAG_CURRENT_XP] = _currentXp;
        saveObject[SAVE_TAG_CURRENT_XP_PERCENT] = _currentXpPrecent;
        saveObject[SAVE_TAG_CURRENT_LEVEL] = _currentLevel;
        saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY] = _currentSoftCurrency;
        saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY] = _currentHardCurrency;
        saveObject["BossRushCount"] = _bossRushCount;
        saveObject["BagSize"] = _bagSize;
        saveObject["TotalSc"] = _totalSc;
        saveObject["TotalHc"] = _totalHc;
        saveObject["TotalKill"] = _totalKill;
        saveObject["TotalTime"] = _totalTime;
        saveObject["LastDailyBonusTime"] = SaveUtils.SaveDateTime(_lastDailyBonusTime);
        saveObject["LastBossRushRefreshTime"] = SaveUtils.SaveDateTime(_lastBossRushRefreshTime);
        saveObject["DailyBonusCombo"] = _dailyBonusCombo;
        saveObject["Rate"] = _rate;
        saveObject["TapjoyPoint"] = _tapjoyPoint;
        saveObject["UpgradeWeaponTimes"] = _upgradeWeaponTimes;
        saveObject["UpgradeSkillTimes"] = _upgradeSkillTimes;
        saveObject["PlayMultiplayerTimes"] = _playMultiplayerTimes;
        saveObject["MaxCombo"] = _maxCombo;
        saveObject["ServerAreaId"] = _serverAreaId;
        saveObject["ServerAreaHaveSelected"] = _serverAreaHaveSelected;
        saveObject["UseRreeHcToRevive"] = _useRreeHcToRevive;
        saveObject["HavePopupGuangnum"] = _havePopupGuangnum;
        saveObject["DragonPoint"] = _dragonPoint;
        saveObject["GiftDataMD5"] = _giftDataContentMD5;
        saveObject["IapPurchasedDataMD5"] = _iapPurchasedDataContentMD5;
        saveObject["HideItemInStore"] = _isHideStoreItemByPower;

        if (_isValid)
        {
			if(FlurryManager._isSaveBroken || FlurryManager._isCrack)
			{
				_isValid = false;
			}
            saveObject["IsValid"] = _isValid;
        }
        else
        {
            saveObject["IsValid"] = false;
        }

        SaveObject saveInventory = new SaveObject();


        _playerInventory.Save(saveInventory, document);
        saveObject[SAVE_TAG_INVENTORY] = saveInventory;

        SaveArray savearray = new SaveArray();

        for (int i = 0; i < EQUIP_MAX; ++i)
        {
            SaveObject equipObject = new SaveObject();
            _itemInfos[i].Save(equipObject, document);
            savearray.Add(equipObject);
        }

        saveObject["Equipments"] = savearray;
        
        saveObject["IapRecommendId"] = _iapRecommendId;
        saveObject["IsIapRecommendShowed"] = _isIapRecommendShowed;
        saveObject["IsIapRecommendBought"] = _isIapRecommendBought;
        saveObject["IapRecommendStartTime"] = _iapRecommendStartTime;
        SaveDictionary(saveObject, _skillUnlock, "SkillUnlock");
        SaveDictionary(saveObject, _towerUnLocked, "TowerUnLocked");
        SaveDictionary(saveObject, _levelUnLocked, "LevelUnLocked");
        SaveDictionary(saveObject, _levelRank, "LevelRank");
        SaveDictionary(saveObject, _levelPlayerTimes, "LevelPlayerTimes");
        SaveDictionary(saveObject, _skillUpgraded, "SkillUpgraded");
        SaveDictionary(saveObject, _killEnemy, "CountKillEnemy");
        
        SaveDictionary(saveObject, _tutorialTip, "TutorialTip");
        SaveDictionary(saveObject, _missionSave, "MissionSave");
        SaveDictionary(saveObject, _titles, "Titles");
        SaveDictionary(saveObject, _dragonBossKilled, "DragonBossKilled");
        
        // save IAP
        SaveList(saveObject, document, _IAPs, "IAP");
    }

    public void SaveDictionary(SaveObject saveObject, Dictionary<string, int> dictionary, string name)
    {
        SaveArray savearray = new SaveArray();

        foreach (string key in dictionary.Keys)
        {
            SaveObject obj = new SaveObject();
            obj["Key"] = key;
            obj["Value"] = dictionary[key];
            savearray.Add(obj);
        }

        saveObject[name] = savearray;
    }

    public void LoadDictionary(SaveObject saveObject, Dictionary<string, int> dictionary, string name)
    {
        if (saveObject[name] != null)
        {
            SaveArray savearray = saveObject[name] as SaveArray;
            foreach (SaveObject obj in savearray)
            {
                string location = (string)obj["Key"];
                int completeCount = (int)obj["Value"];
                dictionary.Add(location, completeCount);
            }
        }
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        if(saveObject["LocalNotification"] != null)
        {
            PluginManager._localPushNotification = (bool)saveObject["LocalNotification"];
        }

        if (saveObject["Music"] != null)
        {
			SoundManager._enableBGM = (bool)saveObject["Music"];
        }
        
        if (saveObject["Sound"] != null)
        {
			SoundManager._enableSFX = (bool)saveObject["Sound"];
        }

        if (saveObject["Rate"] != null)
        {
			_rate = (bool)saveObject["Rate"];
        }

        if (saveObject["TapjoyPoint"] != null)
        {
            _tapjoyPoint = (int)saveObject["TapjoyPoint"];
        }

        _playerName = (string)saveObject[SAVE_TAG_NAME];
        _currentXp = (int)saveObject[SAVE_TAG_CURRENT_XP];
        _currentXpPrecent = (float)saveObject[SAVE_TAG_CURRENT_XP_PERCENT];
        _currentLevel = (int)saveObject[SAVE_TAG_CURRENT_LEVEL];
        _currentSoftCurrency = (int)saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY];
        _currentHardCurrency = (int)saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY];
        // Boss Rush
        if (saveObject["BossRushCount"] != null)
        {
            _bossRushCount = (int)saveObject["BossRushCount"];
        }
        else
        {
            _bossRushCount = 0;
        }

        if (saveObject["HideItemInStore"] != null)
        {
            _isHideStoreItemByPower = (bool)saveObject["HideItemInStore"];
        }
        else
        {
            _isHideStoreItemByPower = true;
        }
        
        if (saveObject["TotalSc"] != null)
        {
            _totalSc = (int)saveObject["TotalSc"];
        }
        
        if (saveObject["TotalHc"] != null)
        {
            _totalHc = (int)saveObject["TotalHc"];
        }
        
        if (saveObject["TotalKill"] != null)
        {
            _totalKill = (int)saveObject["TotalKill"];
        }
        
        if (saveObject["TotalTime"] != null)
        {
            _totalTime = (int)saveObject["TotalTime"];
        }

        if (saveObject["UpgradeWeaponTimes"] != null)
        {
            _upgradeWeaponTimes = (int)saveObject["UpgradeWeaponTimes"];
        }

        if (saveObject["UpgradeSkillTimes"] != null)
        {
            _upgradeSkillTimes = (int)saveObject["UpgradeSkillTimes"];
        }

        if (saveObject["PlayMultiplayerTimes"] != null)
        {
            _playMultiplayerTimes = (int)saveObject["PlayMultiplayerTimes"];
        }

        if (saveObject["MaxCombo"] != null)
        {
            _maxCombo = (int)saveObject["MaxCombo"];
        }

		if (saveObject["LastDailyBonusTime"] != null)
        {
            _lastDailyBonusTime = SaveUtils.LoadDateTime(saveObject["LastDailyBonusTime"]);
        }

        // Boss rush
        if (saveObject["LastBossRushRefreshTime"] != null)
        {
            _lastBossRushRefreshTime = SaveUtils.LoadDateTime(saveObject["LastBossRushRefreshTime"]);
        }
        else
        {
            _lastBossRushRefreshTime = new DateTime();
        }

        if (saveObject["DailyBonusCombo"] != null)
        {
            _dailyBonusCombo = (int)saveObject["DailyBonusCombo"];
        }

        if (saveObject["ServerAreaId"] != null)
        {
            _serverAreaId = (int)saveObject["ServerAreaId"];
        }

        if (saveObject["ServerAreaHaveSelected"] != null)
        {
            _serverAreaHaveSelected = (bool)saveObject["ServerAreaHaveSelected"];
        }

        if (saveObject["UseRreeHcToRevive"] != null)
        {
            _useRreeHcToRevive = (bool)saveObject["UseRreeHcToRevive"];
        }

        if (saveObject["HavePopupGuangnum"] != null)
        {
            _havePopupGuangnum = (bool)saveObject["HavePopupGuangnum"];
        }

        if (saveObject["DragonPoint"] != null)
        {
            _dragonPoint = (int)saveObject["DragonPoint"];
        }

        if (saveObject["GiftDataMD5"] != null)
        {
            _giftDataContentMD5 = (string)saveObject["GiftDataMD5"];
        }

        if (saveObject["IapPurchasedDataMD5"] != null)
        {
            _iapPurchasedDataContentMD5 = (string)saveObject["IapPurchasedDataMD5"];
        }

        if (saveObject["IsValid"] != null)
        {
            _isValid = (bool)saveObject["IsValid"];
            if(!_isValid)
            {
                FlurryManager._isSaveBroken = true;
            }
        }

        if (saveObject["IapRecommendId"] != null)
        {
            _iapRecommendId = (string)saveObject["IapRecommendId"];
        }

        if (saveObject["IsIapRecommendShowed"] != null)
        {
            _isIapRecommendShowed = (bool)saveObject["IsIapRecommendShowed"];
        }

        if (saveObject["IsIapRecommendBought"] != null)
        {
            _isIapRecommendBought = (bool)saveObject["IsIapRecommendBought"];
        }

        if (saveObject["IapRecommendStartTime"] != null)
        {
            _iapRecommendStartTime = (string)saveObject["IapRecommendStartTime"];
        }

        _playerInventory.Reset();
        _playerInventory.Load(saveObject[SAVE_TAG_INVENTORY] as SaveObject, document);

        SaveArray savearray = saveObject["Equipments"] as SaveArray;
        int i = 0;
        foreach (SaveObject obj in savearray)
        {
            _itemInfos[i].Load(obj, document);
            ++i;
        }

        //force inventory size to default value
        if (saveObject["BagSize"] != null)
        {
			_bagSize = (int)saveObject["BagSize"];
            _bagSize = GameManager.Instance._gameConst.InventorySize;
        }

        _dragonBossKilled.Clear();
        LoadDictionary(saveObject, _dragonBossKilled, "DragonBossKilled");

        _titles.Clear();
        LoadDictionary(saveObject, _titles, "Titles");

        _skillUnlock.Clear();
        LoadDictionary(saveObject, _skillUnlock, "SkillUnlock");

        _killEnemy.Clear();
        LoadDictionary(saveObject, _killEnemy, "CountKillEnemy");

        _tutorialTip.Clear();
        LoadDictionary(saveObject, _tutorialTip, "TutorialTip");

        _levelRank.Clear();
        LoadDictionary(saveObject, _levelRank, "LevelRank");
        _skillUpgraded.Clear();
        LoadDictionary(saveObject, _skillUpgraded, "SkillUpgraded");

        _levelUnLocked.Clear();
        LoadDictionary(saveObject, _levelUnLocked, "LevelUnLocked");

        _towerUnLocked.Clear();
        LoadDictionary(saveObject, _towerUnLocked, "TowerUnLocked");

        _missionSave.Clear();
        LoadDictionary(saveObject, _missionSave, "MissionSave");

        _levelPlayerTimes.Clear();
        LoadDictionary(saveObject, _levelPlayerTimes, "LevelPlayerTimes");

        _IAPs.Clear();
        LoadList(saveObject, document, _IAPs, "IAP");

		if(_currentSoftCurrency < 0)
		{
			_currentSoftCurrency = 0;
		}
		
		if(_currentHardCurrency < 0)
		{
			_currentHardCurrency = 0;
		}

        UnlockDefault();
        FixVersion_1();
        FixVersion_13();
    }

    public void UnlockDefault()
    {
        _towerUnLocked["tower_01"] = 1;
        _towerUnLocked["dungeon_05"] = 1;
        _levelUnLocked["tower_01_level_01_normal"] = 1;
        _levelUnLocked["dungeon_05_map_01_normal"] = 1;
    }

    public void FixVersion_1()
    {
        if (GameManager.Instance.Versions.Count == 1 && GameManager.Instance.Versions.Contains(GameManager.VER_1))
        {
            if (_levelUnLocked.ContainsKey("tower_01_level_05_hard"))
            {
                _towerUnLocked["tower_02"] = 1;
            }
        }
    }

    public void FixVersion_13()
    {
        // unlock Defense, Charge, tower02, dungeon01, dungeon02
        if (GameManager.Instance.Versions.Contains(GameManager.VER_1) || GameManager.Instance.Versions.Contains(GameManager.VER_3))
        {
			if (!SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE"))
			{
				UnlockSkill("IDS_SKILL_DEFENSE");
			}

			if (!SkillUnlock.ContainsKey("IDS_SKILL_CHARGE"))
			{
				UnlockSkill("IDS_SKILL_CHARGE");
			}
        }

        if (GameManager.Instance.Versions.Contains(GameManager.VER_1) || GameManager.Instance.Versions.Contains(GameManager.VER_3))
        {
            UnlockTower("tower_02");
            UnlockTower("dungeon_01");
            UnlockTower("dungeon_02");
        }
    }

    public void SaveList(SaveObject saveObject, SaveDocument document, List<IAPSave> list, string name)
    {
        SaveArray savearray = new SaveArray();

        foreach (IAPSave iap in _IAPs)
        {
            SaveObject obj = new SaveObject();
            iap.Save(obj, document);
            savearray.Add(obj);
        }

        saveObject[name] = savearray;
    }

    public void LoadList(SaveObject saveObject, SaveDocument document, List<IAPSave> list, string name)
    {
        if (saveObject[name] != null)
        {
            SaveArray savearray = (SaveArray)saveObject[name];
            foreach (SaveObject obj in savearray)
            {
                IAPSave iap = new IAPSave();
                iap.Load(obj, document);
                list.Add(iap);
            }
        }
    }

    public void BuyIAP(string iapId, string moneyType, float moneyNumber, int hc, int sc)
    {
        IAPSave save = new IAPSave();
        save._id = iapId;
        save._moneyType = moneyType;
        save._moneyNumber = moneyNumber;
        save._hc = hc;
        save._sc = sc;
        save._level = CurrentLevel;
        save._maxUnlockLevel = GameManager.Instance.LevelManager.GetLastLockedLevel();

        DateTime dateTime = DateTime.UtcNow;
        save._year = dateTime.Year;
        save._month = dateTime.Month;
        save._day = dateTime.Day;
        _IAPs.Add(save);	
    }
    
    public bool IsIapRecommendShowed
    {
        get
        {
            return _isIapRecommendShowed;
        }
        
        set
        {
            _isIapRecommendShowed = value;
        }
    }
    
    public bool IsIapRecommendBought
    {
        get
        {
            return _isIapRecommendBought;
        }

        set
        {
            _isIapRecommendBought = value;
        }
    }

    public string IapRecommendId
    {
        get
        {
            return _iapRecommendId;
        }

        set
        {
            _iapRecommendId = value;
        }
    }
    
    public string IapRecommendStartTime
    {
        get
        {
            return _iapRecommendStartTime;
        }
        
        set
        {
            _iapRecommendStartTime = value;
        }
    }
}
