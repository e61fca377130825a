// Boot, save and load, loading tips, debug tools and device tier (jobs 1, 2, 28, 29, 31).
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game through TestGame helpers and then checks the state of the
/// GameManager.Instance singleton and of the scene objects it finds.
/// </summary>
public class BootTests
{
    /// <summary>
    /// This is a getter and not a cached field, so after Program.Quit and a new Boot it returns the
    /// new instance.
    /// </summary>
    static GameManager GM { get { return GameManager.Instance; } }

    [Fact]
    public void NewPlayerPlaysTutorialLevelThenStartsHome()
    {
        // The same directory is passed to every Boot in this test, so each later start reads the
        // save that the earlier run wrote.
        string dir = TestGame.Fresh();
        TestGame.Boot(dir);
        // A fresh player does not land on home; the game goes straight into combat on the tutorial
        // level.
        Assert.Equal(GameManager.State.COMBAT, GM.CurrentState);
        Assert.Equal(GM.LevelManager.GetTutorialLevel(), GM.SelectedStageId);
        Assert.Equal("Level_Tutorial", TestGame.Find<SceneManager>().CurrentScene);
        Assert.True(TutorialManager.Instance.IsTutorialLevel);
        Assert.NotNull(TestGame.Find<CombatController>());

        // The victory summary enters the UI tutorial, which ends the tutorial level; its left
        // button goes home to the inventory.
        List<GameManager.State> entered = new List<GameManager.State>();
        // The list is subscribed before the calls, so it records every state entered afterwards.
        // The assert below needs exactly one entry, HOME.
        GM.EventOnEnterState += entered.Add;
        TutorialManager.Instance.EnterTutorialUI("show_summary_10");
        CombatController.Instance.BackInventory();
        // One second of game time lets the scene change finish before the scene objects are looked
        // up.
        TestGame.Wait(1);
        Assert.Equal(new[] { GameManager.State.HOME }, entered);
        Assert.NotNull(TestGame.Find<HomeUIController>());
        Assert.Null(TestGame.Find<CombatController>());

        // Quit followed by Boot on the same directory acts as a restart, so the flags checked next
        // must come from the save.
        Program.Quit();
        TestGame.Boot(dir);
        Assert.Equal(GameManager.State.HOME, GM.CurrentState);
        Assert.Equal("WorldMap_first_playable", TestGame.Find<SceneManager>().CurrentScene);
        Assert.True(TutorialManager.Instance.IsTutorialLevelFinish);
        Assert.False(TutorialManager.Instance.IsTutorialLevel);
        Assert.True(TutorialManager.Instance.IsTutorialUI);

        // The UI tutorial: upgrade the sword, then buy a potion in the store and leave it. Its end
        // is kept: the next start opens home, whose store button opens the store.
        foreach (string line in new[] { "wait 1", "tap InventoryUI/_buttonUpgrade", "wait 1", "tap EquipmentUpgradeUI/_upgradeButton",
            "wait 4", "tap _okButton", "wait 1", "tap _storeTab", "wait 1", "tap StoreItem(Clone)/_buyButton 9", "tap _storeBack", "wait 1" })
            TestGame.Do(line);
        // A second restart shows that the finished UI tutorial was saved too. Without it, the
        // store button would not open the store.
        Program.Quit();
        TestGame.Boot(dir);
        Assert.True(TutorialManager.Instance.IsTutorialUIFInish);
        TestGame.Do("tap StoreButton");
        Assert.True(HomeUIController.Instance.isShowingStore);
    }

