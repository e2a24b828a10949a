/*
 * Keeps a bounded number of enemies around the player by reusing inactive instances instead of
 * creating new ones. Start finds the Player-tagged object, builds a pool of twice maxEnemies, and
 * makes up to two spawn attempts. Update then tries one spawn per spawnInterval while fewer than
 * maxEnemies are active, and hands enemies beyond despawnDistance back to the pool. Spawn points
 * fall in four bands around the player and are rerolled until they lie outside the main camera's
 * view.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour
{
    [Header("Настройки спавна врагов")]
    public GameObject enemyPrefab;
    public int maxEnemies = 5;
    public float spawnInterval = 5f;
    public float spawnDistance = 10f; // Расстояние от игрока для спавна

    [Header("Область спавна")]
    public float minDistanceFromPlayer = 5f;
    public float spawnAreaWidth = 15f;
    public float spawnAreaHeight = 10f;
    public float despawnDistance = 25f; // Дистанция для деспавна

    // Ссылки
    private Transform player;
    /// <summary>
    /// Enemies handed out by SpawnEnemy and not yet returned; its Count is the number that
    /// maxEnemies limits.
    /// </summary>
    private List<GameObject> activeEnemies = new List<GameObject>();
    /// <summary>
    /// Every enemy instantiated so far, active or not; entries are only ever added, and returned
    /// enemies stay here deactivated.
    /// </summary>
    private List<GameObject> enemyPool = new List<GameObject>();
    private float spawnTimer;
    private Camera mainCamera;

    void Start()
    {
        // Автоматически находим игрока
        player = GameObject.FindGameObjectWithTag("Player")?.transform;
        mainCamera = Camera.main;

        // Without a player, nothing else is set up: the pool stays empty and Update exits early
        // every frame.
        if (player == null)
        {
            Debug.LogError("Player not found! Make sure player has 'Player' tag.");
            return;
        }

        // Создаем пул врагов заранее
        CreateEnemyPool();

        // Начальный спавн
        for (int i = 0; i < Mathf.Min(2, maxEnemies); i++)
        {
            // Runs twice, or fewer times if maxEnemies is below 2, and each attempt can still be
            // skipped by SpawnEnemy's distance check.
            SpawnEnemy();
        }
    }

    void Update()
    {
        if (player == null) return;

        // Таймер спавна
        spawnTimer += Time.deltaTime;

        // Спавн новых врагов
        if (spawnTimer >= spawnInterval && activeEnemies.Count < maxEnemies)
        {
            SpawnEnemy();
            // The timer resets after any attempt, even one SpawnEnemy skips. While the count sits
            // at maxEnemies the timer keeps growing, so a freed slot is refilled on the very next
            // frame.
            spawnTimer = 0f;
        }

        // Деспавн врагов
        CheckEnemiesDistance();

        // Очистка null ссылок
        CleanupEnemiesList();
    }

    void CreateEnemyPool()
    {
        // Создаем врагов заранее и держим неактивными
        for (int i = 0; i < maxEnemies * 2; i++) // Создаем больше для запаса
        {
            // With the default maxEnemies of 5, this builds 10 inactive enemies up front.
            CreateEnemyInPool();
        }
    }

    void CreateEnemyInPool()
    {
        GameObject enemy = Instantiate(enemyPrefab);
        // An inactive object is how the pool marks an enemy as free. It stays parented under the
        // spawner until SpawnEnemy places and activates it.
        enemy.SetActive(false);
        enemy.transform.SetParent(transform);

        // Добавляем компонент для жизненного цикла
        EnemyLifecycle lifecycle = enemy.GetComponent<EnemyLifecycle>();
        if (lifecycle == null)
        {
            lifecycle = enemy.AddComponent<EnemyLifecycle>();
        }
        // This link lets the enemy return itself through ReturnEnemyToPool when its lifetime runs
        // out or it touches a Deadly trigger.
        lifecycle.Initialize(this);

        enemyPool.Add(enemy);
    }

    void SpawnEnemy()
    {
        // Вычисляем позицию спавна (не в зоне видимости камеры)
        Vector3 spawnPosition = CalculateSpawnPosition();

        // Проверяем дистанцию
        if (Vector3.Distance(spawnPosition, player.position) < minDistanceFromPlayer)
        {
            // A rejected position cancels this spawn instead of retrying. Each side band starts at
            // least spawnDistance from the player, so this only happens when spawnDistance is
            // below minDistanceFromPlayer.
            return;
        }

        // Берем врага из пула
        GameObject enemy = GetInactiveEnemy();

        if (enemy != null)
        {
            // Настраиваем и активируем
            enemy.transform.position = spawnPosition;
            // Position is set before activation, so OnEnable and the first frame already see the
            // spawn point.
            enemy.SetActive(true);

            // Настраиваем случайные параметры
            InitializeEnemy(enemy);

            activeEnemies.Add(enemy);
            Debug.Log($"Спавн врага на позиции: {spawnPosition}. Активных врагов: {activeEnemies.Count}");
        }
    }

    Vector3 CalculateSpawnPosition()
    {
        // Спавним за пределами видимости игрока
        if(player == null)
        {
            return Vector3.zero;
        }
        // The int overload of Random.Range excludes 4, so each of the four cases below is picked
        // with equal chance.
        float spawnSide = Random.Range(0, 4); // 0-верх, 1-низ, 2-лево, 3-право
        Vector3 spawnPos = player.position;

        switch (spawnSide)
        {
            case 0: // Сверху
                // With the defaults (spawnDistance 10, spawnAreaHeight 10, spawnAreaWidth 15), a
                // top spawn lands 10 to 20 units above the player and up to 15 units to either
                // side.
                spawnPos.y += spawnDistance + Random.Range(0f, spawnAreaHeight);
                spawnPos.x += Random.Range(-spawnAreaWidth, spawnAreaWidth);
                break;
            case 1: // Снизу
                spawnPos.y -= spawnDistance + Random.Range(0f, spawnAreaHeight);
                spawnPos.x += Random.Range(-spawnAreaWidth, spawnAreaWidth);
                break;
            case 2: // Слева
                spawnPos.x -= spawnDistance + Random.Range(0f, spawnAreaWidth);
                spawnPos.y += Random.Range(-spawnAreaHeight, spawnAreaHeight);
                break;
            case 3: // Справа
                spawnPos.x += spawnDistance + Random.Range(0f, spawnAreaWidth);
                spawnPos.y += Random.Range(-spawnAreaHeight, spawnAreaHeight);
                break;
        }

        // Проверяем что не в зоне видимости камеры
        Vector3 viewportPos = mainCamera.WorldToViewportPoint(spawnPos);

        // Если в зоне видимости - пересчитываем
        if (viewportPos.x >= 0 && viewportPos.x <= 1 && viewportPos.y >= 0 && viewportPos.y <= 1 && viewportPos.z > 0)
        {
            // Rerolls the whole position, side included, until the viewport point falls outside
            // the 0–1 square or behind the camera (z ≤ 0).
            return CalculateSpawnPosition(); // Рекурсия до нахождения подходящей позиции
        }

        return spawnPos;
    }

    GameObject GetInactiveEnemy()
    {
        // Ищем неактивного врага в пуле
        foreach (GameObject enemy in enemyPool)
        {
            // Any inactive instance counts as free; the scan runs linearly over the whole pool.
            if (!enemy.activeSelf)
            {
                return enemy;
            }
        }

        // Если нет неактивных - создаем нового
        CreateEnemyInPool();
        // The freshly added enemy is inactive, so the recursive call finds it; the pool grows by
        // one each time every instance is in use.
        return GetInactiveEnemy();
    }

    void InitializeEnemy(GameObject enemy)
    {
        EnemyAIComp ai = enemy.GetComponent<EnemyAIComp>();
        if (ai != null)
        {
            ai.player = player;
            // These values are rerolled on every spawn, overwriting the prefab's settings, so a
            // reused enemy does not keep its previous roll. Detection ranges from 8 to 15 units.
            ai.chaseDistance = Random.Range(8f, 15f); // Случайная дистанция обнаружения
            ai.wanderSpeed = Random.Range(1f, 2f); // Случайная скорость
            ai.chaseSpeed = Random.Range(3f, 5f); // Случайная скорость преследования
        }
    }

    void CheckEnemiesDistance()
    {
        // Iterates backwards because ReturnEnemyToPool removes the current entry, which only
        // shifts entries that have already been visited.
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            GameObject enemy = activeEnemies[i];

            // Unity's null check also catches objects destroyed while they were still in the list.
            if (enemy == null)
            {
                activeEnemies.RemoveAt(i);
                continue;
            }

            // Measured in 3D, so any z difference between enemy and player also counts toward
            // despawnDistance.
            float distance = Vector3.Distance(enemy.transform.position, player.position);

            // Если враг слишком далеко - возвращаем в пул
            if (distance > despawnDistance)
            {
                ReturnEnemyToPool(enemy);
                Debug.Log($"Враг деспавнут (слишком далеко: {distance:F1})");
            }
        }
    }

    void CleanupEnemiesList()
    {
        // Удаляем null ссылки
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            // Catches entries destroyed after CheckEnemiesDistance ran this frame.
            if (activeEnemies[i] == null)
            {
                activeEnemies.RemoveAt(i);
            }
        }
    }

    // Метод для возврата врага в пул (можно вызывать из EnemyAIComp)
    public void ReturnEnemyToPool(GameObject enemy)
    {
        // A null or destroyed enemy is skipped entirely, leaving any stale list entry for the
        // cleanup passes.
        if (enemy != null)
        {
            enemy.SetActive(false);
            // Parks the enemy at the origin while it is inactive; SpawnEnemy sets its real
            // position before reactivating it.
            enemy.transform.position = Vector3.zero;

            // Сбрасываем состояние врага
            EnemyAIComp ai = enemy.GetComponent<EnemyAIComp>();
            if (ai != null)
            {
                // Only the AI state is reset. Its timers and directions carry over, and its speeds
                // stay as they are until InitializeEnemy rerolls them on the next spawn.
                ai.currentState = EnemyAIComp.EnemyState.Wandering;
            }

            // Remove matches by reference, so returning the same enemy twice leaves the list
            // unchanged the second time.
            activeEnemies.Remove(enemy);
        }
    }

    // Метод для массового удаления врагов
    public void DespawnAllEnemies()
    {
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            if (activeEnemies[i] != null)
            {
                ReturnEnemyToPool(activeEnemies[i]);
            }
        }
        // Each return has already removed its own entry; Clear then drops any null entries the
        // loop skipped.
        activeEnemies.Clear();
    }

    void OnDrawGizmosSelected()
    {
        if (player == null && Application.isPlaying)
        {
            // Outside play mode, Start never runs and this lookup is skipped, so player stays
            // unset and nothing is drawn.
            player = GameObject.FindGameObjectWithTag("Player")?.transform;
        }

        if (player == null) return;

        // Визуализация область спавна
        Gizmos.color = new Color(1, 0, 0, 0.3f);
        Vector3 playerPos = player.position;

        // Спавн сверху
        Gizmos.DrawWireCube(new Vector3(playerPos.x, playerPos.y + spawnDistance + spawnAreaHeight / 2f, 0f), new Vector3(spawnAreaWidth * 2f, spawnAreaHeight, 1f));

        // Спавн снизу
        Gizmos.DrawWireCube(new Vector3(playerPos.x, playerPos.y - spawnDistance - spawnAreaHeight / 2f, 0f), new Vector3(spawnAreaWidth * 2f, spawnAreaHeight, 1f));

        // Спавн слева
        Gizmos.DrawWireCube(new Vector3(playerPos.x - spawnDistance - spawnAreaWidth / 2f, playerPos.y, 0f), new Vector3(spawnAreaWidth, spawnAreaHeight * 2f, 1f));

        // Спавн справа
        Gizmos.DrawWireCube(new Vector3(playerPos.x + spawnDistance + spawnAreaWidth / 2f, playerPos.y, 0f), new Vector3(spawnAreaWidth, spawnAreaHeight * 2f, 1f));

        // Зона деспавна
        Gizmos.color = new Color(1, 0, 0, 0.1f);
        Gizmos.DrawWireSphere(playerPos, despawnDistance);

        // Минимальная дистанция
        Gizmos.color = new Color(0, 1, 0, 0.2f);
        Gizmos.DrawWireSphere(playerPos, minDistanceFromPlayer);
    }

    // Публичные методы для взаимодействия
    public int GetActiveEnemiesCount()
    {
        return activeEnemies.Count;
    }

    public int GetPoolSize()
    {
        // Counts every instance created so far, active ones included, since entries are never
        // removed from the pool list.
        return enemyPool.Count;
    }
}
