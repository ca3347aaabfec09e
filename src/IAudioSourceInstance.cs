/// <summary>
/// Handle to a sound started by AudioManager.
/// </summary>
public interface IAudioSourceInstance
{
    float volume { get; set; }
    void Stop(bool immediate);
}