    [Fact]
    public void ProfileIsSavedReadBackOnNextStartAndResetByNewGame()
    {
        string dir = TestGame.Fresh();
        TestGame.Boot(dir);
        PlayerProfile p = GM.PlayerProfile;
        // These are the starting balances. The New Game check below expects the soft value to
        // return to 500.
        Assert.Equal(500, p.CurrentSoftCurrency);
        Assert.Equal(20, p.CurrentHardCurrency);
        // 500 + 250 = 750, the value expected both in the save file and after the restart.
        p.AddSoftCurrency(250);
        // What a store buy adds (the store itself is another job's).
        ItemData sword = GM.ItemDatabase["sword_02"];
        ItemInfo info = p.PlayerInventory.CreateItemInfo();
        p.PlayerInventory.AddItem(sword, info, UiUtils.GetAttList(sword), 1);
        p.EquipItem(sword, info);
        p.UnlockLevel("tower_01_level_02_normal", 1);
        p.SetMissionFinishedFlag("mission_kill_01", true);
        SoundManager.Instance.EnableBGM = false;
        // The file is read only after 0.1 s of game time, unlike the SaveImmediately call in the
        // cheat test, which returns its result at once.
        GM.Save();
        TestGame.Wait(0.1f);
        SaveObject saved = SaveDocument.Load(System.IO.Path.Combine(dir, "savegame")).Root["PlayerProfile"] as SaveObject;
        Assert.Equal(750, saved["CurrentSoftCurrency"]);

        Program.Quit();
        TestGame.Boot(dir);
        p = GM.PlayerProfile;
        Assert.Equal(750, p.CurrentSoftCurrency);
        Assert.Equal(20, p.CurrentHardCurrency);
        Assert.Equal("sword_02", p.getEquipmentWeaponId());
        Assert.True(p.IsLevelUnLocked("tower_01_level_02_normal"));
        Assert.True(p.MissionIsFinished("mission_kill_01"));
        Assert.False(SoundManager.Instance.EnableBGM);

        // New Game resets the currency, the inventory, the unlocks and the missions, and it also
        // turns the music setting back on.
        TestGame.Do("menu New Game");
        p = GM.PlayerProfile;
        Assert.Equal(500, p.CurrentSoftCurrency);
        Assert.Null(p.PlayerInventory.GetItemInventory(GM.ItemDatabase["sword_02"]));
        Assert.False(p.IsLevelUnLocked("tower_01_level_02_normal"));
        Assert.False(p.MissionIsFinished("mission_kill_01"));
        Assert.True(SoundManager.Instance.EnableBGM);
    }

    [Fact]
    public void LoadingTipShowsWhileTheNextSceneLoads()
    {
        TestGame.Boot();
        // The tip object is hidden before any load starts.
        LoadingTip tip = GM._sceneManager._loadingTip;
        Assert.False(tip.gameObject.activeSelf);
        List<GameManager.State> entered = new List<GameManager.State>();
        GM.EventOnEnterState += entered.Add;

        GM.GotoState(GameManager.State.HOME);
        // Straight after the state change the tip is already shown, with a "Tip: " text. Half a
        // second later it is gone.
        Program.Run(1);
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("Loading...", tip._tipTitle.Text);
        Assert.StartsWith("Tip: ", tip._tipText.Text);
        TestGame.Wait(0.5f);
        Assert.False(tip.gameObject.activeSelf);
        Assert.NotNull(TestGame.Find<HomeUIController>());

        // A quick load (into combat after the first one) shows no tip.
        GM.GotoState(GameManager.State.COMBAT);
        Program.Run(1);
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("", tip._tipText.Text);
        // The map scene loads first; the state is entered once, after "combatScene".
        TestGame.Wait(0.5f);
        // Each state is entered once, in order, even though the combat load goes through more than
        // one scene.
        Assert.Equal(new[] { GameManager.State.HOME, GameManager.State.COMBAT }, entered);
        Assert.NotNull(TestGame.Find<CombatController>());
    }

