// Levels played to their end: tower 2's first floor (data/scenes/Level_Tower02_01.json), the
// boss-rush arena (Level_Arena_01.json) from its stage button back to it, a lost level, and the
// tower quest's floor whose win opens the next tower.
using UnityEngine;
using Xunit;

/// <summary>
/// Plays whole levels, entered through TestGame.Level or from the home screen, and checks what a
/// win or a loss leaves in the profile and on screen. FightToTheSummary holds attack until the
/// summary's rank text is filled, so the win tests rely on the warrior winning inside its time
/// budget; the tower quest test ends its mission directly instead of fighting.
/// </summary>
public class LevelsTests
{
    static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

    // Holds attack (the warrior turns to the enemy at each swing) until the level is won and its
    // summary ranks it.
    static void FightToTheSummary()
    {
        TestGame.Do("press ButtonInput/_button0");
        // 120 waits of half a second, about a minute, ending as soon as the rank text is filled.
        for (int i = 0; i < 120 && string.IsNullOrEmpty(SummaryUIController.Instance._rankText.Text); i++) TestGame.Wait(0.5f);
        TestGame.Do("release ButtonInput/_button0");
        Assert.False(string.IsNullOrEmpty(SummaryUIController.Instance._rankText.Text));
    }

    [Fact]
    public void Tower2Floor1IsWon()
    {
        TestGame.Level("tower_02", "tower_02_level_01_normal");
        TestGame.Wait(2);
        CombatController cc = CombatController.Instance;
        Assert.Equal("zombie_01", Assert.Single(cc.Enemys)._id);
        FightToTheSummary();
        // The level starts with one zombie and the kill count reaches three, so more enemies come
        // in during the fight.
        Assert.Equal(3, cc.KillCount);
        Assert.NotEqual(string.Empty, Profile.GetLevelRank("tower_02_level_01_normal"));
    }

    [Fact]
    public void WinningTheTowerQuestFloorOpensTheNextTower()
    {
        TestGame.Level("tower_01", "tower_01_level_03_normal");   // mission_tower_01's floor
        TestGame.Wait(2);
        Assert.False(Profile.IsTowerUnLocked("tower_02"));
        // Finishes the floor as won without fighting; the win opens tower_02 and its first level.
        CombatController.Instance.MissionFinished(true, true);
        Assert.True(Profile.IsTowerUnLocked("tower_02"));
        Assert.True(Profile.IsLevelUnLocked("tower_02_level_01_normal"));
        Assert.False(Profile.IsTowerUnLocked("dungeon_04"));   // a dungeon waits for level 5
    }

    [Fact]
    public void BossRushStage1IsWonUsesATryAndItsButtonShowsTheRank()
    {
        TestGame.Returning();
        TestGame.Do("tap SinglePlayButton");
        TestGame.Do("tap Tower_dungeon_05/_selectButton");
        TestGame.Do("tap _bossRushButtonControllers_0/_button");
        TestGame.Wait(2);
        CombatController cc = CombatController.Instance;
        Assert.Equal("zombie_boss_01", Assert.Single(cc.Enemys)._id);
        FightToTheSummary();
        // The win used one of stage 0's three tries.
        Assert.Equal(2, BossRushManager.Instance.getRemainTimes(0));
        // The summary's right button goes back to boss rush select, where the button shows 2 tries
        // left and the stage's rank.
        TestGame.Do("tap SummaryUI/_rightButton");
        TestGame.Wait(3);
        BossRushSelectButtonController first = LevelSelectController.Instance._bossRushButtonControllers[0];
        Assert.Equal("2", first._numberText.Text);
        Assert.False(first._rankText.IsHidden());
        Assert.Equal(Profile.GetLevelRank("dungeon_05_map_01_normal"), first._rankText.Text);
        Assert.False(first._icon.IsHidden());
        Assert.True(first._disableIcon.IsHidden());
    }

    [Fact]
    public void ADeadWarriorStaysAndTheLostLevelRecommendsInTheStore()
    {
        TestGame.Level("tower_01", "tower_01_level_01_normal");
        TestGame.Wait(2);
        CombatController cc = CombatController.Instance;
        PlayerWarrior player = cc.PlayerController;
        // At 1 HP the first hit that lands kills him.
        player.HitPoint = 1f;
        for (int i = 0; i < 40 && player.IsAlive; i++) TestGame.Wait(0.5f);
        Assert.False(player.IsAlive);
        Vector3 at = player.transform.position;
        TestGame.Do("stick 0 1");
        TestGame.Wait(1);
        TestGame.Do("stick 0 0");
        // Dead, the warrior does not move when the stick is pushed.
        Assert.Equal(at, player.transform.position);

        TestGame.Wait(2);
        // The revive window's _button1 refuses the revive and the popup's left button confirms,
        // leading to the store with the armour recommendation.
        TestGame.Do("tap ResurgeWindow/_button1");
        TestGame.Do("tap GeneralPopup(Clone)/_leftButton");
        TestGame.Wait(3);
        Assert.Equal("StorePanel", HomeUIController.Instance.GetComponent<UIPanelManager>().CurrentPanel.name);
        Assert.Equal("BuyAndEquipLevelRecommendArmor", TestGame.Find<LevelRecommendPopupController>()._rightButton.methodToInvoke);
    }
}
