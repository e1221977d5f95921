using Cratesmith;
using UnityEngine;

/// <summary>
/// Plays a random clip of its own when the catapult is drawn and when it fires.
/// </summary>
public class CatapultAudio : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] m_drawClips = new AudioClip[0];
    [SerializeField]
    private AudioClip[] m_fireClips = new AudioClip[0];

    private AudioSource m_source;

    private void Awake()
    {
        m_source = gameObject.GetOrAddComponent<AudioSource>();
    }

    public void DrawCatapult()
    {
        m_source.PlayOneShot(AudioTools.GetRandomClip(m_drawClips));
    }

    public void FireCatapult()
    {
        m_source.PlayOneShot(AudioTools.GetRandomClip(m_fireClips));
    }
}
