// Combat screens: pause, defeat and revive, the victory summary and the new-title popup, the skill
// camera preview. A returning player enters a level as level select does; the screens are driven
// by the host's taps and by the calls the game makes at their moment (the local player's final
// death, the level won).
using System;
using UnityEngine;
using Xunit;

public class CombatScreensTests
{
    // A returning player (tutorial done) sent into the level, as LevelSelectController.DoGoToCombat does.
    static string dir;

    static CombatController Combat(string tower, string stage)
    {
        dir = TestGame.Level(tower, stage);
        TestGame.Wait(3);
        return CombatController.Instance;
    }

    static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

    [Fact]
    public void PauseBuysBuffsTogglesSoundAndGoesToMainMenu()
    {
        CombatController cc = Combat("tower_01", "tower_01_level_01_normal");
        PauseWindow pause = TestGame.Find<PauseWindow>();
        int hc = Profile.CurrentHardCurrency;
        Assert.False(pause.IsShowing());
        TestGame.Do("tap ButtonInput/_button7");
        Assert.True(pause.IsShowing());
        Assert.True(CombatController._inPause);

        TestGame.Do("tap PauseWindow/_buffAttackButton");
        Assert.Equal(hc - 5, Profile.CurrentHardCurrency);   // AttackBuffPrice, charged once
        Assert.Equal(5, PlayerPrefs.GetInt("CrashHc", 0));
        Assert.False(pause._buffAttackButton.gameObject.activeSelf);
        Assert.Contains(cc.PlayerController._selfBufferEffect, b => b.BufferType == EW_BUFFER_TYPE.ATTACK);

        TestGame.Do("tap PauseWindow/_button3");
        Assert.False(SoundManager.Instance.EnableBGM);
        Assert.Equal("Music Off", pause._button3Text.Text);
        TestGame.Do("tap PauseWindow/_button1");
        Assert.False(pause.IsShowing());
        Assert.False(CombatController._inPause);

        // Main menu asks first; back closes the question and stays paused.
        TestGame.Do("tap ButtonInput/_button7");
        TestGame.Do("tap PauseWindow/_button2");
        TestGame.Do("key Escape");
        Assert.Null(TestGame.Find<GeneralPopupControl>());
        Assert.True(pause.IsShowing());
        TestGame.Do("tap PauseWindow/_button2");
        TestGame.Do("tap GeneralPopup(Clone)/_leftButton");
        TestGame.Wait(3);
        Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
        Assert.Equal(hc - 5, Profile.CurrentHardCurrency);
        Assert.Equal(0, PlayerPrefs.GetInt("CrashHc", 0));   // spent for good, no refund
    }

    [Fact]
    public void PauseHoldsTheLevelStillUntilResumed()
    {
        CombatController cc = Combat("tower_01", "tower_01_level_01_normal");
        float hp = cc.PlayerController.HitPoint;
        TestGame.Do("tap ButtonInput/_button7");
        TestGame.Wait(5);
        Assert.Equal(hp, cc.PlayerController.HitPoint);
        TestGame.Do("tap PauseWindow/_button1");
        TestGame.Wait(5);
        Assert.True(cc.PlayerController.HitPoint < hp);
    }

    [Fact]
    public void ShortOfHardCurrencyThePauseBuffOffersPacks()
    {
        Combat("tower_01", "tower_01_level_01_normal");
        GWalletHelper.LocalHardCurrency = 4;
        TestGame.Do("tap ButtonInput/_button7");
        TestGame.Do("tap PauseWindow/_buffDefendButton");
        Assert.Equal(4, Profile.CurrentHardCurrency);
        Assert.True(TestGame.Find<PauseWindow>()._buffDefendButton.gameObject.activeSelf);
        Assert.True(RecommendIAPPopupController.Instance.IsShowing);
    }

    [Fact]
    public void HardCurrencySpentInALevelNeverFinishedIsRefundedAtTheNextStart()
    {
        Combat("tower_01", "tower_01_level_01_normal");
        int hc = Profile.CurrentHardCurrency;
        TestGame.Do("tap ButtonInput/_button7");
        TestGame.Do("tap PauseWindow/_buffDefendButton");
        Assert.Equal(hc - 5, Profile.CurrentHardCurrency);
        TestGame.Boot(dir);   // the app killed in the level, started again
        Assert.Equal(hc, Profile.CurrentHardCurrency);
    }

