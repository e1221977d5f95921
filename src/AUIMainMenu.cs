/*
 * Main menu: New Game loads the game scene through the persistent ApplicationManager, and Quit
 * exits the application. A button that is not assigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AUIMainMenu : Actor
{
    [SerializeField]
    private Button m_buttonNewGame;
    [SerializeField]
    private Button m_buttonQuit;	

    private void Awake()
    {
        if (m_buttonNewGame)
        {
            m_buttonNewGame.onClick.AddListener(NewGame);
        }
        if (m_buttonQuit)
        {
            m_buttonQuit.onClick.AddListener(Quit);
        }
    }

    private void NewGame()
    {
        Debug.Log("AUIMainMenu: New Game");
        DontDestroySingleton<ApplicationManager>.Get(true).SwitchTo(GameScenes.Game);
    }

    private void Quit()
    {
        Debug.Log("AUIMainMenu: Quitting");
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }
}
