// Home screen, tower and level select, buying from level select, boss rush and the double-coin
// buff, played from the start as a returning player (a save whose tutorial is finished).
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game from a fresh save through the test host: each test makes a returning player with
/// Home, then taps, presses keys and reads UI text, profile values and manager state to check what
/// the screen and the save did. The helpers read shared singletons, so they only work once Home has
/// booted the game, and Tower must start from the home panel because its first tap is
/// SinglePlayButton. Several tests change the profile directly (coins, unlocks, enter counts,
/// refresh time, the coin buff's end) before tapping, so the screens they open next read the
/// changed state.
/// </summary>
public class HomeTests
{
    // A returning player: the first start (the tutorial level) writes a save with the tutorial
    // finished and today's daily bonus taken; the next start reads it and GameManager.Start sends
    // the player HOME.
    static void Home()
    {
        // Both boots use the same directory, so the second start reads the save the first one
        // wrote there.
        string dir = TestGame.Fresh();
        TestGame.Boot(dir);
        // The tutorial flags and the daily bonus are settled before SaveImmediately, so they go
        // into the save that the second start reads.
        TutorialManager.Instance.IsTutorialLevelFinish = true;
        TutorialManager.Instance.IsTutorialUIFInish = true;
        DailyBonusManager.Instance.CheckDailyBonus();
        GameManager.Instance.SaveImmediately();
        TestGame.Boot(dir);
        // The two seconds give GameManager.Start time to move to HOME before the state is checked.
        TestGame.Wait(2);
        Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
    }


    /// <summary>
    /// Names the panel the home UI's UIPanelManager shows now; every screen check in these tests
    /// compares against it.
    /// </summary>
    static string Panel() { return TestGame.Find<HomeUIController>().GetComponent<UIPanelManager>().CurrentPanel.name; }

    // What the host's "show" prints.
    static string Show() { return TestGame.Said("show"); }

    static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

    static LevelSelectController Levels { get { return LevelSelectController.Instance; } }

    static GeneralPopupControl Popup { get { return PopupManager.Instance.GeneralPopup; } }

    /// <summary>
    /// Opens stage select from home and taps the tower whose button is named "Tower_" + id; a check
    /// after each tap shows which step failed.
    /// </summary>
    static void Tower(string id)
    {
        TestGame.Do("tap SinglePlayButton");
        Assert.Equal("StageSelect", Panel());
        TestGame.Do("tap Tower_" + id + "/_selectButton");
        Assert.Equal("LevelSelectPanel", Panel());
    }

