// The dragon boss, played from the start: a returning player taps the dragon dungeon's tower and
// its level; in the dragon's map (data/scenes/Level_Dragon_01.json) Boss_d4_dragon
// (data/prefabs/Boss_d4_dragon.json) goes through its stages (data/EnemyAIStageOverrideData.json):
// at 90% HP it flies and sends a wave, lands when the wave is dead, shields itself behind two
// crystals (data/prefabs/Dragon_crystal_01.json) and tires once they are broken; beaten down to
// 75% it wakes in a golden rage, at 60% flies again, and after its second crystals and tired
// stage it is killed.
using System;
using UnityEngine;
using Xunit;

public class DragonTests
{
    static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

    // A returning player who has opened the dragon dungeon goes there from the home screen.
    static CombatController Enter()
    {
        string dir = TestGame.Fresh();
        TestGame.Boot(dir);
        TutorialManager.Instance.IsTutorialLevelFinish = true;
        TutorialManager.Instance.IsTutorialUIFInish = true;
        DailyBonusManager.Instance.CheckDailyBonus();
        Profile.UnlockTower("dungeon_04");
        GameManager.Instance.SaveImmediately();
        TestGame.Boot(dir);
        TestGame.Wait(2);
        UnityEngine.Random.seed = 7;   // the AI's rolls: the same fight each run
        TestGame.Do("tap SinglePlayButton");
        TestGame.Do("tap Tower_dungeon_04/_selectButton");
        TestGame.Do("tap _dragonLevelSelectButtons_0");
        Assert.Equal("dungeon_04_map_01_normal", GameManager.Instance.SelectedStageId);
        TestGame.Wait(3);
        return CombatController.Instance;
    }

    // Walks up to the unit (round one in the way), turns to it and swings at it until done, or
    // some 200 s; drinks a potion when low and takes the revive when dead.
    static void Fight(ActionController target, Func<bool> done)
    {
        ActionController warrior = CombatController.Instance.PlayerController;
        Transform player = warrior.transform;
        for (int i = 0; i < 240 && !done(); i++)
        {
            if (warrior.HitPoint < 0.4f * warrior.FullHpValue) TestGame.Do("tap ButtonInput/_button4");
            if (!warrior.IsAlive) { TestGame.Wait(3); TestGame.Do("tap ResurgeWindow/_button2"); TestGame.Wait(1.5f); }
            Vector3 to = target.transform.position - player.position;
            bool far = to.magnitude > 2.2f;
            if (far || Vector3.Angle(player.forward, to) > 45f)
            {
                Vector3 from = player.position;
                TestGame.Do("stick " + to.x + " " + to.z);
                TestGame.Wait(far ? 0.2f : 0.1f);
                // Held by a unit in the way, he steps round it.
                if (far && (player.position - from).magnitude < 0.05f)
                {
                    TestGame.Do("stick " + to.z + " " + -to.x);
                    TestGame.Wait(0.3f);
                }
                // A swing still going turns only once it is over.
                for (int j = 0; j < 10 && !far && Vector3.Angle(player.forward, to) > 45f; j++) TestGame.Wait(0.1f);
                TestGame.Do("stick 0 0");
            }
            if (far) continue;
            TestGame.Do("press ButtonInput/_button0");
            TestGame.Wait(0.5f);
            TestGame.Do("release ButtonInput/_button0");
            TestGame.Wait(0.3f);
        }
        Assert.True(done());
    }

    static bool ShieldUp(EnemyBossDragon d) { return d.MagicShield.transform.GetChild(0).gameObject.activeSelf; }

