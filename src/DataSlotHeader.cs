/*
 * Holds the summary of a save slot and moves it between forms: Init resets the defaults, Extract
 * copies values out of a SaveGameData, and Serialize and Deserialize write and read a fixed binary
 * layout. echoes must be allocated, as Init does, before Extract or Deserialize run, because both
 * fill it without creating it. Validate repairs values that would break or distort Serialize.
 */
using System.IO;

/// <summary>
/// Game informations about current state of the save slot.
/// </summary>
public struct DataSlotHeader : IDataSlotHeader
{
    public long completeTime;
    public long playTime;

    public bool medallion;
    public bool diamodKey;
    public bool squareKey;
    public bool polygonKey;
    public bool[] echoes;

    public int numberOfFragments;
    public int ariannaDeads;

    public string checkpoint;

    int _saveVersion;

    /// <summary>
    /// Initialize default value for the data header;
    /// </summary>
    public void Init()
    {
        completeTime = 0;
        playTime = 0;
        medallion = false;
        diamodKey = false;
        squareKey = false;
        polygonKey = false;
        numberOfFragments = 0;
        checkpoint = string.Empty;
        _saveVersion = 0;
        ariannaDeads = 0;

        // An existing array is only cleared, not replaced; since this is a struct, its copies
        // share that array and also see the reset.
        if (echoes == null)
        {
            echoes = new bool[GameConstants.ECHOES.Length];
        }

        for (int i = 0; i < echoes.Length; i++)
        {
            echoes[i] = false;
        }
    }

    public int saveVersion
    {
        get
        {
            return _saveVersion;
        }
    }

    /// <summary>
    /// Extract informatin from game save data
    /// </summary>
    /// <param name="saveGame">Save game to extract from</param>
    public void Extract(SaveGameData saveGame)
    {
        completeTime = saveGame.GetLong("CompletedTime", 0);
        playTime = saveGame.GetLong("PlayTime", 0);
        medallion = saveGame.GetBool("BlackMedallion", false);
        diamodKey = saveGame.GetBool("DiamondKey", false);
        squareKey = saveGame.GetBool("SquareKey", false);
        polygonKey = saveGame.GetBool("PolygonKey", false);
        numberOfFragments = saveGame.GetInt("Fragment", 0);
        ariannaDeads = saveGame.GetInt("ARIANNA_DEAD", 0);
        checkpoint = saveGame.GetString("CheckpointID", string.Empty);

        // Loops over GameConstants.ECHOES rather than echoes, so echoes must be at least that
        // long.
        for (int i = 0; i < GameConstants.ECHOES.Length; i++)
        {
            echoes[i] = saveGame.GetBool(GameConstants.ECHOES[i], false);
        }
    }
    
    /// <summary>
    /// Patch and validate header data
    /// </summary>
    public void Validate()
    {
        // BinaryWriter.Write throws on a null string, so Serialize needs checkpoint to be
        // non-null.
        if(checkpoint == null)
        {
            checkpoint = string.Empty;
        }

        // For example, a playTime of -5 becomes 0 and 150 fragments become 100; the other fields
        // are not checked.
        if(playTime < 0)
        {
            playTime = 0;
        }

        if(numberOfFragments > 100)
        {
            numberOfFragments = 100;
        }
    }

    /// <summary>
    /// Game data serialization
    /// </summary>
    /// <param name="writer">Writer target for the serilization</param>
    public void Serialize(BinaryWriter writer)
    {
        // After this, saveVersion on this instance matches the value that Deserialize will read
        // back first.
        _saveVersion = SaveVersion.GetVersionID();

        writer.Write(SaveVersion.GetVersionID());
        writer.Write(playTime);
        writer.Write(completeTime);
        writer.Write(medallion);
        writer.Write(diamodKey);
        writer.Write(squareKey);
        writer.Write(polygonKey);

        writer.Write(numberOfFragments);
        writer.Write(checkpoint);
        writer.Write(ariannaDeads);

        for (int i = 0; i < echoes.Length; i++)
        {
            writer.Write(echoes[i]);
        }
    }

    /// <summary>
    /// Game data deserialization
    /// </summary>
    /// <param name="reader">Reader target for deserilization.</param>
    public void Deserialize(BinaryReader reader)
    {
        // Fields must be read in exactly the order Serialize wrote them, and the version is read
        // back as a 32-bit integer.
        _saveVersion = reader.ReadInt32();
        
        playTime = reader.ReadInt64();
        completeTime = reader.ReadInt64();
        medallion = reader.ReadBoolean();
        diamodKey = reader.ReadBoolean();
        squareKey = reader.ReadBoolean();
        polygonKey = reader.ReadBoolean();
        numberOfFragments = reader.ReadInt32();
        checkpoint = reader.ReadString();
        ariannaDeads = reader.ReadInt32();
        
        // Reads as many flags as echoes currently holds rather than a count taken from the stream,
        // so its size must match the writer's.
        for (int i = 0; i < echoes.Length; i++)
        {
            echoes[i] = reader.ReadBoolean();
        }
    }
}
