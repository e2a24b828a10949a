/*
 * Moves a snake in 2D that the player drags. A press near the head or any segment starts following
 * the pointer. FixedUpdate then moves the head toward the pointer and pulls each later segment to
 * a point behind the one before it. segments, segmentPositions and segmentRotations are parallel
 * lists kept index-aligned, with index 0 the head and the last entry the tail. Eating an object
 * tagged Collectible raises totalMillimeters, adds a segment on every tenth count at level 1 or
 * enlarges the head at level 2, shakes the camera and the score text, and refreshes the score.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MopController : MonoBehaviour
{
    [Header("Movement Settings")]
    public float followSpeed = 8f;
    public float rotationSpeed = 10f;
    public float minFollowDistance = 0.5f;
    public int initialSegments = 5;
    public float segmentSpacing = 0.3f;

    [Header("Snake Settings")]
    public GameObject segmentPrefab;
    public GameObject tailPrefab; // Отдельный префаб для хвоста
    private List<Transform> segments = new List<Transform>();
    /// <summary>
    /// Holds the smoothed segment positions; each step lerps these and writes them to the
    /// transforms, so the list carries the motion from one step to the next.
    /// </summary>
    private List<Vector3> segmentPositions = new List<Vector3>();
    private List<Quaternion> segmentRotations = new List<Quaternion>();
    /// <summary>
    /// UpdateScoreText shows this count as millimetres, split into metres, centimetres and
    /// millimetres.
    /// </summary>
    public int totalMillimeters = 1;
    /// <summary>
    /// With the default fixed step of 0.02, 20 × 0.02 = 0.4, so each step closes 40% of the gap to
    /// the target.
    /// </summary>
    private float segmentSmoothSpeed = 20f;
    [Header("References")]
    public LayerMask collectibleLayer;
    public TextMeshProUGUI scoreText;
    private Camera mainCam;
    private bool isFollowing = false;
    private Vector2 targetPosition;
    private Rigidbody2D rb;
    public AudioSource coinsong;
    public GameObject help;
    public GameObject DeadRestart;
    public GameObject Level2Evo;
    public TextMeshProUGUI textLVL2;
    public int level = 1;

    public AudioSource LevelUpSong;
    public AudioSource DeadSong;
    void Start()
    {
        mainCam = Camera.main;

        if (GetComponent<Collider2D>() == null)
        {
            // A trigger collider is added only when none exists, so OnTriggerEnter2D can fire for
            // collectibles.
            CircleCollider2D col = gameObject.AddComponent<CircleCollider2D>();
            col.radius = 0.2f;
            col.isTrigger = true;
        }

        rb = GetComponent<Rigidbody2D>();
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
            // Zero gravity keeps the head from falling; the head is moved by setting its position,
            // not by forces.
            rb.gravityScale = 0f;
            rb.linearDamping = 1f;
        }

        InitializeSnake();
        UpdateScoreText();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 mousePos = mainCam.ScreenToWorldPoint(Input.mousePosition);

            // The drag starts only when the press lands within 0.3 units of the head or 0.2 units
            // of another segment; the first match wins.
            for (int i = 0; i < segments.Count; i++)
            {
                float distance = Vector2.Distance(mousePos, segments[i].position);
                float touchRadius = i == 0 ? 0.3f : 0.2f;

                if (distance < touchRadius)
                {
                    isFollowing = true;
                    help.SetActive(false);
                    break;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Releasing anywhere stops following, and targetPosition keeps its last value.
            isFollowing = false;
        }

        if (isFollowing)
        {
            targetPosition = mainCam.ScreenToWorldPoint(Input.mousePosition);
        }
    }

    void FixedUpdate()
    {
        UpdateHeadMovement();
        UpdateSegments();
    }

    void UpdateHeadMovement()
    {
        if (isFollowing)
        {
            Vector2 direction = (targetPosition - (Vector2)transform.position).normalized;

            // The head stops inside minFollowDistance, so it doesn't jitter on top of the pointer.
            if (Vector2.Distance(transform.position, targetPosition) > minFollowDistance)
            {
                // Example: followSpeed 8 with a step of 0.02 moves the head at most 0.16 units per
                // physics step.
                transform.position = Vector2.MoveTowards(
                    transform.position,
                    targetPosition,
                    followSpeed * Time.fixedDeltaTime
                );

                if (direction != Vector2.zero)
                {
                    // The -90 offset points the up axis along the direction, and other code treats
                    // transform.up as forward.
                    float targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
                    Quaternion targetRotation = Quaternion.AngleAxis(targetAngle, Vector3.forward);
                    // rotationSpeed × fixedDeltaTime (0.2 by default) turns the head 20% of the
                    // remaining angle each step.
                    transform.rotation = Quaternion.Slerp(
                        transform.rotation,
                        targetRotation,
                        rotationSpeed * Time.fixedDeltaTime
                    );
                }
            }
        }
    }

    void InitializeSnake()
    {
        segments.Clear();
        segmentPositions.Clear();
        segmentRotations.Clear();

        segments.Add(transform);
        segmentPositions.Add(transform.position);
        segmentRotations.Add(transform.rotation);

        // Создаем тело (все кроме последнего)
        for (int i = 1; i < initialSegments - 1; i++)
        {
            AddBodySegment(i);
        }

        // Создаем хвост (последний сегмент)
        AddTailSegment();
    }

    void AddBodySegment(int index)
    {
        GameObject newSegment = Instantiate(segmentPrefab, transform.position, transform.rotation);
        // As children of the head, segments inherit its scale, while UpdateSegments overwrites
        // their world position and rotation every step.
        newSegment.transform.SetParent(transform);
        newSegment.name = "BodySegment_" + index;

        newSegment.transform.localPosition = Vector3.zero;

        CircleCollider2D col = newSegment.GetComponent<CircleCollider2D>();
        if (col == null) col = newSegment.AddComponent<CircleCollider2D>();
        col.radius = 0.15f;
        // Body colliders are solid, unlike the head's trigger.
        col.isTrigger = false;

        segments.Add(newSegment.transform);
        // New segments start at the head and unfold behind it over the first steps.
        segmentPositions.Add(transform.position);
        segmentRotations.Add(transform.rotation);
    }

    public void SetControl(bool enable)
    {
        // Disabling stops Update and FixedUpdate, but coroutines on an active GameObject keep
        // running, so DeadPlayer still completes.
        this.enabled = enable;

        if (!enable)
        {
            rb.linearVelocity = Vector2.zero;
            StartCoroutine(DeadPlayer());
        }
    }

    IEnumerator DeadPlayer()
    {
        // The sound is played only if it isn't already playing, so repeated calls don't restart
        // it.
        if (DeadSong.isPlaying == false)
        {
            DeadSong.Play();
        }

        yield return new WaitForSeconds(2);
        DeadRestart.SetActive(true);
        gameObject.GetComponent<MopController>().enabled = false;
    }

    void AddTailSegment()
    {
        if (tailPrefab == null)
        {
            Debug.LogWarning("Tail prefab not assigned! Using body segment for tail.");
            // Without a tail prefab, the last slot holds an ordinary body segment, and AddSegment
            // treats it as the tail.
            AddBodySegment(segments.Count);
            return;
        }

        GameObject newTail = Instantiate(tailPrefab, transform.position, transform.rotation);
        newTail.transform.SetParent(transform);
        newTail.name = "Tail";

        newTail.transform.localPosition = Vector3.zero;

        CircleCollider2D col = newTail.GetComponent<CircleCollider2D>();
        if (col == null) col = newTail.AddComponent<CircleCollider2D>();
        col.radius = 0.1f;
        col.isTrigger = false;

        segments.Add(newTail.transform);
        segmentPositions.Add(transform.position);
        segmentRotations.Add(transform.rotation);
    }

    void UpdateSegments()
    {
        for (int i = 1; i < segments.Count; i++)
        {
            // Runs in index order, so each segment follows a predecessor that has already moved
            // this step.
            Transform prevSegment = segments[i - 1];

            // Example: with spacing 0.3, a head at (0,0) facing up pulls segment 1 toward
            // (0,-0.3).
            Vector3 targetPosition = prevSegment.position - prevSegment.up * segmentSpacing;
            Quaternion targetRotation = prevSegment.rotation;

            segmentPositions[i] = Vector3.Lerp(
                segmentPositions[i],
                targetPosition,
                segmentSmoothSpeed * Time.fixedDeltaTime
            );

            segmentRotations[i] = Quaternion.Slerp(
                segmentRotations[i],
                targetRotation,
                segmentSmoothSpeed * Time.fixedDeltaTime
            );

            segments[i].position = segmentPositions[i];
            segments[i].rotation = segmentRotations[i];
        }

        segmentPositions[0] = transform.position;
        segmentRotations[0] = transform.rotation;
    }

    void AddSegment()
    {
        // Needs at least two entries, because the new body segment goes between the last body
        // segment and the tail.
        Transform lastSegment = segments[segments.Count - 2];
        Transform tail = segments[segments.Count - 1];

        GameObject newSegment = Instantiate(segmentPrefab, lastSegment.position, lastSegment.rotation);
        newSegment.transform.SetParent(transform);
        newSegment.name = "BodySegment_" + (segments.Count - 1);

        // Placed halfway between them so it doesn't appear on top of the tail.
        Vector3 middlePosition = lastSegment.position + (tail.position - lastSegment.position) * 0.5f;
        newSegment.transform.position = middlePosition;

        // After insertion the new segment sits at Count-2, which is where the parallel lists get
        // their entries, so all three stay aligned.
        segments.Insert(segments.Count - 1, newSegment.transform);
        segmentPositions.Insert(segments.Count - 2, middlePosition);
        segmentRotations.Insert(segments.Count - 2, lastSegment.rotation);

        // Moves the tail one step toward its place; UpdateSegments keeps it following after that.
        UpdateTailPosition();
    }

    void UpdateTailPosition()
    {
        if (segments.Count > 1)
        {
            Transform lastBody = segments[segments.Count - 2];
            Transform tail = segments[segments.Count - 1];

            Vector3 targetPosition = lastBody.position - lastBody.up * segmentSpacing;
            Quaternion targetRotation = lastBody.rotation;

            tail.position = Vector3.Lerp(
                tail.position,
                targetPosition,
                segmentSmoothSpeed * Time.fixedDeltaTime
            );

            tail.rotation = Quaternion.Slerp(
                tail.rotation,
                targetRotation,
                segmentSmoothSpeed * Time.fixedDeltaTime
            );
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Collectible"))
        {
            EatCollectible(other.gameObject);
        }
    }

    public void LevelUP()
    {
        // Level 2 is granted once, at a count of 101 or more, and only from level 1.
        if (totalMillimeters >= 101 && level == 1)
        {
            level = 2;
            Level2Evo.SetActive(true);
            textLVL2.text = "Активно";
            LevelUpSong.Play();
        }
    }

    private void EatCollectible(GameObject collectible)
    {
        // The item is destroyed, not returned to a pool.
        Destroy(collectible);

        coinsong.Play();

        totalMillimeters++;

        // Example: going from 9 to 10 at level 1 adds a segment, as does 19 to 20.
        if (totalMillimeters % 10 == 0 && level == 1)
        {
            AddSegment();
        }
        else if (totalMillimeters > 101 && level == 2)
        {
            // Each item past 101 at level 2 grows the head by 0.02 in x and y and by 0.2 in z, and
            // segments grow with it.
            transform.localScale = new Vector3(transform.localScale.x + 0.02f, transform.localScale.y + 0.02f, transform.localScale.z + 0.2f);
        }

        // The camera and text shakes run only when those components are present.
        CameraKino cameraKino = Camera.main.GetComponent<CameraKino>();
        if (cameraKino != null)
        {
            cameraKino.Shake(0.06f, 0.4f);
        }

        ShakeTextEffect textEffect = scoreText.GetComponent<ShakeTextEffect>();
        if (textEffect != null)
        {
            textEffect.Shake();
        }

        UpdateScoreText();
    }

    void UpdateScoreText()
    {
        // Example: 1234 gives 1 м 23 см 4 мм, 57 gives 5 см 7 мм, and 7 gives 7 мм.
        int meters = totalMillimeters / 1000;
        int centimeters = (totalMillimeters % 1000) / 10;
        int millimeters = totalMillimeters % 10;

        if (meters > 0)
        {
            scoreText.text = $"{meters} м {centimeters} см {millimeters} мм";
        }
        else if (centimeters > 0)
        {
            scoreText.text = $"{centimeters} см {millimeters} мм";
        }
        else
        {
            scoreText.text = $"{millimeters} мм";
        }
    }

    void OnDrawGizmos()
    {
        // While playing, the editor shows green lines joining segments, a red marker on the drag
        // target and orange circles matching the touch radii used in Update.
        if (Application.isPlaying && segments.Count > 0)
        {
            Gizmos.color = Color.green;
            for (int i = 1; i < segments.Count; i++)
            {
                if (segments[i - 1] != null && segments[i] != null)
                {
                    Gizmos.DrawLine(segments[i - 1].position, segments[i].position);
                }
            }

            if (isFollowing)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(targetPosition, 0.1f);
            }

            Gizmos.color = new Color(1f, 0.5f, 0f, 0.3f);

            for (int i = 0; i < segments.Count; i++)
            {
                float radius = i == 0 ? 0.3f : 0.2f;
                Gizmos.DrawWireSphere(segments[i].position, radius);
            }
        }
    }
}
