using System;

/// <summary>
/// Camera shake preset: trauma added per shake, noise frequency and amplitude of the offset and
/// roll, trauma lost per second, and whether trauma holds until stopped.
/// </summary>
[Serializable]
public struct PerlinShake
{
    public float trauma;
    public float translationFrequency;
    public float translationAmplitude;
    public float rotationFrequency;
    public float rotationAmplitude;
    public float traumaDecay;
    public bool continuous;
}
