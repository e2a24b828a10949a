/*
 * Pooled food piece that asks its FoodSpawner to take it back after foodLifetime seconds of being
 * enabled, or calls RemoveFood when a Player-tagged collider enters its trigger. OnEnable restarts
 * the timer on each reuse, and neither path runs before Initialize.
 */
using UnityEngine;

public class FoodItem : MonoBehaviour
{
    private FoodSpawner spawner;
    private float lifeTimer;

    public void Initialize(FoodSpawner foodSpawner)
    {
        spawner = foodSpawner;
    }

    void OnEnable()
    {
        lifeTimer = 0f;
    }

    void Update()
    {
        lifeTimer += Time.deltaTime;

        if (spawner != null && lifeTimer >= spawner.foodLifetime)
        {
            spawner.ReturnFoodToPool(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && spawner != null)
        {
            spawner.RemoveFood(gameObject);
        }
    }
}
