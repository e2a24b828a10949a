/*
 * Shows a UI arrow near the screen edge that points toward the target whenever the target is
 * outside this camera's view, and hides the arrow while the target is on screen. The script must
 * sit on a camera object. Update does nothing until the camera, arrow and target are set, and
 * Start looks the target up by the Gena tag once if it is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenaDetector : MonoBehaviour
{
    [Header("Объекты")]
    public Transform gena;
    public Image arrow;

    [Header("Настройки")]
    public float edgeOffset = 50f;

    private Camera cam;
    private RectTransform arrowRect;

    void Start()
    {
        cam = GetComponent<Camera>();
        if (arrow != null)
        {
            arrowRect = arrow.GetComponent<RectTransform>();
            arrow.enabled = false;
        }

        // Автопоиск Гены по тегу
        if (gena == null)
        {
            GameObject genaObj = GameObject.FindWithTag("Gena");
            if (genaObj != null) gena = genaObj.transform;
        }
    }

    void Update()
    {
        if (gena == null || arrow == null || cam == null) return;

        // Проверяем видимость Гены
        Vector3 viewportPoint = cam.WorldToViewportPoint(gena.position);
        // Viewport coordinates run from 0 to 1 across the view; z above 0 means the point is in
        // front of the camera.
        bool isGenaVisible = viewportPoint.z > 0 &&
                           viewportPoint.x > 0 && viewportPoint.x < 1 &&
                           viewportPoint.y > 0 && viewportPoint.y < 1;

        // Показываем стрелу ТОЛЬКО если НЕТ видимости
        if (isGenaVisible)
        {
            arrow.enabled = false;
        }
        else
        {
            arrow.enabled = true;
            UpdateArrowPosition();
        }
    }

    void UpdateArrowPosition()
    {
        // Преобразуем мировую позицию в экранные координаты
        Vector3 screenPos = cam.WorldToScreenPoint(gena.position);

        // Обработка объектов за спиной
        if (screenPos.z < 0) screenPos *= -1;

        // Вычисляем направление от центра экрана
        Vector3 screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Vector3 direction = (screenPos - screenCenter).normalized;

        // Устанавливаем позицию стрелы
        Vector3 arrowPos = screenCenter + direction *
                          (Mathf.Min(Screen.width, Screen.height) / 2 - edgeOffset);
        arrowRect.position = arrowPos;

        // Поворачиваем стрелу
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Turns the arrow so its local x axis points along the direction.
        arrowRect.rotation = Quaternion.Euler(0, 0, angle);
    }
}
