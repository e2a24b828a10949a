/*
 * Toggles pause with Escape by setting Time.timeScale to 0 and showing PausePanel, and offers
 * button handlers to resume, quit or load the Menu scene. Loading the menu first restores the time
 * scale to 1, which otherwise carries into the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseGame : MonoBehaviour
{
    bool isPause = false;
    public GameObject PausePanel;

    void Start()
    {}

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPause == false)
            {
                //Сделать паузу
                isPause = true;
                // Time-scaled motion and physics stop, but Update still runs, so Escape can
                // unpause.
                Time.timeScale = 0;
                PausePanel.SetActive(true);
            }
            else if (isPause == true)
            {
                //Выйти из паузы
                isPause = false;
                Time.timeScale = 1;
                PausePanel.SetActive(false);
            }
        }
    }

    public void GoMenu()
    {
        //перейти в меню
        Time.timeScale = 1;
        SceneManager.LoadScene("Menu");
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void GoGame()
    {
        isPause = false;
        Time.timeScale = 1;
        PausePanel.SetActive(false);
    }
}
