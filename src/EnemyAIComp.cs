using UnityEngine;
using System.Collections;

/// <summary>
/// Four-state enemy. Update picks the state from the distance to the player, FixedUpdate moves by
/// that state, and coroutines drive the retreat states.
/// </summary>
public class EnemyAIComp : MonoBehaviour
{
    [Header("Состояния врага")]
    public EnemyState currentState = EnemyState.Wandering;

    public enum EnemyState
    {
        Wandering,   // Блуждает
        Chasing,     // Преследует игрока
        Returning,   // Возвращается на маршрут
        Retreating   // Отступает после атаки
    }

    [Header("Блуждание")]
    public float wanderSpeed = 1.5f;
    public float wanderChangeTime = 3f; // Как часто меняется направление
    public float wanderRadius = 8f;

    [Header("Преследование")]
    public float chaseSpeed = 4f;
    public float chaseDistance = 8f;    // Дистанция обнаружения игрока
    public float loseDistance = 15f;    // Дистанция потери игрока
    private float loseSightTime = 2f; // Время потери из виду

    [Header("Атака")]
    public float attackDistance = 1.5f; // Дистанция атаки
    public float retreatTime = 2f;      // Время отступления
    public float retreatSpeed = 3f;

    [Header("Компоненты")]
    public Rigidbody2D rb;
    public Transform player;

    // Внутренние переменные
    private Vector2 startPosition;
    private Vector2 wanderDirection;
    private float wanderTimer;
    private float loseSightTimer;
    private bool isRetreating;
    private Vector2 retreatDirection;

    /// <summary>
    /// Start runs once per object, so a pooled enemy keeps the start position from its first
    /// activation.
    /// </summary>
    void Start()
    {
        // Автоматически получаем компоненты
        if (rb == null) rb = GetComponent<Rigidbody2D>();

        // Начальная позиция
        startPosition = transform.position;

        // Находим игрока по тегу "Player"
        FindPlayer();

        // Начальное направление
        GetRandomWanderDirection();
        currentState = EnemyState.Wandering;

        Debug.Log("Враг начал работу. Игрок: " + (player != null ? "найден" : "не найден"));
    }

    /// <summary>
    /// While retreating, no distance checks or attacks run. This also keeps AttackPlayer from
    /// firing every frame after a contact.
    /// </summary>
    void Update()
    {
        // Если отступаем, не меняем состояние
        if (isRetreating || currentState == EnemyState.Retreating)
            return;

        if (player == null)
        {
            FindPlayer();
            if (player == null) return;
        }

        // Расстояние до игрока
        float distanceToPlayer = Vector2.Distance(transform.position, player.position);

        // Логика переключения состояний
        if (distanceToPlayer <= chaseDistance)
        {
            // Игрок в зоне преследования
            loseSightTimer = 0f;
            if (currentState != EnemyState.Chasing)
            {
                currentState = EnemyState.Chasing;
                Debug.Log($"Враг увидел игрока! Дистанция: {distanceToPlayer}");
            }
        }
        else
        {
            // Игрок вне зоны преследования
            if (currentState == EnemyState.Chasing)
            {
                // The timer only grows while Chasing with the player out of range, and it resets
                // whenever the player is back in range. With chaseDistance 8 and loseDistance 15,
                // a player at 10 units is lost after loseSightTime (2 s); one at 16 units is lost
                // at once.
                loseSightTimer += Time.deltaTime;

                // Если долго не видим игрока или игрок далеко - возвращаемся
                if (loseSightTimer >= loseSightTime || distanceToPlayer > loseDistance)
                {
                    currentState = EnemyState.Returning;
                    Debug.Log("Враг потерял игрока, возвращается на маршрут!");
                }
            }
        }
        // Проверка на атаку (когда близко к игроку)
        if (distanceToPlayer <= attackDistance)
        {
            // This check runs in every state, not only Chasing.
            AttackPlayer();
        }

        // Отладочная информация
        DebugCurrentState(distanceToPlayer);
    }

    void FixedUpdate()
    {
        // Movement is applied here so the Rigidbody2D velocity is set on the physics step.
        switch (currentState)
        {
            case EnemyState.Wandering:
                WanderBehavior();
                break;

            case EnemyState.Chasing:
                ChaseBehavior();
                break;

            case EnemyState.Returning:
                ReturnBehavior();
                break;

            case EnemyState.Retreating:
                RetreatBehavior();
                break;
        }
    }

