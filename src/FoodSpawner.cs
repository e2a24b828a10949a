/*
 * Keeps a pool of inactive food objects as children of this object and, once the object tagged
 * Player is found, activates them one at a time in a cone ahead of it. Start fills the pool with
 * maxFoodCount deactivated copies. Update then spawns one item every spawnInterval seconds while
 * fewer than maxFoodCount are tracked as active, and it deactivates active items that are farther
 * than cleanupDistance from the head. An item counts as free when it is an inactive child, and
 * ReturnFoodToPool keeps the activeFood list in step with those active flags.
 */
using UnityEngine;

public class FoodSpawner : MonoBehaviour
{
    [Header("Настройки спавна")]
    public GameObject foodPrefab;
    public int maxFoodCount = 15;
    public float spawnInterval = 1.5f;

    [Header("Дистанция от змейки")]
    public float minDistanceFromSnake = 3f;
    public float maxDistanceFromSnake = 10f;

    [Header("Углы спавна")]
    [Range(0, 360)]
    public float spawnAngleRange = 90f; // 90° разброс вперед

    [Header("Оптимизация")]
    public float foodLifetime = 30f;
    public float cleanupDistance = 20f;

    /// <summary>
    /// Set from the Player-tagged object; while it is null, Update only retries the search, so
    /// nothing spawns or gets cleaned up.
    /// </summary>
    private Transform snakeHead;
    private float spawnTimer;
    /// <summary>
    /// Its Count, not the number of children, is what limits spawning in Update.
    /// </summary>
    private System.Collections.Generic.List<GameObject> activeFood = new System.Collections.Generic.List<GameObject>();

    void Start()
    {
        FindSnakeHead();
        CreateFoodPool();
    }

    void Update()
    {
        if (snakeHead == null)
        {
            FindSnakeHead();
            return;
        }

        spawnTimer += Time.deltaTime;

        // The timer keeps growing while the cap is reached, so the next spawn happens on the first
        // frame after an item is freed.
        if (spawnTimer >= spawnInterval && activeFood.Count < maxFoodCount)
        {
            SpawnFood();
            spawnTimer = 0f;
        }

        CleanupDistantFood();
    }

    void FindSnakeHead()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            snakeHead = player.transform;
        }
    }

    void CreateFoodPool()
    {
        for (int i = 0; i < maxFoodCount; i++)
        {
            CreateFoodObject();
        }
    }

    void CreateFoodObject()
    {
        GameObject newFood = Instantiate(foodPrefab);
        newFood.SetActive(false);
        newFood.transform.SetParent(transform);

        // Each pooled item gets a FoodItem initialised with this spawner; it stays inactive under
        // this transform until SpawnFood picks it.
        FoodItem foodItem = newFood.AddComponent<FoodItem>();
        foodItem.Initialize(this);
    }

    void SpawnFood()
    {
        Vector3 spawnPosition = CalculateSpawnPosition();
        GameObject food = GetInactiveFood();

        if (food != null)
        {
            food.transform.position = spawnPosition;
            food.SetActive(true);
            activeFood.Add(food);
        }
    }

    Vector3 CalculateSpawnPosition()
    {
        if (snakeHead == null) return Vector3.zero;

        // ТОЛЬКО ВПЕРЕД - в направлении движения змейки
        Vector3 forwardDirection = snakeHead.up;

        // Добавляем небольшой разброс в пределах заданного угла
        float angleVariation = Random.Range(-spawnAngleRange / 2f, spawnAngleRange / 2f);
        // Rotating around Z keeps the point in the 2D plane; with spawnAngleRange 90 the offset is
        // between -45 and 45 degrees.
        Vector3 finalDirection = Quaternion.Euler(0, 0, angleVariation) * forwardDirection;

        // Случайное расстояние от змейки
        float distance = Random.Range(minDistanceFromSnake, maxDistanceFromSnake);

        // Рассчитываем позицию
        Vector3 spawnPos = snakeHead.position + finalDirection * distance;

        return spawnPos;
    }
    GameObject GetInactiveFood()
    {
        // Returns the first inactive child; every child of the spawner counts as a pool entry.
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                return child.gameObject;
            }
        }

        // When every child is active, a new one is created and the scan runs again, which then
        // finds it.
        CreateFoodObject();
        return GetInactiveFood();
    }

    void CleanupDistantFood()
    {
        if (snakeHead == null) return;

        // Iterates backwards because ReturnFoodToPool removes entries from the list during the
        // loop.
        for (int i = activeFood.Count - 1; i >= 0; i--)
        {
            // Items destroyed elsewhere compare equal to null and are dropped from tracking.
            if (activeFood[i] == null)
            {
                activeFood.RemoveAt(i);
                continue;
            }

            float distance = Vector3.Distance(activeFood[i].transform.position, snakeHead.position);
            if (distance > cleanupDistance)
            {
                ReturnFoodToPool(activeFood[i]);
            }
        }
    }

    public void ReturnFoodToPool(GameObject food)
    {
        if (food != null)
        {
            food.SetActive(false);
            activeFood.Remove(food);
        }
    }

    public void RemoveFood(GameObject food)
    {
        ReturnFoodToPool(food);
    }

    void OnDrawGizmosSelected()
    {
        // Editor drawing: green circles mark the min and max spawn distances, and the edge lines
        // plus a 20-segment arc outline the sector at max distance.
        if (snakeHead == null) return;

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(snakeHead.position, minDistanceFromSnake);
        Gizmos.DrawWireSphere(snakeHead.position, maxDistanceFromSnake);

        // Показываем сектор спавна ВПЕРЕД
        float halfAngle = spawnAngleRange / 2f;
        Vector3 leftEdge = Quaternion.Euler(0, 0, -halfAngle) * snakeHead.up * maxDistanceFromSnake;
        Vector3 rightEdge = Quaternion.Euler(0, 0, halfAngle) * snakeHead.up * maxDistanceFromSnake;

        Gizmos.DrawLine(snakeHead.position, snakeHead.position + leftEdge);
        Gizmos.DrawLine(snakeHead.position, snakeHead.position + rightEdge);

        // Рисуем дугу для визуализации сектора
        int segments = 20;
        Vector3 prevPoint = snakeHead.position + leftEdge;
        for (int i = 1; i <= segments; i++)
        {
            // t goes from 0.05 to 1, so the arc runs from the left edge line to the right one.
            float t = (float)i / segments;
            float angle = Mathf.Lerp(-halfAngle, halfAngle, t);
            Vector3 currentPoint = snakeHead.position +
                                 Quaternion.Euler(0, 0, angle) * snakeHead.up * maxDistanceFromSnake;
            Gizmos.DrawLine(prevPoint, currentPoint);
            prevPoint = currentPoint;
        }
    }
}
