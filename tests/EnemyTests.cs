/*
 * Tests enemy spawning and pooling, despawning, the AI's state changes, the mop's death and the
 * restart and menu buttons. Each test builds a fresh game through Play, places enemies by hand or
 * lets the spawner make them, and advances time with Run. It then checks component state and the
 * lines the game printed to Output. StillEnemies turns off the AI on the spawner's prefab so that
 * the spawner's own behaviour can be counted in isolation.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static EnemyAIComp.EnemyState;
using static Play;

public class EnemyTests
{
    // Spawned enemies that stand still, so that only the spawner acts.
    static EnemySpawner StillEnemies()
    {
        Game(enemies: true);
        EnemySpawner spawner = One<EnemySpawner>();
        spawner.enemyPrefab.GetComponent<EnemyAIComp>().enabled = false;
        return spawner;
    }

    [Fact]
    public void TheSpawnerSendsTwoOutOfViewThenOneEveryFiveSecondsUpToFive()
    {
        // Keeps the spawned enemies, which start out of view, from being taken back for distance
        // during the long waits below.
        StillEnemies().despawnDistance = 100;
        Run("wait 0.05", "call EnemySpawner.GetActiveEnemiesCount", "call EnemySpawner.GetPoolSize");
        // Expects two active enemies at the start and a pool of ten, each printed after the
        // spawner's name.
        Assert.Contains("EnemySpawner: 2\nEnemySpawner: 10\n", Output);
        foreach (EnemyAIComp enemy in All<EnemyAIComp>())
        {
            Vector3 seen = Camera.main.WorldToViewportPoint(enemy.transform.position);
            // A viewport coordinate outside 0 to 1 on either axis means the enemy is off screen.
            Assert.True(seen.x < 0 || seen.x > 1 || seen.y < 0 || seen.y > 1);
        }
        Run("wait 5");
        Assert.Equal(3, All<EnemyAIComp>().Length);
        Run("wait 15");
        // Two at the start plus one every five seconds would make six after 20 seconds, so five
        // shows the cap.
        Assert.Equal(5, All<EnemyAIComp>().Length);
        Run("call EnemySpawner.DespawnAllEnemies");
        Assert.Empty(All<EnemyAIComp>());
    }

    [Fact]
    public void ThePoolGrowsWhenAllEnemiesAreOut()
    {
        EnemySpawner spawner = StillEnemies();
        spawner.despawnDistance = 100;
        Run("wait 0.05");
        // Eleven is more than the pool of ten, so the pool has to grow by one to reach the new
        // cap.
        spawner.maxEnemies = 11;
        spawner.spawnInterval = 0.02f;
        Run("wait 1");
        Assert.Equal(11, spawner.GetActiveEnemiesCount());
        Assert.Equal(11, spawner.GetPoolSize());
    }

    [Fact]
    public void EnemiesGoBackBeyond25UnitsAtTheEndOfTheirLifeOrOnTouchingDeadly()
    {
        EnemySpawner spawner = StillEnemies();
        spawner.spawnAreaWidth = spawner.spawnAreaHeight = 0;
        spawner.spawnInterval = 0.02f;
        Run("wait 0.1");
        // A 1000-second interval stops further spawning for the rest of the test.
        spawner.spawnInterval = 1000;
        GameObject[] enemies = All<EnemyAIComp>().Select(e => e.gameObject).ToArray();
        // Thirty units is past the 25-unit limit in the test's name.
        enemies[0].transform.position = new Vector3(30, 0, 0);
        enemies[1].GetComponent<EnemyLifecycle>().maxLifeTime = 1;
        enemies[2].transform.position = Find("Deadly").transform.position;
        Run("wait 0.1");
        Assert.False(enemies[0].activeSelf);
        Assert.True(enemies[1].activeSelf);
        Assert.False(enemies[2].activeSelf);
        Run("wait 1");
        Assert.False(enemies[1].activeSelf);
        Assert.True(enemies[3].activeSelf);
        Assert.Equal(2, spawner.GetActiveEnemiesCount());
    }

    [Fact]
    public void EnemiesChaseTheMopOnceTheyDetectIt()
    {
        Game();
        // Twelve units to each side of the mop's head, which starts at the origin.
        EnemyAIComp[] enemies = { Enemy(12, 0), Enemy(-12, 0) };
        Run("wait 0.1", "call EnemyAIComp.ForceDetectPlayer", "call EnemyAIComp.GetCurrentState");
        Assert.Contains("Enemy(Clone): Chasing\nEnemy(Clone): Chasing\n", Output);
        Run("call EnemyAIComp.SetDetectionDistance 30", "wait 0.5");
        Assert.All(enemies, e => Assert.Equal(Chasing, e.GetCurrentState()));
        // Both started 12 units out, so lying between 1.5 and 10.5 units shows each one has moved
        // in toward the head.
        Assert.All(enemies, e => Assert.InRange(e.transform.position.magnitude, 1.5f, 10.5f));
    }

    [Fact]
    public void AChaserGivesUpAfterTwoSecondsOutOfRangeOrAtOncePastFifteenThenWalksHome()
    {
        Game();
        EnemyAIComp near = Enemy(30, 0), far = Enemy(0, 30);
        Run("wait 0.05");
        near.transform.position = new Vector3(10, 0, 0);
        far.transform.position = new Vector3(0, 16, 0);
        // With a chase speed of zero, the enemies stay 10 and 16 units away. Sixteen is past 15,
        // so far gives up at once, while near gives up only after two seconds.
        near.chaseSpeed = far.chaseSpeed = 0;
        Run("call EnemyAIComp.ForceDetectPlayer", "wait 0.05");
        Assert.Equal(Chasing, near.GetCurrentState());
        Assert.Equal(Returning, far.GetCurrentState());
        Run("wait 1.9");
        Assert.Equal(Chasing, near.GetCurrentState());
        Run("wait 0.2");
        // 1.9 seconds is still chasing and 2.1 seconds is not, which brackets the two-second
        // limit.
        Assert.Equal(Returning, near.GetCurrentState());
        Run("wait 14");
        Assert.Equal(Wandering, near.GetCurrentState());
    }

    [Fact]
    public void EnemiesThatMeetBackOffForASecondThenWander()
    {
        Game();
        // Half a unit apart, so they meet on the first frames.
        EnemyAIComp one = Enemy(10, 10), other = Enemy(10.5f, 10);
        Run("wait 0.05");
        Assert.Equal(Retreating, one.GetCurrentState());
        // The velocities point away from each other, one to the left and one to the right.
        Assert.True(one.rb.linearVelocity.x < 0 && other.rb.linearVelocity.x > 0);
        Run("wait 1.1");
        Assert.Equal(Wandering, one.GetCurrentState());
        Assert.Equal(Wandering, other.GetCurrentState());
    }

    [Fact]
    public void TouchingTheTailIsAnAttackAfterWhichTheEnemyBacksOffThenWalksHome()
    {
        Game();
        Run("wait 0.5");
        // Half a second in, this spot lies on the chain's tail, as the test's name has it.
        EnemyAIComp enemy = Enemy(0, -1.75f);
        Run("call EnemyAIComp.SetDetectionDistance 5", "wait 0.05");
        Assert.Equal(Retreating, enemy.GetCurrentState());
        Assert.False(One<MopController>().enabled);
        // A negative y velocity means the enemy backs away downward from the tail.
        Assert.True(enemy.rb.linearVelocity.y < 0);
        Run("wait 2");
        Assert.Equal(Returning, enemy.GetCurrentState());
        Game();
        Run("wait 0.5");
        // With the head no longer tagged, a lookup by the Player tag finds nothing, yet the
        // retreat still has to happen without a NullReferenceException.
        One<MopController>().gameObject.tag = "Untagged";
        enemy = Enemy(0, -1.75f);
        Run("wait 0.05");
        Assert.Equal(Retreating, enemy.GetCurrentState());
        Assert.DoesNotContain("NullReferenceException", Output);
    }

    [Fact]
    public void AnEnemyThatReachesTheMopKillsIt()
    {
        Game();
        EnemyAIComp enemy = Enemy(0, 4);
        Run("mouse 400 300", "down");
        MopController mop = One<MopController>();
        // Steps 0.02 seconds at a time, up to 2.4 seconds, and stops as soon as the mop's
        // controller is disabled by the kill.
        for (int i = 0; i < 120 && mop.enabled; i++) Run("wait 0.02");
        Assert.Equal(Retreating, enemy.GetCurrentState());
        Assert.Contains("Mop: animation trigger \"dead\"", Output);
        Assert.Contains("DeadSound: sound plays", Output);
        Run("mouse 700 300", "wait 1.9");
        // Moving the pointer after the death must not move the head from the origin.
        Assert.Equal(Vector3.zero, mop.transform.position);
        Assert.False(Find("RestartPanel").activeSelf);
        Run("wait 0.2");
        // The restart panel appears between 1.9 and 2.1 seconds after the pointer move.
        Assert.True(Find("RestartPanel").activeSelf);
        Assert.Contains("Враг завершил отступление, возвращается на маршрут!", Output);
        Run("wait 1");
        // One second later, no active object carries the Player tag.
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
    }

    [Fact]
    public void RestartBuildsTheGameAfreshAndTheMenuButtonLoadsTheMenu()
    {
        Game();
        Enemy(0, 1);
        Run("wait 2.1");
        // Only what is printed after the restart is checked below.
        int before = Output.Length;
        Run("call RestartGame.Restart", "wait 0.1");
        Assert.Equal("1 мм", One<MopController>().scoreText.text);
        // Game() had turned the spawner off, so two enemies after the restart show the scene was
        // rebuilt with its spawner enabled.
        Assert.Contains("Активных врагов: 2", Output.Substring(before));
        Enemy(0, 1);
        Run("wait 2.1", "call RestartGame.LoadSceneMenu", "wait 0.02");
        Assert.Equal("Menu", Scene);
    }
}
