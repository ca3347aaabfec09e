/// <summary>
/// Turns the game data into bytes and back.
/// </summary>
public interface ISaveSerializer
{
    byte[] Save(SaveGameData data);
    SaveGameData Read(byte[] rawData);
}
