/*
 * Returns a pooled enemy to its spawner after maxLifeTime seconds of being active, or when it
 * touches a trigger tagged Deadly. Initialize must link the spawner first; until then neither path
 * does anything. OnEnable restarts the timer, so each reactivation from the pool gets a fresh
 * lifetime.
 */
using UnityEngine;

public class EnemyLifecycle : MonoBehaviour
{
    public float maxLifeTime = 60f;
    private EnemySpawner spawner;
    private float lifeTimer;
    
    public void Initialize(EnemySpawner enemySpawner)
    {
        spawner = enemySpawner;
    }
    
    void OnEnable()
    {
        lifeTimer = 0f;
    }
    
    void Update()
    {
        lifeTimer += Time.deltaTime;
        
        // Если враг живет слишком долго - возвращаем в пул
        if (lifeTimer >= maxLifeTime && spawner != null)
        {
            spawner.ReturnEnemyToPool(gameObject);
        }
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        // Если враг коснулся смертоносного объекта
        if (other.CompareTag("Deadly") && spawner != null)
        {
            spawner.ReturnEnemyToPool(gameObject);
        }
    }
}