    [Fact]
    public void DefeatRevivesFreeThenForHardCurrencyThenGivesUp()
    {
        CombatController cc = Combat("tower_01", "tower_01_level_01_normal");
        ActionController zombie = Assert.Single(cc.Enemys);
        ResurgeWindow window = TestGame.Find<ResurgeWindow>();
        TestGame.Do("tap ResurgeWindow/_button1");   // give up, out of sight behind the UI camera
        Assert.Null(TestGame.Find<GeneralPopupControl>());
        int hc = Profile.CurrentHardCurrency;
        Profile.TempInventory.AddItem(GameManager.Instance.ItemDatabase["potion_hp"], 2);   // loot, shown in the window
        cc.PlayerController.HitPoint = 1f;
        cc.PlayerDeadNotification(true, true);
        TestGame.Wait(2.5f);
        Assert.True(window.IsShowing());
        Assert.Equal(2, window._scollList.transform.childCount);   // the box and the potions
        Assert.False(window._hcFree.IsHidden());
        TestGame.Do("tap ResurgeWindow/_button2");
        Assert.False(window.IsShowing());
        Assert.True(Profile.UseRreeHcToRevive);
        Assert.Equal(hc, Profile.CurrentHardCurrency);
        TestGame.Wait(1.5f);   // the revive clip, then full health
        Assert.Equal(cc.PlayerController.FullHpValue, cc.PlayerController.HitPoint);
        Assert.True(Vector3.Distance(zombie.transform.position, cc.Player.transform.position) > 3f);   // the revive's blast threw it off

        cc.PlayerDeadNotification(true, true);
        TestGame.Wait(2.5f);
        Assert.Equal("# x" + Profile.GetReviveHc(), window._hcValue.Text);
        int cost = Profile.GetReviveHc();
        TestGame.Do("tap ResurgeWindow/_button2");
        Assert.False(cc.isShowingResurgeWindow);
        Assert.Equal(hc - cost, Profile.CurrentHardCurrency);

        cc.PlayerDeadNotification(true, true);
        TestGame.Wait(2.5f);
        TestGame.Do("tap ResurgeWindow/_button1");
        Assert.False(window.IsShowing());
        TestGame.Do("tap GeneralPopup(Clone)/_leftButton");
        TestGame.Wait(3);
        Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
        Assert.Equal(hc - cost, Profile.CurrentHardCurrency);
    }

    [Fact]
    public void BossRushTimeUpSellsExtraTime()
    {
        CombatController cc = Combat("dungeon_05", "dungeon_05_map_01_normal");
        ResurgeWindow window = TestGame.Find<ResurgeWindow>();
        int hc = Profile.CurrentHardCurrency;
        TestGame.Do("stick 0 -1");   // the warrior keeps out of the boss's reach
        TestGame.Wait(61);   // the stage's first boss time step is 60 s
        Assert.True(window.IsShowing());
        Assert.Equal("OnAddTime", window._button2.methodToInvoke);
        TestGame.Do("tap ResurgeWindow/_button2");
        Assert.False(window.IsShowing());
        Assert.Equal(hc - 5, Profile.CurrentHardCurrency);   // BossRushAddTimeCost
        Assert.True(BossRushTimerController.Instance.getCurrentTime() > 25);
        Assert.True(BossRushTimerController.Instance.isStart());
    }

    [Fact]
    public void VictorySummaryScoresRanksAndPays()
    {
        CombatController cc = Combat("tower_01", "tower_01_level_03_normal");
        SummaryUIController summary = SummaryUIController.Instance;
        int sc = Profile.CurrentSoftCurrency;
        // Two potions picked up in the fight (LootObject.PickUp), and 60 s played with a combo of
        // 50: time 1200 + combo 500 + reward 500 is the best 2200, the top rank S.
        int potions = Profile.PlayerInventory.GetDrugCount(0);
        Profile.TempInventory.AddItem(GameManager.Instance.ItemDatabase["potion_hp"], 2);
        GameManager.Instance.LevelPlayTime = 60f;
        GameManager.Instance.MaxComboHit = 50;
        cc.MissionFinished(true, true);
        TestGame.Wait(4);
        Assert.Equal(potions + 2, Profile.PlayerInventory.GetDrugCount(0));
        Assert.False(summary._newItemAlertIcon.IsHidden());
        Assert.Equal("S", summary._rankText.Text);
        Assert.Equal(sc + 300, Profile.CurrentSoftCurrency);   // SUMMARY_AWARD_MONEY_RANK_S
        Assert.Equal("S", Profile.GetLevelRank("tower_01_level_03_normal"));
        Assert.True(summary._rightButton.controlIsEnabled);
        // Experience from the fight's kills: 150 takes level 1 (100) to 2, and the HUD follows.
        cc.EnemyDeadAddXp(150);
        Assert.Equal(2, Profile.CurrentLevel);
        Assert.Equal("2", TestGame.Find<HUD>()._level.Text);
        TestGame.Do("tap SummaryUI/_rightButton");
        TestGame.Wait(3);
        Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
        Assert.Equal("LevelSelectPanel", HomeUIController.Instance.GetComponent<UIPanelManager>().CurrentPanel.name);
    }