    [Fact]
    public void AnUnreadableSaveStartsANewGame()
    {
        string dir = TestGame.Fresh();
        // Truncated JSON: the boot falls back to a new game (500 soft currency, the tutorial
        // combat) and writes a save that loads again.
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "savegame"), "{\"Version\": 0, \"Root\": {");
        TestGame.Boot(dir);
        Assert.Equal(500, GM.PlayerProfile.CurrentSoftCurrency);
        Assert.Equal(GameManager.State.COMBAT, GM.CurrentState);
        Assert.NotNull(SaveDocument.Load(System.IO.Path.Combine(dir, "savegame")));
    }

    [Fact]
    public void CheatsChangeTheProfileAndACrashSavesNothing()
    {
        string dir = TestGame.Fresh();
        TestGame.Boot(dir);
        string file = System.IO.Path.Combine(dir, "savegame");
        // The first boot stores the current version string in the save as firstInstallVersion.
        Assert.Equal(GetUserInfo.GetCurrentVersionString(), SaveDocument.Load(file).Root["firstInstallVersion"]);

        PlayerInventory inventory = GM.PlayerProfile.PlayerInventory;
        int count = inventory.Inventory.Count;
        // Only the known item id adds an entry. The unknown id adds nothing, and the test goes on
        // without an exception.
        TestGame.Do("menu cheatAddItemToInventory sword_02 PHYSICAL_DAMAGE,FIRE_DAMAGE,CRITICAL 30,5,3");
        TestGame.Do("menu cheatAddItemToInventory no_such_item PHYSICAL_DAMAGE,FIRE_DAMAGE,CRITICAL 1,1,1");
        Assert.Equal(count + 1, inventory.Inventory.Count);
        // Three attribute names with three values give three attributes on the new sword.
        Assert.Equal(3, inventory.GetItemInventory(GM.ItemDatabase["sword_02"]).EquipAttList._equipAttributes.Length);
        TestGame.Do("menu CheatUnlockAllLevel");
        // After the cheat, every level in the level database counts as unlocked.
        Assert.All(GM._levelDataBase._dataTable, l => Assert.True(GM.PlayerProfile.IsLevelUnLocked(l._levelId)));
        Assert.True(GM.SaveImmediately());

        // The file content is captured after the forced save. The 1000 coins added next must never
        // reach it.
        string saved = System.IO.File.ReadAllText(file);
        GM.PlayerProfile.AddSoftCurrency(1000);
        TestGame.Do("menu CheatCrash");
        // The crash cheat leaves no GameManager instance, and the save file stays byte for byte as
        // it was.
        Assert.Null(GameManager.Instance);
        Assert.Equal(saved, System.IO.File.ReadAllText(file));
    }

    [Fact]
    public void UserInfoDebugScreenPostsEachAnswerOnTopOfItsLog()
    {
        TestGame.Boot();
        Application.LoadLevel("TestGetUserInfoLib");
        TestGame.Wait(0.1f);
        TestGame.Do("tap GetUDID");
        TestGame.Do("tap GetCurrentPlatformName");
        // The later answer is printed above the earlier one, so the newest message is on top.
        Assert.Contains("GetCurrentPlatformName\nGetUDID\n", GUI.Shown);
        TestGame.Do("tap ClearMessage");
        Assert.DoesNotContain("GetCurrentPlatformName\nGetUDID\n", GUI.Shown);
    }

    [Fact]
    public void LoggerPrintsEnabledCategoriesOnlyInDebugOrStageBuilds()
    {
        // Both console streams are captured, and the finally block restores them and resets
        // _isStageBuild so later tests see a release build.
        System.IO.TextWriter console = System.Console.Out, errors = System.Console.Error;
        System.IO.StringWriter log = new System.IO.StringWriter(), err = new System.IO.StringWriter();
        System.Console.SetOut(log);
        System.Console.SetError(err);
        try
        {
            // In a release build nothing is printed. The expected output holds only the "stage"
            // line.
            Logger.log(LOG_TYPE.Normal, "release");
            AppManager._isStageBuild = true;
            Logger.log(LOG_TYPE.Normal, "stage");
            // AllInput normal logs are not printed, but logError for AllInput still reaches the
            // error stream.
            Logger.log(LOG_TYPE.AllInput, "input");
            Logger.logError(LOG_TYPE.AllInput, "error");
        }
        finally
        {
            AppManager._isStageBuild = false;
            System.Console.SetOut(console);
            System.Console.SetError(errors);
        }
        Assert.Equal("<Normal>: stage" + System.Environment.NewLine, log.ToString());
        Assert.Contains("<AllInput>: error", err.ToString());
    }

    [Fact]
    public void DeviceTierComesFromTheCoresNotTheNameTable()
    {
        try
        {
            // One core is forced here. The finally block restores the machine's real count so
            // other tests are not affected.
            SystemInfo.processorCount = 1;   // as under taskset -c 0
            TestGame.Boot();
            DeviceLODSetting table = GM._lodSettings;
            Assert.Equal(3, table.LODSettings.Length);
            // No entry names this machine (its name is blank): the fixed default.
            Assert.Equal(3, DeviceNameChecker.GetDeviceLevelFromSetting(table));
            // One core and an unlisted GPU: the lowest tier, with the blade effect off.
            Assert.Equal(0, GM.GetDeviceLevel());
            // Device level 0 is named low_end.
            Assert.Equal("low_end", GM.DeviceLevel);
            Assert.False(BladeSlide.isEffectOn);
        }
        finally { SystemInfo.processorCount = System.Environment.ProcessorCount; }
    }
}