    [Fact]
    public void HomeButtonsOpenTheirPanelsAndBackReturnsThenAsksToExit()
    {
        Home();
        MainMenuController menu = MainMenuController.Instance;
        Assert.Equal("HomePanel", Panel());
        TestGame.Do("tap LobbyUI/CreateButton");   // the lobby isn't showing: out of reach
        Assert.Equal("HomePanel", Panel());
        Assert.Equal(LanguageTextManager.GetString("IDS_BUTTON_SHOP"), menu._shopText.Text);
        // A new player's first mission is new: the green exclamation, not the yellow one; it is
        // gone once the quest panel was seen.
        Assert.Contains("[sprite] HomeUI/HomePanel/QuestButton/exclamationGreen", Show());
        Assert.True(menu._btnQuestExclamationYellow.GetComponent<PackedSprite>().IsHidden());
        // Each pair is a home button and the panel it opens; Escape must bring back HomePanel each
        // time, and visiting MissionPanel here is what clears the green exclamation checked after
        // the loop.
        foreach (string[] b in new[] { new[] { "StoreButton", "StorePanel" }, new[] { "InventoryButton", "InventoryPanel" },
            new[] { "SkillButton", "SkillUpgradePanel" }, new[] { "QuestButton", "MissionPanel" }, new[] { "OptionsButton", "Options" },
            new[] { "SinglePlayButton", "StageSelect" } })
        {
            TestGame.Do("tap " + b[0]);
            Assert.Equal(b[1], Panel());
            TestGame.Do("key Escape");
            Assert.Equal("HomePanel", Panel());
        }
        Assert.DoesNotContain("exclamationGreen", Show());
        // Nothing left to close: the exit prompt; back closes it, Yes quits.
        TestGame.Do("key Escape");
        Assert.Equal(LanguageTextManager.GetString("IDS_EXIT_PROMPT"), Popup._message.Text);
        TestGame.Do("key Escape");
        Assert.False(PopupManager.Instance.IsShowing);
        // Escape on the bare home panel opens the exit prompt again, and its left button is the
        // Yes.
        TestGame.Do("key Escape");
        TestGame.Do("tap GeneralPopup(Clone)/_leftButton");
        // The quit request is only read after a second has passed.
        TestGame.Wait(1);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void TowerTapSetsUpItsLevelsAndAStageTapStartsCombat()
    {
        Home();
        TestGame.Do("tap SinglePlayButton");
        // A locked tower can't be tapped and says what unlocks it.
        TowerSelectButtonController tower2 = GameObject.Find("HomeUI/StageSelect/Tower_tower_02").GetComponent<TowerSelectButtonController>();
        // tower_02 is still shut for this player, so its select button is disabled and the tap
        // would do nothing.
        Assert.False(tower2._selectButton.controlIsEnabled);
        Assert.NotEqual("", tower2._towerUnlockRequirementText.Text);
        TestGame.Do("tap Tower_tower_01/_selectButton");
        Assert.Equal("LevelSelectPanel", Panel());
        // tower_01 opens with level 1, shown by its number, and level 2 disabled; the dragon
        // buttons stay hidden for a normal tower.
        Assert.Equal("1", Levels._levelSelectButtons[0].Text);
        Assert.False(Levels._levelSelectButtons[1].controlIsEnabled);
        Assert.True(Levels._dragonLevelSelectButtons[0].IsHidden());
        // The dragon tower, once unlocked, has the dragon layout.
        Profile.UnlockTower("dungeon_04");
        TestGame.Do("key Escape");
        Assert.Equal("StageSelect", Panel());
        // UnlockTower changes only the profile; RefreshTowerLockStats makes stage select read it
        // again so the dungeon_04 button can be tapped.
        StageSelectController.Instance.RefreshTowerLockStats();
        TestGame.Do("tap Tower_dungeon_04/_selectButton");
        // The dragon tower swaps the layouts: dragon buttons shown, normal level buttons hidden,
        // the reverse of tower_01.
        Assert.False(Levels._dragonLevelSelectButtons[0].IsHidden());
        Assert.True(Levels._levelSelectButtons[0].IsHidden());
        TestGame.Do("key Escape");
        TestGame.Do("tap Tower_tower_01/_selectButton");
        TestGame.Do("tap _levelSelectButtons_0");
        Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
        Assert.Equal("tower_01_level_01_normal", GameManager.Instance.SelectedStageId);
        // Entering the stage counts one enter for it, up from zero in a fresh save.
        Assert.Equal(1, Profile.GetLevelEnterTime("tower_01_level_01_normal"));
        Assert.NotNull(TestGame.Find<CombatController>());
    }

    [Fact]
    public void AFullInventoryWarnsBeforeTheStageAndContinueGoesOn()
    {
        Home();
        ItemData sword = GameManager.Instance.ItemDatabase["sword_01"];
        // Adds one sword_01 at a time until the weapon and armour count reaches
        // InventoryALertLine; if it is already there, nothing is added.
        while (Profile.PlayerInventory.GetWeaponAndArmorCount() < GameManager.Instance.LateGameConst.InventoryALertLine)
            Profile.PlayerInventory.AddItem(sword, Profile.PlayerInventory.CreateItemInfo(), 1);
        Tower("tower_01");
        TestGame.Do("tap _levelSelectButtons_0");
        // The level tap stops at HOME with the warning; the popup's right button is the continue
        // that then enters COMBAT.
        Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
        Assert.Equal(LanguageTextManager.GetString("IDS_WARNING_NOT_ENOUGH_INVENTORY"), Popup._message.Text);
        TestGame.Do("tap GeneralPopup(Clone)/_rightButton");
        Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
    }

    [Fact]
    public void LevelSelectSellsPotionsAndTheRecommendedWeapon()
    {
        Home();
        int sc = Profile.CurrentSoftCurrency, hc = Profile.CurrentHardCurrency;
        int hp = Profile.PlayerInventory.GetDrugCount(0), rage = Profile.PlayerInventory.GetDrugCount(1);
        Tower("tower_01");
        TestGame.Do("tap _hpBuyButton");
        TestGame.Do("tap _rageBuyButton");
        Assert.Equal(hp + 1, Profile.PlayerInventory.GetDrugCount(0));
        Assert.Equal(rage + 1, Profile.PlayerInventory.GetDrugCount(1));
        // The HP potion is paid in coins at GetHpPotionPrice for the player's level, the rage
        // potion with 2 of the hard currency.
        Assert.Equal(sc - PotionManager.Instance.GetHpPotionPrice(Profile.CurrentLevel), Profile.CurrentSoftCurrency);
        Assert.Equal(hc - 2, Profile.CurrentHardCurrency);
        Assert.Equal(LanguageTextManager.GetString("IDS_OWN") + (hp + 1), Levels._hpPotionOwnText.Text);
        // 500 coins for the sword are short now: the coins popup, nothing bought.
        TestGame.Do("tap _buyAndEquipButton");
        // This player starts with 500 coins, so after an HP potion of price p only 500 − p are
        // left, short of the sword's 500; after adding 500 there are 1000 − p, enough to buy.
        Assert.Equal(LanguageTextManager.GetString("IDS_NOT_ENOUGH_COINS"), Popup._message.Text);
        TestGame.Do("tap GeneralPopup(Clone)/_rightButton");
        Profile.AddSoftCurrency(500);
        TestGame.Do("tap _buyAndEquipButton");
        ItemData sword = GameManager.Instance.ItemDatabase["sword_02"];
        // The bought sword_02 is also equipped in its class's slot, and the button then switches
        // to EquipRecommendWeapon.
        Assert.Same(sword, Profile.PlayerInventory.GetItemInventory(Profile.GetEquippedItemInfo(sword._class)).ItemData);
        Assert.Equal("EquipRecommendWeapon", Levels._buyAndEquipButton.methodToInvoke);
    }

    [Fact]
    public void TheRecommendPopupBuysTheWeaponOrGoesOnToCombat()
    {
        Home();
        // Level 2 open and entered once before: the popup offers its stronger weapon.
        Profile.UnlockLevel("tower_01_level_02_normal", 1);
        Profile.AddLevelEnterTime("tower_01_level_02_normal");
        Profile.AddSoftCurrency(1000);
        int sc = Profile.CurrentSoftCurrency;
        Tower("tower_01");
        TestGame.Do("tap _levelSelectButtons_1");
        LevelRecommendPopupController popup = TestGame.Find<LevelRecommendPopupController>();
        Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
        // The popup's price text for the recommended weapon; the right button buys it for those
        // 500 coins.
        Assert.Equal("@ 500", popup._priceText.Text);
        TestGame.Do("tap LevelRecommendPopup(Clone)/_rightButton");
        Assert.Equal(sc - 500, Profile.CurrentSoftCurrency);
        // After the buy the right button is disabled, and the equipped weapon score meets the
        // level's recommended score.
        Assert.False(popup._rightButton.controlIsEnabled);
        Assert.True(Profile.GetEquippedWeaponScore() >= GameManager.Instance.GetLevelRecommendData("tower_01_level_02_normal")._weaponScore);
        // The left button goes on into combat with the weapon now equipped.
        TestGame.Do("tap LevelRecommendPopup(Clone)/_leftButtonUp");
        Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
    }

    [Fact]
    public void AfterADefeatTheStoreRecommendsArmourAndBuysIt()
    {
        Home();
        Profile.UnlockLevel("tower_01_level_02_normal", 1);
        Tower("tower_01");
        TestGame.Do("tap _levelSelectButtons_1");
        Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
        // Giving up the lost stage leads to the store, which recommends armour for it.
        CombatController.Instance.GiveUp();
        TestGame.Wait(2);
        Assert.Equal("StorePanel", Panel());
        LevelRecommendPopupController popup = TestGame.Find<LevelRecommendPopupController>();
        Assert.Equal("BuyAndEquipLevelRecommendArmor", popup._rightButton.methodToInvoke);
        // For armour the popup shows the defence icon and hides the attack one.
        Assert.True(popup._attIcon.IsHidden() && !popup._defIcon.IsHidden());   // armour shows defence
        int score = GameManager.Instance.GetLevelRecommendData("tower_01_level_02_normal")._armorScore;
        // The slot that most needs improving for the level's armour score, read before the buy and
        // compared after it.
        EW_EQUIP_TYPE slot = Profile.GetArmorTypeNeedImproveMost(score);
        int sc = Profile.CurrentSoftCurrency, gear = Profile.PlayerInventory.GetWeaponAndArmorCount();
        TestGame.Do("tap LevelRecommendPopup(Clone)/_rightButton");
        Assert.True(Profile.CurrentSoftCurrency < sc);
        Assert.Equal(gear + 1, Profile.PlayerInventory.GetWeaponAndArmorCount());
        // A successful buy costs coins, adds one piece of gear and shows the purchase message.
        Assert.Equal(LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL"), Popup._message.Text);
        // The piece bought is the weakest slot's, so the next loss recommends another slot.
        Assert.NotEqual(slot, Profile.GetArmorTypeNeedImproveMost(score));
    }

    [Fact]
    public void SkillScreenBuysDashDamageFromLevelTwoAndTheNextFightUsesIt()
    {
        Home();
        TestGame.Do("tap SkillButton");
        Assert.Equal("SkillUpgradePanel", Panel());
        // A returning player is at level 1, so the tap buys nothing: the coins stay at 500 and the
        // notification gives the level needed.
        TestGame.Do("tap SkillUpgradePanel/dash_damage");   // unlocks at level 2
        Assert.Equal(500, Profile.CurrentSoftCurrency);
        Assert.Equal("Unlocks at level 2", TestGame.Find<NotificationControl>()._messageText.Text);
        // 100 XP is enough to reach level 2, so the same tap now buys level 1 of dash_damage for
        // all 500 coins.
        Profile.AddXP(100);
        TestGame.Do("tap SkillUpgradePanel/dash_damage");
        Assert.Equal(0, Profile.CurrentSoftCurrency);
        Assert.Equal("Level 1", GameObject.Find("HomeUI/SkillUpgradePanel/dash_damage/level").GetComponent<SpriteText>().Text);
        TestGame.Do("tap SkillUpgradePanel/dash_rage");   // 500 coins more
        // With 0 coins left, dash_rage is refused and stays at level 0.
        Assert.Equal("Not enough coins.", TestGame.Find<GeneralPopupControl>()._message.Text);
        Assert.Equal(0, Profile.GetSkillUpgradLevel("dash_rage"));
        // The gems button succeeds with 0 coins and raises defense_damage to level 1.
        TestGame.Do("tap SkillUpgradePanel/defense_damage_gems");   // a new player has the defense route
        Assert.Equal(1, Profile.GetSkillUpgradLevel("defense_damage"));
        TestGame.Do("tap SkillUpgradePanel/BackButton");
        // Leaving the skill panel finishes mission_skill_01.
        Assert.True(Profile.MissionIsFinished("mission_skill_01"));
        Tower("tower_01");
        TestGame.Do("tap _levelSelectButtons_0");
        TestGame.Wait(3);
        // Level 1 of dash_damage makes the skill's damage scale 1.1 in the next fight.
        Assert.Equal(1.1f, TestGame.Find<SkillBase>().CurrentDamageScale);
    }

    [Fact]
    public void BossRushStagesCountTriesResetDailyAndTimeTheFight()
    {
        Home();
        // The first visit takes the day's reset; three wins use up the first stage's tries.
        Tower("dungeon_05");
        // The visit just made took the day's reset, so three finished runs of stage 0 leave it
        // with no tries and nothing refills them.
        for (int i = 0; i < 3; i++) BossRushManager.Instance.finishLevel(0);
        TestGame.Do("key Escape");
        TestGame.Do("tap Tower_dungeon_05/_selectButton");
        BossRushSelectButtonController first = Levels._bossRushButtonControllers[0];
        Assert.Equal("1", first._iconText.Text);
        Assert.Equal("0", first._numberText.Text);
        // Stage 0 shows its number and 0 tries left; stage 1 is still disabled.
        Assert.False(Levels._bossRushButtonControllers[1].Button.controlIsEnabled);
        // No tries left: the tap does nothing.
        TestGame.Do("tap _bossRushButtonControllers_0/_button");
        Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
        // A new day's reset gives the tries back.
        Profile.LastBossRushRefreshTime = DateTime.Now.AddDays(-1);
        TestGame.Do("key Escape");
        TestGame.Do("tap Tower_dungeon_05/_selectButton");
        Assert.Equal("3", first._numberText.Text);
        TestGame.Do("tap _bossRushButtonControllers_0/_button");
        Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
        // The boss fight's starting time for stage 0; the timer counts down from it.
        int start = BossRushManager.Instance.getBossTimeStep(0, 0);
        TestGame.Wait(3);
        BossRushTimerController timer = BossRushTimerController.Instance;
        Assert.True(timer.isShow() && timer.isStart());
        // After the three-second wait the timer is two to four seconds below the start, a range
        // that allows for frame timing.
        Assert.InRange(timer.getCurrentTime(), start - 4, start - 2);
        // Minutes and seconds with two digits each, so 125 s reads 02:05.
        Assert.Equal(string.Format("{0:D2}:{1:D2}", timer.getCurrentTime() / 60, timer.getCurrentTime() % 60), timer._timeText.Text);
    }

    [Fact]
    public void TheCoinBuffShowsItsBannersAndDoublesCoinDrops()
    {
        Home();
        GameManager gm = GameManager.Instance;
        // A fresh game is inside the coin buff's window, and the active effect is the configured
        // percentage.
        Assert.True(gm.IsCoinBuffOn);
        Assert.Equal(gm.LateGameConst.coinBuffEffect, gm.CoinBuffEffect);
        Assert.False(MainMenuController.Instance._singlePlayerDoubleCoinBG.IsHidden());
        DoubleCoinBuffController banner = TestGame.Find<DoubleCoinBuffController>();
        Assert.False(banner._doubleCoinBuffBG.IsHidden());
        // The countdown reads at least two digits, a colon and two digits.
        Assert.Matches(@"^\d\d+:\d\d$", banner._doubleCoinBuffCountDownText.Text);
        Tower("tower_01");
        Assert.False(StageSelectController.Instance._doubleCoinBuffTipText.IsHidden());
        TestGame.Do("tap _levelSelectButtons_0");
        // Loot for a zombie_01 kill spawns the coin particles checked next.
        LootManager.Loot("zombie_01", 0, 1f, 30, Vector3.zero, new Vector3[0], Vector3.zero);
        ParticleLoot[] coins = UnityEngine.Object.FindObjectsOfType<ParticleLoot>();
        Assert.NotEmpty(coins);
        // Each coin is 10 scaled by the percentage with integer division, so an effect of 200
        // gives 20 coins.
        Assert.All(coins, c => Assert.Equal(10 * gm.LateGameConst.coinBuffEffect / 100, c.MoneyCount));
    }

    [Fact]
    public void OutsideTheWindowTheBannersHideAndCoinsAreNotDoubled()
    {
        Home();
        GameManager gm = GameManager.Instance;
        // The end time moves a day back, in the comma-separated form it is read in; InitCoinBuff
        // reads it again and turns the buff off.
        gm.LateGameConst.coinBuffEndTime = DateTime.Now.AddDays(-1).ToString("yyyy,M,d,H,m,s");
        gm.InitCoinBuff();
        TestGame.Wait(2);
        Assert.False(gm.IsCoinBuffOn);
        // Off, the effect is 100 percent, so coins are not changed.
        Assert.Equal(100, gm.CoinBuffEffect);
        Assert.True(MainMenuController.Instance._singlePlayerDoubleCoinBG.IsHidden());
        Assert.True(MainMenuController.Instance._multiPlayerDoubleCoinText.IsHidden());
        Assert.True(TestGame.Find<DoubleCoinBuffController>()._doubleCoinBuffCountDownText.IsHidden());
        TestGame.Do("tap SinglePlayButton");
        Assert.True(StageSelectController.Instance._doubleCoinBuffTipText.IsHidden());
    }
}
