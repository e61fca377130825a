// Single-player combat and its loot, played from the start: a new player boots into the
// tutorial level (data/scenes/Level_Tutorial.json), whose spawn zone under the start sends one
// zombie_01 (data/prefabs/Enemy.json) at the warrior (data/prefabs/PlayerWarrior.json).
using System;
using UnityEngine;
using Xunit;

public class CombatTests
{
    static CombatController Tutorial()
    {
        TestGame.Boot();
        TestGame.Wait(1);
        Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
        return CombatController.Instance;
    }

    // A returning player (the tutorial done) sent into a level of a tower.
    static CombatController Level(string stageId)
    {
        TestGame.Level("tower_01", stageId);
        TestGame.Wait(1);
        return CombatController.Instance;
    }

    // Pause, Main Menu, Yes: the level is left for the home screen.
    static void LeaveByMainMenu()
    {
        TestGame.Do("tap ButtonInput/_button7");
        TestGame.Do("tap PauseWindow/_button2");
        TestGame.Do("tap GeneralPopup(Clone)/_leftButton");
        TestGame.Wait(3);
    }

    static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

    [Fact]
    public void AttackButtonFightsTheTutorialToVictory()
    {
        CombatController cc = Tutorial();
        PlayerWarrior player = (PlayerWarrior)cc.PlayerController;
        // The warrior wears the save's sword (its Attacker) and the enemy came out of its spawn
        // point and walks up under its AI.
        Attacker sword = (Attacker)player._currentWeapon[0];
        Assert.Equal(player, sword.Owner);
        ActionController zombie = Assert.Single(cc.Enemys);
        Assert.Equal("zombie_01", zombie._id);
        Assert.Equal(200f, zombie.HitPoint);
        Assert.True(zombie.transform.position.z < 3f);
        Assert.True(TestGame.Find<HUD>().playersHudInfo[0].GetEnergyPercent() > 0.5f);

        // Hurt by the zombie's claws, the warrior drinks a health potion (the save holds three).
        for (int i = 0; i < 10 && player.HitPoint >= player.FullHpValue; i++) TestGame.Wait(0.5f);
        float hurt = player.HitPoint;
        Assert.InRange(TestGame.Find<HUD>().playersHudInfo[0]._hpBarUp.width, 0.3f, 0.99f);   // the bar's fill shows the wound
        TestGame.Do("tap ButtonInput/_button4");
        Assert.True(player.HitPoint > hurt);
        Assert.Equal(2, Profile.PlayerInventory.GetDrugCount(0));
        Assert.Equal("2", TestGame.Find<ButtonInput>()._hpCount.Text);

        // ButtonInput polls the held button; the combo swings until the zombie is dead.
        TestGame.Do("press ButtonInput/_button0");
        for (int i = 0; i < 40 && zombie.IsAlive; i++) TestGame.Wait(0.5f);
        TestGame.Do("release ButtonInput/_button0");
        Assert.False(zombie.IsAlive);
        Assert.True(zombie.HitPoint < 0.01f);
        Assert.True(GameManager.Instance.MaxComboHit >= 10);

        // Its death clears the only wave group: the level is won and the summary shown.
        TestGame.Wait(5);
        Assert.Empty(cc.Enemys);
        Assert.Equal(1, cc.KillCount);
        Assert.Equal("S", SummaryUIController.Instance._rankText.Text);
        Assert.True(Profile.MaxCombo >= 10);
    }

    [Fact]
    public void TheLastPotionDrunkLeavesLevelSelectShowingNone()
    {
        Level("tower_01_level_01_normal");
        Profile.PlayerInventory.GetItemInventory(GameManager.Instance.ItemDatabase["potion_hp"]).Amount = 1;
        TestGame.Do("tap ButtonInput/_button4");
        LeaveByMainMenu();
        TestGame.Do("tap SinglePlayButton");
        TestGame.Do("tap Tower_tower_01/_selectButton");
        Assert.Equal("LevelSelectPanel", HomeUIController.Instance.GetComponent<UIPanelManager>().CurrentPanel.name);
        Assert.Equal("Own: 0", LevelSelectController.Instance._hpPotionOwnText.Text);
    }

