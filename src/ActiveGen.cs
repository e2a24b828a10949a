/*
 * Toggles the assigned panel: each OnActive call hides it if it is shown and shows it if it is
 * hidden.
 */
using UnityEngine;

public class ActiveGen : MonoBehaviour
{
    public GameObject panel;
    public void OnActive()
    {
        if (panel.activeSelf == true) {
            panel.SetActive(false);
            return;
        }
        panel.SetActive(true);
    }
}
