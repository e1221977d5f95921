using Cratesmith;
using UnityEngine;

/// <summary>
/// Plays a random impact clip of its own, louder for a harder impact.
/// </summary>
public class ProjectileAudio : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] m_impactClips = new AudioClip[0];

    private AudioSource m_source;

    private void Awake()
    {
        m_source = gameObject.GetOrAddComponent<AudioSource>();
    }

    /// <summary>
    /// An impact of 1 plays at full volume; softer ones are quieter.
    /// </summary>
    public void PlayImpactSound(float impact)
    {
        m_source.PlayOneShot(AudioTools.GetRandomClip(m_impactClips), Mathf.Clamp01(impact));
    }
}