    [Fact]
    public void DeadEnemysLootFallsAtItsPlaceAndIsPickedUp()
    {
        Tutorial();
        Vector3 at = CombatController.Instance.Player.transform.position;
        int sc = Profile.CurrentSoftCurrency;
        // zombie_elite_01's group: money 30 (weight 4), helm_02 (1), element_02 (2); three rolls
        // that always hit, each a coin crate (the double-coin buff may double it) collected after
        // a second or an item at the player's feet, picked up into the level's bag.
        LootManager.Loot("zombie_elite_01", 0, 1f, 3, at, null, new Vector3(0f, 5f, 0f));
        TestGame.Wait(2);
        int gained = Profile.CurrentSoftCurrency - sc;
        int crates = 3 - Profile.TempInventory.Inventory.Count;
        Assert.Equal(crates > 0, gained > 0);
        if (crates > 0) Assert.Equal(0, gained % (30 * crates));
        foreach (ItemInventory item in Profile.TempInventory.Inventory)
            Assert.Contains(item.ItemData._nameId, new[] { "helm_02", "element_02" });

        // A roll that never hits drops nothing.
        LootManager.Loot("zombie_elite_01", 0, 0f, 3, at, null, Vector3.zero);
        TestGame.Wait(2);
        Assert.Equal(gained, Profile.CurrentSoftCurrency - sc);
    }

    [Fact]
    public void LootOfALevelLeftIsNotHandedOverAtTheNextWin()
    {
        Level("tower_01_level_01_normal");
        int elements = Profile.PlayerInventory.GetElementCount(1);
        Profile.TempInventory.AddItem(GameManager.Instance.ItemDatabase["element_01"], 1);   // picked up
        LeaveByMainMenu();
        GameManager.Instance.SelectedStageId = "tower_01_level_02_normal";
        GameManager.Instance.GotoState(GameManager.State.COMBAT);
        TestGame.Wait(1);
        CombatController.Instance.MissionFinished(true, true);
        TestGame.Wait(4);
        Assert.Equal(elements, Profile.PlayerInventory.GetElementCount(1));
    }

    [Fact]
    public void ZombieStaysOutsideTheWarriorAndKeepsHittingHim()
    {
        // Floor 1's zombie walks into the idle warrior and swings on: their bodies push it out of
        // him, so it never stands on his spot, and its blows keep landing.
        CombatController cc = Level("tower_01_level_01_normal");
        ActionController zombie = Assert.Single(cc.Enemys);
        Transform me = cc.PlayerController.transform;
        for (int i = 0; i < 3; i++)
        {
            TestGame.Do("stick 0 1");
            TestGame.Wait(3);
            TestGame.Do("stick 0 0");
            TestGame.Wait(3);
        }
        float hp = cc.PlayerController.HitPoint;
        for (int i = 0; i < 20; i++)
        {
            TestGame.Wait(1);
            Assert.True(Vector3.Distance(zombie.transform.position, me.position) > 0.5f);
        }
        Assert.True(cc.PlayerController.HitPoint < hp);
    }

    // Presses attack again and again (held half a second each) until the enemy is dead, or 20 s;
    // an enemy beside or behind the warrior is faced with the stick first.
    static void Kill(ActionController enemy)
    {
        Transform player = CombatController.Instance.Player.transform;
        for (int i = 0; i < 40 && enemy.IsAlive; i++)
        {
            Vector3 to = enemy.transform.position - player.position;
            if (Vector3.Angle(player.forward, to) > 50f)
            {
                TestGame.Do(FormattableString.Invariant($"stick {to.x} {to.z}"));
                TestGame.Do("stick 0 0");
            }
            TestGame.Do("press ButtonInput/_button0");
            TestGame.Wait(0.5f);
            TestGame.Do("release ButtonInput/_button0");
        }
        Assert.False(enemy.IsAlive);
    }