    [Fact]
    public void DragonFliesLandsBehindCrystalsTiresAndIsKilled()
    {
        CombatController cc = Enter();
        EnemyBossDragon dragon = (EnemyBossDragon)Assert.Single(cc.Enemys);
        Assert.Equal("Boss_d4_dragon", dragon._id);
        Assert.Equal(EW_ENEMY_STATE_STAGE.STAGE_1, dragon.BossState);
        Assert.False(ShieldUp(dragon));

        // Below 90% of its HP the first stage ends at exactly 90%: the dragon takes off.
        Fight(dragon, () => dragon.BossState != EW_ENEMY_STATE_STAGE.STAGE_1);
        Assert.Equal(EW_ENEMY_STATE_STAGE.FLY_1, dragon.BossState);
        Assert.Equal(0.9f * dragon.FullHpValue, dragon.HitPoint, 2);
        TestGame.Wait(3);
        Assert.Equal((short)EW_STATE_LIST.STATE_FLY, dragon.CurrentState);

        // In the air it sent its wave (group 100) and takes no hits; the wave dead, it lands
        // and summons the crystals (group 101) behind its shield.
        ActionController zombie = cc.Enemys.Find(e => e._id == "zombie_01");
        Fight(zombie, () => !zombie.IsAlive);
        Assert.Equal(0.9f * dragon.FullHpValue, dragon.HitPoint, 2);
        for (int i = 0; i < 20 && cc.Enemys.Count < 3; i++) TestGame.Wait(0.5f);
        Assert.Equal(EW_ENEMY_STATE_STAGE.STAGE_2, dragon.BossState);
        Crystal[] crystals = UnityEngine.Object.FindObjectsOfType<Crystal>();
        Assert.Equal(2, crystals.Length);
        Assert.True(ShieldUp(dragon));
        int swings = 0;
        Fight(dragon, () => swings++ >= 6);
        Assert.Equal(0.9f * dragon.FullHpValue, dragon.HitPoint, 2);

        // Both broken, it tires, shield down, and hits land again.
        foreach (Crystal c in crystals) Fight(c, () => !c.IsAlive);
        for (int i = 0; i < 10 && dragon.BossState == EW_ENEMY_STATE_STAGE.STAGE_2; i++) TestGame.Wait(0.5f);
        TestGame.Wait(0.2f);
        Assert.Equal(EW_ENEMY_STATE_STAGE.STAGE_3, dragon.BossState);
        Assert.Equal((short)EW_STATE_LIST.STATE_TIRED, dragon.CurrentState);
        Assert.False(ShieldUp(dragon));
        Fight(dragon, () => dragon.HitPoint < 0.9f * dragon.FullHpValue - 1f);

        // At 75% the golden rage gets up from the tired state with a roar; at 60% it flies again.
        Fight(dragon, () => dragon.BossState == EW_ENEMY_STATE_STAGE.FLY_2);
        Assert.Equal(0.6f * dragon.FullHpValue, dragon.HitPoint, 2);
        TestGame.Wait(3);
        Assert.Equal((short)EW_STATE_LIST.STATE_FLY, dragon.CurrentState);
        zombie = cc.Enemys.Find(e => e._id == "zombie_01");
        Fight(zombie, () => !zombie.IsAlive);
        for (int i = 0; i < 20 && cc.Enemys.Count < 3; i++) TestGame.Wait(0.5f);
        Assert.Equal(EW_ENEMY_STATE_STAGE.STAGE_5, dragon.BossState);
        crystals = Array.FindAll(UnityEngine.Object.FindObjectsOfType<Crystal>(), c => c.IsAlive);
        Assert.Equal(2, crystals.Length);
        foreach (Crystal c in crystals) Fight(c, () => !c.IsAlive);

        // Tired again, then its last stand; killed, the victory summary follows.
        Fight(dragon, () => !dragon.IsAlive);
        TestGame.Wait(8);
        Assert.Empty(cc.Enemys);
        Assert.False(string.IsNullOrEmpty(SummaryUIController.Instance._rankText.Text));
    }

    [Fact]
    public void HurtByTheSkillAtNinetyPercentTheDragonStillFlies()
    {
        CombatController cc = Enter();
        EnemyBossDragon dragon = (EnemyBossDragon)Assert.Single(cc.Enemys);
        // Whirls and swings (rolls where the hit that takes it to 90% also hurts it, a hurt that
        // outranks the flight): the hurt over, it takes off.
        UnityEngine.Random.seed = 2;
        for (int i = 0; i < 100 && dragon.BossState == EW_ENEMY_STATE_STAGE.STAGE_1; i++)
        {
            TestGame.Do("press ButtonInput/_button1");
            TestGame.Wait(1);
            TestGame.Do("release ButtonInput/_button1");
            TestGame.Do("press ButtonInput/_button0");
            TestGame.Wait(1.5f);
            TestGame.Do("release ButtonInput/_button0");
        }
        TestGame.Wait(3);
        Assert.Equal((short)EW_STATE_LIST.STATE_FLY, dragon.CurrentState);
    }
}
