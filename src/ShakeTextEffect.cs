/*
 * Shifts this UI object's local position at random by up to shakeAmount on x and y each frame for
 * shakeDuration seconds, then puts it back at the position captured in Start.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class ShakeTextEffect : MonoBehaviour
{
    public float shakeAmount = 5f;     
    public float shakeDuration = 0.3f;

    private Vector3 originalPosition;  
    private TextMeshProUGUI textComponent;

    void Start()
    {
        textComponent = GetComponent<TextMeshProUGUI>();
        originalPosition = transform.localPosition;
    }

    public void Shake()
    {
        // Each call starts a new coroutine; overlapping shakes all offset from the same stored
        // position.
        StartCoroutine(ShakeCoroutine());
    }

    private IEnumerator ShakeCoroutine()
    {
        float elapsed = 0f;

        while (elapsed < shakeDuration)
        {
            float offsetX = Random.Range(-shakeAmount, shakeAmount);
            float offsetY = Random.Range(-shakeAmount, shakeAmount);

            transform.localPosition = originalPosition + new Vector3(offsetX, offsetY, 0);

            elapsed += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = originalPosition; 
    }
}