    [Fact]
    public void TutorialIsWonAfterTheSkillKnocksTheZombieDown()
    {
        CombatController cc = Tutorial();
        ActionController zombie = Assert.Single(cc.Enemys);
        // Its one-swing combo ends: the zombie leaves its attack, to close in again.
        for (int i = 0; i < 30 && zombie.CurrentState == (short)EW_STATE_LIST.STATE_ATTACK; i++) TestGame.Wait(0.1f);
        Assert.NotEqual((short)EW_STATE_LIST.STATE_ATTACK, zombie.CurrentState);
        // The whirl knocks the zombie down; it gets up (its stand clip) and fights on.
        TestGame.Do("press ButtonInput/_button1");
        TestGame.Wait(0.5f);
        TestGame.Do("release ButtonInput/_button1");
        for (int i = 0; i < 30 && zombie.CurrentState != (short)EW_STATE_LIST.STATE_STAND; i++) TestGame.Wait(0.1f);
        Assert.Equal((short)EW_STATE_LIST.STATE_STAND, zombie.CurrentState);
        Kill(zombie);
        TestGame.Wait(5);
        Assert.Empty(cc.Enemys);
        Assert.False(string.IsNullOrEmpty(SummaryUIController.Instance._rankText.Text));
    }

    [Fact]
    public void AnAttackTappedBeforeARunIsNotSwungLater()
    {
        PlayerWarrior player = Tutorial().PlayerController;
        TestGame.Wait(1);
        // Three taps, the last one in the second swing, which the stick then breaks into a run.
        for (int i = 0; i < 3; i++)
        {
            TestGame.Do("press ButtonInput/_button0");
            TestGame.Do("release ButtonInput/_button0");
        }
        TestGame.Do("stick 0 1");
        TestGame.Wait(0.5f);
        TestGame.Do("stick 0 0");
        TestGame.Wait(1);
        // A later tap swings once, not once more for the tap the run cut off.
        TestGame.Do("press ButtonInput/_button0");
        string swing = player.AniViewer.ClipInfo.name;
        Assert.StartsWith("attack_", swing);
        TestGame.Do("release ButtonInput/_button0");
        for (int i = 0; i < 30 && player.CurrentState == (short)EW_STATE_LIST.STATE_ATTACK; i++)
        {
            Assert.Equal(swing, player.AniViewer.ClipInfo.name);
            TestGame.Wait(0.05f);
        }
    }

    [Fact]
    public void ClearedGroupOpensItsDoorAndTheNextZoneSpawnsTheNext()
    {
        // Tower 1, floor 1 (data/scenes/Level_Tower01_01.json): a zone at the start with a
        // zombie whose group opens Door1, and a second zone behind the door.
        CombatController cc = Level("tower_01_level_01_normal");
        Collider door = TestGame.Find<MechanismSimple>()._normalModel.transform.Find("doorMesh").collider;
        Assert.True(door.enabled);
        // While the group lives, the corridor's side and the closed door hold the warrior back as
        // he steps round the zombie.
        TestGame.Do("stick 1 0.3");
        TestGame.Wait(0.7f);
        TestGame.Do("stick 0 1");
        TestGame.Wait(2);
        TestGame.Do("stick 0 0");
        Assert.InRange(cc.PlayerController.transform.position.x, 3f, 4f);
        Assert.InRange(cc.PlayerController.transform.position.z, 4f, 5.5f);
        ActionController first = Assert.Single(cc.Enemys);
        Kill(first);
        for (int i = 0; i < 40 && door.enabled; i++) TestGame.Wait(0.1f);
        Assert.Equal("The door is open!", TestGame.Find<MessageController>()._messageText.Text);
        TestGame.Wait(4);
        Assert.False(door.enabled);
        Assert.True(first == null);   // faded out and gone
        Assert.True(string.IsNullOrEmpty(SummaryUIController.Instance._rankText.Text));

        // Walking through the door by the corridor's side into the second zone spawns its zombie.
        TestGame.Do("stick 1 0");
        TestGame.Wait(1);
        TestGame.Do("stick 0 1");
        for (int i = 0; i < 100 && cc.Enemys.Count == 0; i++) TestGame.Wait(0.1f);
        TestGame.Do("stick 0 0");
        Assert.InRange(cc.PlayerController.transform.position.x, 3f, 4f);
        Kill(Assert.Single(cc.Enemys));
        // Both groups cleared: its death (clip, then 2 s fading), then the summary after its delay.
        for (int i = 0; i < 100 && string.IsNullOrEmpty(SummaryUIController.Instance._rankText.Text); i++) TestGame.Wait(0.1f);
        Assert.False(string.IsNullOrEmpty(SummaryUIController.Instance._rankText.Text));
    }

