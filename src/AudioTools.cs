/*
 * Static audio helpers for semitone/pitch and linear/decibel conversions and random clip choice.
 */
using UnityEngine;

public class AudioTools
{
    static private float twelfthRootOfTwo = Mathf.Pow(2f, 1f / 12f);

    /// <summary>
    /// +12 semitones gives pitch 2 and -12 gives 0.5.
    /// </summary>
    public static float StToPitch(float st)
    {
        return Mathf.Pow(twelfthRootOfTwo, st);
    }

    public static float PitchToSt(float pitch)
    {
        return Mathf.Log(pitch, twelfthRootOfTwo);
    }

    public static float LinearToDecibels(float linearVolume)
    {
        // A level of 0.5 gives about -6 dB. Results are clamped to -60..0, and zero or negative
        // input gives -60.
        return (linearVolume > 0 ? Mathf.Clamp(20.0f * Mathf.Log10(linearVolume), -60.0f, 0.0f) : -60.0f);
    }

    public static float DecibelsToLinear(float dBVolume)
    {
        // -60 dB or below gives 0, and -6 dB gives about 0.5.
        return (dBVolume > -60.0f ? Mathf.Clamp01(Mathf.Pow(10.0f, dBVolume / 20f)) : 0.0f);
    }

    public static AudioClip GetRandomClip(AudioClip[] clipArray)
    {
        // The integer Range excludes its upper bound, so every index is valid. An empty array
        // throws.
        int randomIndex = Random.Range(0, clipArray.Length);
        return clipArray[randomIndex];
    }
}
