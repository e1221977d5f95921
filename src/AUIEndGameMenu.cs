/*
 * End-of-game panel: in Awake it wires its button to load the menu scene, hides itself, and
 * publishes itself as current so the room sequence can show it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AUIEndGameMenu : Actor
{
    public static AUIEndGameMenu current { get; private set; }

    [SerializeField]
    Button backToMenu;

    void Awake()
    {
        backToMenu.onClick.AddListener(() => { DontDestroySingleton<ApplicationManager>.Get(this).SwitchTo(GameScenes.Menu); });
        gameObject.SetActive(false);

        current = this;
    }
}
