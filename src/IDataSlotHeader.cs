using System.IO;

/// <summary>
/// Summary of a save slot, written ahead of its game data.
/// </summary>
public interface IDataSlotHeader
{
    int saveVersion { get; }
    void Init();
    void Extract(SaveGameData saveGame);
    void Validate();
    void Serialize(BinaryWriter writer);
    void Deserialize(BinaryReader reader);
}