    [Fact]
    public void DragonPointsUnlockingATitleOpenTheTitlePopup()
    {
        CombatController cc = Combat("dungeon_04", "dungeon_04_map_01_normal");
        Profile.DragonPoint = 95;   // title_01 needs 100
        GameManager.Instance.LevelPlayTime = 100f;
        cc.MissionFinished(true, true);
        TestGame.Wait(4);
        Assert.True(Profile.DragonPoint > 95);
        Assert.True(SummaryUIController.Instance.isShowingNewTitleUnlocked);
        Assert.Equal("Dragon Hunter", TestGame.Find<DragonPopupController>()._titleNameText.Text);
        TestGame.Do("tap DragonPopup/_leftButton");
        TestGame.Wait(3);
        Assert.Equal("DragonTitlePanel", HomeUIController.Instance.GetComponent<UIPanelManager>().CurrentPanel.name);
    }

    [Fact]
    public void SkillCameraPreviewPlaysTheNamedMove()
    {
        TestGame.Boot();
        Application.LoadLevel("SkillCameraEditorScene");
        // "whirlwind": 0.5 s in, 1 s held, 0.5 s out; a 90 degree turn, 15 up, 2 back, 55 fov, a
        // 0.6 s shake; the default camera sits at (0, 6, -8) from the target.
        TestGame.Wait(0.3f);
        CameraController rig = CameraController.Inst();
        Assert.True(rig.MainCamera.animation.IsPlaying("shake2"));
        TestGame.Wait(0.7f);
        Assert.True(rig.transform.position.x < -10f && Mathf.Abs(rig.transform.position.z) < 0.5f);
        Assert.True(rig.MainCamera.fov > 55f);
        Assert.False(rig.MainCamera.animation.IsPlaying("shake2"));
        TestGame.Wait(1.5f);
        Assert.True(Vector3.Distance(new Vector3(0f, 6f, -8f), rig.transform.position) < 0.01f);
    }

    [Fact]
    public void SkillCameraPreviewPlaysTheMoveNamedAtTheStart()
    {
        TestGame.Boot();
        Scenes.Preview = "dash";   // as "--scene SkillCameraEditorScene dash" names it
        Application.LoadLevel("SkillCameraEditorScene");
        Scenes.Preview = "whirlwind";
        // "dash": 0.2 s in, 0.3 s held; 10 down, 3 nearer, 40 fov (no shake)
        TestGame.Wait(0.3f);
        CameraController rig = CameraController.Inst();
        Assert.True(rig.MainCamera.fov < 45f);
        Assert.True(Vector3.Distance(new Vector3(0f, 6f, -8f), rig.transform.position) > 1f);
        Assert.False(rig.MainCamera.animation.IsPlaying("shake2"));
    }

    [Fact]
    public void MultiplayerVictoryShowsTheTwoPlayerSummary()
    {
        CombatController cc = Combat("tower_01", "tower_01_level_03_normal");
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        GameManager.Instance.LevelPlayTime = 100f;
        cc.MissionFinished(true, true);
        TestGame.Wait(4);
        MultiSummaryController multi = MultiSummaryController.Instance;
        Assert.True(multi.IsShowing);
        Assert.Equal("1P", multi._idText.Text);
        Assert.Equal("C", multi._rankText.Text);
        Assert.Equal("Bonus100", multi._moneyCount.Text);
        Assert.Equal("Waiting for the host...", multi._tipsText.Text);   // not the room's host
        TestGame.Do("tap MultiSummaryUI/_leftButton");
        TestGame.Wait(3);
        Assert.Equal(GameManager.State.HOME, GameManager.Instance.CurrentState);
        Assert.Equal("StorePanel", HomeUIController.Instance.GetComponent<UIPanelManager>().CurrentPanel.name);
    }
}
