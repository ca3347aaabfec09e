/// <summary>
/// What save code reads and writes: the game data, its entry factory and serializer, and the slot's version.
/// </summary>
public interface SaveDataContext
{
    SaveGameData gameData { get; }
    ISaveSerializer serializer { get; }
    ISaveFactory factory { get; }
    int saveVersion { get; }
}
