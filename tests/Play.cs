using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// The engine is one per process, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays the game from its start through the example's commands, and reads what it printed.
static class Play
{
    static StringWriter output;

    public static string Output => output.ToString();

    public static void Boot()
    {
        Console.SetOut(output = new StringWriter());
        Scenes.Boot();
    }

    // From the start into the Game scene, loaded and not started yet; without enemies unless asked.
    public static void Game(bool enemies = false)
    {
        Boot();
        Run("key Escape", "call Menu.StartGame", "wait 0.02");
        One<EnemySpawner>().enabled = enemies;
    }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines) Program.Run(line);
    }

    // Puts a food on the head, as if the head had reached it.
    public static void Feed()
    {
        GameObject food = Object.Instantiate(One<FoodSpawner>().foodPrefab);
        food.transform.position = One<MopController>().transform.position;
        Run("wait 0.05");
    }

    // An enemy made from the spawner's prefab and put down by hand.
    public static EnemyAIComp Enemy(float x, float y)
    {
        GameObject enemy = Object.Instantiate(One<EnemySpawner>().enemyPrefab);
        enemy.transform.position = new Vector3(x, y, 0);
        return enemy.GetComponent<EnemyAIComp>();
    }

    public static T One<T>() where T : Object => Object.FindObjectsOfType<T>().Single();

    public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    public static GameObject Find(string name) => Engine.objects.Single(go => go.name == name);

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