    // НАХОЖДЕНИЕ ИГРОКА

    void FindPlayer()
    {
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null)
        {
            player = playerObj.transform;
            Debug.Log("Игрок найден: " + player.name);
        }
        else
        {
            Debug.LogWarning("Игрок не найден! Убедитесь, что у игрока есть тег 'Player'");
            // When no object has the Player tag, the enemy heads back to its start point.
            currentState = EnemyState.Returning;
        }
    }

    // ПОВЕДЕНИЕ: БЛУЖДАНИЕ

    void WanderBehavior()
    {
        // Таймер смены направления
        wanderTimer += Time.deltaTime;
        if (wanderTimer >= wanderChangeTime)
        {
            GetRandomWanderDirection();
            wanderTimer = 0f;
        }

        // Движение в случайном направлении
        MoveInDirection(wanderDirection, wanderSpeed);

        // Не уходим слишком далеко от начальной точки
        if (Vector2.Distance(transform.position, startPosition) > wanderRadius)
        {
            // Поворачиваем к начальной точке
            Vector2 directionToStart = (startPosition - (Vector2)transform.position).normalized;
            // Resetting the timer holds the homeward heading for a full wanderChangeTime after
            // re-entering the radius.
            wanderDirection = directionToStart;
            wanderTimer = 0f;
        }
    }

    // ПОВЕДЕНИЕ: ПРЕСЛЕДОВАНИЕ

    void ChaseBehavior()
    {
        if (player == null) return;

        // Направление к игроку
        Vector2 directionToPlayer = (player.position - transform.position).normalized;

        // Двигаемся к игроку
        MoveInDirection(directionToPlayer, chaseSpeed);
    }

    // ПОВЕДЕНИЕ: ВОЗВРАТ

    void ReturnBehavior()
    {
        // Направление к начальной позиции
        Vector2 directionToStart = (startPosition - (Vector2)transform.position).normalized;

        // Двигаемся к начальной позиции
        MoveInDirection(directionToStart, wanderSpeed);

        // Если вернулись в начальную позицию - переходим в блуждание
        if (Vector2.Distance(transform.position, startPosition) < 1f)
        {
            // Being within 1 unit of startPosition counts as being home.
            currentState = EnemyState.Wandering;
            GetRandomWanderDirection();
            Debug.Log("Враг вернулся в зону патрулирования");
        }
    }

    // ПОВЕДЕНИЕ: ОТСТУПЛЕНИЕ (после атаки)

    void RetreatBehavior()
    {
        // Движение в направлении отступления
        MoveInDirection(retreatDirection, retreatSpeed);
    }

    // ОБЩИЕ МЕТОДЫ

    void MoveInDirection(Vector2 direction, float speed)
    {
        // The fallback scales by fixedDeltaTime because this is only called from FixedUpdate
        // behaviours.
        if (rb != null)
        {
            // Через физику
            rb.linearVelocity = direction * speed;
        }
        else
        {
            // Без физики (на случай если забыл добавить Rigidbody2D)
            transform.position += (Vector3)direction * speed * Time.fixedDeltaTime;
        }

        // Поворачиваем врага в направлении движения
        if (direction != Vector2.zero)
        {
            // The -90° makes the local up axis face the heading: direction (1, 0) gives -90° and
            // (0, 1) gives 0°. A zero direction keeps the last facing.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }
    }

    void GetRandomWanderDirection()
    {
        // Случайное направление
        float randomAngle = Random.Range(0f, 360f);
        wanderDirection = new Vector2(Mathf.Cos(randomAngle * Mathf.Deg2Rad), Mathf.Sin(randomAngle * Mathf.Deg2Rad)).normalized;

        Debug.Log($"Новое направление блуждания: {wanderDirection}");
    }

    // АТАКА И ОТСТУПЛЕНИЕ

    void AttackPlayer()
    {
        // One attack per contact: no new attack while a retreat is running.
        if (currentState == EnemyState.Retreating) return;

        // Every AnimatedDead in the scene gets StartDead, not only the one on the player.
        Debug.Log($"ВРЕГ АТАКУЕТ! Дистанция: {(player != null ? Vector2.Distance(transform.position, player.position).ToString() : "Игрок не найден")}");

        // FindObjectsOfType skips inactive objects.
        AnimatedDead[] deadScripts = FindObjectsOfType<AnimatedDead>();

        if (deadScripts.Length > 0)
        {
            // Вызываем метод StartDead у всех найденных скриптов
            foreach (var script in deadScripts)
            {
                script.StartDead();
            }
            Debug.Log($"Активировано {deadScripts.Length} скриптов смерти");
        }
        else
        {
            Debug.LogWarning("Скрипты AnimatedDead не найдены!");
        }

        if (player != null) player.GetComponent<MopController>().SetControl(false);

        // StartCoroutine runs StartRetreat up to its first yield immediately, so the state is
        // already Retreating when this returns.
        StartCoroutine(StartRetreat());
    }

    IEnumerator StartRetreat()
    {
        // Определяем направление отступления (от игрока + в сторону)
        if (player != null)
        {
            // normalized returns zero when the two positions coincide. The check below swaps that
            // for a random heading.
            retreatDirection = (transform.position - player.position).normalized;

            // Добавляем немного случайности
            if (retreatDirection.magnitude < 0.1f)
            {
                float randomAngle = Random.Range(0f, 360f);
                retreatDirection = new Vector2(Mathf.Cos(randomAngle * Mathf.Deg2Rad), Mathf.Sin(randomAngle * Mathf.Deg2Rad)).normalized;
            }
        }
        else
        {
            // Если игрока нет - случайные направление
            float randomAngle = Random.Range(0f, 360f);
            retreatDirection = new Vector2(Mathf.Cos(randomAngle * Mathf.Deg2Rad), Mathf.Sin(randomAngle * Mathf.Deg2Rad)).normalized;
        }

        isRetreating = true;
        currentState = EnemyState.Retreating;

        // Ждем время отступления
        yield return new WaitForSeconds(retreatTime);

        isRetreating = false;
        // After a strike the enemy goes back to startPosition instead of wandering from where it
        // stopped.
        currentState = EnemyState.Returning;

        Debug.Log("Враг завершил отступление, возвращается на маршрут!");
    }

    IEnumerator AttackCooldown()
    {
        // Временное болевое состояние
        float originalChaseSpeed = chaseSpeed;
        float originalWanderSpeed = wanderSpeed;

        chaseSpeed = 0f;
        wanderSpeed = 0f;

        // Останавливаем движение
        if (rb != null)
        {
            rb.linearVelocity = Vector2.zero;
        }

        // Ждем 1 секунду
        yield return new WaitForSeconds(1f);

        // Возвращаем скорость
        chaseSpeed = originalChaseSpeed;
        wanderSpeed = originalWanderSpeed;
    }

    // ОБРАБОТКА СТОЛКНОВЕНИЙ

    void OnTriggerEnter2D(Collider2D other)
    {
        // Атака при столкновении с игроком или сегментом врага
        if (other.CompareTag("Player") ||
            other.CompareTag("SnakeSegment") || // Сегмент врага
            other.CompareTag("Tail")) // Хвост врага
        {
            Debug.Log($"Враг коснулся {other.gameObject.name}");
            AttackPlayer();
        }

        // Если столкнулись с другим врагом - можно тоже отступить
        if (other.CompareTag("Enemy") && other.gameObject != gameObject && currentState != EnemyState.Retreating)
        {
            Debug.Log($"Враг столкнулся с другим врагом: {other.gameObject.name}");
            retreatDirection = (transform.position - other.transform.position).normalized;
            StartCoroutine(RetreatFromEnemy());
        }

        // Если столкнулись со стеной в состоянии блуждания - выбираем новое направление
        if (currentState == EnemyState.Wandering && other.gameObject.layer != LayerMask.NameToLayer("Player"))
        {
            // This is reached only when neither branch above started a retreat, since both set
            // Retreating before returning. Any collider off the Player layer counts as a wall.
            GetRandomWanderDirection();
            wanderTimer = 0f;
        }
    }

    IEnumerator RetreatFromEnemy()
    {
        isRetreating = true;
        currentState = EnemyState.Retreating;

        // This waits half of retreatTime (1 s at the default 2 s). It ends in Wandering, unlike
        // the post-attack retreat, which ends in Returning.
        yield return new WaitForSeconds(retreatTime / 2f);

        isRetreating = false;
        currentState = EnemyState.Wandering;
        GetRandomWanderDirection();

        Debug.Log("Враг отошел от другого врага, продолжает патрулирование");
    }

    // Дополнительные коллизии
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Same rules as the trigger handler, for non-trigger contacts.
        if (collision.gameObject.CompareTag("Player") ||
            collision.gameObject.CompareTag("SnakeSegment") ||
            collision.gameObject.CompareTag("Tail"))
        {
            AttackPlayer();
        }

        // Если столкнулись с другим врагом
        if (collision.gameObject.CompareTag("Enemy") && collision.gameObject != gameObject && currentState != EnemyState.Retreating)
        {
            Debug.Log($"Враг столкнулся с другим врагом (коллизия): {collision.gameObject.name}");
            retreatDirection = (transform.position - collision.transform.position).normalized;
            StartCoroutine(RetreatFromEnemy());
        }
    }

    void DebugCurrentState(float distanceToPlayer)
    {
        // Визуализация направлений
        Debug.DrawLine(transform.position, transform.position + (Vector3)wanderDirection * 2f,
                      currentState == EnemyState.Wandering ? Color.blue : Color.gray);

        if (player != null && currentState == EnemyState.Chasing)
        {
            Debug.DrawLine(transform.position, player.position, Color.red);
        }

        if (currentState == EnemyState.Returning)
        {
            Debug.DrawLine(transform.position, startPosition, Color.green);
        }

        if (currentState == EnemyState.Retreating)
        {
            Debug.DrawLine(transform.position, (Vector2)transform.position + retreatDirection * 2f, Color.yellow);
        }
    }

    // ВИЗУАЛИЗАЦИЯ В РЕДАКТОРЕ

    void OnDrawGizmosSelected()
    {
        // Зона патрулирования
        Gizmos.color = new Color(0, 1, 1, 0.3f);
        // startPosition is only set once play starts, so the editor view centres on the current
        // position.
        Gizmos.DrawWireSphere(Application.isPlaying ? startPosition : transform.position, wanderRadius);

        // Зона обнаружения
        Gizmos.color = new Color(1, 1, 0, 0.3f);
        Gizmos.DrawWireSphere(transform.position, chaseDistance);

        // Зона потери
        Gizmos.color = new Color(1, 0, 0, 0.2f);
        Gizmos.DrawWireSphere(transform.position, loseDistance);

        // Зона атаки
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        Gizmos.DrawWireSphere(transform.position, attackDistance);

        // Показываем текущее направление движения
        Color directionColor = Color.gray;
        Vector2 directionToShow = Vector2.zero;

        switch (currentState)
        {
            case EnemyState.Wandering:
                directionColor = Color.blue;
                directionToShow = wanderDirection;
                break;

            case EnemyState.Chasing:
                directionColor = Color.red;
                if (player != null)
                {
                    directionToShow = (player.position - transform.position).normalized;
                    // Рисуем линию до игрока
                    Gizmos.DrawLine(transform.position, player.position);
                }
                break;

            case EnemyState.Returning:
                directionColor = Color.green;
                directionToShow = (startPosition - (Vector2)transform.position).normalized;
                Gizmos.DrawLine(transform.position, startPosition);
                break;

            case EnemyState.Retreating:
                directionColor = Color.yellow;
                directionToShow = retreatDirection;
                break;
        }

        // Рисуем стрелку направления
        Gizmos.color = directionColor;
        Gizmos.DrawRay(transform.position, directionToShow * 2f);
    }

    // ПУБЛИЧНЫЕ МЕТОДЫ ДЛЯ ВЗАИМОДЕЙСТВИЯ

    // Принудительное обнаружение игрока
    public void ForceDetectPlayer()
    {
        // Does nothing without a player. Update can still drop the state to Returning once the
        // player stays out of range.
        if (player != null)
        {
            currentState = EnemyState.Chasing;
            Debug.Log("Принудительное обнаружение игрока!");
        }
    }

    // Установка новой дистанции обнаружения
    public void SetDetectionDistance(float newDistance)
    {
        chaseDistance = newDistance;
        Debug.Log($"Дистанция обнаружения установлена: {chaseDistance}");
    }

    // Получить текущее состояние
    public EnemyState GetCurrentState()
    {
        return currentState;
    }
}
