/*
 * Makes an orthographic camera follow the player's head with damped motion, and adds jitter and
 * zoom that depend on speed. LateUpdate runs after objects have moved for the frame. It eases the
 * camera toward the head position plus offset using SmoothDamp, then reuses the damping velocity
 * to drive the effects. Shake runs a separate per-frame jitter coroutine, and the isShaking flag
 * allows only one to run at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraKino : MonoBehaviour
{
    [Header("Основные настройки")]
    public Transform snakeHead;
    public Vector3 offset = new Vector3(0, 0, -10);
    public float smoothSpeed = 5;
    
    [Header("Эффекты")]
    public bool enableEffects = true;
    public float shakeAmount = 0.1f;
    public float zoomAmount = 0.5f;

    Vector3 velocity = Vector3.zero;
    Camera cam;
    float originalSize;
    bool isShaking = false;

    void Start()
    {
        cam = GetComponent<Camera>();
        // Stored once, so the speed zoom always eases back toward the size the camera started
        // with.
        originalSize = cam.orthographicSize;
        if (snakeHead == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                snakeHead = player.transform;
            }
        }
    }

    void LateUpdate()
    {
        if (snakeHead == null) return;

        // Плавное следование
        Vector3 targetPosition = snakeHead.position + offset;

        // Smooth time is 1/smoothSpeed seconds; for example, the default 5 gives about 0.2 s to
        // catch up. The velocity is carried between frames by ref and also feeds the effects
        // below.
        transform.position = Vector3.SmoothDamp(
            transform.position,
            targetPosition,
            ref velocity,
            1f / smoothSpeed
        );

        // Добавляем простую тряску при движении
        if (enableEffects)
        {
            UpdateSimpleEffects();
        }
    }

    void UpdateSimpleEffects()
    {
        // Лёгкая тряска при высокой скорости
        if (Mathf.Abs(velocity.x) > 0.5f || Mathf.Abs(velocity.y) > 0.5f)
        {
            // Jitter starts when either axis of the follow velocity exceeds 0.5 units per second.
            // It is added after SmoothDamp, so the next frame's damping starts from the shaken
            // position.
            float shakeX = Random.Range(-shakeAmount, shakeAmount);
            float shakeY = Random.Range(-shakeAmount, shakeAmount);
            transform.position += new Vector3(shakeX, shakeY, 0);
        }

        // Плавный зум при скорости
        float currentSpeed = velocity.magnitude;
        // The zoom-in grows with speed but is capped at zoomAmount. With zoomAmount 0.5, a speed
        // of 0.4 lowers the target size by 0.2, and any speed of 1 or more lowers it by the full
        // 0.5.
        float targetSize = originalSize - Mathf.Clamp(currentSpeed * zoomAmount, 0f, zoomAmount);
        // Each frame closes about deltaTime*5 of the remaining gap, so the size settles within a
        // fraction of a second and drifts back to originalSize once the camera stops.
        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, targetSize, Time.deltaTime * 5f);
    }

    // Простая тряска вручную (без DOTween)
    public void Shake(float amount = 0.2f, float duration = 0.3f)
    {
        // A call made while a shake is running is ignored; it is neither queued nor used to extend
        // the current shake.
        if (!isShaking)
        {
            StartCoroutine(ShakeCoroutine(amount, duration));
        }
    }

    IEnumerator ShakeCoroutine(float amount, float duration)
    {
        isShaking = true;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            // Jitters around where LateUpdate left the camera, so it keeps following the head.
            Vector3 originalPos = transform.position;
            float x = originalPos.x + Random.Range(-amount, amount);
            float y = originalPos.y + Random.Range(-amount, amount);

            transform.position = new Vector3(x, y, originalPos.z);

            elapsed += Time.deltaTime;
            yield return null;
        }

        isShaking = false;
    }
}
