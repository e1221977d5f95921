// Stand-in for the engine's rendering and sound: nothing is drawn or heard; gizmos and sounds are logged.
using System.Linq;

namespace UnityEngine;

public class Material : Object
{
}

public class Renderer : Component
{
    public Material sharedMaterial;
}

/// <summary>
/// One screen unit is one world unit from the camera's position.
/// </summary>
public class Camera : Behaviour
{
    public static Camera main => Object.Live<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

    public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;

    public Vector3 WorldToScreenPoint(Vector3 position) => position - transform.position;
}

public static class Gizmos
{
    public static void DrawWireCube(Vector3 center, Vector3 size) => Debug.Log($"Gizmos: wire cube {center} size {size}");
}

public class AudioClip : Object
{
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool playOnAwake = true;

    private void OnEnable()
    {
        if (playOnAwake && clip)
        {
            Play();
        }
    }

    public void Play() => PlayOneShot(clip);

    public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Debug.Log($"{name} plays {clip.name} at volume {volumeScale:F2}");
}
