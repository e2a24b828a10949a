/*
 * Plays a short sequence of intro screens with alpha fades, then loads the menu scene. Start hides
 * every screen except the first, makes sure each one has a CanvasGroup, and starts a coroutine.
 * The coroutine fades in screen 0, crossfades to screens 1 and 2 if present, and holds each for
 * screenDuration. currentScreenIndex, currentCanvasGroup and isTransitioning are shared by the
 * sequence and the skip paths. With autoSkip on, a tap stops all coroutines and moves to the next
 * screen, while Escape jumps straight to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroScreepts : MonoBehaviour
{
    [Header("Настройки заставки")]
    public List<GameObject> introScreens = new List<GameObject>();
    public float screenDuration = 3f;
    public float fadeDuration = 1f;

    [Header("Анимация")]
    public AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Следующая сцена")]
    public string menuSceneName = "Menu";

    // Для пропуска по тапу
    public bool autoSkip = false;
    public float autoSkipDelay = 1f;

    /// <summary>
    /// ShowScreen and TransitionToScreen update this index, and SkipToNext adds one to it.
    /// </summary>
    private int currentScreenIndex = 0;
    /// <summary>
    /// Stops TransitionToScreen runs from overlapping and blocks tap skipping during a fade.
    /// </summary>
    private bool isTransitioning = false;
    private CanvasGroup currentCanvasGroup;

    void Start()
    {
        // Проверяем наличие заставок
        if (introScreens.Count == 0)
        {
            // With no screens, the menu loads at once and no coroutine starts.
            Debug.LogError("No intro screens assigned!");
            LoadMenu();
            return;
        }

        // Скрываем все заставки кроме первой
        for (int i = 0; i < introScreens.Count; i++)
        {
            if (introScreens[i] != null)
            {
                // Only the first screen starts active; the CanvasGroup is added so that every fade
                // path finds one.
                introScreens[i].SetActive(i == 0);

                // Добавляем CanvasGroup если его нет
                if (introScreens[i].GetComponent<CanvasGroup>() == null)
                    introScreens[i].AddComponent<CanvasGroup>();
            }
        }

        // Запускаем последовательность
        StartCoroutine(IntroSequenceCoroutine());
    }

    void Update()
    {
        // Пропуск по тапу/клику
        if (Input.GetMouseButtonDown(0) || Input.anyKeyDown)
        {
            // A tap advances only with autoSkip on and no fade running; the Escape check below
            // works regardless.
            if (autoSkip && !isTransitioning)
            {
                SkipToNext();
            }
        }

        // Пропуск по ESC
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SkipAll();
        }
    }

    IEnumerator IntroSequenceCoroutine()
    {
        // Показываем первую заставку
        yield return StartCoroutine(ShowScreen(0));

        // Ждем перед переключением
        yield return new WaitForSeconds(screenDuration);

        // Переключаемся на вторую заставку если есть
        if (introScreens.Count > 1)
        {
            yield return StartCoroutine(TransitionToScreen(1));
            yield return new WaitForSeconds(screenDuration);
        }

        // Третья заставка если есть
        if (introScreens.Count > 2)
        {
            yield return StartCoroutine(TransitionToScreen(2));
            yield return new WaitForSeconds(screenDuration);
        }

        // После показа всех заставок - переходим в меню
        LoadMenu();
    }

    IEnumerator ShowScreen(int screenIndex)
    {
        // Out-of-range or null entries are skipped without changing the current index.
        if (screenIndex >= introScreens.Count || introScreens[screenIndex] == null)
            yield break;

        GameObject screen = introScreens[screenIndex];
        screen.SetActive(true);

        // Получаем CanvasGroup для анимации
        CanvasGroup canvasGroup = screen.GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            // Плавное появление
            yield return StartCoroutine(FadeCanvasGroup(canvasGroup, 0f, 1f, fadeDuration));
        }

        // Recorded after the fade, so the previous index stays current during the fade-in.
        currentScreenIndex = screenIndex;
        currentCanvasGroup = canvasGroup;
    }

    IEnumerator TransitionToScreen(int nextScreenIndex)
    {
        // A transition started while another runs ends at once without switching screens.
        if (isTransitioning) yield break;

        isTransitioning = true;

        // Плавное исчезновение текущей заставки
        if (currentCanvasGroup != null)
        {
            yield return StartCoroutine(FadeCanvasGroup(currentCanvasGroup, 1f, 0f, fadeDuration));
        }

        // Выключаем текущую заставку
        if (currentScreenIndex < introScreens.Count && introScreens[currentScreenIndex] != null)
        {
            introScreens[currentScreenIndex].SetActive(false);
        }

        // Включаем следующую заставку
        if (nextScreenIndex < introScreens.Count && introScreens[nextScreenIndex] != null)
        {
            GameObject nextScreen = introScreens[nextScreenIndex];
            nextScreen.SetActive(true);

            CanvasGroup nextCanvasGroup = nextScreen.GetComponent<CanvasGroup>();
            if (nextCanvasGroup != null)
            {
                // Плавное появление следующей заставки
                nextCanvasGroup.alpha = 0f;
                yield return StartCoroutine(FadeCanvasGroup(nextCanvasGroup, 0f, 1f, fadeDuration));
                currentCanvasGroup = nextCanvasGroup;
            }
        }

        // The index advances even when the target entry is null or out of range.
        currentScreenIndex = nextScreenIndex;
        isTransitioning = false;
    }

    IEnumerator FadeCanvasGroup(CanvasGroup canvasGroup, float startAlpha, float endAlpha, float duration)
    {
        if (canvasGroup == null) yield break;

        float elapsed = 0f;

        // Example: with duration 1, at elapsed 0.5 the default ease-in-out curve gives 0.5, so
        // alpha is 0.5. With duration 0 the loop is skipped and alpha jumps straight to endAlpha.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;

            // Используем AnimationCurve
            t = fadeCurve.Evaluate(t);

            canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
            yield return null;
        }

        // The last frame can overshoot duration, so the exact end value is set here.
        canvasGroup.alpha = endAlpha;
    }

    // Пропуск к следующей заставке
    public void SkipToNext()
    {
        if (isTransitioning) return;

        // This stops the main sequence and any pending DelayedSkip; after the first skip, only
        // SkipToNext and DelayedSkip drive the screens.
        StopAllCoroutines();

        int nextIndex = currentScreenIndex + 1;
        if (nextIndex < introScreens.Count)
        {
            StartCoroutine(TransitionToScreen(nextIndex));
            // Once the transition has landed on that screen, advances again after autoSkipDelay.
            StartCoroutine(DelayedSkip(nextIndex));
        }
        else
        {
            // Skipping past the last screen goes to the menu.
            LoadMenu();
        }
    }

    IEnumerator DelayedSkip(int currentIndex)
    {
        while (isTransitioning) yield return null;
        yield return new WaitForSeconds(autoSkipDelay);
        // Does nothing if a different screen became current during the wait.
        if (currentIndex == currentScreenIndex)
        {
            SkipToNext();
        }
    }

    // Пропуск всех заставок
    public void SkipAll()
    {
        StopAllCoroutines();
        LoadMenu();
    }

    // Загрузка меню
    public void LoadMenu()
    {
        // A null or empty name only logs an error, and the current screen stays shown.
        if (!string.IsNullOrEmpty(menuSceneName))
        {
            SceneManager.LoadScene(menuSceneName);
        }
        else
        {
            Debug.LogError("Menu scene name is not set!");
        }
    }

    // Анимация элементов внутри заставки (опционально)
    public void AnimateScreenElements(GameObject screen)
    {
        StartCoroutine(AnimateElementsCoroutine(screen));
    }

    IEnumerator AnimateElementsCoroutine(GameObject screen)
    {
        // Анимируем все дочерние объекты с RectTransform
        RectTransform[] elements = screen.GetComponentsInChildren<RectTransform>(true);

        foreach (RectTransform element in elements)
        {
            // Only direct children are animated, one after another; each waits a random 0 to 0.3
            // seconds, then slides down from 100 units above its place.
            if (element.parent == screen.transform)
            {
                Vector3 originalPosition = element.localPosition;
                element.localPosition += new Vector3(0, 100f, 0);

                float elapsed = 0f;
                float delay = Random.Range(0f, 0.3f);

                yield return new WaitForSeconds(delay);

                while (elapsed < 0.5f)
                {
                    elapsed += Time.deltaTime;
                    float t = elapsed / 0.5f;
                    // A quarter sine eases t; Lerp starts from the current position each frame, so
                    // the element closes in faster than t alone suggests.
                    t = Mathf.Sin(t * Mathf.PI * 0.5f);

                    element.localPosition = Vector3.Lerp(
                        element.localPosition,
                        originalPosition,
                        t
                    );

                    yield return null;
                }

                // After 0.5 seconds the element snaps exactly to its original position.
                element.localPosition = originalPosition;
            }
        }
    }
}
