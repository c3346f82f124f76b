/*
 * Wraps an AudioSource so its volume can be read and set as FixedPoint.
 */
using UnityEngine;
using System.Reflection;

[Obfuscation(ApplyToMembers = false)]
public class MusicSource
{
    // Attributes
    private AudioSource m_audioSource;

    // Accessors
    public AudioSource AudioSource { get { return m_audioSource; } set { m_audioSource = value; } }
    /// <summary>
    /// Converts through float in both directions and reads the AudioSource directly, so one must be
    /// assigned first.
    /// </summary>
    public FixedPoint Volume { get { return (FixedPoint)m_audioSource.volume; } set { m_audioSource.volume = value.ToFloat(); } }
}
