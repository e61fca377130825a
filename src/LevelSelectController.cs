/*
 * Drives the stage selection screen for the tower in GameManager.Instance.SelectedTowerId. Setup
 * picks one of three layouts by tower id (normal or dungeon levels, dragon levels, or boss rush),
 * hides the other two, and fills buttons, ranks and a flash marker from the player profile. The
 * normal and dragon layouts also pick the recommended weapon or armor from the last unlocked
 * level; SetupRecommondWeaponOrArmor then draws it with a score compared against the equipped
 * item. Potion panels are refreshed for every layout. A button tap stores the selected stage id,
 * then runs an inventory space check, an optional recommend-weapon popup and finally DoGoToCombat,
 * or launches a server outside local mode. Purchase methods charge the profile, add and equip the
 * item, and redraw the affected panels; many are reached by name through EZ GUI methodToInvoke
 * strings, so renaming them breaks their buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One per scene, found through the lazy Instance property. It holds no level state of its own
/// beyond the cached store data, so every Setup call rebuilds the screen from GameManager and the
/// player profile.
/// </summary>
public class LevelSelectController : MonoBehaviour {

    /// <summary>
    /// Store ids used to look up the potion StoreData in StoreUIController; the lookups happen
    /// once, in SetupPotionHp and SetupPotionRage.
    /// </summary>
    private const string _hpPotionStoreId = "potion_hp";
    private const string _ragePotionStoreId = "potion_rage";

    public SpriteText _towerName;
    public UIButton _backButton;        
            
    public UIPanel _panel;
	
	/// <summary>
	/// Panel roots that Setup repositions per layout: the potion panels are snapped to the normal
	/// or boss rush anchors below, and the weapon panel only has its z changed.
	/// </summary>
	public Transform _recommondWeapon;
	public Transform _recommondHp;
	public Transform _recommondRage;
	public Transform _hpAnchor;
    public Transform _rageAnchor;

    /// <summary>
    /// Alternative positions for the potion panels, used only when the boss rush tower is selected.
    /// </summary>
    public Transform _hpAnchorBossRush;
    public Transform _rageAnchorBossRush;
    
	/// <summary>
	/// Parallel arrays indexed by a level's position in the tower's sorted level list, so element i
	/// of each array belongs to the same level. _dungeonTexts is also cleared by the dragon layout.
	/// </summary>
	public UIButton[] _levelSelectButtons;
	public SpriteBase[] _levelFinishedIcon;
	public SpriteText[] _levelRankText;
	public SpriteText[] _dungeonTexts;
	
	/// <summary>
	/// Dragon layout counterparts of the normal arrays, indexed the same way by sorted level
	/// position.
	/// </summary>
	public UIButton[] _dragonLevelSelectButtons;	
	public SpriteBase[] _dragonLevelFinishedIcons;
	public SpriteText[] _dragonLevelRankText;
    

    /// <summary>
    /// Index in this array is the boss rush index passed to BossRushManager; setupBossRush writes
    /// it into each controller, and the tap handler reads it back from the button Data.
    /// </summary>
    public BossRushSelectButtonController[] _bossRushButtonControllers;
    public SpriteText _bossRushDesText;

	/// <summary>
	/// _notBossRushLines is toggled by both the normal and the dragon hide methods.
	/// </summary>
	public SpriteBase[] _bossRushLines;
	public SpriteBase[] _notBossRushLines;	
	
    public SpriteText _dragonLevelDescText;	
    public SpriteBase[] _dragonLevelBG;
	
	/// <summary>
	/// Widgets of the recommended weapon or armor panel, filled by SetupRecommondWeaponOrArmor.
	/// _weaponBg holds one background per rare color, and exactly one is shown.
	/// </summary>
	public SpriteText _recommendWeaponTitle;
	public SpriteText _weaponScore;	
	public SpriteText _weaponPrice;
	public SpriteText _weaponForgeDesc;
	public UIButton _buyAndEquipButton;		
	public UIButton _detailButton;
	public SpriteBase[] _weaponBg;
	public Transform _weaponIconAnchor;
	
	public PackedSprite _attIcon;
	public PackedSprite _defIcon;
	
	/// <summary>
	/// Shows the item's maximum value from CraftManager.GetStoreItemMaxValue, prefixed by the
	/// localized IDS_MAX label.
	/// </summary>
	public SpriteText _maxValue;
	
	
	/// <summary>
	/// HP potion panel; its icon is instantiated under _hpPotionIconAnchor only once, when the
	/// store data is first found.
	/// </summary>
	public Transform _hpPotionIconAnchor;
	public SpriteText _hpPotionOwnText;
    public UIButton _hpBuyButton;
    public SpriteText _hpBuyText;
    public SpriteText _hpPrice;

    public Transform _ragePotionIconAnchor;	
    public SpriteText _ragePotionOwnText;
    public UIButton _rageBuyButton;
    public SpriteText _rageBuyText;
    public SpriteText _ragePrice;
    
	public SpriteText _selectText;
    
    /// <summary>
    /// Single flash marker moved onto the current (last unlocked) level button, or stopped when
    /// there is none.
    /// </summary>
    public ParticleSystem _flashEffect;
    public UIButton _storeButton;
    public UIButton _skillButton;
    
    /// <summary>
    /// Recommended item for the current tower, set by SetupNormalLevel or SetupDragonLevel to the
    /// store data of the last unlocked level. SetupRecommondWeaponOrArmor, ShowDetail,
    /// BuyAndEquipRecommendWeapon, EquipRecommendWeapon and the level tap handler all read it, so
    /// one of those setups must run before them. setupBossRush leaves it unchanged.
    /// </summary>
    private StoreData _weaponStoreData;

    /// <summary>
    /// Cached after the first successful lookup. Later setups only refresh counts and prices, and
    /// do not instantiate the icons again.
    /// </summary>
    private StoreData _hpPotionStoreData;
    private StoreData _ragePotionStoreData;

    /// <summary>
    /// Cached result of the scene search in Instance, cleared in OnDestroy.
    /// </summary>
    private static LevelSelectController _instance = null;
    /// <summary>
    /// Shows or hides every boss rush widget together. The controllers get the flag through their
    /// own hide method.
    /// </summary>
    public void HideBossRushLevelItems(bool hide)
    {
        foreach (var controller in _bossRushButtonControllers)
        {
            controller.hide(hide);
        }
        foreach (var line in _bossRushLines)
        {
            line.Hide(hide);
        }
        _bossRushDesText.Hide(hide);
    }
    /// <summary>
    /// Shows or hides the normal layout. Buttons get controlIsEnabled set to the opposite of hide,
    /// so hidden buttons cannot receive taps.
    /// </summary>
    public void HideNormalLevelItems(bool hide)
    {
        foreach (var button in _levelSelectButtons)
        {
            button.Hide(hide);
            // Hiding alone does not stop input in EZ GUI, so the button is also disabled;
            // SetupNormalLevel re-enables or disables buttons individually afterwards.
            button.controlIsEnabled = !hide;
        }
        foreach (var icon in _levelFinishedIcon)
        {
            icon.Hide(hide);
        }
        foreach (var text in _levelRankText)
        {
            text.Hide(hide);
        }
        foreach (var text in _dungeonTexts)
        {
            text.Hide(hide);
        }
        foreach (var line in _notBossRushLines)
        {
            line.Hide(hide);
        }
    }
    /// <summary>
    /// Shows or hides the dragon layout, with the same disable-while-hidden rule for its buttons.
    /// </summary>
    public void HideDragonLevelItems(bool hide)
    {
        foreach (var button in _dragonLevelSelectButtons)
        {
            button.Hide(hide);
            button.controlIsEnabled = !hide;
        }
        foreach (var icon in _dragonLevelFinishedIcons)
        {
            icon.Hide(hide);
        }
        foreach (var text in _dragonLevelRankText)
        {
            text.Hide(hide);
        }
        _dragonLevelDescText.Hide(hide);
        foreach (var text in _dragonLevelBG)
        {
            text.Hide(hide);
        }
        // These lines are also set by HideNormalLevelItems, so whichever of the two runs last in a
        // setup decides their visibility.
        foreach (var line in _notBossRushLines)
        {
            line.Hide(hide);
        }
    }
	
    /// <summary>
    /// Lazily searches the scene when the cache is empty or holds a destroyed object.
    /// </summary>
    public static LevelSelectController Instance
    {
        get
        {
            // The null test catches a never-set field; the Unity bool conversion also catches a
            // destroyed component that is still referenced.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(LevelSelectController)) as LevelSelectController;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clears the static cache so a later scene searches again instead of keeping a dead reference.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
    }

    // Use this for initialization
    void Start()
	{
        // Only wires handlers and fixed labels; the level content is filled by Setup, which Start
        // does not call.
        InitButtons();

		_bossRushDesText.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_DESCRIPTION");
	}
		

	/// <summary>
	/// Registers input delegates once. Calling it twice would add each delegate again and fire the
	/// handlers twice per tap.
	/// </summary>
	void InitButtons()
	{
		foreach (var button in _levelSelectButtons)
		{
			// Normal and dragon buttons share one handler, which expects a string level id in the
			// button Data.
			button.AddInputDelegate(OnLevelSelectButtonInput);
		}		
		
		foreach (var button in _dragonLevelSelectButtons)
		{
			button.AddInputDelegate(OnLevelSelectButtonInput);
		}
		
        foreach (var controller in _bossRushButtonControllers)
        {
            // Boss rush buttons use a separate handler because their Data holds an int index, not
            // a level id.
            controller.Button.AddInputDelegate(OnBossRushSelectButtonInput);
        }

        // EZ GUI calls these methods by name on this script, so the strings must match the method
        // names exactly.
        _backButton.scriptWithMethodToInvoke = this;
        _backButton.methodToInvoke = "BackToTowerSelect";
        
        _storeButton.scriptWithMethodToInvoke = this;
        _storeButton.methodToInvoke = "GoToStore";
        _storeButton.Text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
        
        _skillButton.scriptWithMethodToInvoke = this;
        _skillButton.methodToInvoke = "GoToSkill";
        _skillButton.Text = LanguageTextManager.GetString("IDS_SKILL");
	}
	
    /// <summary>
    /// Closes the open popup before leaving for the inventory; this is the inventory-warning
    /// popup's left button.
    /// </summary>
    public void GoToInventory()
    {
        PopupManager.Instance.Close();
        
        HomeUIController.Instance.DoGoToInventory();
    }
	
    /// <summary>
    /// Clears all three HomeUIController screen flags, because the store replaces the stage
    /// selection entirely. It also serves as the middle button of the recommend popup.
    /// </summary>
    public void GoToStore()
    {
        HomeUIController.Instance.isShowingStageSelect = false;
        HomeUIController.Instance.isShowingTowerSelect = false;
        HomeUIController.Instance.isSowingLevelRecommendWeapon = false;
        AAds.Custom.Hide("goVip");
        
        PopupManager.Instance.Close();
        
        HomeUIController.Instance.DoGoToStore();
    }

    /// <summary>
    /// Unlike GoToStore, it leaves the HomeUIController flags and popups untouched.
    /// </summary>
    public void GoToSkill()
    {
        
        AAds.Custom.Hide("goVip");
        
        HomeUIController.Instance.GoToSkillUpgrade();
    }

    /// <summary>
    /// Shows only the boss rush layout. Each controller's state comes from the rank and remaining
    /// plays that BossRushManager and the profile hold for its index.
    /// </summary>
    public void setupBossRush()
    {
        HideBossRushLevelItems(false);
        HideNormalLevelItems(true);
        HideDragonLevelItems(true);
        
        Int32 bosshRushIndex = 0;
        _selectText.Text = string.Empty;
        // Stopped first so that it stays stopped when no button reaches the current state. If
        // several unranked unlocked entries exist, the flash ends on the last one.
        _flashEffect.Stop();
		_towerName.Text = GameManager.Instance.GetTowerName(GameManager.Instance.SelectedTowerId);
        foreach (var controller in _bossRushButtonControllers)
        {
            controller.Index = bosshRushIndex;
            // Finished count is used below to show the number of plays left.
            int finish = BossRushManager.Instance.getFinishCount(bosshRushIndex);
            
            string finishRank = GameManager.Instance.PlayerProfile.GetLevelRank(BossRushManager.Instance.getLevelId(bosshRushIndex));	
            // A non-empty rank means the level was completed. It stays clickable (FINISH) while
            // remaining times are above zero and becomes DISABLE at zero; the rank is shown in
            // both cases.
            if (finishRank != string.Empty)
            {
                if (BossRushManager.Instance.getRemainTimes(bosshRushIndex) > 0)
                {
                    controller.setState(BossRushButtonState.E_BRBS_FINISH);
                }
                else
                {
                    controller.setState(BossRushButtonState.E_BRBS_DISABLE);
                }
                controller.setRank(finishRank);
            }

            else if (GameManager.Instance.PlayerProfile.IsLevelUnLocked(BossRushManager.Instance.getLevelId(bosshRushIndex)))
            {
                // Unranked but unlocked: the playable entry, marked with the flash at the
                // controller's chosen position.
                controller.setState(BossRushButtonState.E_BRBS_CURRENT);
                _flashEffect.transform.position = controller.getFlashEffectPosition();
                _flashEffect.Play();
            }
            else
            {
                controller.setState(BossRushButtonState.E_BRBS_LOCK);
            }

            // Plays left shown on the button, for example max 3 and finished 1 gives 2.
            controller.setNumber(BossRushManager.Instance.getMaxFinishTimes(bosshRushIndex) - finish);
            bool isLeveled = false;
            // getReward returns the reward amount and, through isLeveled, a flag that is passed on
            // to the controller unchanged.
            int reward = BossRushManager.Instance.getReward(out isLeveled, bosshRushIndex);
            controller.setReward(reward, isLeveled);
            bosshRushIndex += 1;
        }

        
        
    }

    /// <summary>
    /// Fills the normal layout from the tower's sorted level list. Level position i drives element
    /// i of every parallel array, so the list must be non-empty and no longer than
    /// _levelSelectButtons and the other arrays. The recommended item and flash follow the last
    /// unlocked level; for example, with levels 0 to 2 of 5 unlocked, both come from level 2.
    /// </summary>
    public void SetupNormalLevel()
	{
        HideNormalLevelItems(false);
        HideDragonLevelItems(true);
        HideBossRushLevelItems(true);
		
		// Notifies IntentionManager on entry; the matching onExitLevelRecommend call is made in
		// the tap handler.
		IntentionManager.Instance.onEnterLevelRecommend();
		
		Transform flashPosTransform = null;        
		
        String towerId = GameManager.Instance.SelectedTowerId;
        _towerName.Text = GameManager.Instance.GetTowerName(towerId);
        TowerData datas = GameManager.Instance.GetTowerData(towerId);
		bool isDungeon = datas._isDungeon;
		
        LevelManager levelManager = GameManager.Instance.LevelManager;
        Dictionary<string, int> unlockedLevels = GameManager.Instance.PlayerProfile.LevelUnlocked;
        // Sorted order is what makes the last unlocked index the current level.
        List<LevelData> levelList = levelManager.GetSortedLevelList(towerId);

        // The first level is always enabled, without an unlock check.
        _levelSelectButtons[0].controlIsEnabled = true;
		
		// Dungeon towers show the floor number in the separate dungeon text and leave the button
		// label empty; other towers do the opposite.
		if (isDungeon)
		{	
			_selectText.Text = LanguageTextManager.GetString("IDS_SELECT_ONSLAUGHT");
			_levelSelectButtons[0].Text = string.Empty;
			_dungeonTexts[0].Text = levelList[0]._floor_Id.ToString();			
		}
		else
		{
			_selectText.Text = LanguageTextManager.GetString("IDS_SELECT_LEVEL");
			_levelSelectButtons[0].Text = levelList[0]._floor_Id.ToString();
			_dungeonTexts[0].Text = string.Empty;			
		}
		 
		// The level id stored in Data is what the tap handler copies into SelectedStageId.
		_levelSelectButtons[0].Data = levelList[0]._levelId;
		
		// An empty rank hides the finished icon; any other rank shows it along with the rank text.
		string firstLevelRank = GameManager.Instance.PlayerProfile.GetLevelRank(levelList[0]._levelId);
		if (string.Empty == firstLevelRank)
		{
            _levelFinishedIcon[0].Hide(true);			
		}
		else
		{
            _levelFinishedIcon[0].Hide(false);
		}
		_levelRankText[0].Text = firstLevelRank;
        
        // Start with the first level's recommendation; each unlocked level below overwrites it, so
        // the last unlocked one wins.
        _weaponStoreData = StoreUIController.Instance.GetStoreData(levelList[0].recommendWeaponStoreId);
        flashPosTransform = _levelSelectButtons[0].transform;

        int i;

        // Every listed level gets a visible button, locked or not; only unlocked ones become
        // tappable.
        for (i = 1; i < levelList.Count; ++i)
        {
            _levelSelectButtons[i].Hide(false);
            // Unlocked means the level id is a key in the profile's LevelUnlocked dictionary; the
            // int values are not read here.
            if (unlockedLevels.ContainsKey(levelList[i]._levelId))
            {
                _levelSelectButtons[i].controlIsEnabled = true;
                _levelSelectButtons[i].Data = levelList[i]._levelId;
				if (isDungeon)
				{
                    _levelSelectButtons[i].Text = string.Empty;
					// A dungeon floor id of 10 is written as "0" in the dungeon text; every other
					// id is written as is.
					if(levelList[i]._floor_Id == 10)
					{
						_dungeonTexts[i].Text = "0";
					}
					else
					{
						_dungeonTexts[i].Text = levelList[i]._floor_Id.ToString();
					}
				}
				else
				{
                    _levelSelectButtons[i].Text = levelList[i]._floor_Id.ToString();
                    _dungeonTexts[i].Text = string.Empty;
				}	
                _weaponStoreData = StoreUIController.Instance.GetStoreData(levelList[i].recommendWeaponStoreId);
                flashPosTransform = _levelSelectButtons[i].transform;

                // When the final level of the tower is unlocked there is no next level to point
                // at, so the flash is cleared and stopped below.
                if (i == levelList.Count - 1)
                {
                    flashPosTransform = null;
                }
            }
            else
            {
                // Null Data makes the tap handler ignore this button even if input reached it.
                _levelSelectButtons[i].controlIsEnabled = false;
                _levelSelectButtons[i].Text = string.Empty;
                _levelSelectButtons[i].Data = null;
                _dungeonTexts[i].Text = string.Empty;
            }
			
			// Ranks are shown for locked levels as well.
			string levelRank = GameManager.Instance.PlayerProfile.GetLevelRank(levelList[i]._levelId);
			if (string.Empty == levelRank)
			{
                _levelFinishedIcon[i].Hide(true);					
			}
			else
			{
                _levelFinishedIcon[i].Hide(false);
			}
			_levelRankText[i].Text = levelRank;
        }

        // Buttons beyond the level count are hidden, disabled and blanked so nothing from a
        // previous tower remains.
        for (int count = levelList.Count; count < _levelSelectButtons.Length; ++count)
		{		
			_levelSelectButtons[count].Hide(true);
            _levelSelectButtons[count].controlIsEnabled = false;
            _levelSelectButtons[count].Data = null;
            _levelSelectButtons[count].Text = string.Empty;
			
			_levelFinishedIcon[count].Hide(true);
			_levelRankText[count].Text = string.Empty;
            _dungeonTexts[count].Text = string.Empty;
        }

        // Only x and y come from the button; the flash keeps its own z so its draw depth does not
        // change.
        if (null != flashPosTransform)
        {
            _flashEffect.transform.position = new Vector3(flashPosTransform.position.x, flashPosTransform.position.y, _flashEffect.transform.position.z);
            _flashEffect.Play();
        }
        else
        {
            _flashEffect.Stop();
        }
	}
	
	/// <summary>
	/// Dragon counterpart of SetupNormalLevel with the dragon arrays; no dungeon formatting is
	/// applied and no select text is shown.
	/// </summary>
	public void SetupDragonLevel()
	{
        HideNormalLevelItems(true);
        HideDragonLevelItems(false);
        HideBossRushLevelItems(true);
		
		_dragonLevelDescText.Text = LanguageTextManager.GetString("IDS_DRAGON_LEVEL_INFO");
		
		Transform flashPosTransform = null;
		
        String towerId = GameManager.Instance.SelectedTowerId;
        _towerName.Text = GameManager.Instance.GetTowerName(towerId);
        LevelManager levelManager = GameManager.Instance.LevelManager;
        Dictionary<string, int> unlockedLevels = GameManager.Instance.PlayerProfile.LevelUnlocked;
        List<LevelData> levelList = levelManager.GetSortedLevelList(towerId);

        _dragonLevelSelectButtons[0].controlIsEnabled = true;
		_selectText.Text = string.Empty;
		_dragonLevelSelectButtons[0].Text = levelList[0]._floor_Id.ToString();
        _dragonLevelSelectButtons[0].Data = levelList[0]._levelId;
		
		string firstLevelRank = GameManager.Instance.PlayerProfile.GetLevelRank(levelList[0]._levelId);
		
		if (string.Empty == firstLevelRank)
		{
            _dragonLevelFinishedIcons[0].Hide(true);	
		}
		else
		{			
            _dragonLevelFinishedIcons[0].Hide(false);		
		}	
        _dragonLevelRankText[0].Text = firstLevelRank;
        
        _weaponStoreData = StoreUIController.Instance.GetStoreData(levelList[0].recommendWeaponStoreId);
        flashPosTransform = _dragonLevelSelectButtons[0].transform;

        // Unlike the normal loop, this one stops at the end of the dragon button array instead of
        // indexing past it.
        for (int i = 1; i < levelList.Count; ++i)
        {
            // Levels beyond the available buttons are skipped entirely, with no button, rank or
            // icon.
            if (i >= _dragonLevelSelectButtons.Length)
            {
                break;
            }
            _dragonLevelSelectButtons[i].Hide(false);
            if (unlockedLevels.ContainsKey(levelList[i]._levelId))
            {
                _dragonLevelSelectButtons[i].controlIsEnabled = true;
                _dragonLevelSelectButtons[i].Data = levelList[i]._levelId;
                _dragonLevelSelectButtons[i].Text = levelList[i]._floor_Id.ToString();
            	_dungeonTexts[i].Text = string.Empty;
				
				_weaponStoreData = StoreUIController.Instance.GetStoreData(levelList[i].recommendWeaponStoreId);
				flashPosTransform = _dragonLevelSelectButtons[i].transform;
				string levelRank = GameManager.Instance.PlayerProfile.GetLevelRank(levelList[i]._levelId);
				// The flash is cleared on the last level only when it is both unlocked and still
				// unranked. A ranked final level keeps the flash on its button, which differs from
				// the normal layout.
				if (i == levelList.Count - 1 && levelRank == string.Empty)
				{
					flashPosTransform = null;
				}
            }
            else
            {
                _dragonLevelSelectButtons[i].controlIsEnabled = false;
                _dragonLevelSelectButtons[i].Text = string.Empty;
                _dragonLevelSelectButtons[i].Data = null;
            }
			
			
			// Rank is read again for every level, locked or not, to drive the finished icon and
			// rank text.
			string levelRank2 = GameManager.Instance.PlayerProfile.GetLevelRank(levelList[i]._levelId);
			
			if (string.Empty == levelRank2)
			{
				_dragonLevelFinishedIcons[i].Hide(true);
			}
			else
			{				
				_dragonLevelFinishedIcons[i].Hide(false);
			}
			_dragonLevelRankText[i].Text = levelRank2;
        }

        // Empty dragon slots are hidden and blanked, the same way as in the normal layout.
        for (int count = levelList.Count; count < _dragonLevelSelectButtons.Length; ++count)
		{		
			_dragonLevelSelectButtons[count].Hide(true);
            _dragonLevelSelectButtons[count].controlIsEnabled = false;
            _dragonLevelSelectButtons[count].Data = null;
            _dragonLevelSelectButtons[count].Text = string.Empty;
			_dragonLevelFinishedIcons[count].Hide(true);
			_dragonLevelRankText[count].Text = string.Empty;
        }

        if (null != flashPosTransform)
        {
            _flashEffect.transform.position = new Vector3(flashPosTransform.position.x, flashPosTransform.position.y,
                                                        _flashEffect.transform.position.z);
            _flashEffect.Play();
        }
        else
        {
            _flashEffect.Stop();
        }
	}
	
	/// <summary>
	/// Entry point that rebuilds the screen for the selected tower; it does nothing when
	/// GameManager.Instance is null.
	/// </summary>
	public void Setup()
	{	
	    if (GameManager.Instance != null)
	    {
            String towerId = GameManager.Instance.SelectedTowerId;
            // Tower ids pick the layout: "dungeon_04" shows dragon levels, "dungeon_05" shows boss
            // rush, and every other tower uses the normal layout.
            switch (towerId)
            {
                case "dungeon_04":
                    SetupDragonLevel();
                    break;
                case "dungeon_05":
                    // Called before setupBossRush so that finish counts and remaining times are
                    // read after any reset.
                    BossRushManager.Instance.checkReset();
                    setupBossRush();
                    break;
                default:
                    SetupNormalLevel();
                    break;
            }



            
            // Boss rush has no recommended item, so only the other towers redraw that panel;
            // _weaponStoreData is left as it was.
            if(towerId != "dungeon_05")
            {
                _recommondHp.localPosition = _hpAnchor.localPosition;
                _recommondRage.localPosition = _rageAnchor.localPosition;
                // Only z changes, with x and y keeping their layout values: normal towers use -1
                // here, and boss rush uses -200 below.
                _recommondWeapon.localPosition = new Vector3(_recommondWeapon.localPosition.x, _recommondWeapon.localPosition.y, -1);
                SetupRecommondWeaponOrArmor();
            }
            else
            {
                // Potion panels move to the boss rush anchors.
                _recommondHp.localPosition = _hpAnchorBossRush.localPosition;
                _recommondRage.localPosition = _rageAnchorBossRush.localPosition;
                _recommondWeapon.localPosition = new Vector3(_recommondWeapon.localPosition.x, _recommondWeapon.localPosition.y, -200);
            }

            //不然在boss rush的情形下，无法刷新数据。
            SetupPotionHp();
            // Potions are refreshed for every layout, including boss rush.
            SetupPotionRage();
	    }

	}
	
	/// <summary>
	/// Redraws the recommended item panel from _weaponStoreData: icon, rarity background, price,
	/// forge text, and a score compared against the currently equipped item of the same class. It
	/// does nothing while _weaponStoreData is null.
	/// </summary>
	public void SetupRecommondWeaponOrArmor()
	{
		if (_weaponStoreData != null)
		{
			// Only the first item of the store entry is shown.
			string itemId = _weaponStoreData.Items[0].ItemID;
			ItemData itemData = GameManager.Instance.ItemDatabase[itemId];
			
			bool isEquipped = false;
			
			// Any inventory entry for this item counts as owned, which switches the button below
			// from buy-and-equip to equip.
			if (GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemData) != null)
			{
				isEquipped = true;
			}
			
			int maxValue = CraftManager.GetStoreItemMaxValue(itemData);
			_maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + maxValue.ToString();
			_recommendWeaponTitle.Text = LanguageTextManager.GetString("IDS_RECOMMEND_WEAPON");
			_buyAndEquipButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");
					
			// Rare color is 1-based and defaults to 1 for items that are neither weapon nor armor,
			// giving the first background.
			int rareColorIndex = 1;
			if (ItemData.GetItemType(itemData) == ItemData.ItemType.Weapon)
			{
				(_attIcon as SpriteBase).Hide(false);
				(_defIcon as SpriteBase).Hide(true);
				
				WeaponData weaponData = (WeaponData)itemData;
				rareColorIndex = weaponData._rareColor;
			}
			else if (ItemData.GetItemType(itemData) == ItemData.ItemType.Armor)
			{
				(_attIcon as SpriteBase).Hide(true);
				(_defIcon as SpriteBase).Hide(false);
				
                _recommendWeaponTitle.Text = LanguageTextManager.GetString("IDS_RECOMMEND_ARMOR");
                
				ArmorData armorData = (ArmorData) itemData;
				rareColorIndex = armorData._rareColor;
			}
			
			
			// Old icon and mask are detached before Destroy. Destroy takes effect at the end of
			// the frame, so without detaching, the FindChild calls on the next redraw could still
			// find the stale children.
			Transform iconTransform = _weaponIconAnchor.FindChild("icon");
			if (null != iconTransform)
			{
                iconTransform.parent = null;
				Destroy(iconTransform.gameObject);
			}
			
			Transform maskTransform = _weaponIconAnchor.FindChild("mask");
			if (null != maskTransform)
			{
                maskTransform.parent = null;
				Destroy(maskTransform.gameObject);
			}
			
			// New children are named "icon" and "mask" so the next call can find and remove them.
			GameObject icon = Instantiate(_weaponStoreData.StoreIcon) as GameObject;
			icon.name = "icon";
			icon.transform.parent = _weaponIconAnchor;
			icon.transform.localPosition = new Vector3(0, -1f);
			icon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			
			GameObject mask = Instantiate(itemData.MaskPrefab) as GameObject;
			mask.name = "mask";
			mask.transform.parent = _weaponIconAnchor;
			mask.transform.localPosition = new Vector3(0, 0, -1.1f);	
			mask.GetComponent<PackedSprite>().Color = itemData._maskColor;
			
			
			mask.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			
			
			// A positive hard currency cost is shown with "#"; otherwise the soft currency cost is
			// shown with "@".
			if (_weaponStoreData.BuyCost.HardCurrency > 0)
			{
				_weaponPrice.Text = "#" + _weaponStoreData.BuyCost.HardCurrency.ToString();
			}
			else
			{
				_weaponPrice.Text = "@" + _weaponStoreData.BuyCost.SoftCurrency.ToString();
			}
			
			foreach (var bg in _weaponBg)
			{
				(bg as SpriteBase).Hide(true);
			}			
			// Example: rare color 3 shows _weaponBg[2]; the array needs at least as many entries
			// as the highest rare color.
			_weaponBg[rareColorIndex-1].Hide(false);
            
            _buyAndEquipButton.scriptWithMethodToInvoke = this;
            _buyAndEquipButton.methodToInvoke = "BuyAndEquipRecommendWeapon";
            
            // Owned items only need equipping, so the button method and label are swapped.
            if (isEquipped)
            {
				_buyAndEquipButton.methodToInvoke = "EquipRecommendWeapon";
				_buyAndEquipButton.Text = LanguageTextManager.GetString("IDS_BUTTON_EQUIP");				
            }
            
            // GetAttList builds a new attribute list on each call, here and again for the score.
            _weaponForgeDesc.Text = StringUtils.GetEquipmentForgeStr(itemData._level, GetAttList(itemData));
                       
            _weaponScore.Text = GetStoreItemScore(GetAttList(itemData), itemData).ToString();            
            _detailButton.scriptWithMethodToInvoke = this;
            _detailButton.methodToInvoke = "ShowDetail";
			
			
			// Compares against the inventory entry of the item equipped in the same class; that
			// entry must exist for GetScore to be called.
			ItemInfo equipItem = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(itemData._class);	
			ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(equipItem);
			
			int equippedScore = inventory.GetScore();
			int newScore = GetStoreItemScore(GetAttList(itemData), itemData);
			
			// Better items get a " U" suffix in green, worse ones " D" in red, and equal ones stay
			// white with no suffix.
			if (newScore > equippedScore)
			{
				_weaponScore.Text = newScore.ToString() + " U";
				_weaponScore.Color = Color.green;
			}
			else if (newScore == equippedScore)
			{
				_weaponScore.Text = newScore.ToString();
				_weaponScore.Color = Color.white;
			}
			else
			{
				_weaponScore.Text = newScore.ToString() + " D";
				_weaponScore.Color = Color.red;
			}
		}
	}
	
	/// <summary>
	/// Reached only through the detail button's methodToInvoke string set in
	/// SetupRecommondWeaponOrArmor. It opens the item detail view in recommend-weapon mode with a
	/// freshly built attribute list and score.
	/// </summary>
	private void ShowDetail()
	{
		if (HomeUIController.Instance.isShowingStageSelect)
		{
			AAds.Custom.Hide("goVip");
		}
	    HomeUIController.Instance.isShowingCompre = true;
		// Sets the compare flag and calls PluginManager.ShowAd(false) before opening the detail
		// view.
		PluginManager.Instance.ShowAd(false);
		string itemId = _weaponStoreData.Items[0].ItemID;
		ItemData itemData = GameManager.Instance.ItemDatabase[itemId];
        
		EquipAttList attList = GetAttList(itemData);
		ItemDetailController.Instance.ShowDetail(_weaponStoreData, itemData, attList, GetStoreItemScore(attList, itemData), ItemDetailController.ItemDetailMode.MODE_RECOMMEND_WEAPON, false);
	}
    
    /// <summary>
    /// Looks up and caches the HP potion store data and its icon on the first call, then on every
    /// call refreshes the owned count, the level-based price and the buy button.
    /// </summary>
    private void SetupPotionHp()
    {
		// While the lookup fails, every call retries it, and nothing else is updated.
		if (_hpPotionStoreData == null)
        {
            _hpPotionStoreData = StoreUIController.Instance.GetStoreData(_hpPotionStoreId);
		
			if (_hpPotionStoreData != null)
			{
				GameObject icon = Instantiate(_hpPotionStoreData.StoreIcon) as GameObject;
				icon.transform.parent = _hpPotionIconAnchor;
				icon.transform.localPosition = new Vector3(0, -1f);
				icon.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			}
        }
        
		if (_hpPotionStoreData != null)
		{
			ItemData itemData = GameManager.Instance.ItemDatabase[_hpPotionStoreData._items[0].ItemID];			
			ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemData);			
			_hpPotionOwnText.Text = LanguageTextManager.GetString("IDS_OWN") + inventory.Amount.ToString();
        	
            // HP potion price comes from PotionManager by player level, not from the store cost,
            // and is always shown as soft currency.
            int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
			_hpPrice.Text = "@ " + PotionManager.Instance.GetHpPotionPrice(playerLevel);
			_hpBuyText.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");            

            // Buying is disabled at or above MAX_HP_POTION_COUNT; below the cap the button is
            // re-enabled and rewired.
            if (inventory.Amount >= GameManager.Instance.LateGameConst.MAX_HP_POTION_COUNT)
            {
                _hpBuyButton.controlIsEnabled = false;
            }
            else
            {
                _hpBuyButton.controlIsEnabled = true;
                _hpBuyButton.scriptWithMethodToInvoke = this;
                _hpBuyButton.methodToInvoke = "BuyPotionHp";
            }
		}
    }
    
    /// <summary>
    /// Same caching as SetupPotionHp, but the rage price comes from the store cost and there is no
    /// ownership cap.
    /// </summary>
    private void SetupPotionRage()
    {
		if (_ragePotionStoreData == null)
        {
            _ragePotionStoreData = StoreUIController.Instance.GetStoreData(_ragePotionStoreId);
			
			if (_ragePotionStoreData != null)
			{				
				GameObject icon = Instantiate(_ragePotionStoreData.StoreIcon) as GameObject;
				icon.transform.parent = _ragePotionIconAnchor;
				icon.transform.localPosition = new Vector3(0, -1f);
				icon.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			}
        }

		if (_ragePotionStoreData != null)
		{
			ItemData itemData = GameManager.Instance.ItemDatabase[_ragePotionStoreData._items[0].ItemID];			
			ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemData);			
			_ragePotionOwnText.Text = LanguageTextManager.GetString("IDS_OWN") + inventory.Amount.ToString();
			
			// Hard currency takes precedence when positive, matching the weapon price rule.
			if (_ragePotionStoreData.BuyCost.HardCurrency > 0)
			{
				_ragePrice.Text = "# " + _ragePotionStoreData.BuyCost.HardCurrency.ToString();
			}
			else
			{
				_ragePrice.Text = "@ " + _ragePotionStoreData.BuyCost.SoftCurrency.ToString();
			}
			
			_rageBuyText.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
            // Wired on every refresh; the rage buy button is never disabled here.
            _rageBuyButton.scriptWithMethodToInvoke = this;
            _rageBuyButton.methodToInvoke = "BuyPotionRage";
		}
    }

    /// <summary>
    /// EZ GUI transition-complete callback that shows the dungeon unlock popup, whose OK button
    /// only closes it.
    /// </summary>
    public void TransitionComplete(UIPanelBase panel, EZTransition transition)
    {
        string description = LanguageTextManager.GetString("IDS_POPUP_UNLOCK_DUNHEON");
        String rightButtonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
        
        PopupManager.Instance.ShowGeneralPopup(description, rightButtonText, this, "ClosePopup");
    }

    public void ClosePopup()
    {
        PopupManager.Instance.Close();
    }
    
    /// <summary>
    /// Either shows the recommend-weapon popup or goes straight to combat. The popup's back button
    /// also calls DoGoToCombat, so the player can always proceed.
    /// </summary>
    public void GoToCombat()
    {
        if (ShouldShowLevelRecommendWeapon())
        {
            AAds.Custom.Hide("goVip");
            // All three HomeUIController flags are set while the popup is up; DoGoToCombat and
            // GoToStore clear them again.
            HomeUIController.Instance.isSowingLevelRecommendWeapon = true;
            HomeUIController.Instance.isShowingStageSelect = true;
            HomeUIController.Instance.isShowingTowerSelect = true;
            
            String levelId = GameManager.Instance.SelectedStageId;
            
            LevelRecommendData levelRecommendData = GameManager.Instance.GetLevelRecommendData(levelId);
            // Here the store data comes from the level recommend table through StoreDataManager,
            // not from _weaponStoreData.
            StoreData weaponStoreData = StoreDataManager.Instance.GetStoreData(levelRecommendData._recommendWeaponId);
            
            ButtonConfig leftButtonConfig = new ButtonConfig();
            leftButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_BACK");
            leftButtonConfig.script = this;
            leftButtonConfig._method = "DoGoToCombat";
            
            ButtonConfig middleButtonConfig = new ButtonConfig();
            middleButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
            middleButtonConfig.script = this;
            middleButtonConfig._method = "GoToStore";
            
            ButtonConfig rightButtonConfig = new ButtonConfig();
            rightButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");
            rightButtonConfig.script = this;
            rightButtonConfig._method = "BuyAndEquipLevelRecommendWeaponByPopup";
            
            // Right button buys through BuyAndEquipLevelRecommendWeaponByPopup, which tags the
            // purchase as coming from the popup.
            PopupManager.Instance.ShowLevelRecommendWeapon(leftButtonConfig, middleButtonConfig, rightButtonConfig, weaponStoreData);
        }
        else
        {
            DoGoToCombat();
        }
    }
    
    /// <summary>
    /// True only for an unranked level with recommend data whose recommended weapon score exceeds
    /// the equipped weapon score, and only on some entries.
    /// </summary>
    public bool ShouldShowLevelRecommendWeapon()
    {
        String levelId = GameManager.Instance.SelectedStageId;
        
        // Completed levels never get the popup.
        if (GameManager.Instance.PlayerProfile.GetLevelRank(levelId) != string.Empty)
        {
            return false;
        }
        int enterTime = GameManager.Instance.PlayerProfile.GetLevelEnterTime(levelId);
        // Skips the popup whenever the enter count is a multiple of 3. For example, counts 0, 3
        // and 6 give (n+1)%3 == 1 and skip it, while 1, 2, 4 and 5 go on to the score check.
        if (((enterTime + 1) % 3) == 1)
        {
            return false;
        }
        LevelRecommendData levelRecommendData = GameManager.Instance.GetLevelRecommendData(levelId);
        if (levelRecommendData == null)
        {
            return false;
        }
        
        int equipWeaponScore = GameManager.Instance.PlayerProfile.GetEquippedWeaponScore();
        
        // Popup appears only when the equipped weapon scores strictly lower than the recommended
        // score.
        if (equipWeaponScore >= levelRecommendData._weaponScore)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Final step before combat. It clears the screen flags and closes any popup.
    /// </summary>
    public void DoGoToCombat()
    {
        AAds.Custom.Hide("goVip");
        HomeUIController.Instance.isSowingLevelRecommendWeapon = false;
        HomeUIController.Instance.isShowingStageSelect = false;
        HomeUIController.Instance.isShowingTowerSelect = false;
        
        String levelId = GameManager.Instance.SelectedStageId;
        // Incremented here, so every real entry advances the cycle read by
        // ShouldShowLevelRecommendWeapon.
        GameManager.Instance.PlayerProfile.AddLevelEnterTime(levelId);
        
        PopupManager.Instance.Close();
        SoundManager.Instance.PlaySoundEffect("ui_button_fight");
        GameManager.Instance.GotoState(GameManager.State.COMBAT);
    }
    
    /// <summary>
    /// Returns true when the weapon and armor count reaches InventoryALertLine and the warning
    /// popup is shown; callers then skip GoToCombat.
    /// </summary>
    bool tryWarningInventroySpace()
    {
       
        int invContainWeaponCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetWeaponAndArmorCount();
        Int32 invContainWeaponAlert = GameManager.Instance.LateGameConst.InventoryALertLine;
        // At the threshold itself the warning already appears, for example 50 items with an alert
        // line of 50.
        if(invContainWeaponCount >= invContainWeaponAlert)
        {
            string warning = LanguageTextManager.GetString("IDS_WARNING_NOT_ENOUGH_INVENTORY");
            ButtonConfig leftButtonConfig = new ButtonConfig();
            leftButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
            leftButtonConfig.script = this;
            leftButtonConfig._method = "GoToInventory";
            
            ButtonConfig rightButtonConfig = new ButtonConfig();
            rightButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CONTINUE");
            rightButtonConfig.script = this;
            // Continue goes to GoToCombat, so the recommend popup can still follow the warning.
            rightButtonConfig._method = "GoToCombat";
            
            PopupManager.Instance.ShowPopup(string.Empty, warning, string.Empty, string.Empty, null, leftButtonConfig, null, rightButtonConfig, null);
            
            // The caller stops here; combat only starts from the popup's buttons.
            return true;
            
        }
        
        return false;
    }
    /// <summary>
    /// Boss rush tap handler. It acts only on taps with non-null Data and only when the controller
    /// allows clicking.
    /// </summary>
    public void OnBossRushSelectButtonInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && ptr.targetObj.Data != null)
        {
            // Boss rush buttons carry the int index set up by their controllers; it indexes
            // _bossRushButtonControllers directly.
            int index = (int)ptr.targetObj.Data;
            if (_bossRushButtonControllers[index].canClick())
            {

                GameManager.Instance.SelectedStageId = BossRushManager.Instance.getLevelId(index);

                // Local mode goes through the inventory warning and combat flow; other modes play
                // a sound and launch a server instead.
                if (GameManager.GameMode.LOCAL == GameManager.Instance.SelectedGameMode)
                {
                    if (!tryWarningInventroySpace())
                    {
                        GoToCombat();
                    }
                }
                else
                {
                    SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
                    NetworkManager.Instance.LaunchServer();
                }
            }
        }
    }
    /// <summary>
    /// Normal and dragon tap handler. Locked or empty buttons have null Data and are ignored.
    /// </summary>
    public void OnLevelSelectButtonInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && ptr.targetObj.Data != null)
        {
            // Data holds the level id string written by the setup methods.
            GameManager.Instance.SelectedStageId = (string)ptr.targetObj.Data;
            
			if (GameManager.GameMode.LOCAL == GameManager.Instance.SelectedGameMode)
			{
                if(!tryWarningInventroySpace())
                {
                    GoToCombat();
                }
                
			}
			else
			{
				SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
				NetworkManager.Instance.LaunchServer();
			}
			
			// Runs after either branch and reads _weaponStoreData, so a setup that assigns it must
			// have run first.
			IntentionManager.Instance.onExitLevelRecommend(_weaponStoreData._items[0].ItemID);
        }
    }

    /// <summary>
    /// Returns to tower selection, which is why isShowingTowerSelect is set true while the stage
    /// flag is cleared.
    /// </summary>
    public void BackToTowerSelect()
    {
        HomeUIController.Instance.GoToStageSelect();
        SoundManager.Instance.PlaySoundEffect("ui_button_back");
        HomeUIController.Instance.isShowingStageSelect = false;
        HomeUIController.Instance.isShowingTowerSelect = true;
        
        AAds.Custom.Hide("goVip");
    }
	
	/// <summary>
	/// Equips the already owned recommended item using its existing inventory entry, then refreshes
	/// the preview character and store values.
	/// </summary>
	public void EquipRecommendWeapon()
	{
		ItemData itemData = GameManager.Instance.ItemDatabase[_weaponStoreData._items[0].ItemID];
		// The inventory entry must exist; this method is only wired when
		// SetupRecommondWeaponOrArmor found one.
		ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemData).ItemInfo;
		
		if (null != itemData)
        {
            ItemData.ItemType itemType = ItemData.GetItemType(itemData);
            if (itemType == ItemData.ItemType.Weapon)	
            {
                GameManager.Instance.PlayerProfile.EquipItem(itemData, itemInfo);
            }
            else if (itemType == ItemData.ItemType.Armor)
            {
                GameManager.Instance.PlayerProfile.EquipItem(itemData, itemInfo);
            }
			
			SoundManager.Instance.PlaySoundEffect("ui_equip");
		}
		
		PlayerSimple.Instance.UpdateEquips();
	
		StoreUIController.Instance.RefreshBasicValue();
	}
	
	/// <summary>
	/// Popup variant, wired by name as the recommend popup's right button.
	/// </summary>
	public void BuyAndEquipLevelRecommendWeaponByPopup()
	{
		BuyAndEquipLevelRecommendWeapon(true);
	}
	
	public void BuyAndEquipLevelRecommendWeapon()
	{
		BuyAndEquipLevelRecommendWeapon(false);
	}
	
	/// <summary>
	/// Buys and equips the weapon recommended for the selected stage. isPopup only changes the
	/// tracking type sent on success.
	/// </summary>
	public void BuyAndEquipLevelRecommendWeapon(bool isPopup)
	{
        String levelId = GameManager.Instance.SelectedStageId;
        LevelRecommendData levelRecommendData = GameManager.Instance.GetLevelRecommendData(levelId);
        // Needs recommend data for the selected stage; GoToCombat only offers this after
        // ShouldShowLevelRecommendWeapon found it.
        StoreData weaponStoreData = StoreDataManager.Instance.GetStoreData(levelRecommendData._recommendWeaponId);
        
		// TryApplyCost charges the stored cost and reports failure instead of throwing; the
		// strings are passed through as labels.
		if (GameManager.Instance.PlayerProfile.TryApplyCost(weaponStoreData.BuyCost, "EquipRecommendWeapon " + weaponStoreData._displayName,
					"DEBIT_IN_APP_PURCHASE", "EquipRecommendWeapon " + weaponStoreData._displayName))
		{
            SoundManager.Instance.PlaySoundEffect("ui_equip");
			ItemData itemData = GameManager.Instance.ItemDatabase[weaponStoreData._items[0].ItemID];
			// A new ItemInfo identifies the bought copy, so it is added and then equipped under
			// the same info.
			ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			
			EquipAttList attList = GetAttList(itemData);
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, attList, 1);
			
			if (null != itemData)
            {
                ItemData.ItemType itemType = ItemData.GetItemType(itemData);
                if (itemType == ItemData.ItemType.Weapon)	
                {
                    GameManager.Instance.PlayerProfile.EquipItem(itemData, itemInfo);
                }
                else if (itemType == ItemData.ItemType.Armor)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(itemData, itemInfo);
                }
				
				SoundManager.Instance.PlaySoundEffect("ui_equip");
            }
			
			PlayerSimple.Instance.UpdateEquips();
		

			StoreUIController.Instance.RefreshBasicValue();
			
			// Redrawn so the panel reflects the new purchase; it reads _weaponStoreData, not the
			// stage's recommend data.
			SetupRecommondWeaponOrArmor();
			
			// Prevents a second purchase from the still-open popup.
			PopupManager.Instance.DisableLevelRecommendRightButton();
			
			IntentionManager.Instance.IsBuyRecommned = true; 

			
			// Example: a purchase from the popup is tracked as shopPopup, a direct call as shop,
			// with the hard currency cost as the amount.
			PluginManager.HcConsumeType2 type = isPopup?PluginManager.HcConsumeType2.shopPopup:PluginManager.HcConsumeType2.shop;
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND, itemData._nameId, type, PluginManager.HcConsumeType3.weapon, weaponStoreData.BuyCost.HardCurrency);
				
		}
		else
		{
            // On failure only the recommend flag is cleared, and the popup shown depends on
            // whether the cost uses hard currency.
            HomeUIController.Instance.isSowingLevelRecommendWeapon = false;
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			if (weaponStoreData.BuyCost.HardCurrency > 0)
			{
			    PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
		}
	}
    

    /// <summary>
    /// Buy button of the stage selection panel. Same steps as the level variant but driven by
    /// _weaponStoreData, and it ends with a success popup.
    /// </summary>
    public void BuyAndEquipRecommendWeapon()
    {
		AAds.Custom.Hide("goVip");
        if (GameManager.Instance.PlayerProfile.TryApplyCost(_weaponStoreData.BuyCost, "EquipRecommendWeapon " + _weaponStoreData._displayName,
					"DEBIT_IN_APP_PURCHASE", "EquipRecommendWeapon " + _weaponStoreData._displayName))
		{
			SoundManager.Instance.PlaySoundEffect("ui_equip");
			ItemData itemData = GameManager.Instance.ItemDatabase[_weaponStoreData._items[0].ItemID];
			ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			
			EquipAttList attList = GetAttList(itemData);
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, attList, 1);
			
			if (null != itemData)
            {
                ItemData.ItemType itemType = ItemData.GetItemType(itemData);
                if (itemType == ItemData.ItemType.Weapon)	
                {
                    GameManager.Instance.PlayerProfile.EquipItem(itemData, itemInfo);
                }
                else if (itemType == ItemData.ItemType.Armor)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(itemData, itemInfo);
                }
				
				SoundManager.Instance.PlaySoundEffect("ui_equip");
            }
			
			PlayerSimple.Instance.UpdateEquips();
		

			StoreUIController.Instance.RefreshBasicValue();
			
			// Redraws the panel; the item is now in inventory, so the button turns into an equip
			// button.
			SetupRecommondWeaponOrArmor();
			
			string description = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
			string rightButtonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
			
			// Success popup whose OK only closes it.
			PopupManager.Instance.ShowGeneralPopup(description, rightButtonText, this, "ClosePopup");
			
			
			int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
			IntentionManager.Instance.IsBuyRecommned = true; 
			
			
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND, itemData._nameId, PluginManager.HcConsumeType2.stageSelect, _weaponStoreData.BuyCost.HardCurrency);
				
		}
		else
		{
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			if (_weaponStoreData.BuyCost.HardCurrency > 0)
			{
			    PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
		}
    }
    
    /// <summary>
    /// HP potions are priced per player level, so a Cost is built here instead of using the store
    /// cost.
    /// </summary>
    public void BuyPotionHp()
    {
        ItemData itemData = GameManager.Instance.ItemDatabase[_hpPotionStoreData._items[0].ItemID];

        // Hard currency is fixed at 0, so a failed purchase always shows the soft currency popup.
        Cost cost = new Cost();
        cost.HardCurrency = 0;
        int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
        
        cost.SoftCurrency = PotionManager.Instance.GetHpPotionPrice(playerLevel);
        if (GameManager.Instance.PlayerProfile.TryApplyCost(cost, "Buy HP Potion",
					"DEBIT_IN_APP_PURCHASE", "Buy HP Potion"))
		{
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, 1);
			
			// Updates the owned count and disables the button once the cap is reached.
			RefreshHpPotionCount();
            
			SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
        }
        else
        {
			AAds.Custom.Hide("goVip");
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
            PopupManager.Instance.ShowScNotEnough();
        }
    }
    
    /// <summary>
    /// Rage potions use the store cost as is, and the failure popup follows its currency.
    /// </summary>
    public void BuyPotionRage()
    {
		if (GameManager.Instance.PlayerProfile.TryApplyCost(_ragePotionStoreData.BuyCost, "Buy Rage Potion ",
					"DEBIT_IN_APP_PURCHASE", "Buy Rage Potion"))
		{
			
		    ItemData itemData = GameManager.Instance.ItemDatabase[_ragePotionStoreData._items[0].ItemID];
			ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, 1);
			
			RefreshRagePotionCount();
								
			SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
		}
		else
		{
			AAds.Custom.Hide("goVip");
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			if (_ragePotionStoreData.BuyCost.HardCurrency > 0)
			{
			    PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
		}
    }
    
    /// <summary>
    /// Re-reads the owned count after a purchase. It can disable the buy button at the cap but
    /// never re-enables it; SetupPotionHp does that.
    /// </summary>
    public void RefreshHpPotionCount()
	{
		ItemData itemData = GameManager.Instance.ItemDatabase[_hpPotionStoreData._items[0].ItemID];
		ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemData);
        int count = inventory.Amount;
		_hpPotionOwnText.Text = LanguageTextManager.GetString("IDS_OWN") + count.ToString();
        // Example: with a cap of 5, buying the fifth potion disables the button immediately.
        if (count >= GameManager.Instance.LateGameConst.MAX_HP_POTION_COUNT)
        {
            _hpBuyButton.controlIsEnabled = false;
        }
	}
    
    /// <summary>
    /// Only updates the text, since rage potions have no cap.
    /// </summary>
    public void RefreshRagePotionCount()
	{
		ItemData itemData = GameManager.Instance.ItemDatabase[_ragePotionStoreData._items[0].ItemID];
		ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemData);
        int count = inventory.Amount;
		_ragePotionOwnText.Text = LanguageTextManager.GetString("IDS_OWN") + count.ToString();
	}

	/// <summary>
	/// Builds the attribute list a freshly bought store item gets: base physical damage or resist
	/// plus up to three extra attributes, all at their minimum values.
	/// </summary>
	private EquipAttList GetAttList(ItemData data)
	{
		// A new ScriptableObject instance is created on every call.
		EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
        attList.name = "CreateAttForPurchaseStoreItem";
		
		switch (ItemData.GetItemType(data))
        {
            case ItemData.ItemType.Weapon:

                WeaponData weaponData = (WeaponData)data;
                //武器物理攻击力
                int attackPower = weaponData._basicAttMin;
                attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, attackPower, true);
                
                // An attribute slot counts only when its id is neither null nor "0"; the id is
                // turned into a hit parameter by CraftManager.ParseAttribute.
                if (weaponData._attrId1 != null && weaponData._attrId1 != "0")
                {
                    //武器属性
                    EW_HIT_PARAMS param = CraftManager.ParseAttribute(weaponData._attrId1);
                    attList.AddParam(param, weaponData._attrMin1, true);
                }
				
				if (weaponData._attrId2 != null && weaponData._attrId2 != "0")
                {
                    //武器属性
                    EW_HIT_PARAMS param = CraftManager.ParseAttribute(weaponData._attrId2);
                    attList.AddParam(param, weaponData._attrMin2, true);
                }

                if (weaponData._attrId3 != null && weaponData._attrId3 != "0")
                {
                    //武器属性
                    EW_HIT_PARAMS param = CraftManager.ParseAttribute(weaponData._attrId3);
                    attList.AddParam(param, weaponData._attrMin3, true);
                }
                break;
            // Armor mirrors the weapon branch with the minimum physical resist as its base.
            case ItemData.ItemType.Armor:
                ArmorData armorData = (ArmorData)data;

                //护甲物理抗性
                int defensePower = armorData._basicDefMin;
                attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, defensePower, true);
                
                if (armorData._attrId1 != null && armorData._attrId1 != "0")
                {
                    //护甲属性
                    EW_HIT_PARAMS param = CraftManager.ParseAttribute(armorData._attrId1);
                    attList.AddParam(param, armorData._attrMin1, true);
                }
				
				if (armorData._attrId2 != null && armorData._attrId2 != "0")
                {
                    //护甲属性
                    EW_HIT_PARAMS param = CraftManager.ParseAttribute(armorData._attrId2);
                    attList.AddParam(param, armorData._attrMin2, true);
                }

                if (armorData._attrId3 != null && armorData._attrId3 != "0")
                {
                    //护甲属性
                    EW_HIT_PARAMS param = CraftManager.ParseAttribute(armorData._attrId3);
                    attList.AddParam(param, armorData._attrMin3, true);
                }
                break;

            // Other item types get an empty list, which scores 0 in GetStoreItemScore.
            default:
                break;
        }
        return attList;
	}
	
	/// <summary>
	/// Score is the sum of each attribute value times a CraftManager weight chosen by parameter and
	/// item level, using the armor weights for armor and the weapon weights for weapons.
	/// </summary>
	private int GetStoreItemScore(EquipAttList attList, ItemData data)
    {
        float finalScore = 0.0f;

        // Example: attributes 10 and 4 with weights 1.5 and 2.0 give 15 + 8 = 23.
        if (ItemData.GetItemType(data) == ItemData.ItemType.Armor)
        {
            foreach (EquipAttributes attributes in attList._equipAttributes)
            {
                finalScore +=
                    (attributes.HitValues) * CraftManager.GetArmorAttValue(attributes.HitParames, data._level);
            }
        }
        else if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
        {
            foreach (EquipAttributes attributes in attList._equipAttributes)
            {
                finalScore +=
                    (attributes.HitValues) * CraftManager.GetWeaponAttValue(attributes.HitParames, data._level);
            }
        }

        // The cast truncates toward zero, so 23.9 becomes 23.
        return (int)finalScore;
    }
}
