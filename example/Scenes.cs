/*
 * Builds the game's content in code. Boot names the layers, makes four prefabs that Engine.Asset
 * keeps out of every scene, and registers three scene builders with Engine.Start, which loads
 * Intro first. The engine reruns a builder each time its scene loads. Every load therefore gets
 * fresh objects, wired to the same static prefabs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The scenes and prefabs, built in code with what the engine's inspector would set, and the
// project's settings: the layer "Player" and the tags Player, MainCamera, SnakeSegment, Tail,
// Collectible, Enemy, Deadly and Gena.
public static class Scenes
{
    static GameObject segmentPrefab, tailPrefab, foodPrefab, enemyPrefab;

    public static void Boot()
    {
        // Array order gives the layer numbers: Player is layer 1, which NameToLayer returns for
        // the Mop below.
        Engine.layers = new[] { "Default", "Player" };

        segmentPrefab = Engine.Asset(new GameObject("Segment") { tag = "SnakeSegment" });
        tailPrefab = Engine.Asset(new GameObject("Tail") { tag = "Tail" });
        foodPrefab = Engine.Asset(new GameObject("Food") { tag = "Collectible" });
        // The food is a trigger, so contact with it sends OnTriggerEnter2D instead of
        // OnCollisionEnter2D.
        foodPrefab.AddComponent<CircleCollider2D>().isTrigger = true;
        enemyPrefab = Engine.Asset(new GameObject("Enemy") { tag = "Enemy" });
        enemyPrefab.AddComponent<EnemyAIComp>();
        enemyPrefab.AddComponent<Rigidbody2D>().gravityScale = 0;
        enemyPrefab.AddComponent<CircleCollider2D>();

        // These get build indexes 0, 1 and 2, and their names are what LoadScene(string) looks up.
        Engine.Start(("Intro", Intro), ("Menu", Menu), ("Game", Game));
    }

    static void Intro()
    {
        IntroScreepts intro = new GameObject("Intro").AddComponent<IntroScreepts>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject screen = new GameObject("Screen" + i);
            screen.AddComponent<RectTransform>();
            new GameObject("Logo" + i).AddComponent<RectTransform>().SetParent(screen.transform);
            // Each screen, with its one logo child, is appended in order, Screen1 first.
            intro.introScreens.Add(screen);
        }
    }

    static void Menu()
    {
        new GameObject("Menu").AddComponent<Menu>().scene = "Game";
    }

    static void Game()
    {
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        // A z of −10 puts the camera 10 units behind the z 0 plane, so WorldToViewportPoint gives
        // z 10 for objects on that plane.
        camera.transform.position = new Vector3(0, 0, -10);
        // The view's half-height is 5 world units; on the 800 by 600 screen its half-width is 5 ×
        // 800 / 600 ≈ 6.67.
        camera.AddComponent<Camera>().orthographicSize = 5;
        camera.AddComponent<CameraKino>();
        GenaDetector detector = camera.AddComponent<GenaDetector>();
        GameObject arrow = new GameObject("GenaArrow");
        arrow.AddComponent<RectTransform>();
        detector.arrow = arrow.AddComponent<Image>();

        GameObject restartPanel = Hidden("RestartPanel");
        // The panel is inactive, so the engine sends RestartGame no Start or Update until
        // something activates the panel.
        restartPanel.AddComponent<RestartGame>();
        GameObject mop = new GameObject("Mop") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
        mop.AddComponent<Animator>();
        mop.AddComponent<AnimatedDead>();
        MopController controller = mop.AddComponent<MopController>();
        controller.segmentPrefab = segmentPrefab;
        controller.tailPrefab = tailPrefab;
        controller.scoreText = Text("ScoreText");
        controller.scoreText.gameObject.AddComponent<ShakeTextEffect>();
        controller.coinsong = new GameObject("CoinSound").AddComponent<AudioSource>();
        controller.LevelUpSong = new GameObject("LevelUpSound").AddComponent<AudioSource>();
        controller.DeadSong = new GameObject("DeadSound").AddComponent<AudioSource>();
        controller.help = new GameObject("Help");
        controller.DeadRestart = restartPanel;
        controller.Level2Evo = Hidden("Level2Evo");
        controller.textLVL2 = Text("StageText");

        new GameObject("FoodSpawner").AddComponent<FoodSpawner>().foodPrefab = foodPrefab;
        new GameObject("EnemySpawner").AddComponent<EnemySpawner>().enemyPrefab = enemyPrefab;
        new GameObject("Pause").AddComponent<PauseGame>().PausePanel = Hidden("PausePanel");
        new GameObject("StageButton").AddComponent<ActiveGen>().panel = Hidden("StagePanel");

        // Gena sits 20 units to the right, past the camera's half-width of about 6.67, so it
        // starts out of view.
        new GameObject("Gena") { tag = "Gena" }.transform.position = new Vector3(20, 0, 0);
        GameObject deadly = new GameObject("Deadly") { tag = "Deadly" };
        // Deadly sits 12 units below the camera centre, outside the half-height of 5, and its
        // trigger circle keeps the default radius of 0.5.
        deadly.transform.position = new Vector3(0, -12, 0);
        deadly.AddComponent<CircleCollider2D>().isTrigger = true;
    }

    static GameObject Hidden(string name)
    {
        GameObject panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    static TextMeshProUGUI Text(string name)
    {
        GameObject text = new GameObject(name);
        text.AddComponent<RectTransform>();
        return text.AddComponent<TextMeshProUGUI>();
    }
}