    [Fact]
    public void DesertTrapBlowsSandAroundItUntilBroken()
    {
        // Tower 1, floor 2 (data/scenes/Level_Tower01_02.json): a sand trap
        // (data/prefabs/desert_trap_01.json) two steps ahead of the start.
        CombatController cc = Level("tower_01_level_02_normal");
        MechanismDesert trap = Assert.IsType<MechanismDesert>(Assert.Single(cc.Enemys));
        Assert.Equal(EW_OBJECT_TYPE.OBJ_MECHANISM, trap.ObjectType);
        float hp = cc.PlayerController.HitPoint;
        TestGame.Wait(4);
        Assert.True(cc.PlayerController.HitPoint < hp);
        Kill(trap);
        TestGame.Wait(8);
        Assert.False(string.IsNullOrEmpty(SummaryUIController.Instance._rankText.Text));
    }

    [Fact]
    public void SkillAndDefenceButtonsWhirlAndBlock()
    {
        CombatController cc = Tutorial();
        PlayerWarrior player = (PlayerWarrior)cc.PlayerController;
        ActionController zombie = Assert.Single(cc.Enemys);

        // Defence held: the zombie's claws land on the guard, parried or absorbed, not on the warrior.
        TestGame.Do("press ButtonInput/_button2");
        TestGame.Wait(0.5f);
        Assert.Equal((short)EW_STATE_LIST.STATE_DEFENCE, player.CurrentState);
        float hp = player.HitPoint;
        for (int i = 0; i < 60 && player.CurrentDefenseSkill.DefenseStep <= EW_DEFENCE_ACTION.HOLD; i++) TestGame.Wait(0.1f);
        Assert.Contains(player.CurrentDefenseSkill.DefenseStep, new[] { EW_DEFENCE_ACTION.PARRYATT, EW_DEFENCE_ACTION.RECOIL });
        Assert.Equal(hp, player.HitPoint);
        TestGame.Do("release ButtonInput/_button2");
        for (int i = 0; i < 40 && (player.CurrentState == (short)EW_STATE_LIST.STATE_DEFENCE || Vector3.Distance(zombie.transform.position, player.transform.position) > 2f); i++) TestGame.Wait(0.1f);

        // The skill button whirls (the dash skill's first step, 10 rage) and hurts the zombie around.
        float rage = player.PowerPoint, zombieHp = zombie.HitPoint;
        TestGame.Do("press ButtonInput/_button1");
        TestGame.Wait(0.1f);
        Assert.Equal((short)EW_STATE_LIST.STATE_SKILL, player.CurrentState);
        Assert.True(player.PowerPoint <= rage - 10f);
        TestGame.Wait(0.3f);
        TestGame.Do("release ButtonInput/_button1");
        Assert.True(zombie.HitPoint < zombieHp);
    }
}
