/*
 * Button handlers that reload the active scene by build index or load the scene named Menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartGame : MonoBehaviour
{
    public void Restart()
    {
        int index = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene(index);
    }

    public void LoadSceneMenu()
    {
        SceneManager.LoadScene("Menu");
    }
}
