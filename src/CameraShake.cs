/*
 * Adds Perlin-noise shake to this object's transform, driven by a trauma value kept in 0..1. Shake
 * raises trauma, and DecayTrauma lowers it each Update unless the active settings are continuous.
 * Each Update first strips the offset applied last frame (subtracting appliedPosition and undoing
 * appliedRotation) to recover the base pose, then applies a fresh offset. Because of this,
 * movement from elsewhere is kept rather than overwritten. Settings are taken from the
 * shakeSettings list at currentsettings, in Start or in SetSettings.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public ShakeSettings shakeSettings;

    public  PerlinShake settings;
    public int currentsettings;

    private float shake
    {
        // Squaring makes shake fall off faster than trauma: a trauma of 0.5 gives a shake of 0.25.
        get { return trauma * trauma; }
    }


    private float trauma = 0.0f;
    private float elapsedSeconds = 0.0f;
    private Transform cachedTransform;
    private Vector3 appliedPosition = Vector3.zero;
    private Quaternion appliedRotation = Quaternion.identity;

    void Start()
    {
        cachedTransform = transform;
        if (shakeSettings != null)
            settings = shakeSettings.settings[currentsettings];
    }

    public void Shake()
    {
        trauma = Mathf.Clamp(trauma + settings.trauma, 0f, 1f);
    }

    public void Shake(float severity)
    {
        trauma = Mathf.Clamp(trauma + severity, 0f, 1f);
    } 
    public void Stop()
    {
        trauma = 0f;
        // Clearing continuous lets DecayTrauma run again in later Updates.
        settings.continuous = false;
    }


    void Update()
    {
        UpdateShake(cachedTransform.position - appliedPosition, cachedTransform.rotation * Quaternion.Inverse(appliedRotation));

        if (!settings.continuous)
        {
            DecayTrauma();
        }
    }
    Perlin perlinNoise = new Perlin(-1);
    private void UpdateShake(Vector3 cameraPosition, Quaternion cameraRotation)
    {
        // Frames of 0.01 s or less keep the previous offset and do not advance the noise time.
        if (trauma > 0 && Time.deltaTime > 0.01f)
        {
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;

            elapsedSeconds += Time.deltaTime;

            float xSample = (float)perlinNoise.perlin(elapsedSeconds * settings.translationFrequency, 0.0, 0.0);
            float ySample = (float)perlinNoise.perlin(0.0, elapsedSeconds * settings.translationFrequency, 0.0);

            // Samples are centred by subtracting 0.5, so a sample of 0.8 with shake 0.25 and
            // amplitude 2 shifts x by 0.3 × 0.25 × 2 = 0.15.
            position.x = (xSample - 0.5f) * shake * settings.translationAmplitude;
            position.y = (ySample - 0.5f) * shake * settings.translationAmplitude;

            float zSample = (float)perlinNoise.perlin(0.0, 0.0, elapsedSeconds * settings.rotationFrequency);
            rotation = Quaternion.Euler(0.0f, 0.0f, (zSample - 0.5f) * shake * settings.rotationAmplitude);
                            
            cachedTransform.position = cameraPosition + position;
            cachedTransform.rotation = cameraRotation * rotation;
            appliedPosition = position;
            appliedRotation = rotation;
        }
        else if (trauma <= 0)
        {
            cachedTransform.position = cameraPosition;
            cachedTransform.rotation = cameraRotation;
            appliedPosition = Vector3.zero;
            appliedRotation = Quaternion.identity;
        }
    }

    public void SetSettings(int index) {
        currentsettings = index;
        settings = shakeSettings.settings[index];
    }
    private void DecayTrauma()
    {
        trauma = Mathf.Max(0, trauma - settings.traumaDecay * Time.deltaTime);

        if (trauma < 0)
        {
            elapsedSeconds = 0;
        }
    }
}
