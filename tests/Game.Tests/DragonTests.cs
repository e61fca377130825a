// The dragon boss, played from the start: a returning player picks the dragon dungeon's tower and
// its level, and in the dragon's map (data/scenes/Level_Dragon_01.json) Boss_d4_dragon
// (data/prefabs/Boss_d4_dragon.json) goes through its stages (data/EnemyAIStageOverrideData.json).
using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DragonTests
{
    readonly ITestOutputHelper o;
    public DragonTests(ITestOutputHelper o) { this.o = o; }

    static CombatController Enter()
    {
        string dir = TestGame.Fresh();
        TestGame.Boot(dir);
        TutorialManager.Instance.IsTutorialLevelFinish = true;
        TutorialManager.Instance.IsTutorialUIFInish = true;
        GameManager.Instance.SaveImmediately();
        TestGame.Boot(dir);
        TestGame.Wait(2);
        GameManager.Instance.SelectedTowerId = "dungeon_04";
        GameManager.Instance.SelectedStageId = "dungeon_04_map_01_normal";
        GameManager.Instance.GotoState(GameManager.State.COMBAT);
        TestGame.Wait(3);
        return CombatController.Instance;
    }

    [Fact]
    public void Explore()
    {
        CombatController cc = Enter();
        EnemyBossDragon d = TestGame.Find<EnemyBossDragon>();
        o.WriteLine("dragon " + (d != null) + " enemies " + cc.Enemys.Count);
        for (int i = 0; i < 240 && d != null; i++)
        {
            TestGame.Do("press ButtonInput/_button0");
            TestGame.Wait(0.5f);
            TestGame.Do("release ButtonInput/_button0");
            o.WriteLine(i + " " + d.BossState + " shield " + d.MagicShield.transform.GetChild(0).gameObject.activeSelf + " " + d.CurrentState + " hp " + d.HitPoint + " enemies " + cc.Enemys.Count + " player " + cc.PlayerController.HitPoint);
        }
    }
}
