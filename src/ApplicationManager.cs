/*
 * Persistent singleton that loads a scene by GameScenes id, looking up its SceneId in settings and
 * casting it to a string scene name for SceneManager.
 */
using UnityEngine.SceneManagement;
using Cratesmith;
using UnityEngine;

public class ApplicationManager : DontDestroySingleton<ApplicationManager>
{
    public ApplicationManagerSettings.Reference settings = new ApplicationManagerSettings.Reference();

    public void SwitchTo(GameScenes scene)
    {
        SceneManager.LoadScene((string)settings.value.scenes[scene]);
    }
}
